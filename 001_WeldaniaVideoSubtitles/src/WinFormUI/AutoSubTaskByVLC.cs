/*
 * Turns the audio of a playing stream into timed, recognized and translated subtitles. Start opens
 * the player, whose audio callback feeds RunDetect. RunDetect appends samples, keeps a loudness
 * value per 0.1 s and lets DetectSubs cut runs of sound into SubtitleData entries. AddSub stores
 * each span in the VideoData, hands its audio slice to the recognizer and queues it for two
 * translate threads. Recognized text comes back through OnSubDetectedAction and translations
 * through RunTranslate; both find their entry by exact Start and End and raise OnUpdate. Stop sets
 * the shared _stopped flag that the callbacks and threads check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Weldania.Media.IO;
using System.Drawing;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Tasks;
using Weldania.Utils;
using Weldania.Image;
using Weldania.Video.Subtitles.Parsers;
using Weldania.Video.Subtitles.SubRecog;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class AutoSubTaskByVLC : IAutoSubTask
    {
        string _url;
        /// <summary>
        /// Play position in seconds given to Start; sample and bucket times count from zero, and
        /// AddSub adds this offset.
        /// </summary>
        double _time0;
        VlcPlayer _player;
        Object SyncRoot = new Object();
        Object AudioDataSyncRoot = new Object();

        /// <summary>
        /// Every sample received since Start, in arrival order; FillAudioData slices it by index,
        /// so appends happen only under SyncRoot.
        /// </summary>
        List<short> _pcmData;
        /// <summary>
        /// One loudness value per 1600 samples: the mean of abs(sample) / short.MaxValue, so 0 is
        /// silence and about 1 is full scale.
        /// </summary>
        List<double> _audioData;
        VideoData _videoData;

        /// <summary>
        /// A bucket must exceed this to count as sound; 0.0025 × 32767 is about 82 in sample units.
        /// </summary>
        internal double Threshold = 0.0025;
        internal double SplitTimeSpanMS = 500;
        internal double HeadExtendMS = 200;
        internal double TailExtendMS = 500;

        internal string LangFrom = "CN";
        internal string LangTo = "EN";

        /// <summary>
        /// Next _audioData bucket DetectSubs will examine; buckets before it are already decided.
        /// </summary>
        int _lastDetectIdx;
        bool _stopped;

        PCMAudioRecogTask _recogTask;

        /// <summary>
        /// Builds the recognizer and two translate threads but starts nothing; OnSubDetected is
        /// assigned before Init, and any langFrom other than CN selects English recognition.
        /// </summary>
        public AutoSubTaskByVLC(string url, string langFrom, string langTo)
        {
            _url = url;
            LangFrom = langFrom;
            LangTo = langTo;
            _translateThreads = new List<Thread>();
            _translateThreads.Add(new Thread(RunTranslate));
            _translateThreads.Add(new Thread(RunTranslate));

            _audioData = new List<double>();
            _pcmData = new List<short>();
            _recogTask = new PCMAudioRecogTask();
            if (langFrom == "CN")
                _recogTask.Lang = Langs.CN;
            else
                _recogTask.Lang = Langs.EN;

            _recogTask.OnSubDetected = OnSubDetectedAction;
            _recogTask.ResultFilter = WinFormUI.CommonHelper.FilterText;
            _recogTask.Init();
            _translateList = new List<SubtitleInfo>();
        }

        public void MustRecognizedLessThan(double time)
        {
            _recogTask.MastRecognizedLessThan(time);
        }

        /// <summary>
        /// Called by the recognizer with a span's times and text. Exact time comparison works
        /// because AddSub shifts the queued info and the stored sub by the same _time0. A
        /// one-character result is dropped; otherwise the text is added under LangFrom to every
        /// entry with those times.
        /// </summary>
        void OnSubDetectedAction(double start, double end, string text)
        {
            if (_stopped)
                return;
            for (int i = 0; i < _videoData.Subtitles.Count; i++)
            {
                var data = _videoData.Subtitles[i];
                if (data.Start == start && data.End == end)
                {
                    var txt = text;
                    var duration = data.End - data.Start;
                    if (txt.Length == 1)
                    {
                        return;
                    }

                    SubtitleContentData c = new SubtitleContentData()
                    {
                        Key = LangFrom,
                        Value = txt
                    };
                    data.Add(c);

                    this.FireUpdateEvent();
                }
            }
        }

        #region 识别音频 生成字幕
        /// <summary>
        /// Reads the buffer as 16-bit samples in machine byte order, two bytes each, and drops an
        /// odd trailing byte. An empty buffer marks the end of input and flushes detection.
        /// </summary>
        unsafe void RunDetect(byte[] data)
        {
            if (data.Length == 0)
            {
                DetectSubs(true);
                return;
            }
            var pcm = new short[data.Length / 2];
            var len = pcm.Length;
            fixed (byte* src = data)
            {
                fixed (short* dest = pcm)
                {
                    short* psrc = (short*)src;
                    short* pdest = dest;
                    for (int i = 0; i < len; i++)
                    {
                        *pdest = *psrc;
                        psrc++;
                        pdest++;
                    }
                }
            }

            lock (SyncRoot)
            {
                // The bucket index is taken from the count before the add, so samples 0–1599 go to
                // bucket 0 and 1600–3199 to bucket 1. Each sample adds abs(val) / 32767 / 1600, so
                // a full bucket holds the mean; 1600 samples of ±3277 give about 0.1.
                for (int i = 0; i < pcm.Length; i++)
                {
                    var val = pcm[i];
                    var idx = _pcmData.Count / 1600;
                    _pcmData.Add(val);
                    lock (AudioDataSyncRoot)
                    {
                        if (idx < _audioData.Count)
                            _audioData[idx] += Math.Abs(val * (1.0 / short.MaxValue / 1600));
                        else
                            _audioData.Add(Math.Abs(val * (1.0 / short.MaxValue / 1600)));
                    }
                }
            }

            DetectSubs();
        }

        /// <summary>
        /// Walks the buckets from _lastDetectIdx and opens, extends or closes CurrentSub. At the
        /// 16000 samples per second that FillAudioData assumes, a bucket is 0.1 s, hence the ×0.1
        /// times. Outside the final call it waits until 10 new buckets (about 1 s) exist.
        /// </summary>
        void DetectSubs(bool finished = false)
        {
            if (!finished && _audioData.Count - _lastDetectIdx < 10)
                return;

            double audioThreshold = Threshold;
            // Until the end, the last bucket may still be filling, so it waits.
            int complete = finished ? _audioData.Count : _audioData.Count - 1;
            while (_lastDetectIdx < complete)
            {
                var val = _audioData[_lastDetectIdx];
                if (val > audioThreshold)
                {
                    if (CurrentSub == null)
                    {
                        CurrentSub = new SubtitleData();
                        CurrentSub.Start = _lastDetectIdx * 0.1;
                    }
                    CurrentSub.End = _lastDetectIdx * 0.1 + 0.1;
                    // Once the open span's Duration passes 10, it is cut at a clearly loud bucket
                    // (over twice the threshold), and a new span starts at that same bucket.
                    if (CurrentSub.Duration > 10 && val > audioThreshold * 2)
                    {
                        AddSub(CurrentSub);
                        CurrentSub = new SubtitleData();
                        CurrentSub.Start = _lastDetectIdx * 0.1;
                        CurrentSub.End = _lastDetectIdx * 0.1 + 0.1;
                    }
                }
                else if (CurrentSub != null)
                {
                    // count is this quiet bucket plus up to 10 following quiet ones, so 1 to 11.
                    // The look-ahead stops at complete, so near the newest data it can see fewer
                    // quiet buckets than really follow.
                    int count = 1;
                    for (int i = 0; i < 10; i++)
                    {
                        int next = i + _lastDetectIdx + 1;
                        if (next < complete && _audioData[next] < audioThreshold)
                            count++;
                        else
                            break;
                    }

                    // Short spans tolerate short gaps: under 1 s a gap of up to 5 buckets keeps
                    // the span open, under 2 s up to 3, and under 3 s up to 2. A 1.5 s span
                    // followed by 4 quiet buckets gives count 4 > 3, so it is added. A span kept
                    // open through quiet gets no new End until sound resumes.
                    var isSplit = true;
                    var limit5s = (int)(5 * SplitTimeSpanMS / 500);
                    var limit3s = (int)(3 * SplitTimeSpanMS / 500);
                    var limit2s = (int)(2 * SplitTimeSpanMS / 500);
                    if (CurrentSub.Duration < 1 && count <= limit5s)
                        isSplit = false;
                    else if (CurrentSub.Duration < 2 && count <= limit3s)
                        isSplit = false;
                    else if (CurrentSub.Duration < 3 && count <= limit2s)
                        isSplit = false;

                    if (isSplit)
                    {
                        AddSub(CurrentSub);
                        CurrentSub = null;
                    }
                }

                _lastDetectIdx++;
            }

            // At the end of input the open span is added whatever its length.
            if (finished)
            {
                if (CurrentSub != null)
                {
                    AddSub(CurrentSub);
                    CurrentSub = null;
                }
            }
        }

        /// <summary>
        /// Span being built, in stream-relative seconds; null between spans.
        /// </summary>
        SubtitleData CurrentSub;

        /// <summary>
        /// Order matters. The audio slice is cut while the times are still stream-relative, because
        /// _pcmData starts at zero, and only then are the times shifted by _time0. sub is already
        /// in _videoData, so its shift shows there too. The lock stops the translate threads from
        /// scanning the list in the middle of an add.
        /// </summary>
        void AddSub(SubtitleData sub)
        {
            _videoData.Add(sub);

            var info = new SubtitleInfo();
            info.Start = sub.Start;
            info.End = sub.End;
            FillAudioData(info);

            info.Start += _time0;
            info.End += _time0;

            sub.Start += _time0;
            sub.End += _time0;

            _recogTask.Add(info);
            lock (_translateList)
            {
                this._translateList.Add(info);
            }
        }

        /// <summary>
        /// Copies the span's samples plus margins into info.Data as bytes. The margins are
        /// HeadExtendMS / 500 and TailExtendMS / 500 seconds, 0.4 s and 1 s by default. A 2.0–3.0 s
        /// span gives indices 25600 to 64000, which is 38400 samples or 76800 bytes. Both indices
        /// are clamped to the samples received so far; if they meet, Data is empty.
        /// </summary>
        unsafe void FillAudioData(SubtitleInfo info)
        {
            lock (SyncRoot)
            {
                var list = new List<short>();
                var sec0 = info.Start - HeadExtendMS / 500;
                var sec1 = info.End + TailExtendMS / 500;
                var idx0 = (int)(sec0 * 16000);
                var idx1 = (int)(sec1 * 16000);
                idx0 = Math.Max(0, idx0);
                idx0 = Math.Min(idx0, _pcmData.Count - 1);

                idx1 = Math.Max(0, idx1);
                idx1 = Math.Min(idx1, _pcmData.Count - 1);

                for (int i = idx0; i < idx1; i++)
                {
                    list.Add(_pcmData[i]);
                }

                var arr = list.ToArray();
                var data = new byte[list.Count * 2];

                fixed (short* from = arr)
                {
                    fixed (byte* to = data)
                    {
                        short* sp = (short*)to;
                        for (int i = 0; i < arr.Length; i++)
                        {
                            sp[i] = from[i];
                        }
                    }
                }
                info.Data = data;
            }
        }
        #endregion



        #region 翻译字幕



        List<Thread> _translateThreads;
        List<SubtitleInfo> _translateList;

        /// <summary>
        /// Each of the two threads loops until _stopped. Under the list lock it marks recognized
        /// entries with empty text as done, then flags its chosen entry translated before releasing
        /// the lock, so the other thread cannot take it as well. The scan does not stop at a match,
        /// so the last eligible entry wins. When nothing is eligible the thread sleeps 1 s.
        /// </summary>
        void RunTranslate()
        {
            ZiDongSession ZiDong = ZiDongSession.Get();
            while (!_stopped)
            {
                SubtitleInfo info = null;
                lock (_translateList)
                {
                    foreach (var v in _translateList)
                    {
                        if (v.IsRecognized && !v.IsTranslated)
                        {
                            if (string.IsNullOrEmpty(v.TextRaw))
                            {
                                v.IsTranslated = true;
                                continue;
                            }
                            info = v;
                        }
                    }
                    if (info != null) info.IsTranslated = true;
                }
                if (info == null)
                    Thread.Sleep(1000);
                else
                {
                    var task = new SubtitleTask();
                    task.ZiDong = ZiDong;
                    task.Start = info.Start;
                    task.End = info.End;
                    task.IsEnglish = LangFrom == "EN";
                    task.Text = info.TextRaw;
                    task.TranslateService = "ZIDONG";

                    if (!task.IsTranslated)
                    {
                        if (!string.IsNullOrEmpty(task.Text) && string.IsNullOrEmpty(info.TextTranslated))
                        {
                            task.Translate();
                            if (_stopped)
                                break;

                            // The result goes under LangTo to every entry with the same times, cut
                            // at the first semicolon, and each request is followed by a 200 ms
                            // pause.
                            info.TextTranslated = task.TranslateText;
                            if (!string.IsNullOrEmpty(info.TextTranslated))
                            {
                                for (int i = 0; i < _videoData.Subtitles.Count; i++)
                                {
                                    var sub = _videoData.Subtitles[i];
                                    if (sub.Start == info.Start && sub.End == info.End)
                                    {
                                        sub.Add(new SubtitleContentData()
                                        {
                                            Key = LangTo,
                                            Value = FilterTextTranslated(info.TextTranslated)
                                        });
                                        FireUpdateEvent();
                                    }
                                }
                            }
                            Thread.Sleep(200);
                        }
                        else
                        {
                            task.IsTranslated = true;
                            task.TranslateText = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the text before the first ASCII semicolon, or else before the first
        /// full-width one: "hello; hi" gives "hello". Null or empty input is returned as it is.
        /// </summary>
        string FilterTextTranslated(string txt)
        {
            if (string.IsNullOrEmpty(txt))
                return txt;

            var pos = txt.IndexOf(';');
            if (pos < 0)
                pos = txt.IndexOf('；');

            if (pos >= 0)
                txt = txt.Substring(0, pos);

            return txt;
        }
        #endregion

        void OnNewVideoFrame(Bitmap bmp)
        {

        }
        /// <summary>
        /// The time argument is ignored; samples are timed by their count.
        /// </summary>
        void OnNewAudioFrame(byte[] data, double time)
        {
            RunDetect(data);
        }

        #region IAutoSubTask 成员

        public Action OnUpdate { get; set; }

        void FireUpdateEvent()
        {
            // The delegate is copied first, so a Stop that clears OnUpdate between the check and
            // the call cannot lead to invoking null.
            var onUpdate = OnUpdate;
            if (onUpdate != null)
                onUpdate();
        }

        /// <summary>
        /// Call once per instance: it starts the translate threads, and a Thread cannot be started
        /// twice. The player loads plugins from the plugins folder under the current directory. A
        /// positive time seeks before recognition and translation start.
        /// </summary>
        public void Start(VideoData videoData, double time)
        {
            _time0 = time;

            _stopped = false;
            _videoData = videoData;

            var curDir = Environment.CurrentDirectory;
            string pluginsDir = curDir + @"\plugins\";
            _player = new VlcPlayer(pluginsDir);

            _player.PlayFile(_url, OnNewAudioFrame, OnNewVideoFrame, 120, 60);
            if (time > 0)
                _player.SetPlayTime(time);
            _recogTask.Start();
            foreach (var v in _translateThreads)
                v.Start();
        }

        /// <summary>
        /// Clearing OnUpdate silences later callbacks. The translate threads end at their next
        /// _stopped check or after the request they are running.
        /// </summary>
        public void Stop()
        {
            _stopped = true;
            _recogTask.Stop();
            OnUpdate = null;
            _player.Stop();
        }

        #endregion
    }
}
