// Stands in for the barrage and video-mark routes of the video-links API (Setting.VideoLinksApiBasePath),
// in the shapes WebBarrageSession and WebVideoMarkSession use: reads answer "OK:" + Base64 protobuf,
// writes POST the form field data = Base64 protobuf and get "OK". Both are kept per video in the state
// folder. The bare number WebBarrageSession.Load sends (the current time) only keeps the reply out of
// caches, so every comment of the video is listed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Weldania.Video.Subtitles.Serialize;

namespace StandInService
{
    public class BarrageHandler : Handler
    {
        const string Api = "http://videolinks.subtitles.example:5000/api/";

        public override IEnumerable<string> Urls
        {
            get { return new[] { Api + "barrages/", Api + "videomarks/" }; }
        }

        public override Reply Answer(Request req)
        {
            string[] path = req.Url.AbsolutePath.Trim('/').Split('/');
            string video = path.Length == 3 ? Uri.UnescapeDataString(path[2]) : null;
            if (string.IsNullOrEmpty(video)) return Reply.Text("ERROR:no video");
            string cmd = req.Query["cmd"];
            if (path[1] == "barrages")
            {
                string file = Store.PathOf("barrages", Store.SafeName(video) + ".dat");
                if (cmd == null) return Ok(Load<BarrageDataSet>(file));
                if (cmd != "add") return Reply.Text("ERROR:unknown cmd");
                BarrageData data = Data<BarrageData>(req);
                lock (Store.Sync)
                {
                    BarrageDataSet set = Load<BarrageDataSet>(file);
                    if (set.Barrages == null) set.Barrages = new List<BarrageData>();
                    set.Barrages.Add(data);
                    File.WriteAllBytes(file, ProtoBufHelper.Serialize(set));
                }
                return Reply.Text("OK");
            }
            string marks = Store.PathOf("videomarks", Store.SafeName(video) + ".dat");
            switch (cmd)
            {
                case null:
                    return Ok(Marks(marks, req));
                case "add":
                case "update":
                    VideoMarkData mark = Data<VideoMarkData>(req);
                    return Reply.Text(Change(marks, mark.Id, mark, cmd == "add") ? "OK" : "ERROR:no such mark");
                case "delete":
                    return Reply.Text(Change(marks, req.Query["mid"], null, false) ? "OK" : "ERROR:no such mark");
                case "match":
                    // The marks of the other videos last opened under the same file name.
                    string name = req.Query["file"] ?? string.Empty;
                    File.WriteAllText(Path.ChangeExtension(marks, ".name"), name);
                    VideoMarkSetData found = new VideoMarkSetData { Marks = new List<VideoMarkData>() };
                    foreach (string other in Directory.GetFiles(Path.GetDirectoryName(marks), "*.name"))
                    {
                        if (other != Path.ChangeExtension(marks, ".name") && File.ReadAllText(other) == name)
                            found.Marks.AddRange(Marks(Path.ChangeExtension(other, ".dat"), req).Marks);
                    }
                    return Ok(found);
            }
            return Reply.Text("ERROR:unknown cmd");
        }

        T Load<T>(string file) where T : new()
        {
            lock (Store.Sync)
                return File.Exists(file) ? ProtoBufHelper.DeSerialize<T>(File.ReadAllBytes(file)) : new T();
        }

        static T Data<T>(Request req)
        {
            return ProtoBufHelper.DeSerialize<T>(Convert.FromBase64String(req.Form["data"]));
        }

        static Reply Ok<T>(T data)
        {
            return Reply.Text("OK:" + Convert.ToBase64String(ProtoBufHelper.Serialize(data)));
        }

        /// <summary>
        /// The video's marks that meet [start, end] (all of them without the two).
        /// </summary>
        VideoMarkSetData Marks(string file, Request req)
        {
            double start, end;
            if (!double.TryParse(req.Query["start"], NumberStyles.Float, CultureInfo.InvariantCulture, out start)) start = double.MinValue;
            if (!double.TryParse(req.Query["end"], NumberStyles.Float, CultureInfo.InvariantCulture, out end)) end = double.MaxValue;
            VideoMarkSetData set = Load<VideoMarkSetData>(file);
            set.Marks = (set.Marks ?? new List<VideoMarkData>()).FindAll(m => m.End >= start && m.Start <= end);
            return set;
        }

        /// <summary>
        /// Replaces (or with null removes) the mark with this id, or adds it when add is set. False
        /// when no mark had the id and none was added.
        /// </summary>
        bool Change(string file, string id, VideoMarkData mark, bool add)
        {
            lock (Store.Sync)
            {
                VideoMarkSetData set = Load<VideoMarkSetData>(file);
                if (set.Marks == null) set.Marks = new List<VideoMarkData>();
                int i = set.Marks.FindIndex(m => m.Id == id);
                if (i >= 0) set.Marks.RemoveAt(i);
                if (mark != null && (i >= 0 || add)) set.Marks.Insert(i >= 0 ? i : set.Marks.Count, mark);
                File.WriteAllBytes(file, ProtoBufHelper.Serialize(set));
                return i >= 0 || add;
            }
        }
    }
}
