// Stands in for the auto-subtitle cache on the video-links API (Setting.VideoLinksApiBasePath +
// "autosub/{videoId}"), as AutoSubSession reads it: cmd=add or cmd=update posts the protobuf
// VideoData as Base64 in the form field "data" and gets "OK"; a plain GET gets "OK:" and that
// Base64, or "NONE" for a video not kept. Kept for real, one file per video id.
using System;
using System.Collections.Generic;
using System.IO;
using Weldania.Video.Subtitles.Serialize;

namespace StandInService
{
    public class AutoSubHandler : Handler
    {
        public override IEnumerable<string> Urls
        {
            get { return new[] { "http://videolinks.subtitles.example:5000/api/autosub/" }; }
        }

        public override Reply Answer(Request req)
        {
            string id = Uri.UnescapeDataString(req.Url.AbsolutePath.Substring(req.Url.AbsolutePath.LastIndexOf('/') + 1));
            if (id.Length == 0) return Reply.Text("error-no video id");
            string path = Store.PathOf("autosub", Store.SafeName(id) + ".dat");
            string cmd = req.Query["cmd"];
            if (cmd == "add" || cmd == "update")
            {
                byte[] data;
                try
                {
                    data = Convert.FromBase64String(req.Form["data"] ?? string.Empty);
                    if (data.Length == 0 || ProtoBufHelper.DeSerialize<VideoData>(data) == null) return Reply.Text("error-no data");
                }
                catch (Exception ex)
                {
                    return Reply.Text("error-" + ex.Message);
                }
                lock (Store.Sync)
                    File.WriteAllBytes(path, data);
                return Reply.Text("OK");
            }
            lock (Store.Sync)
                return Reply.Text(File.Exists(path) ? "OK:" + Convert.ToBase64String(File.ReadAllBytes(path)) : "NONE");
        }
    }
}
