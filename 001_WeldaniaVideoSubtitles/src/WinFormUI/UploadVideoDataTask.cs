/*
 * Uploads serialized video data on a background thread. The bytes are deserialized only to read
 * the teamwork flag. Individual work is encoded and posted to the server with the account id and
 * hash. Team work goes to the team session, and only when its Finished value is 0. Data, VideoId,
 * Session and Cookies must be set before Upload is called.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Text;
    using System.Threading;
    using Weldania.Extractor;
    using Weldania.Video.Subtitles.Serialize;

    public class UploadVideoDataTask
    {
        private Thread _uploadThread;

        public byte[] Data;

        public string VideoId { get; set; }

        public AccountSession Session { get; set; }

        public CookieContainer Cookies { get; set; }

        public void Upload()
        {
            _uploadThread = new Thread(new ThreadStart(UploadData));
            // A background thread does not keep the process alive, so an upload still running when
            // the application exits is cut off.
            _uploadThread.IsBackground = true;
            _uploadThread.Start();
        }

        private void UploadData()
        {
            if (Data == null) return;
            VideoData videoData = ProtoBufHelper.DeSerialize<VideoData>(Data);
            if (!videoData.IsTeamWork)
            {
                string txt = CommonHelper.Encode(Data);
                Uri uri = new Uri(Setting.Server + "?cmd=upsub&videoId=" + VideoId + "&accountId=" + Session.AccountId + "&salt=" + Session.AccountHash);
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                parameters.Add(new KeyValuePair<string, string>("sub", txt));
                Crawler crawler = new Crawler();
                crawler.CookieManager = Cookies;
                string result = crawler.GetPostResponseString(uri, parameters, Encoding.ASCII);
                Console.WriteLine(result);
            }
            else
            {
                if (videoData.Finished == 0) TeamSession.Instance.Upload(videoData);
            }
        }
    }
}
