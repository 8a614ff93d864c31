/*
 * Checks the player's live subtitle task and a few player pieces around it. The two live tests
 * build a 9 s clip with espeak-ng and ffmpeg, start an AutoSubSpeechRecogTaskByFFmpeg on it, and
 * poll the VideoData until subtitles appear, then compare their times with where the speech was
 * placed. The Detector subclass pushes loudness buckets straight into DetectSubs, so the pause and
 * split rules are checked with exact numbers and no audio. Other tests paint UCComboSurface while
 * a second thread swaps its image, and round-trip a video's subtitles through AutoSubSession by
 * its id. Static engine settings changed by the first live test are restored in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    /// <summary>
    /// The player's live subtitles (UCComboPlayer.RunAutoSubTask's tasks) on a generated clip, with
    /// recognition by the default engine and translation through the stand-in service.
    /// </summary>
    public class PlayerTests : IClassFixture<StandInServiceFixture>
    {
        /// <summary>
        /// 9 s of video whose sound is one spoken sentence from 1.5 s and another from 5.0 s.
        /// </summary>
        static string MakeClip()
        {
            // Each call gets its own folder, so tests running at the same time never overwrite
            // each other's wav or mp4 files.
            string dir = Path.Combine(Path.GetTempPath(), "weldania-player-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Run("espeak-ng", "-w \"" + Path.Combine(dir, "s1.wav") + "\" \"one two three four five\"");
            Run("espeak-ng", "-w \"" + Path.Combine(dir, "s2.wav") + "\" \"thank you very much\"");
            string clip = Path.Combine(dir, "clip.mp4");
            // adelay=1500 puts the first sentence at 1.5 s, and apad whole_dur=5 pads that stream
            // to 5 s, so the second sentence starts at 5.0 s after concat. whole_dur=4 brings the
            // sound to 9 s. The test pattern input has no end, so -t 9 bounds the output.
            Run("ffmpeg", "-v error -y -i \"" + Path.Combine(dir, "s1.wav") + "\" -i \"" + Path.Combine(dir, "s2.wav") + "\" -f lavfi -i testsrc=size=320x240:rate=25"
                + " -filter_complex \"[0]aresample=16000,adelay=1500,apad=whole_dur=5[a];[1]aresample=16000,apad=whole_dur=4[b];[a][b]concat=n=2:v=0:a=1[o]\""
                + " -map 2:v -map [o] -t 9 -c:v libx264 -pix_fmt yuv420p -c:a aac \"" + clip + "\"");
            return clip;
        }

        static void Run(string program, string args)
        {
            // The tool is started directly and waited for, and any non-zero exit code fails the
            // test before the clip is used.
            using (var p = Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false }))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        static void WaitFor(Func<bool> done, int seconds)
        {
            // Checks every 100 ms for at most seconds × 10 tries: 90 gives up to 900 checks. It
            // returns quietly on timeout, so the asserts that follow report what is missing.
            for (int i = 0; i < seconds * 10 && !done(); i++) Thread.Sleep(100);
        }

        [Fact]
        public void LiveSubtitles_OfAClip_AreDetectedRecognisedAndTranslatedAtTheSpeechTimes()
        {
            // The engines and the double-engine flag are static, so they are saved here and put
            // back in finally for the tests that run later.
            string engine = AccountSession.SpeechRecogEngine, translator = AccountSession.TranslateEngine;
            bool doubleEngine = Setting.IsDoubleEngineEnabledInPlayerVersion;
            AccountSession.SpeechRecogEngine = "XF";
            AccountSession.TranslateEngine = "ZY";
            // The second engine (Baidu) needs a token from an https endpoint, which nothing here answers.
            Setting.IsDoubleEngineEnabledInPlayerVersion = false;
            var task = new AutoSubSpeechRecogTaskByFFmpeg(MakeClip(), "EN", "CN", false);
            try
            {
                var video = new VideoData { VideoId = "clip", LangFrom = "EN", LangTo = "CN" };
                int updates = 0;
                task.OnUpdate = () => updates++;
                // Start at 0 s already yields timed subtitles, as the seek test shows. StartRecog
                // then adds the recognised and translated text to them.
                task.Start(video, 0);
                task.StartRecog();
                // Done only when both sentences are found and both carry Chinese text, with up to
                // 90 s allowed.
                WaitFor(() => video.Subtitles != null && video.Subtitles.Count == 2 && video.Subtitles.All(s => s.GetText("CN").Length > 0), 90);

                var subs = video.Subtitles.OrderBy(s => s.Start).ToList();
                Assert.Equal(2, subs.Count);
                // A window of 0.2 s either side of the 1.5 s and 5.0 s where MakeClip placed the
                // speech.
                Assert.InRange(subs[0].Start, 1.3, 1.7);
                Assert.InRange(subs[1].Start, 4.8, 5.2);
                // The first line must last at least half a second and end before the second
                // sentence begins.
                Assert.InRange(subs[0].End, subs[0].Start + 0.5, 4.8);
                foreach (var sub in subs)
                {
                    Assert.NotEqual("", sub.GetText("EN"));
                    // The Chinese text must differ from the English, so an unchanged copy does not
                    // count as a translation.
                    Assert.NotEqual(sub.GetText("EN"), sub.GetText("CN"));
                }
                // The handler was set before Start, so every OnUpdate of the run is counted here.
                Assert.True(updates >= 4);
            }
            finally
            {
                // Stop runs even when an assert fails, so the task's threads do not outlive the
                // test.
                task.Stop();
                AccountSession.SpeechRecogEngine = engine;
                AccountSession.TranslateEngine = translator;
                Setting.IsDoubleEngineEnabledInPlayerVersion = doubleEngine;
            }
        }

        [Fact]
        public void LiveSubtitles_StartedAtASeek_CoverOnlyTheSpeechAfterIt_InVideoTime()
        {
            var task = new AutoSubSpeechRecogTaskByFFmpeg(MakeClip(), "EN", "CN", false);
            try
            {
                var video = new VideoData { VideoId = "clip", LangFrom = "EN", LangTo = "CN" };
                // Starting at 4 s skips the first sentence, at 1.5 s. The second must still be
                // timed near 5.0 s of video time, not 1.0 s after the seek.
                task.Start(video, 4);
                WaitFor(() => video.Subtitles != null && video.Subtitles.Count > 0, 20);
                // The extra second gives a late, unwanted subtitle time to appear before
                // Assert.Single checks the count.
                Thread.Sleep(1000);

                var sub = Assert.Single(video.Subtitles);
                Assert.InRange(sub.Start, 4.8, 5.2);
                Assert.InRange(sub.End, 5.6, 7.0);
                // The detect loop ends with the audio instead of spinning until Stop.
                Assert.True(Ui.Get<Thread>(task, "_detectThread").Join(5000));
            }
            finally
            {
                task.Stop();
            }
        }

        /// <summary>
        /// BaseAutoSubSpeechRecogTask's detection fed 100 ms loudness buckets directly.
        /// </summary>
        class Detector : BaseAutoSubSpeechRecogTask
        {
            /// <summary>
            /// DetectSubs adds what it finds to _videoData, so that is set before any Detect call.
            /// </summary>
            public Detector() : base("", "EN", "CN")
            {
                _videoData = new VideoData();
            }

            public List<SubtitleData> Detect(IEnumerable<double> buckets)
            {
                // Each value stands for 100 ms. They go into the same list the task's audio reader
                // fills, and detection then runs over all of it.
                _audioData.AddRange(buckets);
                DetectSubs(false);
                // When nothing is detected Subtitles can be null, so it becomes an empty list the
                // asserts can count.
                return _videoData.Subtitles ?? new List<SubtitleData>();
            }
        }

        static IEnumerable<double> Buckets(int count, double level)
        {
            return Enumerable.Repeat(level, count);
        }

        [Fact]
        public void Surface_PaintsWhileFramesArriveOnAnotherThread()
        {
            // The player's thread sets each frame and disposes the one before.
            using (var surface = new UCComboSurface { Width = 320, Height = 240, HideIndexPage = true })
            using (var target = new Bitmap(320, 240))
            using (var g = Graphics.FromImage(target))
            {
                bool done = false;
                // The feeder sets a new 4×3 bitmap in a tight loop. Volatile.Read makes sure the
                // loop sees the test thread's write that stops it.
                var feeder = new Thread(() => { while (!Volatile.Read(ref done)) surface.Image = new Bitmap(4, 3); });
                feeder.Start();
                try
                {
                    // 2000 paints race the feeder. The test passes if none of them throws.
                    for (int i = 0; i < 2000; i++)
                        Ui.Call(surface, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 320, 240)));
                }
                finally
                {
                    // The flag is set in finally, so the feeder always stops and Join cannot hang.
                    Volatile.Write(ref done, true);
                    feeder.Join();
                }
            }
        }

        [Fact]
        public void DetectSubs_APauseEndsAShortStretchOnlyWhenLongerThanTheSplitSpan()
        {
            // SplitTimeSpanMS 300: a stretch under 1 s needs more than 3 quiet buckets to end.
            var kept = new Detector().Detect(Buckets(5, 0.01).Concat(Buckets(3, 0)).Concat(Buckets(5, 0.01)).Concat(Buckets(20, 0)));
            // In split, 4 quiet buckets (400 ms) pass the span. The first line ends at 0.5 s and
            // the second starts at 0.9 s, after 0.5 s plus 0.4 s of quiet.
            var split = new Detector().Detect(Buckets(5, 0.01).Concat(Buckets(4, 0)).Concat(Buckets(5, 0.01)).Concat(Buckets(20, 0)));

            var one = Assert.Single(kept);
            Assert.Equal(0, one.Start, 3);
            Assert.Equal(1.3, one.End, 3);
            Assert.Equal(2, split.Count);
            Assert.Equal(0.5, split[0].End, 3);
            Assert.Equal(0.9, split[1].Start, 3);
        }

        [Fact]
        public void DetectSubs_AStretchPastTheMaximum_IsSplitOnlyAtALouderBucket()
        {
            // Barely above the 0.0025 threshold for 7 s, with one loud bucket at 6.0 s.
            var buckets = Buckets(70, 0.0026).ToArray();
            // Bucket 60 covers 6.0–6.1 s. The split falls there, and that bucket belongs to both
            // halves: the first ends at 6.1 s and the second starts at 6.0 s.
            buckets[60] = 0.01;
            // Two seconds of silence after the 70 buckets let the last stretch end at 7.0 s.
            var subs = new Detector().Detect(buckets.Concat(Buckets(20, 0)));

            Assert.Equal(2, subs.Count);
            Assert.Equal(0, subs[0].Start, 3);
            Assert.Equal(6.1, subs[0].End, 3);
            Assert.Equal(6.0, subs[1].Start, 3);
            Assert.Equal(7.0, subs[1].End, 3);
        }

        [Fact]
        public void AutoSubSession_UploadedSubtitles_AreFetchedByTheVideoId()
        {
            // A fresh id means nothing stored by an earlier run makes the first Get return a
            // video.
            var video = new VideoData { VideoId = "url" + Guid.NewGuid().ToString("N"), LangFrom = "EN", LangTo = "CN" };
            var sub = new SubtitleData { Start = 1.5, End = 3.0 };
            sub.Add(new SubtitleContentData { Key = "EN", Value = "thank you" });
            sub.Add(new SubtitleContentData { Key = "CN", Value = "谢谢" });
            video.Add(sub);

            // A session is created only when none is set, so one left by another test stays in
            // place.
            if (AccountSession.Instance == null) AccountSession.Instance = new AccountSession();
            Assert.Null(AutoSubSession.Instance.Get(video.VideoId));
            Assert.True(AutoSubSession.Instance.Add(video));
            var back = AutoSubSession.Instance.Get(video.VideoId);

            Assert.Equal(video.VideoId, back.VideoId);
            // Asking for two languages returns both texts joined by CRLF, in the order given.
            Assert.Equal("thank you\r\n谢谢", Assert.Single(back.Subtitles).GetText("EN", "CN"));
        }
    }
}
