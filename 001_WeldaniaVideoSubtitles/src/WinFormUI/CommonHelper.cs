/*
 * Static helpers for the subtitle UI: spotting a second running instance, tidying subtitle text,
 * converting seconds to and from "hh:mm:ss:mmm" strings, base64 variants for data and paths,
 * filtering text by character class, and finding VideoData entries by path, file name or content
 * signature. Match chains the four Find methods and prefers entries whose VideoPath still exists
 * on disk over entries whose file is gone. The class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public sealed class CommonHelper
    {
        /// <summary>
        /// True when another process shares this process's name, or when a process named after the
        /// main module, other than this one, lists this assembly's file name among its /proc
        /// command-line arguments; where that /proc entry does not exist, only the name count
        /// decides.
        /// </summary>
        public static bool HasMultiProcesses()
        {
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] currentProcessArray = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);
            // Under Mono the other instances go by the runtime's name (mono-sgen), so they are
            // told by this exe in their command line.
            string exe = System.IO.Path.GetFileName(typeof(CommonHelper).Assembly.Location);
            foreach (var p in System.Diagnostics.Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(currentProcess.MainModule.FileName)))
            {
                // /proc/<id>/cmdline holds the arguments separated by NUL characters, hence the
                // split on '\0'.
                string cmdLine = "/proc/" + p.Id + "/cmdline";
                if (p.Id != currentProcess.Id && System.IO.File.Exists(cmdLine) && Array.Exists(System.IO.File.ReadAllText(cmdLine).Split('\0'), a => System.IO.Path.GetFileName(a) == exe)) return true;
            }
            return (currentProcessArray.Length > 1);
        }
        /// <summary>
        /// Trims, drops one trailing period, comma or exclamation mark (full-width or ASCII), trims
        /// again, and blanks any one-character result. Example: " 好。 " becomes "好", a single
        /// character, so the result is empty; "Hi!!" loses one "!" and gives "Hi!". Null or empty
        /// input comes back unchanged.
        /// </summary>
        public static string FilterText(string txt, SubtitleInfo info)
        {
            if (string.IsNullOrEmpty(txt)) return txt;
            txt = txt.Trim();
            if (txt.Length > 0)
            {
                char last = txt[txt.Length - 1];
                if (last == '。' ||
                    last == '，' ||
                    last == '.' ||
                    last == ',' ||
                    last == '!' ||
                    last == '！')
                    txt = txt.Substring(0, txt.Length - 1);
            }
            txt = txt.Trim();
            if (txt.Length == 1)
                txt = string.Empty;
            return txt;
        }
        /// <summary>
        /// Splits seconds into whole hours, minutes and seconds, then rounds the fraction to
        /// milliseconds, all joined by colons. Example: 3725.5 gives hour 1, remainder 125.5,
        /// minute 2, remainder 5.5, seconds 5 and 500 ms, so "01:02:05:500".
        /// </summary>
        public static string FormatTimeToMiniSeconds(double time)
        {
            int hour = (int)(time / (60 * 60));
            time -= hour * 60 * 60;
            int minute = (int)(time / (60));
            time -= minute * 60;
            int seconds = (int)(time);
            time -= seconds;
            int miniSeconds = (int)(Math.Round(time * 1000d));
            return FormatTime(hour, 2) + ":" + FormatTime(minute, 2) + ":" + FormatTime(seconds, 2) + ":" + FormatTime(miniSeconds, 3);
        }
        public static string FormatTimeToMiniSeconds(double time, double duration)
        {

            return FormatTimeToMiniSeconds(time) + "/" + FormatTimeToMiniSeconds(duration);
        }
        /// <summary>
        /// Same split as above but the fraction is cut off, not rounded, so 59.9 gives "00:00:59".
        /// </summary>
        public static string FormatTimeToSeconds(double time)
        {
            int hour = (int)(time / (60 * 60));
            time -= hour * 60 * 60;
            int minute = (int)(time / (60));
            time -= minute * 60;
            int seconds = (int)(time);
            return string.Format("{0}:{1}:{2}", FormatTime(hour, 2), FormatTime(minute, 2), FormatTime(seconds, 2));
        }
        /// <summary>
        /// Left-pads with zeros by at most two places: (5, 2) gives "05", (5, 3) gives "005", and a
        /// value with strLen digits or more, such as 123 with 2, is returned as is.
        /// </summary>
        public static string FormatTime(int val, int strLen)
        {
            string str = val.ToString();
            if ((strLen - str.Length) == 1)
                str = "0" + str;
            else if ((strLen - str.Length) == 2)
                str = "00" + str;
            return str;
        }
        /// <summary>
        /// Standard base64 with '/' mapped to '$' and '+' to '#'; '=' padding is kept.
        /// </summary>
        public static string Encode(byte[] data)
        {
            string base64Str = Convert.ToBase64String(data);
            base64Str = base64Str.Replace("/", "$");
            base64Str = base64Str.Replace("+", "#");
            return base64Str;
        }

        /// <summary>
        /// Base64 of the UTF-8 bytes with '/', '+' and '=' mapped to '-', '*' and '.', characters
        /// standard base64 never produces, so DecodePath can map them back one to one.
        /// </summary>
        public static string EncodePath(string path)
        {
            string base64Path = Convert.ToBase64String(Encoding.UTF8.GetBytes(path));
            base64Path = base64Path.Replace("/", "-");
            base64Path = base64Path.Replace("+", "*");
            base64Path = base64Path.Replace("=", ".");
            return base64Path;
        }
        /// <summary>
        /// Reverses EncodePath; input that is not valid base64 after the mapping makes
        /// FromBase64String throw, and the empty string is returned instead.
        /// </summary>
        public static string DecodePath(string path)
        {
            string str = string.Empty;
            try
            {
                path = path.Replace("-", "/");
                path = path.Replace("*", "+");
                path = path.Replace(".", "=");
                str = Encoding.UTF8.GetString(Convert.FromBase64String(path));
                return str;
            }
            catch { }
            return str;

        }
        /// <summary>
        /// Unparsable text gives 0, because TryParse sets its out value to 0 on failure; parsing
        /// follows the current culture.
        /// </summary>
        internal static double ParseDouble(string txt)
        {
            double val = 0;
            double.TryParse(txt, out val);
            return val;
        }

        internal static int ParseInt(string txt)
        {
            int val = 0;
            int.TryParse(txt, out val);
            return val;
        }

        /// <summary>
        /// Reads fields from the right: the last is milliseconds, then seconds, minutes and hours;
        /// fields further left are ignored. double.MinValue marks a field not yet seen, and unseen
        /// fields become 0. Fields are capped at 99, 59, 59 and 999, and only hours pass through
        /// Math.Abs. Example: "01:02:05:500" gives 3600 + 120 + 5 + 0.5 = 3725.5, undoing
        /// FormatTimeToMiniSeconds; "5:250" gives 5.25, and a lone "7" means 7 milliseconds.
        /// </summary>
        internal static double ParseTime(string txt)
        {
            txt = txt.Trim();
            string[] strs = txt.Split(':');
            double ret = 0;
            double hour = double.MinValue;
            double minute = double.MinValue;
            double seconds = double.MinValue;
            double miniSeconds = double.MinValue;
            for (int i = 0; i < strs.Length; i++)
            {
                int rIndex = strs.Length - i - 1;
                if (miniSeconds == double.MinValue)
                    miniSeconds = ParseDouble(strs[rIndex]);
                else if (seconds == double.MinValue)
                    seconds = ParseDouble(strs[rIndex]);
                else if (minute == double.MinValue)
                    minute = ParseDouble(strs[rIndex]);
                else if (hour == double.MinValue)
                    hour = ParseDouble(strs[rIndex]);
            }

            if (hour == double.MinValue) hour = 0;
            if (minute == double.MinValue) minute = 0;
            if (seconds == double.MinValue) seconds = 0;
            if (miniSeconds == double.MinValue) miniSeconds = 0;
            hour = Math.Min(99, hour);
            minute = Math.Min(59, minute);
            seconds = Math.Min(59, seconds);
            miniSeconds = Math.Min(999, miniSeconds);
            ret = Math.Abs(hour) * 60 * 60 + minute * 60 + seconds + miniSeconds * 0.001;

            return ret;
        }


        /// <summary>
        /// Keeps only characters below code 126 that are letters, digits, separators or one of , ;
        /// ? . ! so any non-ASCII text is dropped; null gives an empty string.
        /// </summary>
        public static string FilterEnglish(string input)
        {
            StringBuilder sb = new StringBuilder();
            if (input != null)
            {
                foreach (char ch in input)
                {
                    int val = (int)ch;
                    if (val < 126
                        && (ch == ',' || ch == ';' || ch == '?' || ch == '.' || ch == '!' || char.IsLetterOrDigit(ch) || char.IsSeparator(ch)))
                    {
                        sb.Append(ch);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Keeps every character with code 126 or above, so CJK text passes whole, and below that
        /// keeps letters, separators and , ; ? ! . but not digits. Example: "第1集 Hi~" gives "第集
        /// Hi~".
        /// </summary>
        public static string FilterChinese(string input)
        {
            if (string.IsNullOrEmpty(input)) return string.Empty;
            StringBuilder sb = new StringBuilder();
            if (input != null)
            {
                foreach (char ch in input)
                {
                    int val = (int)ch;

                    if (val < 126
                        && (ch == ',' || ch == ';' || ch == '?' || ch == '!' || ch == '.' || char.IsLetter(ch) || char.IsSeparator(ch)))
                    {
                        sb.Append(ch);
                    }
                    else if (val >= 126)
                    {
                        sb.Append(ch);
                    }
                }
            }

            return sb.ToString();
        }
        /// <summary>
        /// Cuts the name at the last occurrence of its extension: "movie.mp4" gives "movie", while
        /// ".srt" finds the extension at index 0 and is returned whole.
        /// </summary>
        public static string GetFileNameWithNoPostfix(string path)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);

            string name = fileInfo.Name;
            string ext = fileInfo.Extension;

            if (!string.IsNullOrEmpty(ext))
            {
                int index = name.LastIndexOf(ext);
                if (index > 0)
                {
                    name = name.Substring(0, index);
                }
            }

            return name;
        }
        /// <summary>
        /// Tries four lookups in order and stops at the first hit: an entry whose file exists, by
        /// name and then by hash, then an entry whose file is missing, by name and then by hash.
        /// With no hit, Match stays null and MatchType keeps its default value.
        /// </summary>
        public static VideoMatchResult Match(List<VideoData> videos, string fileName, string fileHash)
        {
            VideoMatchResult ret = new VideoMatchResult();
            VideoData target = null;
            target = FindLocalVideoByFileName(videos, fileName);
            if (target != null)
            {
                ret.Match = target;
                ret.MatchType = VideoMatchResult.VideoMatchType.ByFileName;
                return ret;
            }

            target = FindLocalVideoByFileHash(videos, fileHash);
            if (target != null)
            {
                ret.Match = target;
                ret.MatchType = VideoMatchResult.VideoMatchType.ByFileHash;
                return ret;
            }

            target = FindNeedBindByFileName(videos, fileName);
            if (target != null)
            {
                ret.Match = target;
                ret.MatchType = VideoMatchResult.VideoMatchType.ByFileName;
                return ret;
            }
            target = FindNeedBindByFileHash(videos, fileHash);
            if (target != null)
            {
                ret.Match = target;
                ret.MatchType = VideoMatchResult.VideoMatchType.ByFileHash;
                return ret;
            }
            return ret;
        }
        /// <summary>
        /// First entry whose VideoPath is not on disk and whose VideoFileName equals fileName; a
        /// null list gives null.
        /// </summary>
        public static VideoData FindNeedBindByFileName(List<VideoData> videos, string fileName)
        {
            if (videos == null) return null;
            foreach (VideoData vData in videos)
            {
                if (!System.IO.File.Exists(vData.VideoPath) && vData.VideoFileName == fileName)
                {
                    return vData;
                }
            }
            return null;

        }
        public static VideoData FindNeedBindByFileHash(List<VideoData> videos, string fileHash)
        {
            if (videos == null) return null;
            foreach (VideoData vData in videos)
            {
                if (!System.IO.File.Exists(vData.VideoPath) && vData.FileHash == fileHash)
                {
                    return vData;
                }
            }
            return null;
        }
        /// <summary>
        /// Counterpart of the missing-file lookups for entries whose VideoPath does exist; the
        /// first match in enumeration order wins.
        /// </summary>
        public static VideoData FindLocalVideoByFileName(IEnumerable<VideoData> videos, string fileName)
        {
            foreach (VideoData vData in videos)
            {

                if (System.IO.File.Exists(vData.VideoPath) && vData.VideoFileName == fileName)
                {
                    return vData;
                }
            }
            return null;

        }
        public static VideoData FindLocalVideoByFileHash(IEnumerable<VideoData> videos, string fileHash)
        {
            foreach (VideoData vData in videos)
            {
                if (System.IO.File.Exists(vData.VideoPath) && vData.FileHash == fileHash)
                {
                    return vData;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds a title no other entry uses, skipping the entry with current's VideoId. On each
        /// clash the counter grows, the candidate becomes title + "(n)", and the scan restarts.
        /// Example: with "A" and "A(1)" taken, "A(2)" is returned. An empty list returns title
        /// unchanged.
        /// </summary>
        public static string GetValidTitle(List<VideoData> videos, string title, VideoData current = null)
        {
            string temp = title;
            string currentId = current == null ? string.Empty : current.VideoId;
            int Index = 0;
            bool flag = true;
            while (flag)
            {
                if (videos.Count <= 0)
                {
                    break;
                }
                flag = false;
                foreach (VideoData v in videos)
                {
                    if (v.VideoId != currentId)
                    {
                        if (v.Title == temp)
                        {
                            Index++;
                            temp = title + "(" + Index.ToString() + ")";
                            flag = true;
                            break;
                        }
                    }
                }
            }

            return temp;
        }
        /// <summary>
        /// False as soon as any entry other than current, by VideoId, has exactly this title;
        /// otherwise true.
        /// </summary>
        public static bool IsValidTitle(List<VideoData> videos, string title, VideoData current = null)
        {
            bool flag = true;
            string currentId = current == null ? string.Empty : current.VideoId;
            while (flag)
            {
                flag = false;
                foreach (VideoData v in videos)
                {
                    if (v.VideoId != currentId)
                    {
                        if (v.Title == title)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Scans the whole sequence and keeps the last entry whose VideoPath equals path, or null
        /// if none does.
        /// </summary>
        public static VideoData FindVideoData(IEnumerable<VideoData> videos, string path)
        {
            VideoData ret = null;

            foreach (VideoData v in videos)
            {
                if (v.VideoPath == path)
                {
                    ret = v;
                }
            }

            return ret;
        }

        private static string CalcUrlHash(string url)
        {
            return url.GetHashCode().ToString() + (url + "zmt").GetHashCode().ToString();
        }
        // 计算特征码
        public static string CalcFileHash(string filePath)
        {
            // Null or empty path gives "0"; http and https addresses are hashed from the URL text
            // by CalcUrlHash instead of being read.
            if (string.IsNullOrEmpty(filePath)) return "0";

            if (filePath.StartsWith("http://") || filePath.StartsWith("https://"))
            {
                return CalcUrlHash(filePath);
            }

            using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // The signature is the file length followed by a sum of two 4-byte big-endian
                // values read at one quarter and one half of the file, each formatted with D16.
                // Files of 1024 bytes or less add only their length and a sum of 0. Example: a
                // 2048-byte file reads bytes 512 to 515 and 1024 to 1027.
                long size = fs.Length;
                long a = 0;

                if (size > 1024)
                {
                    fs.Position = size / 4;
                    int b1 = fs.ReadByte();
                    int b2 = fs.ReadByte();
                    int b3 = fs.ReadByte();
                    int b4 = fs.ReadByte();
                    a += b1 * 256 * 256 * 256;
                    a += b2 * 256 * 256;
                    a += b3 * 256;
                    a += b4;

                    fs.Position = size / 2;
                    int c1 = fs.ReadByte();
                    int c2 = fs.ReadByte();
                    int c3 = fs.ReadByte();
                    int c4 = fs.ReadByte();
                    a += c1 * 256 * 256 * 256;
                    a += c2 * 256 * 256;
                    a += c3 * 256;
                    a += c4;
                }

                return size.ToString("D16") + a.ToString("D16");
            }
        }
    }
}
