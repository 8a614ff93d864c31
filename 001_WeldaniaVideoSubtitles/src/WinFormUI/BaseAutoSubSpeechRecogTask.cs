/*
 * Splits audio into subtitle segments by level and sends each segment's audio to one or two batch
 * speech recognizers. It then translates the recognized text on background threads. The index
 * arithmetic shows that _audioData holds one level value per 0.1 s bucket and _pcmData holds 16000
 * samples per second. DetectSubs turns buckets into segments, and AddSub cuts each segment's PCM,
 * shifts its times by _time0, and queues it for recognition and translation. Results are written
 * back into _videoData by matching exact Start and End times, and each write fires OnUpdate. Stop
 * sets _stopped, which ends result handling and the translation loops.
 */
using Weldania.Media;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using Weldania.Video.Subtitles.WinFormUI.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class BaseAutoSubSpeechRecogTask
    {
        protected string _url;
        protected List<short> _pcmData;
        protected List<double> _audioData;
        protected VideoData _videoData;
        protected bool _stopped;

        #region 分割参数
        
        AutoSubDetectParams _detectParams = new AutoSubDetectParams();
        public AutoSubDetectParams DetectParams { get { return _detectParams; } }
        #endregion

        /// <summary>
        /// _currentSub is the segment still open between DetectSubs calls. _lastDetectIdx is the
        /// next bucket to examine, so no bucket is scanned twice.
        /// </summary>
        protected SubtitleData _currentSub = null;
        protected int _lastDetectIdx;

        protected object SyncRoot = new object();
        protected object AudioDataSyncRoot = new object();

        /// <summary>
        /// The translate lists are shared by the recognizers, which set IsRecognized, and by the
        /// translation threads. Access to them goes through lock on the list itself.
        /// </summary>
        protected List<SubtitleInfo> _translateList = new List<SubtitleInfo>();
        protected List<SubtitleInfo> _translateCandidateList = new List<SubtitleInfo>();
        protected List<Thread> _translateThreads = new List<Thread>();

        protected BatchSubSpeechRecogTask _recogTask = null;
        protected BatchSubSpeechRecogTask _candidateRecogTask = null;

        protected string _langFrom = "CN";
        protected string _langTo = "EN";

        /// <summary>
        /// This forwards to both recognizers. _recogTask is always created in the constructor, so
        /// only the candidate needs a null check.
        /// </summary>
        public virtual void MustRecognizedLessThan(double time) 
        {
            _recogTask.MustRecognizedLessThan(time);
            if (_candidateRecogTask != null)
                _candidateRecogTask.MustRecognizedLessThan(time);
        }

        /// <summary>
        /// Only "CN" maps to Langs.CN, and any other code becomes EN. Entries already stored keep
        /// their old keys, and later results use the new codes.
        /// </summary>
        public void ChangeLang(string langFrom, string langTo)
        {
            _langFrom = langFrom;
            _langTo = langTo;
            _recogTask.Lang = (langFrom == "CN" ? Langs.CN : Langs.EN);
            if (_candidateRecogTask != null)
                _candidateRecogTask.Lang = _recogTask.Lang;
        }

        public TAction OnUpdate { get; set; }

        /// <summary>
        /// Offset in seconds that AddSub adds to a segment's times after its PCM has been cut with
        /// the unshifted times.
        /// </summary>
        internal double _time0 = 0;
        
        public BaseAutoSubSpeechRecogTask(string url, string langFrom, string langTo)
        {
            _url = url;
            _langFrom = langFrom;
            _langTo = langTo;

            _translateThreads.Add(new Thread(RunTranslate) { IsBackground = true });
            _translateThreads.Add(new Thread(RunTranslate) { IsBackground = true });

            _audioData = new List<double>();
            _pcmData = new List<short>();

            _recogTask = new BatchSubSpeechRecogTask();
            if (langFrom == "CN") _recogTask.Lang = Langs.CN;
            else _recogTask.Lang = Langs.EN;

            _recogTask.OnSubRecoged += OnSubRecogedAction;
            _recogTask.ResultFilter = CommonHelper.FilterText;
            _recogTask.Init();

            _translateList = new List<SubtitleInfo>();
            _translateCandidateList = new List<SubtitleInfo>();
            // The second engine is built only when the setting is on and SpeechRecogEngine is not
            // "BD". Its results are keyed with "2" appended to the language code, and two more
            // translation threads serve its list.
            if (Setting.IsDoubleEngineEnabledInPlayerVersion && AccountSession.SpeechRecogEngine !="BD")
            {
                _candidateRecogTask = new CandidateBatchSubSpeechRecogTask();
                _candidateRecogTask.Lang = _recogTask.Lang;

                _candidateRecogTask.OnSubRecoged += OnCandidateSubRecogedAction;
                _candidateRecogTask.ResultFilter = CommonHelper.FilterText;
                _candidateRecogTask.Init();
                _translateThreads.Add(new Thread(RunCandidateTranslate) { IsBackground = true });
                _translateThreads.Add(new Thread(RunCandidateTranslate) { IsBackground = true });
            }
        }

        #region 识别事件
        protected void OnSubRecogedAction(double start, double end, string text)
        {
            OnSubRecogedActionCore(start, end, _langFrom, text);
        }

        protected void OnCandidateSubRecogedAction(double start, double end, string text)
        {
            OnSubRecogedActionCore(start, end, _langFrom + "2", text);
        }

        /// <summary>
        /// Matching uses exact equality with the shifted Start and End that AddSub gives both the
        /// subtitle and its SubtitleInfo. Text of one character ends the whole call, so no matching
        /// entry gets it.
        /// </summary>
        protected void OnSubRecogedActionCore(double start, double end, string lang, string text)
        {
            if (_stopped) return;

            for (int i = 0; i < _videoData.Subtitles.Count; i++)
            {
                var item = _videoData.Subtitles[i];
                if (item.Start == start && item.End == end)
                {
                    string text0 = text;

                    double duration = item.End - item.Start;
                    if (text0.Length == 1) return;

                    item.Add(new SubtitleContentData() { Key = lang, Value = text0 });

                    FireUpdateEvent();
                }
            }
        }
        #endregion

        protected void DetectSubs(bool finished = false)
        {
            // Between intermediate passes, at least 10 new buckets (1 s) must have arrived.
            if (!finished && _audioData.Count - _lastDetectIdx < 10) return;
            double threshold = DetectParams.Threshold;
            // Until the end, the last bucket may still be filling, so it waits.
            int complete = finished ? _audioData.Count : _audioData.Count - 1;

            for (; _lastDetectIdx < complete; _lastDetectIdx++)
            {
                var data = _audioData[_lastDetectIdx];
                if (data > threshold)
                {
                    if (_currentSub == null)
                    {
                        _currentSub = new SubtitleData();
                        // Bucket index i covers i*0.1 to i*0.1+0.1 seconds, so bucket 37 gives 3.7
                        // to 3.8.
                        _currentSub.Start = _lastDetectIdx * 0.1;
                    }

                    _currentSub.End = _lastDetectIdx * 0.1 + 0.1;

                    // The cut condition grows stricter as a segment gets longer. With
                    // MaxDurationSeconds 10, a segment at 10.5 s is cut only by a bucket above
                    // 1.5×threshold, and at 11 s only by one above 2×threshold. The cutting bucket
                    // ends the old segment and also starts the new one.
                    if (_currentSub.Duration > DetectParams.MaxDurationSeconds)
                    {
                        var scale = _currentSub.Duration - DetectParams.MaxDurationSeconds;

                        if (data > threshold * (1 + scale))
                        {
                            AddSub(_currentSub);

                            _currentSub = new SubtitleData();
                            _currentSub.Start = _lastDetectIdx * 0.1;
                            _currentSub.End = _lastDetectIdx * 0.1 + 0.1;
                        }
                    }
                }
                else
                {
                    if (_currentSub != null)
                    {
                        // This counts the current quiet bucket plus up to 10 quiet buckets that
                        // follow it, stopping at the first loud one or at complete. The count is
                        // therefore between 1 and 11, and it comes out lower near the data's end.
                        int nonvoiceCount = 1;
                        for (int k = 0; k < 10; k++)
                        {
                            int idx2 = k + _lastDetectIdx + 1;
                            if (idx2 >= complete) break;

                            var nextd = _audioData[idx2];
                            if (nextd < threshold)
                                nonvoiceCount++;
                            else
                                break;
                        }

                        var match = true;
                        // With SplitTimeSpanMS 500, t, t2 and t3 are 5, 3 and 2. A segment under 1
                        // s closes only after more than 5 quiet buckets, one under 2 s after more
                        // than 3, and one under 3 s after more than 2. A segment of 3 s or more
                        // closes at the first quiet bucket. Quiet buckets don't extend End, so a
                        // segment that stays open resumes at the next loud bucket.
                        var t = (int)(5.0 * DetectParams.SplitTimeSpanMS / 500);
                        var t2 = (int)(3.0 * DetectParams.SplitTimeSpanMS / 500);
                        var t3 = (int)(2.0 * DetectParams.SplitTimeSpanMS / 500);
                        if (_currentSub.Duration < 1 && nonvoiceCount <= t)
                        {
                            match = false;
                        }
                        else if (_currentSub.Duration < 2 && nonvoiceCount <= t2)
                        {
                            match = false;
                        }
                        else if (_currentSub.Duration < 3 && nonvoiceCount <= t3)
                        {
                            match = false;
                        }

                        if (match)
                        {
                            AddSub(_currentSub);
                            _currentSub = null;
                        }
                    }
                }
            }

            // At the end of the stream, a segment that is still open is flushed whatever its
            // length.
            if (finished && _currentSub != null)
            {
                AddSub(_currentSub);
                _currentSub = null;
            }
        }

        protected void AddSub(SubtitleData sub)
        {
            _videoData.Add(sub);

            var info = new SubtitleInfo();
            info.Start = sub.Start;
            info.End = sub.End;

            FillAudioData(info);

            // The audio was cut with times relative to the start of _pcmData. Only then are the
            // stored times moved by _time0.
            info.Start += _time0;
            info.End += _time0;

            sub.Start += _time0;
            sub.End += _time0;

            _recogTask.Add(info);

            lock (_translateList)
                _translateList.Add(info);

            if (_candidateRecogTask != null)
            {
                // The candidate gets its own SubtitleInfo, so each engine tracks its own
                // recognized and translated flags. The audio bytes are the same array.
                var info2 = info.Clone();
                info2.Data = info.Data;
                _candidateRecogTask.Add(info2);
                lock (_translateCandidateList)
                    _translateCandidateList.Add(info2);
            }
        }

        #region Audio data
        protected unsafe void FillAudioData(SubtitleInfo info)
        {
            lock (SyncRoot)
            {
                List<short> offShortData = new List<short>();
                // The window is widened by HeadExtendMS/500.0 and TailExtendMS/500.0 seconds, so
                // 100 ms moves the edge by 0.2 s. Sample indexes are clamped to [0, Count-1], and
                // the end index is exclusive. With empty PCM both indexes become -1 and nothing is
                // copied.
                var start0 = info.Start - DetectParams.HeadExtendMS / 500.0;
                var end0 = info.End + DetectParams.TailExtendMS / 500.0;
                int idx0 = (int)(start0 * 16000);
                int idx1 = (int)(end0 * 16000);

                idx0 = Math.Max(0, idx0);
                idx0 = Math.Min(idx0, _pcmData.Count - 1);
                idx1 = Math.Max(0, idx1);
                idx1 = Math.Min(idx1, _pcmData.Count - 1);

                for (int i = idx0; i < idx1; i++)
                {
                    offShortData.Add(_pcmData[i]);
                }

                var offShortArray = offShortData.ToArray();
                var offByteArray = new byte[offShortData.Count * 2];

                // Each 16-bit sample is written into the byte array through a pointer, so the
                // bytes come out in the machine's byte order, two per sample.
                fixed (short* pSArray = offShortArray)
                {
                    fixed (byte* pBArray = offByteArray)
                    {
                        short* pS1 = (short*)pBArray;
                        for (int i = 0; i < offShortArray.Length; i++)
                        {
                            pS1[i] = pSArray[i];
                        }
                    }
                }

                info.Data = offByteArray;
            }
        }
        #endregion

        /// <summary>
        /// In the base class, only items with recognized raw text need translating. Items that
        /// don't are marked done without a call.
        /// </summary>
        protected virtual bool NeedTranslate(SubtitleInfo item) { return !string.IsNullOrEmpty(item.TextRaw); }

        protected void RunTranslate() { RunTranslateCore(_translateList, _langTo, false); }

        protected void RunCandidateTranslate() { RunTranslateCore(_translateCandidateList, _langTo, true); }

        protected void RunTranslateCore(List<SubtitleInfo> list, string langTo, bool isCandidateTasks)
        {
            if (isCandidateTasks) langTo += "2";
            // Each thread takes its own session from the cache.
            var session = TaskSessionCache<ITranslateTaskSession, TranslateTaskSessionFactory>.Instance.Get();
            while (true)
            {
                if (_stopped) return;
                SubtitleInfo subToTranslate = null;
                lock (list)
                {
                    // The scan keeps overwriting subToTranslate, so the last eligible item in the
                    // list is picked, which is the most recently added one.
                    foreach (var item in list)
                    {
                        if (item.IsRecognized && !item.IsTranslated)
                        {
                            if (!NeedTranslate(item))
                            {
                                item.IsTranslated = true;
                                continue;
                            }
                            else
                            {
                                subToTranslate = item;
                            }
                        }
                    }
                    // Marked inside the lock, so the other thread skips it even if the translation
                    // fails or comes back empty. It is not retried.
                    if (subToTranslate != null) subToTranslate.IsTranslated = true;
                }

                // Nothing pending means a 1 s wait before the next scan.
                if (subToTranslate == null)
                {
                    Thread.Sleep(1000);
                    continue;
                }

                var task = new TranslateTask();
                task.Subtitle = subToTranslate;
                task.Session = session;
                task.OriginalLanguage = _langFrom;
                task.Original = subToTranslate.TextRaw;
                task.IsCandidateTask = isCandidateTasks;

                if (!task.IsTranslated)
                {
                    if (!string.IsNullOrEmpty(task.Original) && string.IsNullOrEmpty(subToTranslate.TextTranslated))
                    {
                        task.Translate();
                        if (_stopped) return;

                        subToTranslate.TextTranslated = task.Translation;
                        if (!string.IsNullOrEmpty(subToTranslate.TextTranslated))
                        {
                            for (int i = 0; i < _videoData.Subtitles.Count; i++)
                            {
                                var vsub = _videoData.Subtitles[i];
                                if (vsub.Start == subToTranslate.Start && vsub.End == subToTranslate.End)
                                {
                                    // Translations are stored under langTo, which has "2" appended
                                    // for the candidate list. Only the text before the first
                                    // semicolon is kept.
                                    vsub.Add(new SubtitleContentData() { Key = langTo, Value = FilterTextTranslated(subToTranslate.TextTranslated) });
                                    FireUpdateEvent();
                                }
                            }
                        }

                        Thread.Sleep(50);
                    }
                    else
                    {
                        task.IsTranslated = true;
                        task.Translation = string.Empty;
                    }
                }
            }
        }

        protected string FilterTextTranslated(string txt)
        {
            if (string.IsNullOrEmpty(txt)) return txt;
            // The ASCII ';' takes priority, and the full-width '；' is looked for only when there
            // is no ASCII one. So "a；b;c" becomes "a；b".
            var idx = txt.IndexOf(';');
            if (idx < 0) idx = txt.IndexOf('；');
            if (idx >= 0) txt = txt.Substring(0, idx);

            return txt;
        }

        public void StartRecog()
        {
            _recogTask.Start();
            if (_candidateRecogTask != null)
                _candidateRecogTask.Start();
        }

        public virtual void Stop()
        {
            _stopped = true;

            _recogTask.Stop();
            if (_candidateRecogTask != null)
                _candidateRecogTask.Stop();

            // Clearing OnUpdate means that a result arriving after Stop fires nothing.
            OnUpdate = null;
        }

        public virtual void Start(VideoData videoData, double time)
        {
        }

        protected void FireUpdateEvent()
        {
            // A local copy means Stop clearing OnUpdate between the check and the call cannot
            // cause a null call.
            var onUpdate = OnUpdate;
            if (onUpdate != null) onUpdate();
        }
    }
}
