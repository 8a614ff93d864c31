/*
 * Declares video mark get, add, update, delete and match as virtual methods that throw
 * NotImplementedException here. The static Instance is a WebVideoMarkSession.
 */
using System;
using Weldania.Video.Subtitles.Serialize;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Weldania.Extractor;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class VideoMarkSession : BaseSession
    {

        

        public virtual VideoMarkSetData Get(String videoId, double start,double end) {
            throw new NotImplementedException();
        }


        public virtual bool Update(VideoMarkData mData) {
            throw new NotImplementedException();
        }

        public virtual bool Add(VideoMarkData mData) {
            throw new NotImplementedException();
        }

        public virtual bool Delete(String videoId, String mid, String account) {
            throw new NotImplementedException();
        }

        public virtual VideoLinkSet Match(String videoId, String filePath, double start, double end) {
            throw new NotImplementedException();
        }

        internal VideoLinkSet LoadVideoLinksFromWeb(string fileHash)
        {
            var ss = new VideoLinkSet();
            ss.VideoId = fileHash;

            // Calls through the static Instance rather than this object, so the web Get runs even
            // on a base instance. The range 0 to 1000000 is fixed, and the fetched set is added to
            // a new VideoLinkSet keyed by the hash.
            var mData = Instance.Get(fileHash, 0, 1000000);
            ss.Add(mData);
            return ss;
        }


        public static VideoMarkSession Instance = new WebVideoMarkSession();
    }
}
