using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Weldania.Video.Subtitles.Ass;
using Weldania.Video.Subtitles.Parsers;

namespace Ass2Srt
{
    /// <summary>
    /// Turns the [Events] section of an ASS script into SRT lines: one block per Dialogue line,
    /// override tags ({\...}) dropped, \N and \n as line breaks, \h as a space.
    /// </summary>
    class AssAnalyzerForSrt : AssAnalyzer
    {
        private string strDialogues;

        /// <summary>
        /// The style of the first dialogue, null before Analyze or when there is none.
        /// </summary>
        public string DefautName { get; private set; }

        public AssAnalyzerForSrt(string strDialogues)
        {
            this.strDialogues = strDialogues;
        }

        public string[] Analyze()
        {
            var srt = new List<string>();
            string[] format = null;
            int num = 0;
            foreach (string line in DialogueSplitter(strDialogues))
            {
                if (line.StartsWith("Format:", StringComparison.OrdinalIgnoreCase))
                {
                    format = SplitFields(line, int.MaxValue);
                }
                else if (format != null && line.StartsWith("Dialogue:", StringComparison.OrdinalIgnoreCase))
                {
                    string[] values = SplitFields(line, format.Length);
                    if (DefautName == null)
                        DefautName = Field(format, values, "Style");
                    srt.Add((++num).ToString());
                    srt.Add(SrtParser.FormatTime(SrtParser.ParseTime(Field(format, values, "Start"))) + " --> "
                        + SrtParser.FormatTime(SrtParser.ParseTime(Field(format, values, "End"))));
                    string text = Regex.Replace(Field(format, values, "Text"), @"\{[^}]*\}", string.Empty);
                    foreach (string part in text.Replace("\\N", "\n").Replace("\\n", "\n").Replace("\\h", " ").Split('\n'))
                    {
                        // An empty line would end the SRT block.
                        if (part.Trim().Length > 0)
                            srt.Add(part.Trim());
                    }
                    srt.Add(string.Empty);
                }
            }
            return srt.ToArray();
        }
    }
}
