/*
 * Tests WinForms controls of the subtitle editor: the table's bottom bar with its search box and
 * go-to-page button, the progress slider, the target-language list and the video preview's
 * subtitle overlay. Controls that need layout and child controls are put on a form that is shown,
 * and the tests read results through the callbacks OnSearch, OnPage and OnChanged, or from pixels.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    public class EditorTests
    {
        [Fact]
        public void SearchBoxHandsTrimmedTextToTheTableButClearingDoesNot()
        {
            var searches = new List<string>();
            using (var form = new Form())
            {
                var bar = new UCSubTableBottomBar { OnSearch = searches.Add };
                form.Controls.Add(bar);
                // Showing the form creates the window handles and lays out the bar, so its child
                // controls exist as they do at run time.
                form.Show();
                var keyword = bar.Controls.OfType<UCKeyword>().Single();

                // Typing text into the keyword box's first child reports it trimmed, while Clear
                // reports nothing, so the list holds only "hello".
                keyword.Controls[0].Text = " hello ";
                keyword.Clear();

                Assert.Equal(new[] { "hello" }, searches);
            }
        }

        [Fact]
        public void GoToPageStaysInsideThePageCount()
        {
            var pages = new List<int>();
            using (var form = new Form())
            {
                var bar = new UCSubTableBottomBar { Width = 600, OnPage = pages.Add };
                form.Controls.Add(bar);
                form.Show();
                // With these arguments the bar counts 3 pages, so asking for page 9 hands 2 to
                // OnPage rather than 9.
                bar.Update(25, 10, 0);
                var go = bar.Controls.OfType<UCGotoPageButton>().Single();

                go.Controls.OfType<TextBox>().Single().Text = "9";
                go.Controls.OfType<Button>().Single().PerformClick();

                Assert.Equal(3, bar.Pages);
                Assert.Equal(new[] { 2 }, pages);
            }
        }

        [Fact]
        public void PlaybackMovesTheProgressBarWithoutSeeking()
        {
            var slider = new UCColorSlider { Maximum = 1000000 };
            int changes = 0;
            slider.ValueChanged += (s, e) => changes++;

            // The silent setter moves the bar without raising ValueChanged; the ordinary Value
            // setter raises it exactly once.
            slider.SetValueWithOutFireVideoChangedEvent(250000);
            Assert.Equal(0, changes);
            slider.Value = 500000;

            Assert.Equal(1, changes);
        }

        [Fact]
        public void ProgressBarMapsPixelsToValuesAndClipsToPixels()
        {
            var slider = new UCColorSlider { Width = 400, Maximum = 1000000, Duration = 40 };
            slider.Clips = new List<SegmentData> { new SegmentData { Start = 10, End = 20 } };

            // Pixel 100 of 400 is a quarter of the width, so it maps to 250000 of 1000000; the
            // clip from 10 s to 20 s of a 40 s video covers the second quarter, giving x 100 and
            // width 100, with the height of 6 as passed.
            Assert.Equal(250000, slider.ValueAt(100));
            Assert.Equal(new[] { new Rectangle(100, 0, 100, 6) }, slider.ClipRects(400, 6));
        }

        [Fact]
        public void TargetLanguageListLeavesOutTheSourceAndReportsOnlyUserChoices()
        {
            var langs = new Weldania.Video.Subtitles.WinFormUI.Controls.UCLangs { Lang = "EN" };
            var chosen = new List<string>();
            langs.OnChanged += (s, e) => chosen.Add(s.Lang);

            // Reload("CN") leaves the source language out of the list, and filling it raises no
            // OnChanged; only selecting an item afterwards reports a choice, and clearing the
            // selection with -1 reports none.
            langs.Reload("CN");
            Assert.Equal(new[] { "EN" }, langs.Items.Cast<Weldania.Video.Subtitles.WinFormUI.LangItem>().Select(i => i.Key));
            Assert.Empty(chosen);
            langs.SelectedIndex = -1;
            langs.SelectedIndex = 0;

            Assert.Equal(new[] { "EN" }, chosen);
        }

        [Fact]
        public void PreviewDrawsTheSubtitleOverTheFrameButNotIntoSnap()
        {
            var player = new UCVideoPlayer { Size = new Size(480, 320) };
            using (var frame = new Bitmap(480, 320))
            {
                using (var g = Graphics.FromImage(frame)) g.Clear(Color.Black);
                // A copy is assigned because the frame bitmap is disposed when the using block
                // ends.
                player.Image = new Bitmap(frame);
            }
            player.SubRender.IsEnabled = true;
            player.SubRender.Subtitle = new SubtitleInfo { TextRaw = "WWWW" };
            player.SubRender.SubStyle = new SubtitleStyle();

            using (var shown = new Bitmap(480, 320))
            using (var snap = player.Snap())
            {
                // DrawToBitmap captures the control with the white subtitle drawn over the black
                // frame, while Snap returns only the frame, so it has no bright pixels.
                player.DrawToBitmap(shown, new Rectangle(0, 0, 480, 320));
                Assert.True(BrightPixels(shown) > 0);
                Assert.Equal(0, BrightPixels(snap));
            }
        }

        /// <summary>
        /// Counts pixels whose red channel is above 200; on the black test frame only drawn
        /// subtitle text can pass.
        /// </summary>
        static int BrightPixels(Bitmap bmp)
        {
            int n = 0;
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    if (bmp.GetPixel(x, y).R > 200) n++;
            return n;
        }
    }
}
