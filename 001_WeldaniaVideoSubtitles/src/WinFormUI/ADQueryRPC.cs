/*
 * Fetches advertisement entries for a video file on a background thread. Request starts a thread
 * that downloads a Base64 string from Setting.ADUrl plus the file hash and decodes it as protobuf
 * VideoData. Each subtitle's source-language text holds semicolon-separated image links and its
 * target-language text holds the matching targets, paired by position into AD entries with that
 * subtitle's start and end. The finished list goes to the callback on the worker thread, not on
 * the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Weldania.Extractor;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using Weldania.Video.Subtitles.Serialize;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// 广告查询
    /// </summary>
    public class ADQueryRPC
    {
        Thread _thread;
        /// <summary>
        /// 文件哈希
        /// </summary>
        public string FileHash { get; private set; }
        Action<List<AD>> _onComplete;

        /// <summary>
        /// Filled by Run and handed to the callback as the same instance; it is only ever appended
        /// to.
        /// </summary>
        List<AD> list = new List<AD>();
        
        public ADQueryRPC(string fileHash,Action<List<AD>> onComplete)
        {
            FileHash = fileHash;
            _onComplete = onComplete;
        }

        /// <summary>
        /// Returns at once; the result arrives later through the callback, so UI code in it must
        /// marshal back to its own thread.
        /// </summary>
        public void Request()
        {
            _thread = new Thread(Run);
            _thread.Start();
        }

        private void Run()
        {

            // builder URL
            string url = Setting.ADUrl + this.FileHash;
            Crawler crawler = new Crawler();
            VideoData videoData = null;
            // A failure in the download, the Base64 decoding or the deserialization ends Run
            // silently, and the callback is then never called.
            try
            {
                string responseString = crawler.Get(url);
                if (!string.IsNullOrEmpty(responseString))
                {
                    byte[] data = Convert.FromBase64String(responseString);
                    videoData = ProtoBufHelper.DeSerialize<VideoData>(data);
                }
            }
            catch (Exception)
            {
                return;
            }
            // An empty response also leaves videoData null, so no callback is made in that case
            // either.
            if (videoData != null)
            {
                List<SubtitleData> subs = videoData.Subtitles;
                if (subs != null)
                {
                    foreach (SubtitleData item in subs)
                    {
                        // 图片链接
                        string imageSrc = item[videoData.LangFrom]?.Value;
                        // 广告文本
                        string adtxt = item[videoData.LangTo]?.Value;

                        string[] imageSrcs = null;
                        string[] adTexts = null;
                        if (imageSrc != null)
                            imageSrcs = imageSrc.Split(';');
                        if (adtxt != null)
                            adTexts = adtxt.Split(';');

                        // Parts are paired by index, and parts not starting with "http" are
                        // skipped but still use up their index: for images [img1, junk, img2] and
                        // texts [t1, t2], img1 gets t1 and img2 gets an empty Url because there is
                        // no third text.
                        if (imageSrcs != null)
                            for (int i = 0; i < imageSrcs.Length; i++)
                            {
                                string src = imageSrcs[i].Trim();
                                if (src.StartsWith("http"))
                                {
                                    string txt = string.Empty;
                                    if (adTexts != null && adTexts.Length > i)
                                        txt = adTexts[i].Trim();

                                    AD ad = new AD();
                                    ad.Start = item.Start;
                                    ad.End = item.End;
                                    ad.ImageUrl = src;
                                    ad.Url = txt;
                                    list.Add(ad);
                                }
                            }                           
                    }
                }

                // 完成调用委托
                if (_onComplete != null)
                    _onComplete(this.list);
            }
           
        }
    }
}
