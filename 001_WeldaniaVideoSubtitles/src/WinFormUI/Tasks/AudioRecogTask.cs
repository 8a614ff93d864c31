/*
 * Runs speech recognition over the audio behind a list of subtitle time spans. Recog blocks its
 * caller. It gathers the audio segments that overlap any subtitle, cuts one clip per subtitle, and
 * hands each clip to a three-thread SubTaskWorker as a SpeechRecogAction, with OnSubDetected
 * passed along. Stop sets a flag that Recog checks between subtitles and while it waits for the
 * pool to drain.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Weldania.Media.IO;
using Weldania.Video.Subtitles.SubRecog;

namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    /// <summary>
    /// 识别语音字幕
    /// </summary>
    public class AudioRecogTask
    {
        //异步线程数
        private const int AudioRecogThreadCount = 3;

        //媒体信息
        private MediaFile _reader;

        //是否停止
        public bool _stopped = false;

        //工人实例
        private SubTaskWorker _worker = null;

        /// <summary>
        /// 任务名
        /// </summary>
        public string Name { get { return "语音识别"; } }

        /// <summary>
        /// 识别字幕语言
        /// </summary>
        public Langs Lang { get; set; }

        /// <summary>
        /// 当识别到字幕时
        /// </summary>
        public OnSubDetectedAction OnSubDetected { get; set; }


        object SyncRoot = new object();

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="reader"></param>
        public AudioRecogTask(MediaFile reader)
        {
            _reader = reader;

        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // Only sets the flag; a running Recog sees it at its next check and marks the worker
            // stopped before returning.
            _stopped = true;
            System.GC.Collect();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public bool Init()
        {
            return true;
        }

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            _stopped = false;
        }


        /// <summary>
        /// Stops and drops the pool left from an earlier Recog before a new one is built.
        /// </summary>
        private void ClearWorker()
        {
            if (_worker != null)
            {
                _worker.Stopped = true;
                _worker.Stop();
                _worker = null;
            }
        }

        public int GetFinishedCount()
        {
            // Zero before the first Recog; after that it counts finished actions in the current
            // pool.
            if (_worker == null) return 0;
            return _worker.GetFinishedCount();
        }

        /// <summary>
        /// 异步进行字幕识别
        /// </summary>
        /// <param name="subtitles"></param>
        public void Recog(List<SubtitleInfo> subtitles)
        {
            if (_reader == null)
            {
                return;
            }
            ClearWorker();

            _worker = new SubTaskWorker(AudioRecogThreadCount);
            _worker.Start();

            ZiDongSession.ClearCache();

            SampleSet allSegs = new SampleSet(16000);
            VideoHelper.ForEachSeg(_reader, seg =>
            {
                foreach (var sub in subtitles)
                {
                    // The break adds each segment at most once, even when it overlaps several
                    // subtitles; segments outside every subtitle are skipped.
                    if (seg.Match(sub.Start, sub.End))
                    {
                        allSegs.Add(seg);
                        break;
                    }
                }
            }, Weldania.Video.Subtitles.WinFormUI.Stop.Empty, progress => { });

            System.GC.Collect();
            System.GC.Collect();
            byte[] data = null;

            foreach (var sub in subtitles)
            {
                //终止？
                if (_stopped)
                {
                    _worker.Stopped = true;
                    return;
                }

                lock (SyncRoot)
                {
                    // The clip runs 0.03 past the subtitle's end; a null result skips that
                    // subtitle.
                    data = allSegs.GetPCM(sub.Start, sub.End + 0.03);
                }

                if (data == null) continue;
                // Back-pressure: the loop polls every 2 seconds until at most 10 actions are
                // unfinished, so the clips for a long video are not all queued at once.
                while (_worker.GetUnfinishedCount() > 10)
                {
                    Thread.Sleep(2000); 
                }

                SpeechRecogAction recog = new SpeechRecogAction();
                recog.Data = data;
                recog.Subtitle = sub;
                recog.Lang = AccountSession.Instance.Video.LangFrom;
                recog.ResultFilter = CommonHelper.FilterText;
                recog.OnSubDetected = OnSubDetected;
                _worker.Add(recog);
            }

            // Recog returns only when every added action has finished or Stop has been called.
            while (_worker.GetUnfinishedCount() > 0)
            {
                if (_stopped)
                {
                    _worker.Stopped = true;
                    return;
                }

                Thread.Sleep(2000);
            }
        }
    }
}
