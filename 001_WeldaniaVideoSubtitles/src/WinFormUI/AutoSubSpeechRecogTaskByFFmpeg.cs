/*
 * Decodes a video's audio with MediaFile on a background thread and feeds it into the base class
 * buffers used for speech recognition. Start opens and checks the media, then starts the detect
 * thread and the translation threads. RunDetect seeks to the start time and reads audio frames.
 * From each frame it takes one sample per 1/16000 s, from the first channel of the nearest frame.
 * Each sample is appended to _pcmData, and a per-0.1 s average amplitude is built in _audioData.
 * DetectSubs(false) follows each frame and DetectSubs(true) follows the end of the stream.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO;
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Media.IO;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// 自动识别语音任务
    /// </summary>
    public class AutoSubSpeechRecogTaskByFFmpeg : BaseAutoSubSpeechRecogTask, IAutoSubSpeechRecogTask
    {
        /// <summary>
        /// 侦测语音识别线程
        /// </summary>
        Thread _detectThread;
        /// <summary>
        /// 视频文件
        /// </summary>
        MediaFile _media;
        int _sampleSize;
        double _bytesPerSecond;
        double _audioDataTimeMax = 0;
        /// <summary>
        /// Records the player's position so NeedTranslate can judge against it, then applies the
        /// base rule.
        /// </summary>
        public override void MustRecognizedLessThan(double time)
        {
            _currentPlayerTime = time;
            base.MustRecognizedLessThan(time);
        }

        /// <summary>
        /// Written by the caller of MustRecognizedLessThan and read by the translation threads
        /// through NeedTranslate.
        /// </summary>
        double _currentPlayerTime;

        /// <summary>
        /// 是否在线视频
        /// </summary>
        /// <date>2017年8月16日 19:44:37</date>
        /// <remarks>
        /// 播放在线视频时，不能Seek
        /// </remarks>
        internal bool IsOnlineVideo
        {
            get;
            set;
        }

        public AutoSubSpeechRecogTaskByFFmpeg(string url, string langFrom, string langTo,bool isOnlineVideo)
            : base(url, langFrom, langTo)
        {
            IsOnlineVideo = isOnlineVideo;
            this._detectThread = new Thread(RunDetect);
            this._detectThread.IsBackground = true;
        }

        unsafe void RunDetect()
        {
            // Reusable frame buffer with a capacity of 1,920,000 bytes.
            AudioBuffer audioBuffer = new AudioBuffer(192 * 10000);
            // A local file seeks to any positive start time. An online video seeks only past 20 s.
            // Otherwise decoding starts from the beginning and _time0 is reset to 0.
            if (!IsOnlineVideo && _time0 > 0)
                _media.VideoStream.Seek(_time0, false);
            else
            {
                if (_time0 > 20)
                    _media.VideoStream.Seek(_time0, false);
                else
                    _time0 = 0;
            }
            while (!_stopped)
            {
                try
                {
                    _media.AudioStream.ReadAudioFrame(audioBuffer);
                }
                catch (EndOfStreamException)
                {
                    DetectSubs(true);
                    break;
                }
                if (audioBuffer.Length > 0)
                {
                    // SyncRoot guards _pcmData against the base class readers, and
                    // AudioDataSyncRoot separately guards _audioData.
                    lock (base.SyncRoot)
                    {
                        short* f = (short*)audioBuffer.Data;
                        int len = audioBuffer.Length / 2;
                        int chn = _media.AudioStream.Channels;
                        // Frame times run on a timeline that starts at 0 where decoding began;
                        // each frame lasts Length / _bytesPerSecond seconds.
                        double start = _audioDataTimeMax;
                        double end = start + audioBuffer.Length / _bytesPerSecond;
                        _audioDataTimeMax = end;
                        // Adds 16 kHz samples until the output covers this frame's end. For
                        // example, at 48 kHz stereo (192,000 bytes/s) a 4608-byte frame lasts
                        // 0.024 s, so the loop runs until _pcmData holds 384 samples in total.
                        while (_pcmData.Count / 16000.0 < end)
                        {
                            double curTime = _pcmData.Count / 16000.0;
                            int index = 0;
                            // The index counts interleaved samples, so multiplying by chn lands on
                            // the first channel: 0.01 s into a 48 kHz stereo frame gives
                            // round(480) * 2 = 960. Output times before this frame's start keep
                            // index 0.
                            if (curTime >= start && curTime < end)
                            {
                                index = (int)Math.Round((curTime - start) * _media.AudioStream.SampleRate) * chn;
                            }
                            // An index past the frame's samples is pulled back to the last sample
                            // frame.
                            if (index > len)
                                index = len - chn;

                            short v = f[index];
                            // Each block spans 1600 samples, 0.1 s at 16 kHz. Each sample adds |v|
                            // / 32767 / 1600, so a full block holds the average normalized
                            // amplitude, roughly 0 to 1.
                            int sep = _pcmData.Count / 1600;
                            _pcmData.Add(v);

                            lock (AudioDataSyncRoot)
                            {
                                if (sep < _audioData.Count)
                                    _audioData[sep] += Math.Abs(v * (1.0 / short.MaxValue / 1600));
                                else
                                    _audioData.Add(Math.Abs(v * (1.0 / short.MaxValue / 1600)));
                            }
                        }
                    }

                    DetectSubs(false);
                }
                else
                {
                    // An empty read is handled like the end of the stream and flushes detection,
                    // but the loop keeps running until _stopped is set.
                    DetectSubs(true);
                }
            }
        }
        /// <summary>
        /// With the player at 10.0 s, a subtitle ending at 9.9 s is still translated, while one
        /// ending at 9.7 s is skipped.
        /// </summary>
        protected override bool NeedTranslate(SubtitleInfo item)
        {
            // 使用现在播放器中的时间进行判断，而不采用Media中的时间
            return !String.IsNullOrEmpty(item.TextRaw) && item.End > _currentPlayerTime - .2;
        }

        public override void Start(VideoData videoData, double time)
        {
            _time0 = time;
            _stopped = false;
            _videoData = videoData;
            // Any failure in the MediaFile constructor is rethrown as NotImplementedException
            // carrying a message the user can read.
            try
            {
                _media = new MediaFile(_url);
            }
            catch
            {
                throw new NotImplementedException("视频初始化失败: 视频链接已失效或者格式不支持");
            }
            if (_media == null)
                throw new NotImplementedException("视频初始化失败: 视频链接已失效或者格式不支持");
            if (_media.AudioStream == null)
            {
                throw new NotImplementedException("视频中没有声音");
            }
            // Only 16-bit samples are accepted, because RunDetect reads the buffer as shorts.
            if (_media.AudioStream.SampleSize != 16)
            {
                throw new NotImplementedException("当前只支持16位音频，该视频里的音频格式尚不支持");
            }

            // _sampleSize receives the sample rate, not a byte size.
            _sampleSize = _media.AudioStream.SampleRate;
            _bytesPerSecond = _media.AudioStream.UncompressedBytesPerSecond;
            // Resetting this here makes each run's frame timeline start at 0. Start can run only
            // once per instance, since _detectThread is created in the constructor and a Thread
            // can be started only once.
            _audioDataTimeMax = 0;
            _detectThread.Start();
            foreach (Thread item in _translateThreads)
            {
                item.Start();
            }
        }
        public override void Stop()
        {
            base.Stop();
            // The loop ends at its next check of _stopped; aborting a thread that is already ending
            // crashes Mono, so only one that hangs is aborted.
            if (_detectThread != null && _detectThread.IsAlive && !_detectThread.Join(1000))
                _detectThread.Abort();
        }
    }
}
