/*
 * Implements barrage storage over HTTP at the barrages endpoint. Add posts one BarrageData as
 * base64 protobuf with the current account id and succeeds only on an exact OK reply. Load fetches
 * the video's whole set and converts it into display Barrage objects.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Weldania.Video.Subtitles.Serialize;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Weldania.Extractor;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class WebBarrageSession : BarrageSession
    {

        public override bool Add(String videoHash, BarrageData mData)
        {
            String url = String.Format("{0}barrages/{1}?cmd={2}&account={3}", Setting.VideoLinksApiBasePath, videoHash,"add", AccountSession.Instance.AccountId);

            Crawler c = new Extractor.Crawler();
            var postData = CommonClassHelper.Add(new List<KeyValuePair<string, string>>(), "data", DataHelper.ConvertToBase64String(ProtoBufHelper.Serialize<BarrageData>(mData)));
            var resp = c.GetPostResponseString(new Uri(url), postData, null, Encoding.Default);
            return resp == "OK";

        }


        public override BarrageSet Load(string videoHash)
        {
            // The current file-time value as query string makes every load URL different.
            String url = String.Format("{0}barrages/{1}?{2}", Setting.VideoLinksApiBasePath,videoHash,DateTime.Now.ToFileTimeUtc().ToString());

            Crawler c = new Extractor.Crawler();
            var resp= c.Get(url);
            if (resp.StartsWith("OK:")) {
                String asStr = resp.Substring(3);
                BarrageDataSet setlists = DeserializeFromBase64String<BarrageDataSet>(asStr);

                BarrageSet ss = new BarrageSet();
                // A set without a barrage list gives an empty BarrageSet, not null. Null comes
                // back only for replies that do not start with OK:.
                if (setlists.Barrages != null) {
                    foreach (BarrageData sl in setlists.Barrages) {
                        Barrage b = new Barrage();
                        b.Content = sl.Content;
                        b.EnterTime = sl.EnterTime;
                        // The server-side CreateAt value becomes CreateTime.
                        b.CreateTime = sl.CreateAt;
                        ss.Add(b);
                    }
                }
                return ss;
            }
            return null;
        }

    }
}
