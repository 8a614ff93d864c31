/*
 * Tests SubtitleSet editing and lookup: merging neighbours, time changes limited by neighbours,
 * finding the current line and its page, fill rates, clearing, and shifting. Through
 * AccountSession, it also saves an edited set and a style library under data/<account>, loads them
 * in a new session, and deletes the folder afterwards. Set builds a set from start/end pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    public class SubtitleSetTests
    {
        // Start/end pairs; subtitle i gets raw text "r<i>" and translation "t<i>".
        static SubtitleSet Set(params double[] times)
        {
            var list = new List<SubtitleInfo>();
            // i steps by 2 over the pairs, so i / 2 is the subtitle's index: 0, 1, 2.
            for (int i = 0; i < times.Length; i += 2)
                list.Add(new SubtitleInfo { Start = times[i], End = times[i + 1], TextRaw = "r" + i / 2, TextTranslated = "t" + i / 2 });
            var set = new SubtitleSet();
            set.AddRange(list, true);
            return set;
        }

        [Fact]
        public void LeftMergeJoinsTheSubtitleOntoTheOneBefore()
        {
            var set = Set(1, 2, 3, 4, 5, 6);
            // The second line is joined onto the first, giving 1–4 s and space-joined texts. The
            // third line is renumbered "2".
            set.LeftMerge(set[1]);

            Assert.Equal(2, set.Count);
            Assert.Equal(new[] { 1.0, 4.0 }, new[] { set[0].Start, set[0].End });
            Assert.Equal("r0 r1", set[0].TextRaw);
            Assert.Equal("t0 t1", set[0].TextTranslated);
            Assert.Equal("2", set[1].NumString);
        }

        [Fact]
        public void RightMergeTakesTheNextSubtitleIn()
        {
            var set = Set(1, 2, 3, 4, 5, 6);
            var last = set[2];
            // The third line is taken into the second, which ends at 6, and removed from the set.
            set.RightMerge(set[1]);

            Assert.Equal(new[] { 3.0, 6.0 }, new[] { set[1].Start, set[1].End });
            Assert.Equal("r1 r2", set[1].TextRaw);
            Assert.False(set.Contains(last));
        }

        [Fact]
        public void AdjustTimeCheckedStopsAtTheNeighbours()
        {
            var set = Set(1, 2, 3, 4, 5, 6);
            var mid = set[1];

            // A start of 0.5 is held at the previous line's end, 2. MinValue leaves the other end
            // as it was.
            set.AdjustTimeChecked(mid, 0.5, double.MinValue);
            Assert.Equal(new[] { 2.0, 4.0 }, new[] { mid.Start, mid.End });

            // An end of 9 is held at the next line's start, 5.
            set.AdjustTimeChecked(mid, double.MinValue, 9);
            Assert.Equal(new[] { 2.0, 5.0 }, new[] { mid.Start, mid.End });
        }

        [Fact]
        public void FindCurrentAndFindPageFollowThePlayingTime()
        {
            var set = Set(0, 1, 2, 3, 4, 5, 6, 7, 8, 9);

            // 4.5 falls in the 4–5 s line. 5.5 falls in the gap before 6, so no line is current.
            Assert.Same(set[2], set.FindCurrent(4.5));
            Assert.Null(set.FindCurrent(5.5));
            // Between subtitles the page of the next one shows, past the end the last page.
            Assert.Equal(1, set.FindPage(5.5, 2));
            // With pages of 2, time 5.5 points to the next line (index 3), which is on page 1.
            // Time 0.5 is on page 0, and 100 gives the last line's page, 2.
            Assert.Equal(0, set.FindPage(0.5, 2));
            Assert.Equal(2, set.FindPage(100, 2));
        }

        [Fact]
        public void RatesCountSubtitlesWithText()
        {
            var set = Set(0, 1, 2, 3, 4, 5);
            set[1].TextRaw = "";
            set[0].TextTranslated = null;
            set[2].TextTranslated = " ";

            // Two of three lines have raw text, 66 after truncation. Null and whitespace
            // translations do not count, so 1 of 3 gives 33.
            Assert.Equal(66, set.RawRate);
            Assert.Equal(33, set.TransRate);
        }

        [Fact]
        public void ClearContentsClearsOnlyTheChosenText()
        {
            var set = Set(0, 1, 2, 3);
            // true clears the raw text only, and the translations stay.
            set.ClearContents(true, false);

            Assert.Equal(0, set.RawRate);
            Assert.Equal(new[] { "t0", "t1" }, new[] { set[0].TextTranslated, set[1].TextTranslated });
        }

        [Fact]
        public void AdjustTimelineShiftsAllButNotBeforeZero()
        {
            var set = Set(1, 2, 3, 4);
            // Shifting by -5 would put times below zero. Every line moves only by -1, so the first
            // starts at 0 and the gaps are kept.
            set.AdjustTimeline(-5);

            Assert.Equal(new[] { 0.0, 1.0, 2.0, 3.0 }, new[] { set[0].Start, set[0].End, set[1].Start, set[1].End });
        }

        // Adding, editing and merging on the editor's set reach the project file, and a new
        // session loads the same subtitles back.
        [Fact]
        public void EditorChangesReachTheProjectFile()
        {
            string account = "test" + Guid.NewGuid().ToString("N");
            try
            {
                var session = new AccountSession { AccountId = account };
                session.Video = new VideoData { VideoId = "v", LangFrom = "EN", LangTo = "CN" };
                var set = new SubtitleSet();
                // The set is bound to the session before any edit, so the adds, text changes and
                // merge below reach the project file.
                session.LoadSubtitles(set);
                var a = new SubtitleInfo { Start = 1, End = 2 };
                var b = new SubtitleInfo { Start = 3, End = 4 };
                set.Add(b);
                // b is added before a, yet LeftMerge(b) joins b onto a, the line starting before
                // it.
                set.Add(a);
                a.TextRaw = "hello";
                b.TextRaw = "world";
                b.TextTranslated = "世界";
                set.LeftMerge(b);

                var again = new AccountSession { AccountId = account };
                // The video is read back from the saved project, not reused from the first
                // session.
                again.Video = AccountSession.Load(account, "v");
                var loaded = new SubtitleSet();
                again.LoadSubtitles(loaded);

                Assert.Equal(1, loaded.Count);
                Assert.Equal(new[] { 1.0, 4.0 }, new[] { loaded[0].Start, loaded[0].End });
                Assert.Equal("hello world", loaded[0].TextRaw);
                Assert.Equal("世界", loaded[0].TextTranslated);
            }
            finally
            {
                // data is resolved against the current directory. The folder is removed even when
                // an assert fails.
                if (Directory.Exists(Path.Combine("data", account))) Directory.Delete(Path.Combine("data", account), true);
            }
        }

        [Fact]
        public void StyleLibraryIsSavedAndLoaded()
        {
            string account = "test" + Guid.NewGuid().ToString("N");
            try
            {
                // No library has been saved for a new account yet, so Styles is null.
                Assert.Null(new AccountSession { AccountId = account }.LoadStyles().Styles);
                var styles = new List<SubtitleStyle> { new SubtitleStyle { Title = "big", FontSize = 40 }, new SubtitleStyle { Title = "red", FontColor = -65536 } };
                new AccountSession { AccountId = account }.Save(new SubStyleSet { Styles = styles });

                var back = new AccountSession { AccountId = account }.LoadStyles().Styles;
                // Each style keeps its Id through saving and loading.
                Assert.Equal(styles.Select(s => s.Id), back.Select(s => s.Id));
                Assert.Equal(new object[] { "big", 40, "red", -65536 }, new object[] { back[0].Title, back[0].FontSize, back[1].Title, back[1].FontColor });
            }
            finally
            {
                if (Directory.Exists(Path.Combine("data", account))) Directory.Delete(Path.Combine("data", account), true);
            }
        }
    }
}
