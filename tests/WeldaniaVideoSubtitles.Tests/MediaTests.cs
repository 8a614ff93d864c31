/*
 * Tests for the media jobs, all run against one clip that ffmpeg builds once under the temp
 * folder. Run starts ffmpeg or ffprobe and fails the test on a non-zero exit code. InTempFolder
 * points the process working folder at the same temp folder and then puts it back. The tests check
 * decoding, mp3 compression, timeline and waveform generation, the spectrum cache, silence
 * detection on plain PCM, and VLC playback.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Weldania.Media.IO;
using Weldania.Video.Subtitles;
using Weldania.Video.Subtitles.WinFormUI;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    /// <summary>
    /// Media jobs on an 8 s clip made by ffmpeg: a red picture at 25 fps and a stereo 44.1 kHz tone
    /// sounding at 1-2 s, 3.5-4.5 s and 6-7 s.
    /// </summary>
    public class MediaTests
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "weldania-media-tests");
        /// <summary>
        /// Lazy runs ffmpeg only on the first read of Value, and every later test reuses that file.
        /// The default Lazy mode lets only one thread build it.
        /// </summary>
        private static readonly Lazy<string> ClipPath = new Lazy<string>(() =>
        {
            Directory.CreateDirectory(Dir);
            var path = Path.Combine(Dir, "clip.mp4");
            // Each between() is 1 inside its closed interval, so the sum is nonzero only during a
            // burst; there the signal is a 440 Hz sine at half of full scale.
            var tone = "if(between(t,1,2)+between(t,3.5,4.5)+between(t,6,7),0.5*sin(2*PI*440*t),0)";
            // The two copies of the expression joined by "|" make the left and right channels;
            // both inputs last 8 s.
            Run("ffmpeg", "-v error -y -f lavfi -i \"aevalsrc='" + tone + "|" + tone + "':s=44100:d=8\" "
                + "-f lavfi -i color=c=red:s=320x240:r=25:d=8 -c:v mpeg4 -c:a aac -shortest \"" + path + "\"");
            return path;
        });

        private static string Run(string program, string args)
        {
            var psi = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                // Stdout is read to the end before WaitForExit, so a full pipe cannot block the
                // child while the test waits for it to exit.
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        /// <summary>
        /// The jobs write tmp.pcm and data/spectrum under the working folder.
        /// </summary>
        private static void InTempFolder(Action action)
        {
            var old = Environment.CurrentDirectory;
            // The working folder belongs to the whole process, and the finally block restores it
            // even when an assertion throws.
            Environment.CurrentDirectory = Dir;
            try { action(); }
            finally { Environment.CurrentDirectory = old; }
        }

        [Fact]
        public unsafe void Clip_OpensWithDurationFrameRatePictureAndPcm()
        {
            using (var media = new MediaFile(ClipPath.Value))
            {
                Assert.Equal(8, media.Duration.TotalSeconds, 1);
                Assert.Equal(25, CommonClassHelper.GetFrameRate(media, 15));
                // Asking for 160x120 from a 320x240 source lets the Width check confirm that the
                // frame was scaled.
                var frame = media.VideoStream.NextFrame(160, 120);
                Assert.Equal(160, frame.Width);
                Assert.True(frame.Start[0].Red > 200 && frame.Start[0].Blue < 60);

                var audio = media.AudioStream;
                Assert.Equal(16, audio.SampleSize);
                var buffer = new AudioBuffer(1920000);
                long bytes = 0;
                double loud = 0;
                try
                {
                    // The loop ends only when ReadAudioFrame throws EndOfStreamException, and the
                    // last read is expected to leave the buffer empty.
                    while (true)
                    {
                        audio.ReadAudioFrame(buffer);
                        var samples = (short*)buffer.Data;
                        // Only the first sample of each frame is checked, and only between 1.2 and
                        // 1.8 s of decoded audio, which lies inside the first burst. At 44100 Hz,
                        // stereo and 2 bytes a sample, that is 176400 bytes a second, so the
                        // window runs from 211680 to 317520 bytes.
                        if (bytes > audio.UncompressedBytesPerSecond * 1.2 && bytes < audio.UncompressedBytesPerSecond * 1.8)
                            loud = Math.Max(loud, Math.Abs((int)samples[0]));
                        bytes += buffer.Length;
                    }
                }
                catch (EndOfStreamException) { }
                Assert.Equal(0, buffer.Length);
                // Decoded bytes divided by the byte rate should give 8 seconds, to one decimal
                // place.
                Assert.Equal(8, (double)bytes / audio.UncompressedBytesPerSecond, 1);
                Assert.True(loud > 5000);
            }
        }

        [Fact]
        public void Mp3_FromPcm_IsReadBackByFfprobe()
        {
            // This is 3 s of mono 16-bit audio at 16 kHz: 16000 × 2 × 3 = 96000 bytes.
            var pcm = new byte[16000 * 2 * 3];
            for (int i = 0; i < pcm.Length / 2; i++)
            {
                var v = (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 16000.0));
                // Little-endian order: low byte first, then high byte.
                pcm[2 * i] = (byte)v;
                pcm[2 * i + 1] = (byte)(v >> 8);
            }
            Directory.CreateDirectory(Dir);
            var path = Path.Combine(Dir, "speech.mp3");
            File.WriteAllBytes(path, PCMHelper.CompressToMp3(pcm));

            var info = Run("ffprobe", "-v error -of flat -show_entries format=duration:stream=codec_name,sample_rate \"" + path + "\"");
            Assert.Contains("codec_name=\"mp3\"", info);
            Assert.Contains("sample_rate=\"16000\"", info);
            // In ffprobe's flat output the line reads format.duration="…", so the text between the
            // first pair of quotes is the number. The range leaves room above 3 s.
            var duration = double.Parse(info.Split('\n').First(l => l.StartsWith("format.duration")).Split('"')[1], Inv);
            Assert.InRange(duration, 3.0, 3.2);
        }

        [Fact]
        public void TimelineFromAudio_GivesOneSubtitlePerToneBurst()
        {
            InTempFolder(() =>
            {
                using (var media = new MediaFile(ClipPath.Value))
                {
                    var subtitles = WorkspaceHelper.AutoGenerateTimeline(media, AutoTimelineMode.Audio, p => { }, new Stop(), new AudioSegmentSetting());
                    // The expected starts are 1.0, 3.3 and 6.0, so only the middle burst starts
                    // 0.2 s early. Each end falls 0.3 s after its burst.
                    Assert.Equal(new[] { 1.0, 3.3, 6.0 }, subtitles.Select(s => Math.Round(s.Start, 1)));
                    Assert.Equal(new[] { 2.3, 4.8, 7.3 }, subtitles.Select(s => Math.Round(s.End, 1)));
                }
            });
        }

        [Fact]
        public void Waveform_ShowsTheBursts()
        {
            InTempFolder(() =>
            {
                using (var media = new MediaFile(ClipPath.Value))
                {
                    // At 100 points a second, 8 s gives about 800 points.
                    var wave = VideoHelper.PrepareSoundData(media, "media-test", string.Empty);
                    // 100 points a second, the rate UCSoundDisplay draws by.
                    Assert.InRange(wave.Length, 800, 900);
                    // Points 105 to 194 cover 1.05 to 1.95 s, inside the first burst.
                    Assert.True(wave.Skip(105).Take(90).All(v => v > 200));
                    // Points 220 to 319 cover 2.2 to 3.2 s, the silence after the first burst and
                    // its 0.3 s tail.
                    Assert.True(wave.Skip(220).Take(100).All(v => v == 0));
                    // The spectrum saved under the "media-test" key must load back equal to the
                    // array returned.
                    Assert.Equal(wave, VideoHelper.TryLoadSoundSpectrum("media-test"));
                }
            });
        }

        [Fact]
        public void PrepareVideo_CachesTheSpectrumThenCloses()
        {
            InTempFolder(() =>
            {
                var hash = CommonHelper.CalcFileHash(ClipPath.Value);
                // Deleting the cached spectrum makes the form compute it again rather than load
                // it.
                File.Delete(AccountSession.GetSpectrumFilePath(hash));
                using (var media = new MediaFile(ClipPath.Value))
                using (var form = new FrmPrepareVideo { MediaFile = media, VideoPath = ClipPath.Value, VideoTitle = "clip" })
                {
                    // ShowDialog blocks, so the test goes on only after the form closes by itself.
                    form.ShowDialog();
                    Assert.NotNull(VideoHelper.TryLoadSoundSpectrum(hash));
                }
            });
        }

        /// <summary>
        /// 16 kHz PCM with a 440 Hz tone of the given amplitude over each (from, to, amplitude).
        /// </summary>
        private static string Detect(double seconds, double splitMS, params double[] bursts)
        {
            Directory.CreateDirectory(Dir);
            var path = Path.Combine(Dir, "detect.pcm");
            // Samples never written stay zero, which is silence.
            var data = new byte[(int)(seconds * 16000) * 2];
            // The bursts come as triples of start second, end second and amplitude.
            for (int k = 0; k < bursts.Length; k += 3)
            {
                for (int i = (int)(bursts[k] * 16000); i < (int)(bursts[k + 1] * 16000); i++)
                {
                    var v = (short)(bursts[k + 2] * Math.Sin(2 * Math.PI * 440 * i / 16000.0));
                    data[2 * i] = (byte)v;
                    data[2 * i + 1] = (byte)(v >> 8);
                }
            }
            File.WriteAllBytes(path, data);
            using (var pcm = new PcmFile(path, 16000))
            {
                var segments = pcm.Detect(null, new Stop(), 0.0025, splitMS, 200, 500);
                // Each segment prints as start-end with one decimal, and segments are separated by
                // spaces.
                return string.Join(" ", segments.Select(s => s.StartSeconds.ToString("0.0", Inv) + "-" + s.EndSeconds.ToString("0.0", Inv)));
            }
        }

        [Fact]
        public void Detection_SplitsOnlyAtGapsOfTheSplitLength()
        {
            // The gap from 4.5 to 4.9 s is 400 ms. With a split of 500 the two bursts merge into
            // one segment, 1.0 to 8.4 + 0.3 = 8.7.
            Assert.Equal("1.0-8.7", Detect(10, 500, 1, 4.5, 3000, 4.9, 8.4, 3000));
            // With a split of 300 the same 400 ms gap splits them. The first segment ends at 4.7,
            // and the second starts exactly at 4.9.
            Assert.Equal("1.0-4.7 4.9-8.7", Detect(10, 300, 1, 4.5, 3000, 4.9, 8.4, 3000));
        }

        [Fact]
        public void Detection_ExtendsInnerHeadsAndAllTails()
        {
            // The middle burst's start moves from 4 to 3.8; the first and last keep their starts.
            // Each end moves 0.3 s later.
            Assert.Equal("1.0-2.3 3.8-5.3 7.0-8.3", Detect(10, 500, 1, 2, 3000, 4, 5, 3000, 7, 8, 3000));
        }

        [Fact]
        public void Detection_CutsSegmentsOverTenSecondsAtTheQuietestWindow()
        {
            // The tone at 800 from 8.8 to 9.2 s is the quietest stretch of a 15 s run of sound,
            // and the expected cut falls inside it.
            Assert.Equal("1.0-8.8 8.9-16.3", Detect(18, 500, 1, 8.8, 3000, 8.8, 9.2, 800, 9.2, 16, 3000));
        }

        [Fact]
        public void VlcPlayer_PlaysPausesSeeksAndSetsVolume()
        {
            // The plugin folder is looked up under the current working folder.
            var player = new VlcPlayer(Environment.CurrentDirectory + @"\plugins\");
            int frames = 0;
            // The frame counter is raised with Interlocked, so counting stays correct if the
            // callback runs on another thread.
            player.PlayFile(ClipPath.Value, bmp => Interlocked.Increment(ref frames), 160, 120);
            try
            {
                Assert.Equal(8, player.Duration(), 1);
                // Polls for up to 300 × 100 ms = 30 s until at least 10 frames and 0.3 s of play
                // have passed.
                for (int i = 0; i < 300 && (frames < 10 || player.GetPlayTime() < 0.3); i++) Thread.Sleep(100);
                Assert.True(frames >= 10);
                Assert.True(player.GetPlayTime() >= 0.3);

                player.Pause();
                for (int i = 0; i < 300 && player.GetState() != VlcPlayerState.Paused; i++) Thread.Sleep(100);
                Assert.Equal(VlcPlayerState.Paused, player.GetState());
                // Paused, the position stays where it is.
                double pausedAt = player.GetPlayTime();
                Thread.Sleep(500);
                // While paused, the position must not move at all, so the values are compared
                // exactly.
                Assert.Equal(pausedAt, player.GetPlayTime());

                player.SetVolume(40);
                Assert.Equal(40, player.GetVolume());

                Thread.Sleep(500);
                player.Play();
                // Polls every 10 ms, for at most 3 s, so the position is read soon after playback
                // resumes.
                for (int i = 0; i < 300 && player.GetState() != VlcPlayerState.Playing; i++) Thread.Sleep(10);
                // It resumes where it was paused.
                Assert.True(player.GetPlayTime() < pausedAt + 0.4);
                // Seeking to 6.5 s leaves 1.5 s, after which the state should reach Ended.
                player.SetPlayTime(6.5);
                for (int i = 0; i < 300 && player.GetState() != VlcPlayerState.Ended; i++) Thread.Sleep(100);
                Assert.Equal(VlcPlayerState.Ended, player.GetState());
            }
            finally
            {
                // Stop runs in finally, so playback ends even when an assertion fails.
                player.Stop();
            }
        }
    }
}
