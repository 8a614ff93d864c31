/*
 * Recognizes speech for a list of subtitles directly from a media file. Recog reads the file's
 * segments once and keeps only those that overlap a subtitle. It then cuts each subtitle's PCM
 * span from that sample set and queues one SubSpeechRecogAction per span on a fresh TaskScheduler.
 * It blocks the caller until every queued action finishes or a stop is requested. Queuing pauses
 * while more than ten actions are unfinished.
 */
using System;
using System.Collections.Generic;
using Weldania.Media.IO;

namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    public class SpeechRecogTask : IRecogTask
    {
        private MediaFile _reader;
        public bool _stopped = false;
        private TaskScheduler _worker;

        public SpeechRecogTask(MediaFile reader)
        {
            _reader = reader;
        }

        public string Name
        {
            get { return "语音识别"; }
        }

        public Langs Lang { get; set; }

        public OnSubDetectedAction OnSubRecoged { get; set; }

        public Stop StopCmd { get; set; }

        object SyncRoot = new object();

        /// <summary>
        /// Only sets the flag; Recog notices it at its next subtitle or wait cycle and tears the
        /// worker down there.
        /// </summary>
        public void Stop()
        {
            _stopped = true;
            GC.Collect();
        }

        public bool Init()
        {
            return true;
        }

        public void Start()
        {
            _stopped = false;
        }

        private void ClearWorker()
        {
            if (this._worker != null)
            {
                this._worker.Stopped = true;
                this._worker.Stop();
                this._worker = null;
            }
        }

        public int GetFinishedCount()
        {
            if (this._worker == null)
                return 0;

            return this._worker.GetFinishedCount();
        }

        public void Recog(List<SubtitleInfo> subtitles)
        {
            if (_reader == null)
                return;

            ClearWorker();
            _worker = new TaskScheduler(TaskSessionCache<ISubRecogTaskSession, SpeechRecogTaskSessionFactory>.Instance.MaxThreadCount);
            _worker.Start();

            TaskSessionCache<ISubRecogTaskSession, SpeechRecogTaskSessionFactory>.Instance.Clear();

            SampleSet sampleSet = new SampleSet(16000);

            // Keeps only segments that overlap at least one subtitle; the break stops a segment
            // from being added twice when it overlaps several subtitles.
            VideoHelper.ForEachSeg(_reader, (seg) =>
            {
                foreach (SubtitleInfo subtitle in subtitles)
                {
                    if (seg.Match(subtitle.Start, subtitle.End))
                    {
                        sampleSet.Add(seg);
                        break;
                    }
                }
            }, this.StopCmd, (progress) =>
            {
            });


            GC.Collect();
            GC.Collect();

            byte[] pcm = null;

            foreach (SubtitleInfo subtitle in subtitles)
            {
                // StopCmd is dereferenced on every pass, so it must be set before Recog is called.
                if (StopCmd.On)
                {
                    _stopped = true;
                }

                if (_stopped)
                {
                    ClearWorker();
                    return;
                }

                lock (SyncRoot)
                {
                    // The end is padded by 0.03, so a subtitle from 1.00 to 2.50 requests 1.00 to
                    // 2.53. A null result skips the subtitle without queuing anything.
                    pcm = sampleSet.GetPCM(subtitle.Start, subtitle.End + 0.03);
                }

                if (pcm == null)
                {
                    continue;
                }


                // While more than ten actions are unfinished, this waits in 2 s steps. A stop
                // request ends the wait, but the current subtitle is still queued, and the stop
                // takes effect on the next pass.
                while (_worker.GetUnfinishedCount() > 10)
                {
                    if (StopCmd.On)
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(2000);
                }

                SubSpeechRecogAction action = new SubSpeechRecogAction();
                action.Data = pcm;
                action.Subtitle = subtitle;
                // The language comes from the account session, not from this task's Lang property.
                action.Lang = AccountSession.Instance.Video.LangFrom;
                action.ResultFilter = CommonHelper.FilterText;
                action.OnSubDetected = OnSubRecoged;

                _worker.Add(action);
            }

            // Polls every 2 s until every queued action has finished; a stop request tears the
            // worker down instead of waiting.
            while (_worker.GetUnfinishedCount() > 0)
            {
                if (StopCmd.On)
                {
                    _stopped = true;
                }

                if (_stopped)
                {
                    ClearWorker();
                    return;
                }

                System.Threading.Thread.Sleep(2000);
            }
        }
    }
}
