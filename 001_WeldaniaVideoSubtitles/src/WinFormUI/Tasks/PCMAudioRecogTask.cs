/*
 * Sends subtitle audio segments to speech recognition on a worker with five threads. Start
 * replaces any existing worker with a new one and clears the ZiDongSession cache. Add wraps each
 * segment in a SpeechRecogAction carrying the task's language code, callback and filter, then
 * hands it to the worker. Stop, through ClearWorker, flags, stops and drops the worker, and
 * GetFinishedCount reports zero while no worker exists.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    using Weldania.Media.IO;
    using Weldania.Video.Subtitles.SubRecog;

    using System.Collections.Generic;

    public class PCMAudioRecogTask
    {
        public Langs Lang
        {
            get;
            set;
        }

        public OnSubDetectedAction OnSubDetected
        {
            get;
            set;
        }

        public TextFilterFunc ResultFilter { get; set; }

        private const int AudioRecogThreadCount = 5;

        private List<SubtitleInfo> _subtitles = new List<SubtitleInfo>();
        public bool _stopped = false;
        private object SyncRoot = new object();
       
        /// <summary>
        /// Under SyncRoot, flags every entry in _subtitles that ends strictly before time; an entry
        /// ending exactly at time stays unflagged.
        /// </summary>
        public void MastRecognizedLessThan(double time)
        {
            lock (SyncRoot)
            {
                foreach (var item in _subtitles)
                {
                    if (item.End < time)
                    {
                        item.IsRecognized = true;
                    }
                }
            }
        }

        private SubTaskWorker _worker = null;

        public PCMAudioRecogTask()
        {
        }

        public void Stop()
        {
            _stopped = true;
            ClearWorker();
        }

        public bool Init()
        {
            return true;
        }

        public void Start()
        {
            _stopped = false;
            // Stops any previous worker first, so a restart never leaves two workers running.
            ClearWorker();

            _worker = new SubTaskWorker(AudioRecogThreadCount);
            _worker.Start();

            ZiDongSession.ClearCache();
        }

        private void ClearWorker()
        {
            if (_worker != null)
            {
                _worker.Stopped = true;
                _worker.Stop();
                _worker = null;
            }
        }

        public void Clear()
        {
            lock (SyncRoot)
            {
            }
        }

        public int GetFinishedCount()
        {
            if (_worker == null)
            {
                return 0;
            }
            return _worker.GetFinishedCount();
        }

        public void Add(SubtitleInfo sub)
        {
            SpeechRecogAction action = new SpeechRecogAction();
            action.Data = sub.Data;
            action.Subtitle = sub;
            // Any language other than CN is sent as "EN".
            action.Lang = this.Lang == Langs.CN ? "CN" : "EN";
            action.OnSubDetected = this.OnSubDetected;
            action.ResultFilter = this.ResultFilter;
            // Before Start or after Stop there is no worker, so the segment is dropped.
            if (_worker != null)
            {
                _worker.Add(action);
            }
        }
    }
}
