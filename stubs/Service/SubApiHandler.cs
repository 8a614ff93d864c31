// Stands in for the account and subtitle API at Setting.SubApiUrl (api-sub.ashx?cmd=...), in the
// shapes AccountSession (Session.cs), UploadVideoDataTask and WebTeamSession.CheckAccount read.
// Sign-in is a plain stand-in: an account signing in with a non-empty password is kept with that
// password's hash and known from then on. The videos are kept for real, one protobuf VideoData
// file per account and video. Errors are "error-<message>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Weldania.Video.Subtitles.Serialize;

namespace StandInService
{
    /// <summary>
    /// Answer reads cmd and id from the query and handles each command either with a short inline
    /// check against Store's accounts or by calling a helper; any other cmd gets the
    /// unknown-command error. Signup and resetpassword store Md5 of the password, while the upload,
    /// list and delete helpers first require the salt to equal the stored hash. Each video is kept
    /// at videos/&lt;account&gt;/&lt;videoId&gt;.dat, both names passed through Store.SafeName, and
    /// each load, save and delete of such a file holds Store.Sync. The list helper gathers the
    /// account's folder, orders it by CreatedAt and re-encodes each VideoPath before serialising.
    /// Export writes a found video as numbered SRT blocks; SrtTime rounds to whole milliseconds, so
    /// 3725.5 seconds gives 01:02:05,500.
    /// </summary>
    public class SubApiHandler : Handler
    {
        public override IEnumerable<string> Urls
        {
            get { return new[] { "http://video.service.example:83/api-sub.ashx" }; }
        }

        public override Reply Answer(Request req)
        {
            System.Collections.Specialized.NameValueCollection q = req.Query;
            string id = q["id"];
            switch (q["cmd"])
            {
                case "signin":
                    if (string.IsNullOrEmpty(id)) return Reply.Text("error-帐号不能为空");
                    if (string.IsNullOrEmpty(q["pwd"]) || string.IsNullOrEmpty(q["salt"])) return Reply.Text("error-密码不能为空");
                    string known = Store.GetAccount(id);
                    if (known == null) Store.SetAccount(id, q["salt"]);
                    else if (known != q["salt"]) return Reply.Text("error-帐号或密码错误");
                    return Reply.Text("{\"account\":\"" + HttpUtility.JavaScriptStringEncode(id) + "\",\"result\":true,\"msg\":\"\"," +
                        "\"isSubRegOpen\":true,\"subRegMsg\":\"\",\"isAudioRegOpen\":true,\"audioRegMsg\":\"\"," +
                        "\"isAlignOpen\":true,\"alignMsg\":\"\",\"isAutoTranslateOpen\":true,\"autoTranslateMsg\":\"\"}");
                case "signup":
                    if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(q["pwd"])) return Reply.Text("error-帐号和密码不能为空");
                    if (Store.GetAccount(id) != null) return Reply.Text("error-帐号已存在");
                    Store.SetAccount(id, Md5(q["pwd"]));
                    return Reply.Text("ok");
                case "signout":
                    return Reply.Text("ok");
                case "newpassword":
                case "queryAccount":
                case "checkAccount":
                    return Reply.Text(Store.GetAccount(id) != null ? "ok" : "error-用户不存在");
                case "resetpassword":
                    if (Store.GetAccount(id) == null) return Reply.Text("error-用户不存在");
                    if (string.IsNullOrEmpty(q["pwd"])) return Reply.Text("error-密码不能为空");
                    Store.SetAccount(id, Md5(q["pwd"]));
                    return Reply.Text("ok");
                case "upsub":
                    return Upload(q["accountId"], q["salt"], q["videoId"], req.Form["sub"]);
                case "myvideos":
                    return ListVideos(id, q["salt"]);
                case "deleteMyVideo":
                    return DeleteVideo(id, q["salt"], q["videoId"]);
                case "reconnetvideopath":
                    return Reconnect(q["accountid"], q["videoid"], q["videopath"], q["title"], q["time"], q["fileHash"]);
                case "export":
                    return Export(q["videoId"], q["version"], q["lang"], q["lang2"]);
            }
            return Reply.Text("error-未知命令");
        }

        /// <summary>
        /// The hash the program sends as salt: MD5 of the ASCII password, lower-case hex.
        /// </summary>
        static string Md5(string pwd)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(pwd))).ToLower().Replace("-", "");
        }

        bool SignedIn(string account, string salt)
        {
            string known = Store.GetAccount(account);
            return known != null && known == salt;
        }

        string VideoPath(string account, string videoId)
        {
            return Store.PathOf("videos", Store.SafeName(account), Store.SafeName(videoId) + ".dat");
        }

        VideoData LoadVideo(string path)
        {
            lock (Store.Sync)
                return File.Exists(path) ? ProtoBufHelper.DeSerialize<VideoData>(File.ReadAllBytes(path)) : null;
        }

        void SaveVideo(string path, VideoData video)
        {
            byte[] data = ProtoBufHelper.Serialize(video);
            lock (Store.Sync)
                File.WriteAllBytes(path, data);
        }

        List<VideoData> LoadVideos(string account)
        {
            List<VideoData> videos = new List<VideoData>();
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(VideoPath(account, "x")), "*.dat"))
                videos.Add(LoadVideo(file));
            videos.Sort((a, b) => a.CreatedAt.CompareTo(b.CreatedAt));
            return videos;
        }

        /// <summary>
        /// sub is CommonHelper.Encode of the protobuf VideoData: Base64 with '/' as '$' and '+' as '#'.
        /// </summary>
        Reply Upload(string account, string salt, string videoId, string sub)
        {
            if (!SignedIn(account, salt)) return Reply.Text("error-登录失效，请重新登录");
            if (string.IsNullOrEmpty(videoId) || string.IsNullOrEmpty(sub)) return Reply.Text("error-没有字幕数据");
            VideoData video = ProtoBufHelper.DeSerialize<VideoData>(Convert.FromBase64String(sub.Replace("$", "/").Replace("#", "+")));
            SaveVideo(VideoPath(account, videoId), video);
            return Reply.Text("ok");
        }

        /// <summary>
        /// Oldest first, as Base64 protobuf AccountData; each VideoPath in CommonHelper.EncodePath form.
        /// </summary>
        Reply ListVideos(string account, string salt)
        {
            if (!SignedIn(account, salt)) return Reply.Text("error-登录失效，请重新登录");
            List<VideoData> videos = LoadVideos(account);
            if (videos.Count == 0) return Reply.Text("empty");
            foreach (VideoData video in videos)
                video.VideoPath = Convert.ToBase64String(Encoding.UTF8.GetBytes(video.VideoPath ?? string.Empty)).Replace("/", "-").Replace("+", "*").Replace("=", ".");
            return Reply.Text(DataHelper.ConvertToBase64String(ProtoBufHelper.Serialize(new AccountData { Videos = videos })));
        }

        Reply DeleteVideo(string account, string salt, string videoId)
        {
            if (!SignedIn(account, salt)) return Reply.Text("error-登录失效，请重新登录");
            string path = VideoPath(account, videoId);
            lock (Store.Sync)
            {
                if (!File.Exists(path)) return Reply.Text("error-视频不存在");
                File.Delete(path);
            }
            return Reply.Text("ok");
        }

        /// <summary>
        /// Binds the account's video to a new file path (CommonHelper.EncodePath form), title and
        /// file hash; a video not kept yet is added with them.
        /// </summary>
        Reply Reconnect(string account, string videoId, string videoPath, string title, string time, string fileHash)
        {
            if (Store.GetAccount(account) == null) return Reply.Text("error-用户不存在");
            if (string.IsNullOrEmpty(videoId)) return Reply.Text("error-视频不存在");
            string path = VideoPath(account, videoId);
            VideoData video = LoadVideo(path);
            if (video == null)
            {
                DateTime createdAt;
                video = new VideoData { VideoId = videoId, Account = account, CreatedAt = DateTime.TryParse(time, out createdAt) ? createdAt : DateTime.Now };
            }
            video.VideoPath = Encoding.UTF8.GetString(Convert.FromBase64String((videoPath ?? string.Empty).Replace("-", "/").Replace("*", "+").Replace(".", "=")));
            video.Title = title;
            video.FileHash = fileHash;
            SaveVideo(path, video);
            return Reply.Text("ok");
        }

        /// <summary>
        /// The subtitles of the account's video with this audio hash as SRT, each text in lang and
        /// then lang2, one line each.
        /// </summary>
        Reply Export(string audioHash, string account, string lang, string lang2)
        {
            VideoData video = null;
            if (!string.IsNullOrEmpty(audioHash) && Store.GetAccount(account) != null)
                video = LoadVideos(account).Find(v => v.AudioHash == audioHash);
            if (video == null || video.Subtitles == null || video.Subtitles.Count == 0) return Reply.Text("error-该视频字幕信息不存在");
            video.Sort();
            StringBuilder sb = new StringBuilder();
            int n = 0;
            foreach (SubtitleData sub in video.Subtitles)
            {
                string text = sub.GetText(lang, lang2);
                if (text.Length == 0) continue;
                sb.Append(++n).Append("\r\n").Append(SrtTime(sub.Start)).Append(" --> ").Append(SrtTime(sub.End)).Append("\r\n").Append(text).Append("\r\n\r\n");
            }
            return Reply.Text(sb.ToString());
        }

        static string SrtTime(double seconds)
        {
            TimeSpan t = TimeSpan.FromMilliseconds(Math.Round(seconds * 1000));
            return string.Format("{0:00}:{1:00}:{2:00},{3:000}", (int)t.TotalHours, t.Minutes, t.Seconds, t.Milliseconds);
        }
    }
}
