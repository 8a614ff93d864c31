/*
 * Turns media files into subtitle timelines and fills them with text. Timing comes either from
 * audio energy, by writing a temporary PCM file and splitting it with PcmFile, or from subtitle
 * areas detected in video frames. Recognition and translation tasks then write into the same
 * SubtitleInfo objects. Long loops poll a shared Stop and report progress through callbacks. A
 * static lock serializes use of the single "tmp.pcm" working file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Weldania.Extractor;
using Weldania.Image;
using Weldania.Media.IO;
using Weldania.Utils;
using Weldania.Video.Analysis.SubDetect;
using Weldania.Video.Subtitles;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Language;
using Weldania.Video.Subtitles.WinFormUI.Tasks;

namespace Weldania.Video.Subtitles.WinFormUI
{
    class WorkspaceHelper
    {
        /// <summary>
        /// Held while "tmp.pcm" is written and then read, so two audio runs cannot overwrite each
        /// other's file in between.
        /// </summary>
        internal static object TmpPcmSyncRoot = new object();

        /// <summary>
        /// A missing file returns an empty string instead of throwing.
        /// </summary>
        internal static string Recog(string path, string lang)
        {
            if (!File.Exists(path))
                return string.Empty;

            return Recog(File.ReadAllBytes(path), lang);
        }

        /// <summary>
        /// Posts lang and the base64 of data as form fields to Setting.ZYOCRUrl and returns the
        /// response text decoded as UTF-8. An error recorded on the crawler is rethrown; null data
        /// returns an empty string.
        /// </summary>
        internal static string Recog(byte[] data, string lang)
        {
            if (data == null)
                return string.Empty;
            Crawler generator = new Crawler();
            Uri uri = new Uri(Setting.ZYOCRUrl);
            List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
            param.Add(new KeyValuePair<string, string>("lang", lang));
            param.Add(new KeyValuePair<string, string>("data", DataHelper.ConvertToBase64String(data)));
            string txt = generator.GetPostResponseString(uri, param, Encoding.UTF8);
            if (generator.Exception != null)
                throw generator.Exception;

            return txt;
        }

        /// <summary>
        /// Slices one PCM buffer per subtitle, taking 16000 samples per second at two bytes each.
        /// For example, Start 2.5 and End 3.0 give bytes 80000 to 96000. Ranges are clamped to the
        /// buffer; a subtitle whose range ends up empty keeps its previous Data.
        /// </summary>
        internal static void LoadPCMInto(List<SubtitleInfo> subtitles, byte[] pcmData)
        {
            foreach (SubtitleInfo subtitle in subtitles)
            {
                int fromPos = (int)(subtitle.Start * 16000d) * 2;
                int toPos = (int)(subtitle.End * 16000d) * 2;
                fromPos = Math.Min(fromPos, pcmData.Length);
                fromPos = Math.Max(fromPos, 0);
                toPos = Math.Min(toPos, pcmData.Length);
                toPos = Math.Max(toPos, 0);
                if (toPos > fromPos)
                {
                    byte[] data = new byte[toPos - fromPos];
                    // Each subtitle gets its own copy, not a view into pcmData.
                    Array.Copy(pcmData, fromPos, data, 0, data.Length);
                    subtitle.Data = data;
                }
            }
        }

        /// <summary>
        /// Audio mode uses the energy settings from audioSetting; every other mode needs a video
        /// stream and otherwise throws SubException. The result is sorted with SubtitleInfo's own
        /// ordering.
        /// </summary>
        internal static List<SubtitleInfo> AutoGenerateTimeline(MediaFile file, AutoTimelineMode mode,
            TAction<double> onProgress, Stop stop, AudioSegmentSetting audioSetting)
        {
            List<SubtitleInfo> result = null;
            if (mode == AutoTimelineMode.Audio)
            {
                result = WorkspaceHelper.AutoGenerateTimelineByAudio(file, onProgress, stop,
                     audioSetting.Threshold,
                     audioSetting.SplitTimeSpanMS,
                     audioSetting.HeadExtendMS,
                     audioSetting.TailExtendMS
                    );
            }
            else
            {
                if (file.VideoStream == null)
                    throw new SubException(SR.VideoChannelSubSR);
                result = WorkspaceHelper.AutoGenerateTimelineByVideo(file, mode, onProgress, stop);
            }
            if (result != null)
                result.Sort();

            return result;
        }

        /// <summary>
        /// Feeds decoded frames to a subtitle-window detector. Each detection reports a first frame
        /// index and a frame count, and the callback converts them to seconds.
        /// </summary>
        private static List<SubtitleInfo> AutoGenerateTimelineByVideo(MediaFile file, AutoTimelineMode mode, TAction<double> OnProgress, Stop stopCmd)
        {
            List<SubtitleInfo> list = new List<SubtitleInfo>();
            SubWindowDetector worker = new SubWindowDetector();
            worker.IsWhiteHD = true;
            worker.OnDetected = delegate (SubFrame frame, int count)
            {
                int frameStart = frame.Index;
                int frameEnd = frameStart + count - 1;
                // 视频时间戳实在是靠不住，不能用。比如24fps的视频帧率可能是15帧
                double frameRate = CommonClassHelper.GetFrameRate(file, 15);
                // Frame indices are converted with the rate from CommonClassHelper.GetFrameRate.
                // For example, at 25 fps, frame 250 with count 50 gives 10.0 to 11.96. A
                // single-frame detection gives end equal to start and is skipped.
                double oneStep = 1d / frameRate;
                double start = frameStart * oneStep;
                double end = frameEnd * oneStep;
                if (end > start)
                {
                    SubtitleInfo subtitle = new SubtitleInfo();
                    subtitle.Start = start;
                    subtitle.End = end;
                    subtitle.Id = AccountSession.CreateGuid();
                    list.Add(subtitle);
                }
            };

            VideoDecoder reader = file.VideoStream;
            int imgW = reader.Width;
            int imgH = reader.Height;
            // Frames 720 pixels wide or more are decoded at half size, for example 1920×1080 as
            // 960×540.
            if (imgW >= 720)
            {
                imgW /= 2;
                imgH /= 2;
            }

            //宽度阀值 0 - 1
            float threshold1 = 0.7f;

            //高度阀值 0 - 1
            float threshold2 = 1.0f;

            int frameNum = 0;
            int frameCount = (int)reader.FrameCount;
            double duration = reader.Duration.TotalSeconds;
            // Video mode checks every frame with width threshold 0.7 and height threshold 1.0. A
            // stop returns the partial list without the final progress report or worker.Clear.
            if (mode == AutoTimelineMode.Video)
            {
                while (true)
                {
                    if (stopCmd.On)
                        return list;

                    ImageRgb24 frame = reader.NextFrame(imgW, imgH);
                    if (frame == null)
                    {
                        break;
                    }

                    SubFrame item = new SubFrame();
                    item.Image = frame;
                    item.Index = frameNum;
                    double time = frameNum * duration / frameCount;
                    worker.Handle(item, threshold1, threshold2);
                    item.Dispose();

                    frameNum++;

                    OnProgress((double)frameNum / frameCount);
                }
            }
            else if (mode == AutoTimelineMode.OnlyTail)
            {
                // Covers only the last 120 seconds, or the whole file when it is shorter.
                double startSeconds = duration - 2 * 60;
                if (startSeconds < 0) startSeconds = 0;
                if (startSeconds > 0)
                {
                    reader.Seek(startSeconds, false);
                }

                int totalFrameCount = frameCount;
                // Scales frameCount down so that progress reaches 1 over the tail alone. For
                // example, 600 s with 15000 frames starts at 480 s and counts 3000 frames.
                frameCount = (int)(frameCount * (duration - startSeconds) / duration);
                int skip = totalFrameCount - frameCount + 1; // +1 for ij add

                // Frame indices are offset by the decoder's actual position after the seek, so
                // detections map back to absolute times in the callback.
                skip = (int)(reader.Time * reader.FrameRate);

                worker.LowThreshold = 0.01;

                while (true)
                {
                    if (stopCmd.On)
                        return list;

                    ImageRgb24 frame = reader.NextFrame(imgW, imgH);
                    if (frame == null)
                    {
                        break;
                    }
                    SubFrame item = new SubFrame();
                    item.Image = frame;
                    //workaround bug
                    item.Index = skip + frameNum;
                    worker.Handle(item, 0.2f, 0.8f);
                    item.Dispose();

                    frameNum++;

                    OnProgress((double)frameNum / frameCount);
                }
            }
            else
            {
                // This mode decodes every frame but passes the detector only those in the first
                // 600 seconds or the last 120.
                worker.LowThreshold = 0.01;

                while (true)
                {
                    if (stopCmd.On)
                        return list;

                    ImageRgb24 frame = reader.NextFrame(imgW, imgH);
                    if (frame == null)
                    {
                        break;
                    }
                    SubFrame item = new SubFrame();
                    item.Image = frame;
                    item.Index = frameNum;
                    // Time is estimated from the frame position and the mean frame duration. For
                    // example, in a 3600 s file only frames before 600 s or after 3480 s are
                    // checked.
                    double time = frameNum * duration / frameCount;
                    if (time < 600 || time > duration - 2 * 60)
                    {
                        worker.Handle(item, 0.2f, 0.8f);
                    }
                    item.Dispose();

                    frameNum++;

                    OnProgress((double)frameNum / frameCount);
                }
            }
            // Reached only when decoding ends without a stop.
            OnProgress(1);
            worker.Clear();

            return list;
        }

        /// <summary>
        /// Writes the audio track to "tmp.pcm" and runs energy detection on it. Progress is
        /// weighted half for each stage; for example, extraction finished with detection at 0.4
        /// reports 0.5 + 0.3 × ... = 0.7.
        /// </summary>
        private static List<SubtitleInfo> AutoGenerateTimelineByAudio(MediaFile reader, TAction<double> onProgress, Stop stop,
            double threshold = 0.003, double splitTimeSpanMS = 100, double headExtendMS = 100, double tailExtendMS = 300)
        {
            double prog1 = 0;
            double prog2 = 0;
            double coeff = 0.5;
            TAction fireProgress = () =>
            {
                if (onProgress != null)
                    onProgress(coeff * prog1 + (1 - coeff) * prog2);
            };
            var onProgress1 = new TAction<double>((val) =>
            {
                prog1 = val;
                fireProgress();
            });
            var onProgress2 = new TAction<double>((val) =>
            {
                prog2 = val;
                fireProgress();
            });

            // Rewinds the media so the PCM export starts from the beginning.
            reader.Seek(0, false);

            lock (WorkspaceHelper.TmpPcmSyncRoot)
            {
                VideoHelper.SavePCM(reader, "tmp.pcm", onProgress1);
                // The audio stream's sample rate goes in as the PcmFile rate, which sets both the
                // window length and the conversion to seconds.
                return WorkspaceHelper.DetectSubtitles("tmp.pcm", stop, reader.AudioStream.SampleRate,
                    onProgress2,
                    threshold,
                    splitTimeSpanMS,
                    headExtendMS,
                    tailExtendMS);
            }
        }

        /// <summary>
        /// Wraps the energy segments of a PCM file as SubtitleInfo entries, each with a new id. If
        /// stop is set by the time detection returns, an empty list is returned and any partial
        /// segments are discarded.
        /// </summary>
        internal static List<SubtitleInfo> DetectSubtitles(string pcmPath, Stop stop, int rate,
            TAction<double> onProgress = null, double threshold = 0.003, double splitTimeSpanMS = 100, double headExtendMS = 100, double tailExtendMS = 300)
        {
            List<SubtitleInfo> list = new List<SubtitleInfo>();
            using (PcmFile detector = new PcmFile(pcmPath, rate))
            {
                var segments = detector.Detect(onProgress, stop,
                    threshold: threshold,
                    splitTimeSpanMS: splitTimeSpanMS,
                    headExtendMS: headExtendMS,
                    tailExtendMS: tailExtendMS);
                if (!stop.On)
                {
                    foreach (AudioSegment seg in segments)
                    {
                        SubtitleInfo subtitle = new SubtitleInfo();
                        subtitle.Start = seg.StartSeconds;
                        subtitle.End = seg.EndSeconds;
                        subtitle.Id = AccountSession.CreateGuid();
                        list.Add(subtitle);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Has no stop parameter, so it always runs to the end of the file.
        /// </summary>
        internal static List<SubtitleInfo> DetectSubtitlesByMFCC(string pcmPath, int rate, TAction<double> onProgress = null)
        {
            List<SubtitleInfo> list = new List<SubtitleInfo>();
            using (PcmFile detector = new PcmFile(pcmPath, rate))
            {
                var segments = detector.DetectByMFCC(onProgress);
                foreach (AudioSegment seg in segments)
                {
                    SubtitleInfo subtitle = new SubtitleInfo();
                    subtitle.Start = seg.StartSeconds;
                    subtitle.End = seg.EndSeconds;
                    subtitle.Id = AccountSession.CreateGuid();
                    list.Add(subtitle);
                }
            }
            return list;
        }

        /// <summary>
        /// Chooses an image or speech recognizer by mode, clears every TextRaw, and lets the
        /// recognizer report text per time range. The handler is attached after Init and before
        /// Start.
        /// </summary>
        internal static void AutoRecogSubtitles(List<SubtitleInfo> list, MediaFile file, SubtitleRecogMode mode, Langs lang, TAction<double> onProgress, Stop stop)
        {
            IRecogTask task = null;
            switch (mode)
            {
                case SubtitleRecogMode.Image:
                    task = new SubFrameRecogTask(file, true);
                    break;
                case SubtitleRecogMode.ImageBottom:
                    task = new SubFrameRecogTask(file, false);
                    break;
                default:
                    task = new SpeechRecogTask(file);
                    break;
            }
            task.StopCmd = stop;
            foreach (SubtitleInfo subtitle in list)
            {
                // Cleared first so that entries the recognizer never reports end up with empty
                // text.
                subtitle.TextRaw = string.Empty;
            }

            task.Lang = lang;
            task.Init();
            task.OnSubRecoged = delegate (double start, double end, string val)
            {
                int j = -1;
                for (int i = 0; i < list.Count; i++)
                {
                    SubtitleInfo item = list[i];
                    // A result goes to the first entry whose start and end both lie within 0.01 of
                    // the reported times; a result with no such entry only advances progress.
                    if (Math.Abs(item.Start - start) < 0.01 && Math.Abs(item.End - end) < 0.01)
                    {
                        item.TextRaw = val;
                        j = i;
                        break;
                    }
                }
                // Progress is the task's finished count over the list size.
                double percent = (double)task.GetFinishedCount() / (list.Count);
                onProgress(percent);
            };
            task.Start();
            task.Recog(list);
        }

        /// <summary>
        /// Translates each subtitle's raw text in order, reusing one cached translation session.
        /// Every item counts as done, skipped or not, so for 50 items progress rises by 0.02 per
        /// step. A stop returns at once without a final report.
        /// </summary>
        internal static void AutoTranslate(List<SubtitleInfo> list, string langFrom, string langTo, TAction<double> onProgress, Stop stop)
        {
            int done = 0;
            int total = list.Count;
            var session = TaskSessionCache<ITranslateTaskSession, TranslateTaskSessionFactory>.Instance.Get();
            for (int i = 0; i < list.Count; i++)
            {
                if (stop.On)
                    return;

                done++;
                SubtitleInfo subtitle = list[i];
                TranslateTask task = new TranslateTask();
                task.Subtitle = subtitle;
                task.Session = session;
                task.OriginalLanguage = langFrom;
                task.Original = subtitle.TextRaw;
                if (!task.IsTranslated)
                {
                    // Only entries that have raw text and no translation yet are sent. Otherwise
                    // the task is marked translated with empty output and the subtitle's existing
                    // translation is left as it is.
                    if (!string.IsNullOrEmpty(task.Original) && string.IsNullOrEmpty(subtitle.TextTranslated))
                    {
                        task.Translate();
                        subtitle.TextTranslated = task.Translation;
                        //单API存在连续发送太快被封的现象，加一定长度延时
                        Thread.Sleep(200);
                    }
                    else
                    {
                        task.IsTranslated = true;
                        task.Translation = string.Empty;
                    }
                }

                // Guards the division; with an empty list the loop body never runs anyway.
                if (total > 0)
                {
                    double percent = (double)done / (total);
                    onProgress(percent);
                }
            }
        }
    }
}
