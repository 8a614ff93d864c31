/*
 * Turns a media file's audio into timed subtitle entries with recognized and translated text while
 * the video plays. A detect thread reads audio frames, resamples the first channel to 16 kHz, sums
 * loudness into 0.1 s bins and cuts loud stretches into segments. Each segment goes into the
 * shared VideoData, its PCM slice goes to the recognition task, and it is queued for translation.
 * The recognizer callback adds source-language text and two translate threads add target-language
 * text, each finding the subtitle by exact Start and End. The threads are created in the
 * constructor, so Start can run only once per instance; Stop ends the work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldania.Media.IO;
using Weldania.Video.Subtitles.Serialize;
using System.Windows.Forms;
using Weldania.Video.Subtitles.SubRecog;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class AutoSubTaskByFFmpeg : IAutoSubTask
    {
        string _url;
        System.Threading.Thread _detectThread;
        MediaFile _media;
        int _sampleSize;
        /// <summary>
        /// Mono samples at 16 kHz, counted from the seek point rather than from the start of the
        /// media.
        /// </summary>
        List<Int16> _pcmData;
        /// <summary>
        /// One entry per 1600 samples (0.1 s), holding the mean absolute amplitude of that bin
        /// scaled to 0..1.
        /// </summary>
        List<double> _audioData;
        VideoData _videoData;
        /// <summary>
        /// Next 0.1 s bin that DetectSubs will examine; it persists across calls.
        /// </summary>
        int _lastDetectIdx = 0;
        double _bytesPerSecond;
        /// <summary>
        /// Seconds of source audio consumed so far, measured from the seek point.
        /// </summary>
        double _audioDataTimeMax;
        bool _stopped;
        /// <summary>
        /// The segment still open between DetectSubs calls; null while the audio is quiet.
        /// </summary>
        SubtitleData CurrentSub;
        Tasks.PCMAudioRecogTask _recogTask;
        List<SubtitleInfo> _translateList;
        /// <summary>
        /// Seek offset in seconds, added to every segment so its times match player time.
        /// </summary>
        internal double _time0;
        /// <summary>
        /// Records the player position, which RunTranslate uses to skip stale lines, and passes it
        /// on to the recognizer.
        /// </summary>
        public void MustRecognizedLessThan(double time)
        {
            _currentPlayerTime = time;
            _recogTask.MastRecognizedLessThan(time);
        }
        public Action OnUpdate { get; set; }
        internal bool IsOnlineVideo { get;set;}
        void FireUpdateEvent()
        {
            var onUpdate = OnUpdate;
            if (onUpdate != null)
                onUpdate();
        }
        object SyncRoot = new object();
        object AudioDataSyncRoot = new object();
        /// <summary>
        /// Bin loudness above this value counts as sound; a 10 s segment is force-cut only above
        /// twice this value.
        /// </summary>
        internal double Threshold = 0.0025;
        /// <summary>
        /// 将短于此时间值的句子分割，默认500ms
        /// </summary>
        internal double SplitTimeSpanMS = 500;
        internal double HeadExtendMS = 200;
        internal double TailExtendMS = 500;
        internal string LangFrom = "CN";
        internal string LangTo = "EN";
        /// <summary>
        /// Any langFrom other than "CN" selects English recognition. Two translate threads are
        /// created so that two requests can run at once.
        /// </summary>
        public AutoSubTaskByFFmpeg(string url, string langFrom, string langTo, bool isOnlineVideo)
        {
            IsOnlineVideo = isOnlineVideo;
            _url = url;
            this.LangFrom = langFrom;
            this.LangTo = langTo;
            _translateThreads = new List<System.Threading.Thread>();
            _detectThread = new System.Threading.Thread(RunDetect);
            _translateThreads.Add(new System.Threading.Thread(RunTranslate));
            _translateThreads.Add(new System.Threading.Thread(RunTranslate));
            _audioData = new List<double>();
            _pcmData = new List<Int16>();
            _recogTask = new Tasks.PCMAudioRecogTask();
            if (langFrom == "CN")
                _recogTask.Lang = Langs.CN;
            else _recogTask.Lang = Langs.EN;
            _recogTask.OnSubDetected = OnSubDetectedAction;
            _recogTask.ResultFilter = CommonHelper.FilterText;
            _recogTask.Init();
            _translateList = new List<SubtitleInfo>();
        }
        /// <summary>
        /// Results of a single character are dropped. Any other result is added as source-language
        /// text to every subtitle whose times match exactly.
        /// </summary>
        void OnSubDetectedAction(double start, double end, string text)
        {
            if (_stopped) return;
            for (int i = 0; i < _videoData.Subtitles.Count; i++)
            {
                var sub = _videoData.Subtitles[i];
                if (sub.Start == start && sub.End == end)
                {
                    var txt = text;
                    if (txt.Length == 1)
                        return;
                    sub.Add(new SubtitleContentData { Key = this.LangFrom, Value = txt });
                    FireUpdateEvent();
                }
            }
        }
        /// <summary>
        /// Runs on the detect thread until _stopped is set or the audio stream ends.
        /// </summary>
        unsafe void RunDetect()
        {
            var ab = new AudioBuffer(1920000);
            // An online stream is seeked only beyond 20 s; otherwise _time0 is reset, so subtitle
            // times begin at zero.
            if(!IsOnlineVideo && _time0>0)//在本地视频跳转时速度很快
            {
                _media.VideoStream.Seek(_time0, false);
            }
            else
                if (_time0 > 20)
            {
                _media.VideoStream.Seek(_time0, false);
            }
            else _time0 = 0;
            while (!_stopped)
            {
                try
                {
                    _media.AudioStream.ReadAudioFrame(ab);
                }
                catch (System.IO.EndOfStreamException)
                {
                    // End of stream closes any open segment before the thread exits.
                    DetectSubs(true);
                    break;
                }
                if (ab.Length > 0)
                {
                    lock (SyncRoot)
                    {
                        var pb = (Int16*)ab.Data;
                        int count = ab.Length / 2;
                        int channels = _media.AudioStream.Channels;
                        var time1 = _audioDataTimeMax;
                        // A frame covers ab.Length / _bytesPerSecond seconds. For example, 48 kHz
                        // stereo 16-bit audio is 192000 B/s, so a 3840-byte frame spans 0.02 s and
                        // yields 320 samples at 16 kHz.
                        var time2 = _audioDataTimeMax + ab.Length / _bytesPerSecond;
                        _audioDataTimeMax = time2;
                        while (true)
                        {
                            // The time of the next 16 kHz sample. The loop emits samples until
                            // that time reaches the end of this frame.
                            var pcmIdx = (double)(_pcmData.Count) / 16000;
                            if (pcmIdx >= time2) break;
                            int idx = 0;
                            if (pcmIdx >= time1 && pcmIdx < time2)
                            {
                                // The nearest source sample, multiplied by the channel count so it
                                // lands on the first channel of interleaved data. At 48 kHz
                                // stereo, 0.01 s into the frame gives 480*2 = 960.
                                idx = (int)Math.Round((pcmIdx - time1) * _media.AudioStream.SampleRate) * channels;
                            }
                            if (idx >= count)
                            {
                                // Clamps rounding overflow to the first channel of the last sample
                                // frame.
                                idx = count - channels;
                            }
                            var d = pb[idx];
                            var detectIdx = _pcmData.Count / 1600;
                            _pcmData.Add(d);
                            lock (AudioDataSyncRoot)
                            {
                                // Each sample adds |d|/32767/1600, so a full bin holds the bin's
                                // mean normalized amplitude.
                                if (detectIdx < _audioData.Count)
                                    _audioData[detectIdx] += Math.Abs(d * (1.0 / short.MaxValue / 1600));
                                else
                                    _audioData.Add(Math.Abs(d * (1.0 / short.MaxValue / 1600)));
                            }
                        }
                        DetectSubs();
                    }
                }
                else
                {
                    // An empty read flushes all bins as finished, including the open segment, but
                    // the loop keeps reading.
                    DetectSubs(true);
                }
            }
        }
        void DetectSubs(bool finished = false)
        {
            // Unless finishing, this waits until at least 10 new bins (1 s) exist, so the silence
            // look-ahead has data.
            if (!finished && (_audioData.Count - _lastDetectIdx) < 10)
                return;
            var threshold = Threshold;
            // Only bins filled with all 1600 samples are processed, unless the stream is finished.
            var complete = finished ? _audioData.Count : Math.Min(_audioData.Count, _pcmData.Count / 1600);
            while (true)
            {
                if (_lastDetectIdx >= complete)
                    break;
                var volume = _audioData[_lastDetectIdx];
                if (volume > threshold)
                {
                    if (CurrentSub == null)
                    {
                        CurrentSub = new SubtitleData();
                        CurrentSub.Start = (_lastDetectIdx) * 0.1;
                    }
                    CurrentSub.End = (_lastDetectIdx) * 0.1 + 0.1;

                    // A segment longer than 10 s is cut at a loud bin, and a new one starts at
                    // that bin.
                    if (CurrentSub.Duration > 10 && volume > threshold * 2)
                    {
                        AddSub(CurrentSub);
                        CurrentSub = new SubtitleData();
                        CurrentSub.Start = (_lastDetectIdx) * 0.1;
                        CurrentSub.End = (_lastDetectIdx) * 0.1 + 0.1;
                    }
                }
                else if (CurrentSub != null)
                {
                    var breakIdx = 1;
                    bool appendSub = true;
                    
                    // breakIdx is 1 plus the number of quiet bins that follow, capped at 10 and
                    // limited to the bins available so far.
                    for (int i = 0; i < 10; i++)
                    {
                        var silenceIdx = i + _lastDetectIdx + 1;
                        if (silenceIdx >= complete) break;
                        if (_audioData[silenceIdx] >= threshold) break;
                        breakIdx++;
                    }
                    // With the default 500 ms these limits are 5, 3 and 2 bins. A 0.8 s segment
                    // followed by 4 quiet bins and then sound gets breakIdx 4, which is at most 5,
                    // so it stays open and the gap is bridged.
                    var idx1 = (int)(5 * SplitTimeSpanMS / 500);
                    var idx2 = (int)(3 * SplitTimeSpanMS / 500);
                    var idx3 = (int)(2 * SplitTimeSpanMS / 500);
                    if (CurrentSub.Duration < 1 && breakIdx <= idx1)
                        appendSub = false;
                    else if (CurrentSub.Duration < 2 && breakIdx <= idx2)
                        appendSub = false;
                    else if (CurrentSub.Duration < 3 && breakIdx <= idx3)
                        appendSub = false;
                    // When the segment stays open, its End is left alone; the next loud bin
                    // extends it.
                    if (appendSub)
                    {
                        AddSub(CurrentSub);
                        CurrentSub = null;
                    }
                }
                _lastDetectIdx++;
            }
            // When finishing, a segment still open at the end is closed.
            if (finished && CurrentSub != null)
            {
                AddSub(CurrentSub);
                CurrentSub = null;
            }
        }
        /// <summary>
        /// PCM is sliced with times relative to the seek point, so FillAudioData must run before
        /// the _time0 shift. Sub and info are shifted by the same amount because later lookups
        /// match them by exact Start and End.
        /// </summary>
        private void AddSub(SubtitleData sub)
        {
            _videoData.Add(sub);
            var info = new SubtitleInfo();
            info.Start = sub.Start;
            info.End = sub.End;
            FillAudioData(info);
            _recogTask.Add(info);
            info.Start += _time0;
            info.End += _time0;
            sub.Start += _time0;
            sub.End += _time0;
            lock (_translateList)
            {
                _translateList.Add(info);
            }
        }
        /// <summary>
        /// Copies the segment's 16 kHz samples into a byte array in native order. SyncRoot is
        /// re-entered without blocking when called from the detect thread.
        /// </summary>
        unsafe void FillAudioData(SubtitleInfo info)
        {
            lock (SyncRoot)
            {
                var data = new List<short>();
                // The slice is widened by HeadExtendMS/500 s before and TailExtendMS/500 s after;
                // with the defaults that is 0.4 s and 1 s.
                var start = (info.Start - HeadExtendMS/500);
                var end = (info.End + TailExtendMS / 500);
                var i1 = (int)((start) * 16000);
                var i2 = (int)((end) * 16000);
                i1 = Math.Max(0, i1);
                // Both indices are clamped to the buffer. The last buffered sample is never
                // included, and an empty buffer yields no data.
                i1 = Math.Min(i1, _pcmData.Count - 1);
                i2 = Math.Max(0, i2);
                i2 = Math.Min(i2, _pcmData.Count - 1);
                for (int i = i1; i < i2; i++)
                {
                    data.Add(_pcmData[i]);
                }
                var d = data.ToArray();
                var d2 = new byte[data.Count * 2];
                fixed (short* p1 = d)
                {
                    fixed (byte* p2 = d2)
                    {
                        var p3 = (short*)p2;
                        for (int i = 0; i < d.Length; i++)
                        {
                            p3[i] = p1[i];
                        }
                    }
                }
                info.Data = d2;
            }
        }
        List<System.Threading.Thread> _translateThreads;
        double _currentPlayerTime = 0;
        /// <summary>
        /// Runs on each of the two translate threads, polling the shared queue until stopped.
        /// </summary>
        void RunTranslate()
        {
            var zidong = ZiDongSession.Get();
            while (true)
            {
                if (_stopped)
                    break;
                SubtitleInfo info = null;
                lock (_translateList)
                {
                    // Empty results, and lines that ended more than 0.2 s before the player time,
                    // are marked done without translation. Of the remaining candidates the last in
                    // the list wins, so the newest line goes first.
                    foreach (var t in _translateList)
                    {
                        if (t.IsRecognized && !t.IsTranslated)
                        {
                            if (string.IsNullOrEmpty(t.TextRaw) || t.End <= _currentPlayerTime-0.2)
                            {
                                t.IsTranslated = true;
                                continue;
                            }
                            info = t;
                        }
                    }
                    // The choice is marked under the lock, so the other translate thread cannot
                    // take the same item.
                    if (info != null) info.IsTranslated = true;
                }
                if (info == null)
                {
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
                var task = new SubtitleTask();
                task.ZiDong = zidong;
                task.Start = info.Start;
                task.End = info.End;
                task.IsEnglish = LangFrom == "EN";
                task.Text = info.TextRaw;
                task.TranslateService = "ZIDONG";
                if (task.IsTranslated) continue;
                if (!string.IsNullOrEmpty(task.Text) && string.IsNullOrEmpty(info.TextTranslated))
                {
                    task.Translate();
                    if (_stopped)
                        break;
                    info.TextTranslated = task.TranslateText;
                    if (!string.IsNullOrEmpty(info.TextTranslated))
                    {
                        // Translated text is attached to every subtitle with exactly matching
                        // times, after cutting it at the first semicolon.
                        for (int i = 0; i < _videoData.Subtitles.Count; i++)
                        {
                            var sub = _videoData.Subtitles[i];
                            if (sub.Start == info.Start && sub.End == info.End)
                            {
                                sub.Add(new SubtitleContentData { Key = this.LangTo, Value = FilterTextTranslated(info.TextTranslated) });
                                FireUpdateEvent();
                            }
                        }
                    }
                    // Waits 200 ms between translation requests.
                    System.Threading.Thread.Sleep(200);
                }
                else
                {
                    task.IsTranslated = true;
                    task.TranslateText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Keeps the text before the first ASCII semicolon; only if there is none does it cut at
        /// the full-width semicolon. For example, "hello; hi" becomes "hello".
        /// </summary>
        private string FilterTextTranslated(string txt)
        {
            if (string.IsNullOrEmpty(txt))
                return txt;
            var idx = txt.IndexOf(';');
            if (idx < 0)
                idx = txt.IndexOf('；');
            if (idx >= 0)
                txt = txt.Substring(0, idx);
            return txt;
        }

        /// <summary>
        /// time is the seek offset in seconds. The checks throw before any thread starts when the
        /// media cannot be opened, has no audio, or lacks the 16-bit samples that RunDetect reads
        /// as Int16.
        /// </summary>
        public void Start(VideoData videoData,double time)
        {
            _time0 = time;
            _stopped = false;
            _videoData = videoData;
            try
            {
                _media = new MediaFile(_url);
            }catch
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
            _sampleSize = _media.AudioStream.SampleRate;
            _bytesPerSecond = _media.AudioStream.UncompressedBytesPerSecond;
            _audioDataTimeMax = 0;
            _detectThread.Start();
            _recogTask.Start();
            foreach (var t in _translateThreads)
                t.Start();
        }
        /// <summary>
        /// The translate threads are not aborted. They exit when they next check _stopped, and
        /// clearing OnUpdate stops further update events.
        /// </summary>
        public void Stop()
        {
            _stopped = true;
            if (_detectThread != null)
                _detectThread.Abort();
            _recogTask.Stop();
            OnUpdate = null;
        }
    }
}
