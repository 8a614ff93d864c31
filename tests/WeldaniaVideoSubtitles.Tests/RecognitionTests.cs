/*
 * Runs the workspace's automatic jobs on one clip built once through ClipPath. The jobs are
 * picture and sound timelines, speech and picture recognition, translation, the all-in-one and
 * sensitive-word forms, stopping, and audio hash features. OnClip sets the static AccountSession
 * state and the current directory for each job and restores them afterwards, so every test sees
 * the same settings whatever ran before. Run starts tools in Dir, which is why the ffmpeg command
 * lines name their files without a folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Weldania.Media.IO;
using Weldania.Utils;
using Weldania.Video.Subtitles;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using Weldania.Video.Subtitles.WinFormUI.Tasks;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    /// <summary>
    /// The automatic jobs on a 7.5 s clip made here: espeak-ng says "one two three four five" at
    /// 1.0-3.2 s and "hello world" at 4.4-5.9 s; ffmpeg burns in "HELLO WORLD" (1-3 s) and
    /// "DROP THE GUN" (3.5-5 s) at the bottom and "THE END" (5.5-7 s) in the middle. Speech goes
    /// to the SDK stand-ins (stubs/msc, stubs/usc) or the stand-in service, both pocketsphinx;
    /// pictures and translations to the stand-in service.
    /// </summary>
    public class RecognitionTests : IClassFixture<StandInServiceFixture>
    {
        /// <summary>
        /// One fixed folder shared by every test in the process. The clip, the wav and pcm files,
        /// and the jobs' temporary files all land here.
        /// </summary>
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "weldania-recognition-tests");
        /// <summary>
        /// Any of these words counts as heard in the speech tests.
        /// </summary>
        private static readonly string[] Spoken = { "one", "two", "three", "four", "five", "hello", "world" };
        /// <summary>
        /// Lazy makes the clip once per process, on first use, even when several tests ask for it
        /// at the same time.
        /// </summary>
        internal static readonly Lazy<string> ClipPath = new Lazy<string>(() =>
        {
            Directory.CreateDirectory(Dir);
            string path = Path.Combine(Dir, "clip.mp4"), font = "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf";
            Run("espeak-ng", "-v en-us+m3 -s 130 -w \"" + Path.Combine(Dir, "u1.wav") + "\" \"one two three four five\"");
            Run("espeak-ng", "-v en-us+m3 -s 130 -w \"" + Path.Combine(Dir, "u2.wav") + "\" \"hello world\"");
            // The second utterance is also saved as raw 16 kHz mono 16-bit PCM, the bytes the
            // speech-server test sends as they are.
            Run("ffmpeg", "-v error -y -i u2.wav -ar 16000 -ac 1 -f s16le u2.pcm");
            // Builds one drawtext filter. x centres the text, and enable shows it only while t is
            // between the two times passed in "from", e.g. "1,3".
            Func<string, string, string, string> caption = (text, y, from) => "drawtext=fontfile=" + font + ":text='" + text
                + "':fontcolor=white:fontsize=32:x=(w-tw)/2:y=" + y + ":enable='between(t," + from + ")'";
            // The sound is 1 s of silence, the counting sentence, 1.2 s of silence, "hello world",
            // then 2 s of silence, so counting starts at 1.0 s. The two captions at h*0.85 sit at
            // the bottom, THE END is centred, and -t 7.5 bounds the output.
            Run("ffmpeg", "-v error -y -f lavfi -i anullsrc=r=22050:cl=mono -i u1.wav -i u2.wav -f lavfi -i color=c=0x202020:s=640x360:r=25:d=7.5 "
                + "-filter_complex \"[0]atrim=0:1[s0];[0]atrim=0:1.2[s1];[0]atrim=0:2[s2];[s0][1][s1][2][s2]concat=n=5:v=0:a=1,aresample=16000[a];[3]"
                + caption("HELLO WORLD", "h*0.85", "1,3") + "," + caption("DROP THE GUN", "h*0.85", "3.5,5") + "," + caption("THE END", "(h-th)/2", "5.5,7")
                + "[v]\" -map [v] -map [a] -c:v mpeg4 -q:v 3 -c:a aac -ac 1 -t 7.5 clip.mp4");
            return path;
        });

        private static void Run(string program, string args)
        {
            // The working directory is Dir, so relative names such as u2.wav and clip.mp4 resolve
            // there.
            var psi = new ProcessStartInfo(program, args) { UseShellExecute = false, WorkingDirectory = Dir };
            using (var p = Process.Start(psi))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        /// <summary>
        /// Runs a job on the clip as the program does with it open: English to Chinese, the
        /// engines given, the working folder holding the jobs' temporary files.
        /// </summary>
        private static void OnClip(bool hardSub, string speechEngine, string translateEngine, Action<MediaFile> job)
        {
            // The four values the job changes are saved, so finally can restore them in the same
            // order.
            var old = new object[] { AccountSession.Instance, AccountSession.SpeechRecogEngine, AccountSession.TranslateEngine, Environment.CurrentDirectory };
            try
            {
                AccountSession.Instance = new AccountSession { Video = new VideoData { LangFrom = "EN", LangTo = "CN", HasHardSub = hardSub } };
                AccountSession.SpeechRecogEngine = speechEngine;
                AccountSession.TranslateEngine = translateEngine;
                // Building the clip on first use happens inside try, so the settings are restored
                // even if a tool fails.
                string clip = ClipPath.Value;
                Environment.CurrentDirectory = Dir;
                // The MediaFile is disposed as soon as the job returns, before the settings are
                // restored.
                using (var media = new MediaFile(clip))
                    job(media);
            }
            finally
            {
                AccountSession.Instance = (AccountSession)old[0];
                AccountSession.SpeechRecogEngine = (string)old[1];
                AccountSession.TranslateEngine = (string)old[2];
                Environment.CurrentDirectory = (string)old[3];
            }
        }

        private static string Times(IEnumerable<SubtitleInfo> list)
        {
            // One decimal per time, e.g. "1.0-3.0 3.5-5.0", so expected timelines compare as
            // strings.
            return string.Join(" ", list.Select(s => s.Start.ToString("0.0") + "-" + s.End.ToString("0.0")));
        }

        [Theory]
        [InlineData(AutoTimelineMode.Video, "1.0-3.0 3.5-5.0")]
        [InlineData(AutoTimelineMode.OnlyHeadAndTails, "5.5-7.0")]
        [InlineData(AutoTimelineMode.OnlyTail, "5.5-7.0")]
        public void TimelineFromPicture_FindsBottomCaptions_HeadAndTailTheMiddleOnes(AutoTimelineMode mode, string expected)
        {
            // Video mode times the two bottom captions. Both head-and-tail modes find only the
            // centred THE END.
            OnClip(true, "ZYZD", "ZYZD", media =>
                Assert.Equal(expected, Times(WorkspaceHelper.AutoGenerateTimeline(media, mode, p => { }, new Stop(), new AudioSegmentSetting()))));
        }

        [Theory]
        [InlineData("ZYZD")]
        [InlineData("YZS")]
        public void SpeechRecognition_FillsEachLineWithWordsHeard(string engine)
        {
            OnClip(false, engine, "ZYZD", media =>
            {
                var list = WorkspaceHelper.AutoGenerateTimeline(media, AutoTimelineMode.Audio, p => { }, new Stop(), new AudioSegmentSetting());
                // An engine that throws leaves its line unfinished, and the job waits until stopped.
                var stop = new Stop();
                // The timer sets stop after 60 s, so an engine that fails ends the job instead of
                // hanging the test. Disposing the timer after the call cancels it.
                using (new Timer(o => stop.On = true, null, 60000, Timeout.Infinite))
                    WorkspaceHelper.AutoRecogSubtitles(list, media, SubtitleRecogMode.Speech, Langs.ENG, p => { }, stop);
                // The two speech stretches must give exactly two lines.
                Assert.Equal(2, list.Count);
                // Each line must contain at least one of the spoken words, so an imperfect
                // transcription can still pass.
                Assert.All(list, s => Assert.Contains(s.TextRaw.Split(' '), Spoken.Contains));
                Assert.Contains("hello world", list[1].TextRaw);
            });
        }

        [Fact]
        public void SpeechRecognition_ThroughTheSpeechServer()
        {
            var subtitle = new SubtitleInfo { Start = 4.4, End = 5.9 };
            string reported = null;
            // The pcm bytes of "hello world" go in as they are, and the callback keeps the text
            // reported for the line.
            var action = new SpeechRecogAction { Data = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(ClipPath.Value), "u2.pcm")), Lang = "EN", Subtitle = subtitle,
                ResultFilter = CommonHelper.FilterText, OnSubDetected = (start, end, text) => reported = text };
            // Run happens inside OnClip, so it sees the ZD engine and the English-to-Chinese
            // session.
            OnClip(false, "ZD", "ZYZD", media => action.Run());
            Assert.Equal("hello world", subtitle.TextRaw);
            Assert.Equal("hello world", reported);
        }

        [Fact]
        public void PictureRecognition_ReadsTheCaptions()
        {
            OnClip(true, "ZYZD", "ZYZD", media =>
            {
                var list = WorkspaceHelper.AutoGenerateTimeline(media, AutoTimelineMode.Video, p => { }, new Stop(), new AudioSegmentSetting());
                WorkspaceHelper.AutoRecogSubtitles(list, media, SubtitleRecogMode.ImageBottom, Langs.ENG, p => { }, new Stop());
                Assert.Equal(new[] { "HELLO WORLD", "DROP THE GUN" }, list.Select(s => s.TextRaw));
            });
        }

        [Theory]
        [InlineData("YD")]
        [InlineData("ZY")]
        [InlineData("ZYZD")]
        public void Translation_FillsUntranslatedLinesThroughEachEngine(string engine)
        {
            // The three cases are untranslated text, empty text and a line that is already
            // translated.
            var list = new List<SubtitleInfo>
            {
                new SubtitleInfo { TextRaw = "hello world" },
                new SubtitleInfo { TextRaw = "" },
                new SubtitleInfo { TextRaw = "good", TextTranslated = "kept" },
            };
            OnClip(false, "ZYZD", engine, media => WorkspaceHelper.AutoTranslate(list, "EN", "CN", p => { }, new Stop()));
            // The empty line stays null and the existing translation is not overwritten.
            Assert.Equal(new[] { "你好 世界", null, "kept" }, list.Select(s => s.TextTranslated));
        }

        /// <summary>
        /// The subclass lets the test call RunWork directly on the form's data.
        /// </summary>
        private class AllInOne : FrmAutoAll
        {
            public void Work() { RunWork(); }
        }

        private class SensitiveCheck : FrmSensitivePartDetect
        {
            public void Work() { RunWork(); }
        }

        [Fact]
        public void AllInOne_TimesReadsAndTranslatesTheCaptions()
        {
            OnClip(true, "ZYZD", "ZYZD", media =>
            {
                using (var form = new AllInOne { Reader = media, LangFrom = "EN", LangTo = "CN" })
                {
                    form.Work();
                    Assert.Equal("1.0-3.0 3.5-5.0", Times(form.Subtitles));
                    // In the second line, THE comes through untranslated between the two
                    // translated words.
                    Assert.Equal(new[] { "你好 世界", "放下 THE 枪" }, form.Subtitles.Select(s => s.TextTranslated));
                }
            });
        }

        [Fact]
        public void SensitiveCheck_ListsTheLinesHoldingAListedWord()
        {
            OnClip(true, "ZYZD", "ZYZD", media =>
            {
                using (var form = new SensitiveCheck { Reader = media, LangFrom = "EN", LangTo = "CN" })
                {
                    // The word list is read from swords.txt beside the test assembly.
                    form.FilterWords = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(RecognitionTests).Assembly.Location), "swords.txt")).ToList();
                    form.Work();
                    // Only the line holding a listed word stays in Subtitles.
                    Assert.Equal(new[] { "DROP THE GUN" }, form.Subtitles.Select(s => s.TextRaw));
                }
            });
        }

        [Fact]
        public void Stop_EndsRecognitionBeforeAnyLineIsHeard()
        {
            OnClip(false, "ZYZD", "ZYZD", media =>
            {
                var list = new List<SubtitleInfo> { new SubtitleInfo { Start = 1, End = 3.3, TextRaw = "old" } };
                // Stop is already on, so recognition ends before any line is heard.
                var stop = new Stop { On = true };
                WorkspaceHelper.AutoRecogSubtitles(list, media, SubtitleRecogMode.Speech, Langs.ENG, p => { }, stop);
                // The line's old text is cleared even though nothing new was heard.
                Assert.Equal("", list[0].TextRaw);
            });
        }

        [Fact]
        public void AudioFeatures_CountZeroCrossingsPer25ms()
        {
            string path = Path.Combine(Dir, "clip.ahash");
            OnClip(false, "ZYZD", "ZYZD", media => VideoHelper.CalcAndSaveAudioHashFeatures(ClipPath.Value, path, 200));
            byte[] data = File.ReadAllBytes(path);
            // The file is read as 4-byte Int32 counts in the machine's byte order.
            var counts = Enumerable.Range(0, data.Length / 4).Select(i => BitConverter.ToInt32(data, i * 4)).ToArray();
            // 7.5 s at 25 ms per count gives 300. The range allows for how the decoder ends the
            // stream.
            Assert.InRange(counts.Length, 280, 302);
            // Counts 2–31 cover 50–800 ms, inside the leading silence, so every count there is
            // zero.
            Assert.True(counts.Skip(2).Take(30).All(c => c == 0));
            // Counts 50–79 cover 1.25–2.0 s, inside the counting sentence, and more than 20 of the
            // 30 must cross zero.
            Assert.True(counts.Skip(50).Take(30).Count(c => c > 0) > 20);
        }
    }
}
