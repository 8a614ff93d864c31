using System;
using System.Collections.Generic;
using System.Globalization;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;

namespace Weldania.Video.Subtitles.Parsers
{
    /// <summary>
    /// Reads SRT lines into subtitles. The styles come from the ASS file the lines were made
    /// from (null for a plain SRT file).
    /// </summary>
    public class SrtParser
    {
        public SubtitleStyle DefaultStyle { get; private set; }
        public Dictionary<string, SubtitleStyle> Styles { get; private set; }
        public List<SubtitleData> Subtitles { get; private set; }

        public SrtParser(SubtitleStyle defaultStyle, Dictionary<string, SubtitleStyle> styles)
        {
            DefaultStyle = defaultStyle;
            Styles = styles;
            Subtitles = new List<SubtitleData>();
        }

        /// <summary>
        /// A block is an optional number line, a "start --> end" line and text lines up to a
        /// blank line. The text lines are shared out in order over langs, the earlier languages
        /// taking the larger part: with two languages 2 lines give 1+1, 3 give 2+1.
        /// A file without any block throws FormatException.
        /// </summary>
        public void Parse(string[] lines, params string[] langs)
        {
            SubtitleData sub = null;
            List<string> text = null;
            for (int i = 0; i <= lines.Length; i++)
            {
                string line = i < lines.Length ? lines[i].Trim() : string.Empty;
                bool nextIsTime = i + 1 < lines.Length && lines[i + 1].Contains("-->");
                if (text != null && (line.Length == 0 || nextIsTime || line.Contains("-->")))
                {
                    AddContents(sub, text, langs);
                    Subtitles.Add(sub);
                    text = null;
                }
                int arrow = line.IndexOf("-->");
                if (arrow >= 0)
                {
                    sub = new SubtitleData();
                    sub.Id = AccountSession.CreateGuid();
                    sub.Start = ParseTime(line.Substring(0, arrow));
                    // Anything after the end time (SRT position coordinates) is ignored.
                    sub.End = ParseTime(line.Substring(arrow + 3).Trim().Split(' ')[0]);
                    text = new List<string>();
                }
                else if (text != null && line.Length > 0)
                {
                    text.Add(line);
                }
            }
            if (Subtitles.Count == 0)
                throw new FormatException("No SRT subtitle found");
        }

        private static void AddContents(SubtitleData sub, List<string> text, string[] langs)
        {
            int from = 0;
            for (int j = 0; j < langs.Length; j++)
            {
                int count = (text.Count - from + langs.Length - j - 1) / (langs.Length - j);
                sub.Add(new SubtitleContentData { Key = langs[j], Value = string.Join("\r\n", text.GetRange(from, count)) });
                from += count;
            }
        }

        /// <summary>
        /// "hh:mm:ss,mmm" (SRT) or "h:mm:ss.cc" (ASS) to seconds.
        /// </summary>
        public static double ParseTime(string value)
        {
            string[] parts = value.Trim().Replace(',', '.').Split(':');
            if (parts.Length != 3)
                throw new FormatException("Not a subtitle time: " + value);
            return int.Parse(parts[0]) * 3600 + int.Parse(parts[1]) * 60 + double.Parse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Seconds to "hh:mm:ss,mmm", rounded to the millisecond.
        /// </summary>
        public static string FormatTime(double seconds)
        {
            long ms = (long)Math.Round(seconds * 1000);
            return string.Format("{0:D2}:{1:D2}:{2:D2},{3:D3}", ms / 3600000, ms / 60000 % 60, ms / 1000 % 60, ms % 1000);
        }
    }
}
