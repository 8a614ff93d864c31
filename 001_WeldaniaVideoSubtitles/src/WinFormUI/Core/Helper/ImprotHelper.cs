/*
 * Builds an SrtParser from subtitle text. SRT content is split straight into lines. Any other
 * content is read as ASS: it is validated, its dialogues are turned into SRT-style lines, its
 * style table is read, and the style named by the analyzer becomes the default. Lines, default
 * style and styles then go to the private overload, which parses them with the video's source and
 * target languages.
 */
using Weldania.Utils;
using Weldania.Video.Subtitles.Parsers;
using Weldania.Video.Subtitles.Serialize;
using System;
using System.Collections.Generic;

using Ass2Srt;
using System.Web;

namespace Weldania.Video.Subtitles.WinFormUI.Core.Helper
{
    public class ImprotHelper
    {
        #region SRT/ASS
        public static SrtParser ParseSrtFile(VideoData video, string content, string ext)
        {
            // Both stay null on the SRT branch, so plain SRT input reaches the parser with no
            // style information.
            SubtitleStyle defStyle = null;
            Dictionary<string, SubtitleStyle> styles = null;

            string[] lines = null;
            // The test is case-sensitive and only checks the ending, so every other extension,
            // such as "ass", takes the ASS branch.
            if (ext.EndsWith("srt"))
            {
                // Splits on each LF with any number of CRs before it, so "a\r\nb\nc" gives "a",
                // "b", "c". A trailing newline adds an empty last element.
                lines = System.Text.RegularExpressions.Regex.Split(content, "\\r*\\n");
            }
            else
            {
                AssReader ass = new AssReader(content, 0);
                if (!ass.IsValid())
                {
                    // Invalid ASS input ends the import here with a localized
                    // NotSupportedException that the caller must handle.
                    throw new NotSupportedException(Language.SR.NotCorrectASSFileSR);
                }
                string eventStr =  ass.ReadDialogues();
                styles = ass.ReadStyles();

                AssAnalyzerForSrt analyer = new AssAnalyzerForSrt(eventStr);
                lines = analyer.Analyze();

                // The default style is set only when the analyzer reports a name that also exists
                // in the style table. Otherwise it stays null rather than throwing on a missing
                // key.
                if (analyer.DefautName != null)
                {
                    if (styles.ContainsKey(analyer.DefautName)) defStyle = styles[analyer.DefautName];
                }
            }

            return ParseSrtFile(video, lines, defStyle, styles);
        }

        private static SrtParser ParseSrtFile(VideoData video, string[] lines, SubtitleStyle defaultStyle, Dictionary<string, SubtitleStyle> styles)
        {
            SrtParser parser = new SrtParser(defaultStyle, styles);
            parser.Parse(lines, video.LangFrom, video.LangTo);

            return parser;
        }

        private static string[] SplitString(string originalString, string seperator)
        {
            List<string> list = new List<string>();
            while (true)
            {
                int index = originalString.IndexOf(seperator);
                if (index >= 0)
                {
                    list.Add(originalString.Substring(0, index));
                    originalString = originalString.Substring(index + 2);
                }
                else
                {
                    list.Add(originalString);
                    break;
                }

            }
            return list.ToArray();
        }
        #endregion



    }
}
