using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Parsers;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI.Forms
{
    /// <summary>
    /// Writes the subtitles to a .srt or .ass file the user names, with the original lines, the
    /// translated lines or both (original first) in each subtitle.
    /// </summary>
    public class FrmExportSubs : BaseSizeablePopupForm
    {
        /// <summary>
        /// With both flags false every subtitle is written with no text lines.
        /// </summary>
        public bool ExportRaw { get; set; }
        public bool ExportTranslated { get; set; }
        public SubtitleSet Subtitles { get; set; }
        public string DefaultName { get; set; }
        public double VideoDuration { get; set; }
        public int FrameWidth { get; set; }
        public int FrameHeight { get; set; }

        private RadioButton btnSrt;
        private RadioButton btnAss;
        private UCButton btnExport;

        public FrmExportSubs()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.btnSrt = new RadioButton { Text = "srt", Checked = true, AutoSize = true, Location = new System.Drawing.Point(75, 70) };
            this.btnAss = new RadioButton { Text = SR.ExportAsSubSR, AutoSize = true, Location = new System.Drawing.Point(75, 105) };
            this.btnExport = new UCButton
            {
                Text = SR.ExportAsSR + "(&E)", Size = new System.Drawing.Size(130, 30), Location = new System.Drawing.Point(300, 160),
                BackColor = System.Drawing.Color.FromArgb(57, 80, 101), ForeColor = System.Drawing.Color.White, FlatStyle = FlatStyle.Flat
            };
            this.btnExport.Click += btnExport_Click;
            this.Controls.AddRange(new Control[] { btnSrt, btnAss, btnExport });
            this.AcceptButton = btnExport;
            this.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.ClientSize = new System.Drawing.Size(480, 220);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = SR.ExportSubSR;
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            // With no subtitles the user gets a message and no file dialog.
            if (Subtitles == null || Subtitles.Count == 0)
            {
                FrmMessageBox.Show(SR.NoSubSR, false);
                return;
            }
            bool ass = btnAss.Checked;
            string ext = ass ? ".ass" : ".srt";
            using (var dialog = new SaveFileDialog())
            {
                dialog.FileName = DefaultName + ext;
                dialog.Filter = SR.SubFilesSR + "|*" + ext;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                SubtitleStyle style = AccountSession.Instance.Video.SubStyle ?? SubtitleStyle.DefaultStyle;
                string text = ass ? ToAss(Subtitles, ExportRaw, ExportTranslated, VideoDuration, FrameWidth, FrameHeight, style)
                    : ToSrt(Subtitles, ExportRaw, ExportTranslated, VideoDuration);
                // Encoding.UTF8 writes a byte-order mark at the start of the file.
                File.WriteAllText(dialog.FileName, text, Encoding.UTF8);
            }
            // A failed write throws before this point, so success is reported only once the file
            // is written.
            FrmMessageBox.Show(SR.ExportSuccessSR, false);
            this.DialogResult = DialogResult.OK;
        }

        internal static string ToSrt(SubtitleSet subtitles, bool raw, bool translated, double duration)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < subtitles.Count; i++)
            {
                SubtitleInfo sub = subtitles[i];
                // SRT blocks are numbered from 1, with CRLF line ends and a blank line after each
                // block.
                sb.Append(i + 1).Append("\r\n");
                sb.Append(SrtParser.FormatTime(sub.Start)).Append(" --> ").Append(SrtParser.FormatTime(End(sub, duration))).Append("\r\n");
                foreach (string line in TextLines(sub, raw, translated))
                    sb.Append(line).Append("\r\n");
                sb.Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The frame size is the script's play resolution. defaultStyle becomes "Default"; each
        /// subtitle with a style of its own gets a "StyleN" row.
        /// </summary>
        internal static string ToAss(SubtitleSet subtitles, bool raw, bool translated, double duration, int width, int height, SubtitleStyle defaultStyle)
        {
            // Styles get names in order of first appearance: Style1, Style2 and so on. Subtitles
            // with the same key share one row.
            var names = new Dictionary<SubtitleStyle, string>();
            var events = new StringBuilder();
            // A null default style is written with the values of a new SubtitleStyle.
            var styles = new StringBuilder(StyleRow("Default", defaultStyle ?? new SubtitleStyle()));
            for (int i = 0; i < subtitles.Count; i++)
            {
                SubtitleInfo sub = subtitles[i];
                string name = "Default";
                // When SubStyle is null the && skips TryGetValue and name stays "Default". On a
                // miss TryGetValue sets name to null, which the next line replaces.
                if (sub.SubStyle != null && !names.TryGetValue(sub.SubStyle, out name))
                {
                    name = "Style" + (names.Count + 1);
                    names.Add(sub.SubStyle, name);
                    styles.Append(StyleRow(name, sub.SubStyle));
                }
                // Layer 0, empty Name and Effect, and margins 0, so the style's margins apply.
                // Text is the last field, so commas in it are allowed. \N is an ASS hard line
                // break.
                events.AppendFormat("Dialogue: 0,{0},{1},{2},,0,0,0,,{3}\r\n", AssTime(sub.Start), AssTime(End(sub, duration)), name,
                    string.Join("\\N", TextLines(sub, raw, translated)));
            }
            // PlayResX and PlayResY set the coordinate space that font sizes and margins are
            // measured in.
            return "[Script Info]\r\nScriptType: v4.00+\r\nPlayResX: " + width + "\r\nPlayResY: " + height + "\r\n\r\n"
                + "[V4+ Styles]\r\nFormat: Name, Fontname, Fontsize, PrimaryColour, SecondaryColour, OutlineColour, BackColour, Bold, Italic, Underline, StrikeOut, ScaleX, ScaleY, Spacing, Angle, BorderStyle, Outline, Shadow, Alignment, MarginL, MarginR, MarginV, Encoding\r\n"
                + styles + "\r\n[Events]\r\nFormat: Layer, Start, End, Style, Name, MarginL, MarginR, MarginV, Effect, Text\r\n" + events;
        }

        private static string StyleRow(string name, SubtitleStyle style)
        {
            // ASS uses keypad numbering: 1, 2 and 3 are bottom left, centre and right. Any other
            // FontAlign value is centred.
            int align = style.FontAlign == "Left" ? 1 : style.FontAlign == "Right" ? 3 : 2;
            // The fixed fields are a red SecondaryColour and a black BackColour. There is no bold,
            // italic, underline or strikeout, 100% scale, and BorderStyle 1 with no shadow.
            // MarginV comes from MarginBottom, and Encoding is 1.
            return string.Format("Style: {0},{1},{2},{3},&H000000FF,{4},&H00000000,0,0,0,0,100,100,0,0,1,{5},0,{6},{7},{8},{9},1\r\n",
                name, style.FontName, style.FontSize, AssColor(style.FontColor), AssColor(style.BorderColor), style.BorderThickness, align,
                style.MarginLeft, style.MarginRight, style.MarginBottom);
        }

        /// <summary>
        /// ARGB to ASS &amp;HAABBGGRR, where alpha 00 is opaque.
        /// </summary>
        private static string AssColor(int argb)
        {
            var c = System.Drawing.Color.FromArgb(argb);
            // Opaque red 0xFFFF0000 gives &H000000FF.
            return string.Format("&H{0:X2}{1:X2}{2:X2}{3:X2}", 255 - c.A, c.B, c.G, c.R);
        }

        /// <summary>
        /// Seconds to "h:mm:ss.cc", rounded to the centisecond.
        /// </summary>
        private static string AssTime(double seconds)
        {
            // 3725.456 s gives 372546 cs, written as 1:02:05.46.
            long cs = (long)Math.Round(seconds * 100);
            return string.Format("{0}:{1:D2}:{2:D2}.{3:D2}", cs / 360000, cs / 6000 % 60, cs / 100 % 60, cs % 100);
        }

        /// <summary>
        /// The end time, kept within the video when its duration is known.
        /// </summary>
        private static double End(SubtitleInfo sub, double duration)
        {
            // A duration of zero or less is taken as unknown, and the end is left as it is.
            return duration > 0 ? Math.Min(sub.End, duration) : sub.End;
        }

        /// <summary>
        /// The non-empty lines of the chosen texts, original first.
        /// </summary>
        private static List<string> TextLines(SubtitleInfo sub, bool raw, bool translated)
        {
            var lines = new List<string>();
            // The array order puts the original before the translation. An unchosen text is null
            // and skipped.
            foreach (string text in new[] { raw ? sub.TextRaw : null, translated ? sub.TextTranslated : null })
            {
                if (string.IsNullOrEmpty(text))
                    continue;
                // This splits on LF and CRLF only. Each line is trimmed, and blank lines are
                // dropped.
                foreach (string line in Regex.Split(text, "\r?\n"))
                {
                    if (line.Trim().Length > 0)
                        lines.Add(line.Trim());
                }
            }
            return lines;
        }
    }
}
