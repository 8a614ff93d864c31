/*
 * Talks to the video-marks endpoint over HTTP. Get and Match read a mark set through Read, which
 * accepts only answers beginning with "OK:" and decodes the rest. Add and Update go through Post,
 * and Delete issues a GET; each counts only an exact "OK" as success. Match wraps the set it reads
 * in a VideoLinkSet for the given video.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Extractor;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The video marks on the video-links API beside the barrages: videomarks/{videoId}. Reads
    /// answer "OK:" + Base64 protobuf, writes post the field data and get "OK".
    /// </summary>
    public class WebVideoMarkSession : VideoMarkSession
    {
        public override VideoMarkSetData Get(String videoId, double start, double end)
        {
            // InvariantCulture writes start and end with a point as the decimal separator, e.g.
            // 12.5, and the current file time gives each request a distinct URL.
            String url = String.Format(CultureInfo.InvariantCulture, "{0}videomarks/{1}?start={2}&end={3}&r={4}", Setting.VideoLinksApiBasePath, videoId, start, end, DateTime.Now.ToFileTimeUtc());
            return Read(url);
        }

        public override bool Add(VideoMarkData mData)
        {
            return Post("add", mData);
        }

        public override bool Update(VideoMarkData mData)
        {
            return Post("update", mData);
        }

        public override bool Delete(String videoId, String mid, String account)
        {
            String url = String.Format("{0}videomarks/{1}?cmd=delete&mid={2}&account={3}&random={4}", Setting.VideoLinksApiBasePath, videoId, mid, account, DateTime.Now.ToFileTimeUtc());
            return new Crawler().Get(url) == "OK";
        }

        /// <summary>
        /// The marks of other videos opened under the same file name.
        /// </summary>
        public override VideoLinkSet Match(String videoId, String filePath, double start, double end)
        {
            // Only the file name is sent, not its folder, URL-encoded: for example, C:\v\a b.mp4
            // goes as a+b.mp4.
            String url = String.Format(CultureInfo.InvariantCulture, "{0}videomarks/{1}?cmd=match&file={2}&start={3}&end={4}&r={5}", Setting.VideoLinksApiBasePath, videoId,
                HttpUtility.UrlEncode(Path.GetFileName(filePath)), start, end, DateTime.Now.ToFileTimeUtc());
            var data = Read(url);
            if (data == null) return null;
            var ss = new VideoLinkSet();
            ss.VideoId = videoId;
            ss.Add(data);
            return ss;
        }

        /// <summary>
        /// Null when the request failed.
        /// </summary>
        VideoMarkSetData Read(String url)
        {
            var resp = new Crawler().Get(url);
            if (!resp.StartsWith("OK:")) return null;
            // Substring(3) drops the "OK:" prefix, and the rest is read as Base64 protobuf.
            return DeserializeFromBase64String<VideoMarkSetData>(resp.Substring(3));
        }

        bool Post(String cmd, VideoMarkData mData)
        {
            String url = String.Format("{0}videomarks/{1}?cmd={2}&account={3}", Setting.VideoLinksApiBasePath, mData.VideoId, cmd, AccountSession.Instance.AccountId);
            // The mark is protobuf-serialized, Base64-encoded and posted as the form field "data";
            // the account in the URL comes from the current session, not from mData.
            var postData = CommonClassHelper.Add(new List<KeyValuePair<string, string>>(), "data", DataHelper.ConvertToBase64String(ProtoBufHelper.Serialize<VideoMarkData>(mData)));
            return new Crawler().GetPostResponseString(new Uri(url), postData, null, Encoding.Default) == "OK";
        }
    }
}
