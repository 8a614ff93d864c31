/*
 * Sends and fetches one video's VideoData record through the autosub endpoint under
 * Setting.VideoLinksApiBasePath. Add and Update serialize the record with protobuf and
 * base64-encode it. They post it as the form field data, with the command and the current
 * AccountSession account id in the query string. Get reads the record back from a text reply, and
 * each call builds its own Crawler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Weldania.Video.Subtitles.Serialize;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Weldania.Extractor;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class AutoSubSession : BaseSession
    {

        public bool Add(VideoData mData)
        {
            String url = String.Format("{0}autosub/{1}?cmd={2}&account={3}", Setting.VideoLinksApiBasePath, mData.VideoId, "add", AccountSession.Instance.AccountId);

            Crawler c = new Extractor.Crawler();
            var postData = CommonClassHelper.Add(new List<KeyValuePair<string, string>>(), "data", DataHelper.ConvertToBase64String(ProtoBufHelper.Serialize<VideoData>(mData)));
            var resp = c.GetPostResponseString(new Uri(url), postData, null, Encoding.Default);
            // Success is an exact match on OK, so any other reply, including an empty one, gives
            // false.
            return resp == "OK";
        }

        public VideoData Get(string videoId)
        {
            // The current file-time value as query string makes each request URL distinct.
            String url = String.Format("{0}autosub/{1}?{2}", Setting.VideoLinksApiBasePath, videoId, DateTime.Now.ToFileTimeUtc().ToString());

            Crawler c = new Extractor.Crawler();
            var resp = c.Get(url);
            // Only a reply of OK: followed by the base64 payload is accepted; any other reply
            // gives null.
            if (resp.StartsWith("OK:"))
            {
                String asStr = resp.Substring(3);
                VideoData mData = DeserializeFromBase64String<VideoData>(asStr);


                return mData;
            }
            return null;
        }

        public bool Update(VideoData mData)
        {
            String url = String.Format("{0}autosub/{1}?cmd={2}&account={3}", Setting.VideoLinksApiBasePath, mData.VideoId, "update", AccountSession.Instance.AccountId);

            Crawler c = new Extractor.Crawler();
            var postData = CommonClassHelper.Add(new List<KeyValuePair<string, string>>(), "data", DataHelper.ConvertToBase64String(ProtoBufHelper.Serialize<VideoData>(mData)));
            var resp = c.GetPostResponseString(new Uri(url), postData, null, Encoding.Default);
            return resp == "OK";
        }

        public static AutoSubSession Instance = new AutoSubSession();
    }
}
