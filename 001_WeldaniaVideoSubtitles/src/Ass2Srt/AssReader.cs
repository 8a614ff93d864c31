using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using Weldania.Video.Subtitles.Ass;
using Weldania.Video.Subtitles.Serialize;

namespace Ass2Srt
{
    /// <summary>
    /// Reads the sections of an ASS/SSA script: the [Events] text and the styles.
    /// </summary>
    public class AssReader
    {
        private readonly string _script;

        public AssReader(string path) : this(File.ReadAllText(path), 0)
        {
        }

        /// <summary>
        /// The script starts at character offset of content.
        /// </summary>
        public AssReader(string content, int offset)
        {
            _script = (content ?? string.Empty).Substring(offset);
        }

        /// <summary>
        /// A script needs both its [Script Info] and its [Events] section.
        /// </summary>
        public bool IsValid()
        {
            return Section("Script Info") != null && Section("Events") != null;
        }

        /// <summary>
        /// The [Events] section: its Format line and the Dialogue/Comment lines.
        /// </summary>
        public string ReadDialogues()
        {
            return Section("Events");
        }

        /// <summary>
        /// The [V4+ Styles] (or [V4 Styles]) rows by name. Colours are ASS &amp;HAABBGGRR values
        /// (alpha 00 is opaque), Alignment is the numpad position, Outline the border width.
        /// </summary>
        public Dictionary<string, SubtitleStyle> ReadStyles()
        {
            var styles = new Dictionary<string, SubtitleStyle>();
            string[] format = null;
            foreach (string line in (Section("V4+ Styles") ?? Section("V4 Styles") ?? string.Empty).Split('\n'))
            {
                string row = line.Trim();
                if (row.StartsWith("Format:", StringComparison.OrdinalIgnoreCase))
                {
                    format = AssAnalyzer.SplitFields(row, int.MaxValue);
                }
                else if (format != null && row.StartsWith("Style:", StringComparison.OrdinalIgnoreCase))
                {
                    string[] values = AssAnalyzer.SplitFields(row, format.Length);
                    Func<string, string> field = name => AssAnalyzer.Field(format, values, name);
                    var style = new SubtitleStyle();
                    style.Title = field("Name");
                    style.FontName = field("Fontname");
                    style.FontSize = (int)Math.Round(ParseNumber(field("Fontsize")));
                    style.FontColor = ParseColor(field("PrimaryColour"));
                    style.BorderColor = ParseColor(field("OutlineColour"));
                    style.BorderThickness = (int)Math.Round(ParseNumber(field("Outline")));
                    int align = (int)ParseNumber(field("Alignment"));
                    style.FontAlign = align % 3 == 1 ? "Left" : align % 3 == 0 && align > 0 ? "Right" : "Center";
                    styles[style.Title] = style;
                }
            }
            return styles;
        }

        private static double ParseNumber(string value)
        {
            double d;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        /// <summary>
        /// "&amp;H00FFFFFF" (hex, ABGR) or a plain decimal as older SSA files write it, to ARGB.
        /// </summary>
        internal static int ParseColor(string value)
        {
            uint abgr;
            if (value.StartsWith("&H", StringComparison.OrdinalIgnoreCase))
                uint.TryParse(value.Substring(2).TrimEnd('&'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out abgr);
            else
                uint.TryParse(value, out abgr);
            return Color.FromArgb(255 - (int)(abgr >> 24), (int)(abgr & 0xFF), (int)(abgr >> 8 & 0xFF), (int)(abgr >> 16 & 0xFF)).ToArgb();
        }

        /// <summary>
        /// The text between "[name]" and the next section header, or null when there is no such
        /// section.
        /// </summary>
        private string Section(string name)
        {
            int start = _script.IndexOf("[" + name + "]", StringComparison.OrdinalIgnoreCase);
            if (start < 0)
                return null;
            start += name.Length + 2;
            int end = _script.IndexOf("\n[", start, StringComparison.Ordinal);
            return end < 0 ? _script.Substring(start) : _script.Substring(start, end - start);
        }
    }
}
