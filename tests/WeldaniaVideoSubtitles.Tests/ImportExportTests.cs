/*
 * Tests subtitle import through ImprotHelper.ParseSrtFile, which picks the SRT or ASS reader from
 * the file extension, and export through FrmExportSubs.ToSrt and ToAss, including a round trip
 * through both formats. Video() names EN as the source and CN as the target, so imported lines are
 * split between those two languages, and Text reads one language's value. The last test reaches
 * the import form's private overlap check by reflection on a form whose constructor never runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using Ass2Srt;
using Weldania.Video.Subtitles.Parsers;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using Weldania.Video.Subtitles.WinFormUI.Core.Helper;
using Weldania.Video.Subtitles.WinFormUI.Forms;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    public class ImportExportTests
    {
        /// <summary>
        /// The sample holds a Comment line that must be skipped and one Dialogue line with override
        /// tags and a \N break. In the style, &amp;H0000FFFF is ASS's AABBGGRR with alpha 00
        /// (opaque), blue 00 and green and red FF, which is yellow, ARGB 255,255,255,0; Outline is
        /// 3 and Alignment 1 is bottom left.
        /// </summary>
        const string Ass = "[Script Info]\r\nScriptType: v4.00+\r\nPlayResX: 1280\r\n\r\n[V4+ Styles]\r\n"
            + "Format: Name, Fontname, Fontsize, PrimaryColour, SecondaryColour, OutlineColour, BackColour, Bold, Italic, Underline, StrikeOut, ScaleX, ScaleY, Spacing, Angle, BorderStyle, Outline, Shadow, Alignment, MarginL, MarginR, MarginV, Encoding\r\n"
            + "Style: Main,Arial,28,&H0000FFFF,&H000000FF,&H00000000,&H00000000,0,0,0,0,100,100,0,0,1,3,0,1,10,10,10,1\r\n\r\n[Events]\r\n"
            + "Format: Layer, Start, End, Style, Name, MarginL, MarginR, MarginV, Effect, Text\r\n"
            + "Comment: 0,0:00:00.00,0:00:01.00,Main,,0,0,0,,not shown\r\n"
            + "Dialogue: 0,0:00:01.50,0:00:03.25,Main,,0,0,0,,{\\b1}Hello{\\b0}, world\\N你好，世界\r\n";

        static VideoData Video()
        {
            return new VideoData { LangFrom = "EN", LangTo = "CN" };
        }

        /// <summary>
        /// Gives null when the language has no entry, so the tests can tell a missing text from an
        /// empty one.
        /// </summary>
        static string Text(SubtitleData sub, string lang)
        {
            return sub[lang] == null ? null : sub[lang].Value;
        }

        [Fact]
        public void SrtImport_GivesTimesAndSharesLinesOverBothLanguages()
        {
            // Traced: a block's last line goes to CN and the lines before it to EN, joined by
            // CRLF, and a one-line block leaves CN empty. The " X1:10" after the second time is
            // ignored, lines ending in bare LF work too, and 01:02:03,040 is 3600 + 120 + 3 + 0.04
            // = 3723.04 s.
            string srt = "1\r\n00:00:01,000 --> 00:00:02,500\r\nHello\r\n你好\r\n\r\n2\r\n01:02:03,040 --> 01:02:04,000 X1:10\r\nOne\r\nTwo\r\n二\r\n\r\n3\n00:00:05,000 --> 00:00:06,000\nOnly\n";
            var subs = ImprotHelper.ParseSrtFile(Video(), srt, ".srt").Subtitles;

            Assert.Equal(3, subs.Count);
            Assert.Equal(1.0, subs[0].Start, 3);
            Assert.Equal(3724.0, subs[1].End, 3);
            Assert.Equal(3723.04, subs[1].Start, 3);
            Assert.Equal("Hello", Text(subs[0], "EN"));
            Assert.Equal("你好", Text(subs[0], "CN"));
            Assert.Equal("One\r\nTwo", Text(subs[1], "EN"));
            Assert.Equal("二", Text(subs[1], "CN"));
            Assert.Equal("Only", Text(subs[2], "EN"));
            Assert.Equal("", Text(subs[2], "CN"));
        }

        [Fact]
        public void SrtParser_OneLanguageKeepsAllLines_AndNeedsNoBlankBeforeNumber()
        {
            // With a single language every text line stays in that language, and "2" right after
            // "b" starts a new block without a blank line before it.
            var parser = new SrtParser(null, null);
            parser.Parse(new[] { "1", "00:00:01,000 --> 00:00:02,000", "a", "b", "2", "00:00:03,000 --> 00:00:04,000", "c" }, "CN");

            Assert.Equal(2, parser.Subtitles.Count);
            Assert.Equal("a\r\nb", Text(parser.Subtitles[0], "CN"));
            Assert.Equal("c", Text(parser.Subtitles[1], "CN"));
        }

        [Fact]
        public void SrtImport_WithoutAnySubtitle_Throws()
        {
            // Empty input and a block whose time line does not parse both end with no subtitle,
            // which throws FormatException.
            Assert.Throws<FormatException>(() => ImprotHelper.ParseSrtFile(Video(), "", ".srt"));
            Assert.Throws<FormatException>(() => ImprotHelper.ParseSrtFile(Video(), "1\r\n00:00:01 --> x\r\ntext\r\n", ".srt"));
        }

        [Fact]
        public void AssImport_StripsTags_BreaksOnN_SkipsComments_AndReadsTheStyle()
        {
            var parser = ImprotHelper.ParseSrtFile(Video(), Ass, ".ass");

            var sub = Assert.Single(parser.Subtitles);
            Assert.Equal(1.5, sub.Start, 3);
            Assert.Equal(3.25, sub.End, 3);
            Assert.Equal("Hello, world", Text(sub, "EN"));
            Assert.Equal("你好，世界", Text(sub, "CN"));
            var style = parser.DefaultStyle;
            Assert.Equal("Main", style.Title);
            Assert.Equal("Arial", style.FontName);
            Assert.Equal(28, style.FontSize);
            Assert.Equal(Color.FromArgb(255, 255, 255, 0).ToArgb(), style.FontColor);
            Assert.Equal(3, style.BorderThickness);
            Assert.Equal("Left", style.FontAlign);
        }

        [Fact]
        public void AssImport_WithoutEvents_IsRefused()
        {
            // Without an [Events] section the reader is not valid, and ParseSrtFile refuses such
            // .ass text with NotSupportedException even though it contains a Dialogue line.
            Assert.False(new AssReader("[Script Info]\r\nTitle: x\r\n", 0).IsValid());
            Assert.Throws<NotSupportedException>(() => ImprotHelper.ParseSrtFile(Video(), "Dialogue: 0,0:00:01.00,0:00:02.00,,,0,0,0,,x", ".ass"));
        }

        static SubtitleSet Set()
        {
            var set = new SubtitleSet();
            set.Add(new SubtitleInfo { Start = 1.25, End = 2.5, TextRaw = "first\r\nline", TextTranslated = "第一" });
            set.Add(new SubtitleInfo { Start = 3, End = 4.75, TextRaw = "second", TextTranslated = "第二" });
            return set;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Export_BothTexts_ImportsBackTheSame(bool ass)
        {
            var set = Set();
            // Both flags are true to write both texts, and 1920 by 1080 is expected back as
            // PlayResX and PlayResY. The end limit 0 leaves the ends as they are, which the round
            // trip shows.
            string text = ass ? FrmExportSubs.ToAss(set, true, true, 0, 1920, 1080, new SubtitleStyle { FontName = "Arial", FontAlign = "Right" })
                : FrmExportSubs.ToSrt(set, true, true, 0);
            var subs = ImprotHelper.ParseSrtFile(Video(), text, ass ? ".ass" : ".srt").Subtitles;

            Assert.Equal(2, subs.Count);
            for (int i = 0; i < 2; i++)
            {
                // All the times are whole centiseconds, so three decimals survive SRT milliseconds
                // and ASS centiseconds alike.
                Assert.Equal(set[i].Start, subs[i].Start, 3);
                Assert.Equal(set[i].End, subs[i].End, 3);
                Assert.Equal(set[i].TextRaw, Text(subs[i], "EN"));
                Assert.Equal(set[i].TextTranslated, Text(subs[i], "CN"));
            }
            if (ass)
            {
                Assert.Contains("PlayResX: 1920\r\nPlayResY: 1080", text);
                Assert.Equal("Right", new AssReader(text, 0).ReadStyles()["Default"].FontAlign);
            }
        }

        [Fact]
        public void Export_OneText_WritesOnlyThatText_AndKeepsEndsInTheVideo()
        {
            // With the first flag false only the translated text is written, so it is read back as
            // CN and "first" never appears; the limit 4.5 cuts the second line's end from 4.75 to
            // 4.5.
            string srt = FrmExportSubs.ToSrt(Set(), false, true, 4.5);
            var parser = new SrtParser(null, null);
            parser.Parse(srt.Split('\n'), "CN");

            Assert.Equal("第一", Text(parser.Subtitles[0], "CN"));
            Assert.DoesNotContain("first", srt);
            Assert.Equal(4.5, parser.Subtitles[1].End, 3);
        }

        [Fact]
        public void ImportOverlapCheck_TouchingEndsClash_ApartDoNot()
        {
            var form = FormatterServices.GetUninitializedObject(typeof(FrmImportSub));
            var check = typeof(FrmImportSub).GetMethod("CheckOverlap", BindingFlags.NonPublic | BindingFlags.Instance);
            // Wraps the check so that each call compares a one-item list against another.
            Func<double, double, double, double, bool> overlap = (s1, e1, s2, e2) => (bool)check.Invoke(form, new object[]
            {
                new List<SubtitleData> { new SubtitleData { Start = s1, End = e1 } },
                new List<SubtitleData> { new SubtitleData { Start = s2, End = e2 } }
            });

            // Spans that meet at 2 s count as a clash, a span inside another clashes, and 2.1 to 3
            // against 1 to 2 does not; an empty first list gives false even with null as the
            // second.
            Assert.True(overlap(2, 3, 1, 2));
            Assert.True(overlap(1.5, 1.8, 1, 2));
            Assert.False(overlap(2.1, 3, 1, 2));
            Assert.False((bool)check.Invoke(form, new object[] { new List<SubtitleData>(), null }));
        }
    }
}
