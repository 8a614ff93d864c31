/*
 * Finds speech in a media file's audio, sends each speech segment to a recognizer, then sends the
 * recognized text to a translator, and writes both texts back into the shared VideoData as
 * subtitles. Start opens the media and starts one detection thread, the recognizer and two
 * translation threads; Stop sets the shared _stopped flag that these loops check. The detection
 * thread resamples audio into _pcmData at 16,000 samples per second and sums loudness into 0.1 s
 * buckets in _audioData. DetectSubs turns runs of loud buckets into segments, and AddSub queues
 * each one to both the recognizer and _translateList. Results are matched back to subtitles by
 * exact Start and End values.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using Weldania.Media.IO;
using Weldania.Media;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.SubRecog;
using Weldania.Video.Subtitles.WinFormUI.Tasks;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class AutoSubTask
    {
        public static AutoSubTask Instance;

        /// <summary>
        /// Length of the audio stream in seconds, set by Start.
        /// </summary>
        public double TotalTime = 0;

        private string _url;
        private Thread _detectThread;

        private MediaFile _media;
        private int _sampleSize;
        /// <summary>
        /// One sample per 1/16000 s, so index / 16000 is its time in seconds; written only while
        /// holding SyncRoot.
        /// </summary>
        private List<short> _pcmData;
        /// <summary>
        /// One value per 1600 samples (0.1 s): the mean absolute amplitude scaled to 0..1, so a
        /// bucket's start time is index * 0.1.
        /// </summary>
        private List<double> _audioData;
        private VideoData _videoData;
        /// <summary>
        /// Index of the next bucket DetectSubs will classify; buckets before it are settled.
        /// </summary>
        private int _lastDetectIdx = 0;
        private double _bytesPerSecond;
        /// <summary>
        /// Seconds of source audio consumed so far, advanced by each buffer's byte length divided
        /// by _bytesPerSecond.
        /// </summary>
        private double _audioDataTimeMax;
        private bool _stopped = false;

        private object SyncRoot = new object();
        private object AudioDataSyncRoot = new object();
        /// <summary>
        /// The segment still being grown across DetectSubs calls, or null between segments.
        /// </summary>
        private SubtitleData CurrentSub = null;

        private PCMAudioRecogTask _recogTask;

        /// <summary>
        /// Compared with bucket values; 0.0025 matches an average sample magnitude of about 82 out
        /// of 32767.
        /// </summary>
        internal double Threshold = 0.0025;
        /// <summary>
        /// Scales the quiet-gap lengths DetectSubs needs before it closes a segment; 500 gives 5, 3
        /// and 2 buckets.
        /// </summary>
        internal double SplitTimeSpanMS = 500;
        internal double HeadExtendMS = 200;
        internal double TailExtendMS = 500;
        internal string LangFrom = "CN";
        internal string LangTo = "EN";


        public AutoSubTask(string url, string langFrom, string langTo)
        {
            _url = url;
            LangFrom = langFrom;
            LangTo = langTo;

            _translateThreads = new List<Thread>();
            
            _detectThread = new Thread(RunDetect);
            
            // Two translation workers pull from the same _translateList, and each claims a task
            // under its lock.
            _translateThreads.Add(new Thread(RunTranslate));
            _translateThreads.Add(new Thread(RunTranslate));

            _audioData = new List<double>();
            _pcmData = new List<short>();

            _recogTask = new PCMAudioRecogTask();
            // Any source language other than "CN" is recognized as English.
            if (langFrom == "CN")
            {
                _recogTask.Lang = Langs.CN;
            }
            else
            {
                _recogTask.Lang = Langs.EN;
            }
            // The recognizer calls back with the segment bounds it was given, so the exact
            // comparison in OnSubDetectedAction can find the subtitle again.
            _recogTask.OnSubDetected = new OnSubDetectedAction(OnSubDetectedAction);
            _recogTask.ResultFilter = new TextFilterFunc(CommonHelper.FilterText);
            _recogTask.Init();

            _translateList = new List<SubtitleInfo>();
        }



        void OnSubDetectedAction(double start, double end, string text)
        {
            if (_stopped) return;

            // Adds the recognized text to every subtitle whose Start and End equal the segment's;
            // those doubles were copied from the same SubtitleData in AddSub, so exact equality
            // holds.
            for (int i = 0; i < _videoData.Subtitles.Count; i++)
            {
                SubtitleData sub = _videoData.Subtitles[i];
                if (sub.Start == start && sub.End == end)
                {
                    string value = text;
                    // A one-character result is dropped, and the method returns without adding
                    // anything to any subtitle.
                    if (value.Length == 1) return;
                    sub.Add(new SubtitleContentData()
                    {
                        Key = LangFrom,
                        Value = value
                    });
                    FireUpdateEvent();
                }
            }
        }


        public Action OnUpdate;

        /// <summary>
        /// Records the player position so RunTranslate can skip segments already passed, and passes
        /// it to the recognizer.
        /// </summary>
        public void MastRecognizedLessThan(double time)
        {
            _currentPlayerTime = time;
            _recogTask.MastRecognizedLessThan(time);
        }

        private void FireUpdateEvent()
        {
            // Copied to a local first so that Stop clearing OnUpdate between the check and the
            // call cannot cause a null call.
            var onUpdate = OnUpdate;
            if (onUpdate != null)
            {
                onUpdate();
            }
        }



        /// <summary>
        /// Reads audio frames until the stream ends or Stop is called; each frame is resampled into
        /// _pcmData and _audioData under SyncRoot, and DetectSubs runs after the lock is released.
        /// </summary>
        private unsafe void RunDetect()
        {
            AudioBuffer buffer = new AudioBuffer(1920000);

            while (!_stopped)
            {
                try
                {
                    _media.AudioStream.ReadAudioFrame(buffer);
                }
                catch (EndOfStreamException)
                {
                    // At the end of the stream every remaining bucket is scanned and the loop ends.
                    DetectSubs(true);
                    break;
                }
                if (buffer.Length > 0)
                {
                    lock (SyncRoot)
                    {
                        short* ptr = (short*)buffer.Data;
                        int len = buffer.Length / 2;
                        int channels = _media.AudioStream.Channels;
                        double audioDataTimeMin = _audioDataTimeMax;
                        // A buffer covers the span from the previous end time up to the previous
                        // end time plus its duration, so each buffer is mapped onto absolute time.
                        double audioDataTimeMax = _audioDataTimeMax + (double)buffer.Length / _bytesPerSecond;
                        _audioDataTimeMax = audioDataTimeMax;

                        // Adds 16 kHz samples until the output reaches the end of this buffer,
                        // picking the nearest source frame for each sample.
                        while (((double)_pcmData.Count / 16000) < audioDataTimeMax)
                        {
                            double time = (double)_pcmData.Count / 16000;
                            int index = 0;
                            if (time >= audioDataTimeMin && time < audioDataTimeMax)
                            {
                                // For example, 44100 Hz stereo at 0.5 s into the buffer gives
                                // round(22050) frames times 2, which is short index 44100, the
                                // first channel of that frame.
                                index = (int)Math.Round((time - audioDataTimeMin) * _media.AudioStream.SampleRate) * channels;
                            }

                            // Rounding can point past the buffer's last frame, so the index is
                            // pulled back to the last frame's first channel.
                            if (index > len)
                            {
                                index = len - channels;
                            }
                            short data = ptr[index];
                            // 1600 samples make one 0.1 s bucket; for example, sample 4800 falls
                            // in bucket 3.
                            int pos = _pcmData.Count / 1600;
                            
                            _pcmData.Add(data);
                            lock (AudioDataSyncRoot)
                            {
                                if (pos < _audioData.Count)
                                {
                                    // Dividing by 1600 * 32767 makes a full bucket the average
                                    // magnitude; 1600 samples at 3277 each sum to about 0.1.
                                    _audioData[pos] += Math.Abs(data * (1.0 / (Int16.MaxValue * 1600)));
                                }
                                else
                                {
                                    _audioData.Add(Math.Abs(data * (1.0 / (Int16.MaxValue * 1600))));
                                }                                
                            }
                        }
                    }
                    DetectSubs();
                }
                else
                {
                    // A read that returns no data flushes every bucket as final.
                    DetectSubs(true);
                }

            }

        }

        private void DetectSubs(bool finished = false)
        {
            if (!finished)
            {
                // Outside the final pass, classification waits until at least 10 buckets (1 s) are
                // unread.
                if (_audioData.Count - _lastDetectIdx < 10) return;
            }
            double threshold = Threshold;
            // Until the end, the last bucket may still be filling, so it waits.
            int complete = finished ? _audioData.Count : _audioData.Count - 1;
            while (_lastDetectIdx < complete)
            {
                double val = _audioData[_lastDetectIdx];

                if (val > threshold)
                {
                    if (CurrentSub == null)
                    {
                        CurrentSub = new SubtitleData();
                        // Bucket index times 0.1 gives seconds; for example, bucket 37 starts a
                        // segment at 3.7 s.
                        CurrentSub.Start = _lastDetectIdx * 0.1;
                    }

                    CurrentSub.End = _lastDetectIdx * 0.1 + 0.1;

                    // A segment longer than 10 s is cut at the next bucket above twice the
                    // threshold, and a new segment starts at that bucket.
                    if (CurrentSub.Duration > 10)
                    {
                        if (val > threshold * 2)
                        {
                            AddSub(CurrentSub);
                            CurrentSub = new SubtitleData();
                            CurrentSub.Start = _lastDetectIdx * 0.1;
                            CurrentSub.End = _lastDetectIdx * 0.1 + 0.1;
                        }
                    }
                }
                else
                {
                    if (CurrentSub != null)
                    {
                        // Counts this quiet bucket plus up to 10 following quiet buckets, stopping
                        // at the first bucket that is not quiet or at the unsettled tail.
                        int count = 1;

                        for (int i = 0; i < 10; i++)
                        {
                            if (((i + _lastDetectIdx + 1) < complete) && _audioData[i + _lastDetectIdx + 1] < threshold)
                            {
                                count++;
                            }
                            else
                            {
                                break;
                            }
                        }

                        bool needCreate = true;
                        // With SplitTimeSpanMS = 500 these are 5, 3 and 2; doubling it to 1000
                        // doubles the gaps needed.
                        int splitTestCount = (int)(5 * SplitTimeSpanMS / 500);
                        int splitTestCount2 = (int)(3 * SplitTimeSpanMS / 500);
                        int splitTestCount3 = (int)(2.0 * SplitTimeSpanMS / 500);
                        // Short segments need a longer pause to end. For example, a 0.8 s segment
                        // followed by 4 quiet buckets gives count 5, which is not above 5, so it
                        // stays open. The next loud bucket then extends End across the gap.
                        // Segments of 3 s or more close at the first quiet bucket.
                        if (CurrentSub.Duration < 1)
                        {
                            if (count <= splitTestCount)
                            {
                                needCreate = false;
                            }
                        }
                        else if (CurrentSub.Duration < 2)
                        {
                            if (count <= splitTestCount2)
                            {
                                needCreate = false;
                            }
                        }
                        else if (CurrentSub.Duration < 3)
                        {
                            if (count <= splitTestCount3)
                            {
                                needCreate = false;
                            }
                        }

                        if (needCreate)
                        {
                            AddSub(CurrentSub);
                            CurrentSub = null;
                        }
                    }
                }

                _lastDetectIdx++;
            }

            // On the final pass, an open segment is emitted even if no pause followed it.
            if (finished)
            {
                if (CurrentSub != null)
                {
                    AddSub(CurrentSub);
                    CurrentSub = null;
                }
            }
        }

        private void AddSub(SubtitleData sub)
        {
            _videoData.Add(sub);

            SubtitleInfo taskInfo = new SubtitleInfo();
            taskInfo.Start = sub.Start;
            taskInfo.End = sub.End;
            
            // Segment audio is copied while holding SyncRoot, before the segment is queued, so the
            // recognizer gets the samples together with the task.
            FillAudioData(taskInfo);

            _recogTask.Add(taskInfo);

            // The same SubtitleInfo object is shared with the recognizer; RunTranslate waits for
            // its IsRecognized flag.
            lock (_translateList)
            {
                _translateList.Add(taskInfo);
            }

        }

        private unsafe void FillAudioData(SubtitleInfo info)
        {
            lock (SyncRoot)
            {
                List<short> tmp = new List<short>();

                // Extensions are divided by 500, so the defaults widen a segment by 0.4 s before
                // and 1.0 s after. For example, 3.0 to 4.5 s becomes samples 41600 to 88000.
                double start = info.Start - (HeadExtendMS / 500.0);
                double end = info.End + (TailExtendMS / 500.0);

                int valueStart = (int)(start * 16000);
                int valueEnd = (int)(end * 16000);

                valueStart = Math.Max(0, valueStart);
                // Both bounds are clamped to existing samples; the end is exclusive, so an empty
                // or one-sample _pcmData yields no data.
                valueStart = Math.Min(valueStart, _pcmData.Count - 1);
                valueEnd = Math.Max(0, valueEnd);
                valueEnd = Math.Min(valueEnd, _pcmData.Count - 1);

                for (int j = valueStart; j < valueEnd; j++)
                {
                    tmp.Add(_pcmData[j]);
                }
                short[] data = tmp.ToArray();
                // Each short becomes two bytes in the machine's byte order, giving raw 16-bit PCM
                // at 16 kHz mono.
                byte[] data2 = new byte[tmp.Count * 2];
                fixed (short* ptr = data)
                {
                    fixed (byte* ptr2 = data2)
                    {
                        short* ptr3 = (short*)ptr2;

                        for (int i = 0; i < data.Length; i++)
                        {
                            ptr3[i] = ptr[i];
                        }
                    }
                }
                info.Data = data2;
            }
        }



        /// <summary>
        /// 第二部分， 翻译
        /// </summary>

        private List<SubtitleInfo> _translateList;
        private List<Thread> _translateThreads;
        private double _currentPlayerTime = 0;

        /// <summary>
        /// Each worker repeatedly claims one recognized, untranslated task, translates it and
        /// attaches the result to the matching subtitle. It sleeps 1 s when there is nothing to do
        /// and 200 ms after each translation.
        /// </summary>
        private void RunTranslate()
        {
            ZiDongSession zidong = ZiDongSession.Get();

            while (true)
            {
                if (_stopped) return;

                SubtitleInfo CurrentTask = null;


                lock (_translateList)
                {
                    foreach (SubtitleInfo task in _translateList)
                    {
                        if (task.IsRecognized && !task.IsTranslated)
                        {
                            // Tasks with no recognized text, or that ended more than 0.2 s before
                            // the player position, are marked done without being translated.
                            if (String.IsNullOrEmpty(task.TextRaw)
                                || task.End <= _currentPlayerTime - 0.2)
                            {
                                task.IsTranslated = true;
                            }
                            else
                            {
                                // The loop keeps scanning, so the last eligible task in list order
                                // is chosen, which is the most recently added one.
                                CurrentTask = task;
                            }
                        }
                    }
                    if (CurrentTask != null)
                    {
                        // The task is claimed while the lock is still held, so the other worker
                        // cannot pick it too.
                        CurrentTask.IsTranslated = true;
                    }
                }
                if (CurrentTask == null)
                {
                    Thread.Sleep(1000);
                    continue;
                }

                SubtitleTask task2 = new SubtitleTask();
                task2.ZiDong = zidong;
                task2.Start = CurrentTask.Start;
                task2.End = CurrentTask.End;
                task2.IsEnglish = LangFrom == "EN";
                task2.Text = CurrentTask.TextRaw;
                task2.TranslateService = "ZIDONG";

                if (task2.IsTranslated) continue;

                if (!String.IsNullOrEmpty(task2.Text) && string.IsNullOrEmpty(CurrentTask.TextTranslated))
                {
                    task2.Translate();
                    // Translate can take time, so _stopped is checked again before the result is
                    // written.
                    if (_stopped) return;

                    CurrentTask.TextTranslated = task2.TranslateText;

                    if (!String.IsNullOrEmpty(CurrentTask.TextTranslated))
                    {
                        // Matches by exact Start and End, as in OnSubDetectedAction, and adds the
                        // translation under the LangTo key.
                        for (int i = 0; i < _videoData.Subtitles.Count; i++)
                        {
                            SubtitleData sub = _videoData.Subtitles[i];
                            if (sub.Start == CurrentTask.Start && sub.End == CurrentTask.End)
                            {
                                sub.Add(new SubtitleContentData()
                                {
                                    Key = LangTo,
                                    Value = FilterTextTranslated(CurrentTask.TextTranslated)
                                });
                                FireUpdateEvent();
                            }
                        }
                    }
                    Thread.Sleep(200);
                }
                else
                {
                    task2.IsTranslated = true;
                    task2.TranslateText = String.Empty;
                }
            }
        }


        /// <summary>
        /// Keeps only the text before the first ASCII semicolon, or if there is none, before the
        /// first full-width semicolon; "a;b" becomes "a", and null or empty input is returned
        /// unchanged.
        /// </summary>
        private string FilterTextTranslated(string txt)
        {
            if (string.IsNullOrEmpty(txt)) return txt;
            int idx = txt.IndexOf(';');
            if (idx < 0)
            {
                idx = txt.IndexOf('；');
            }
            if (idx >= 0)
            {
                txt = txt.Substring(0, idx);
            }
            return txt;
        }

        /// <summary>
        /// Opening the media and checking its audio come first, and any failure throws
        /// NotImplementedException with a message. The threads can be started only once, so a
        /// second Start on the same instance throws ThreadStateException.
        /// </summary>
        public void Start(VideoData videoData, double time)
        {
            _stopped = false;
            _videoData = videoData;
            try
            {
                _media = new MediaFile(_url);
            }
            catch
            {
                throw new NotImplementedException("视频初始化失败: 视频链接已失效或者格式不支持");
            }
            if (_media == null)
            {
                throw new NotImplementedException("视频初始化失败: 视频链接已失效或者格式不支持");
            }
            
            if (_media.AudioStream == null)
            {
                throw new NotImplementedException("视频中没有声音");
            }

            if (_media.AudioStream.SampleSize != 16)
            {
                throw new NotImplementedException("当前只支持16位音频，该视频里的音频格式尚不支持");
            }

            // Only 16-bit audio gets this far, which the short* reads in RunDetect rely on.
            TotalTime = _media.AudioStream.Duration.TotalSeconds;
            _sampleSize = _media.AudioStream.SampleRate;
            _bytesPerSecond = _media.AudioStream.UncompressedBytesPerSecond;

            _audioDataTimeMax = 0;



            // The recognizer is started only after the detect thread, and both use _media and the
            // sample buffers set up above.
            _detectThread.Start();
            _recogTask.Start();

            foreach (Thread thd in _translateThreads)
            {
                thd.Start();
            }
        }

        /// <summary>
        /// Only the detection thread is aborted; the translation workers leave at their next
        /// _stopped check, and callbacks that arrive later are ignored.
        /// </summary>
        public void Stop()
        {
            _stopped = true;

            if (_detectThread != null) _detectThread.Abort();
            _recogTask.Stop();

            OnUpdate = null;
        }
    }
}
