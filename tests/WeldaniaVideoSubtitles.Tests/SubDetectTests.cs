/*
 * Checks SubWindowDetector on drawn frames. Frame draws a row of white strokes at a chosen place,
 * and Sequence repeats such frames. Run feeds the frames with their indexes and records each
 * OnDetected call as first frame, frame count, and first and last non-zero mask row.
 */
using System.Collections.Generic;
using Weldania.Image;
using Weldania.Video.Analysis.SubDetect;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    public class SubDetectTests
    {
        const int W = 320, H = 240;

        // 20 white strokes, 2 px wide and 12 rows high, from column barX on row barY; -1 gives a black frame.
        static ImageRgb24 Frame(int barX, int barY)
        {
            var img = new ImageRgb24(W, H);
            // barY of -1 skips drawing. Otherwise 20 strokes at an 8 px pitch span 154 px from
            // barX.
            for (int i = 0; barY >= 0 && i < 20; i++)
                img.Fill(barX + i * 8, barY, 2, 12, new Rgb24(255, 255, 255));
            return img;
        }

        // Feeds the frames in order and returns each reported run as (first index, count, first and last mask row).
        static List<int[]> Run(params ImageRgb24[] frames)
        {
            var runs = new List<int[]>();
            var detector = new SubWindowDetector();
            detector.OnDetected = (frame, count) =>
            {
                int first = -1, last = -1;
                for (int y = 0; y < frame.Mask.Height; y++)
                    for (int x = 0; x < frame.Mask.Width; x++)
                        if (frame.Mask[y, x] != 0) { if (first < 0) first = y; last = y; }
                // The mask rows are read inside the callback because each SubFrame is disposed
                // right after Handle.
                runs.Add(new[] { frame.Index, count, first, last });
            };
            for (int i = 0; i < frames.Length; i++)
                using (var f = new SubFrame { Image = frames[i], Index = i })
                    detector.Handle(f);
            return runs;
        }

        static ImageRgb24[] Sequence(params int[][] parts)
        {
            var list = new List<ImageRgb24>();
            foreach (var p in parts)
                for (int i = 0; i < p[0]; i++) list.Add(Frame(p[1], p[2]));
            return list.ToArray();
        }

        [Fact]
        public void CaptionInBottomBandIsReportedWithItsRowsAndLength()
        {
            var runs = Run(Sequence(new[] { 5, 0, -1 }, new[] { 10, 64, 200 }, new[] { 1, 0, -1 }));

            float startRatio = 0.7f;
            // 0.7 × 240 gives 168, so caption rows 200–211 appear as mask rows 32–43. The run
            // starts at frame 5 and lasts 10 frames.
            int top = (int)(startRatio * H);
            Assert.Single(runs);
            Assert.Equal(new[] { 5, 10, 200 - top, 211 - top }, runs[0]);
        }

        [Fact]
        public void ChangedCaptionStartsANewRun()
        {
            // Moving the strokes 4 px at frame 10 ends the first run and starts a second run of 10
            // frames.
            var runs = Run(Sequence(new[] { 10, 64, 200 }, new[] { 10, 68, 200 }, new[] { 1, 0, -1 }));

            Assert.Equal(2, runs.Count);
            Assert.Equal(new[] { 0, 10 }, new[] { runs[0][0], runs[0][1] });
            Assert.Equal(new[] { 10, 10 }, new[] { runs[1][0], runs[1][1] });
        }

        [Fact]
        public void CaptionAboveTheBandIsIgnored()
        {
            // Row 40 lies above row 168, where the band starts, so nothing is reported.
            Assert.Empty(Run(Sequence(new[] { 10, 64, 40 }, new[] { 1, 0, -1 })));
        }
    }
}
