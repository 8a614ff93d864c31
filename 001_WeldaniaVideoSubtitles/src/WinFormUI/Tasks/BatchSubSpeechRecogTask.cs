/*
 * Queues one speech recognition action per subtitle that already carries its own audio data, and
 * runs the actions on a TaskScheduler sized from the session cache's thread limit. Actions added
 * before Start are held in a pending list, and Start hands them to the new scheduler; actions
 * added later go straight to the running scheduler. Stop and Start both tear down any existing
 * scheduler first. The thread limit, session clearing and action type are virtual, so a subclass
 * can swap the session cache.
 */
using System;
using System.Collections.Generic;
using Weldania.Media.IO;

namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    public class BatchSubSpeechRecogTask : IRecogTask
    {
        List<SubtitleInfo> _subtitles = new List<SubtitleInfo>();
        object SyncRoot = new object();
        private Langs _lang;
        /// <summary>
        /// Holds actions created while no scheduler exists. Guarded by locking the list itself, and
        /// emptied when Start moves the actions into the worker or when Clear is called.
        /// </summary>
        List<SubSpeechRecogAction> _pendingActions = new List<SubSpeechRecogAction>();

        public BatchSubSpeechRecogTask()
        {
        }

        public Langs Lang
        {
            get { return _lang; }
            // Also rewrites Lang on actions still pending, so a change made before Start reaches
            // them; actions already on the scheduler keep their code. Any value other than CN maps
            // to "EN".
            set
            {
                _lang = value;

                if (this._pendingActions != null)
                {
                    lock (this._pendingActions)
                    {
                        foreach (var action in _pendingActions)
                        {
                            action.Lang = value == Langs.CN ? "CN" : "EN";
                        }
                    }
                }
            }
        }

        public OnSubDetectedAction OnSubRecoged { get; set; }

        public TextFilterFunc ResultFilter { get; set; }

        public bool _stopped = false;

        public void Stop()
        {
            this._stopped = true;
            ClearWorker();
        }

        public bool Init()
        {
            return true;
        }

        private TaskScheduler _worker;

        /// <summary>
        /// Marks subtitles ending strictly before time as recognized and translated, and turns a
        /// null translation into an empty one; SubSpeechRecogAction skips any subtitle already
        /// recognized. Example: time 10.0 marks a subtitle ending at 9.5 but not one ending at
        /// 10.0.
        /// </summary>
        public void MustRecognizedLessThan(double time)
        {
            lock (SyncRoot)
            {
                foreach (var sub in this._subtitles)
                {
                    if (sub.End < time)
                    {
                        sub.IsRecognized = true;
                        sub.IsTranslated = true;
                        if(sub.TextTranslated == null)
                            sub.TextTranslated = string.Empty;
                    }
                }
            }
        }

        protected virtual int GetMaxRecogThreadCount()
        {
            return TaskSessionCache<ISubRecogTaskSession, SpeechRecogTaskSessionFactory>.Instance.MaxThreadCount;
        }

        protected virtual void ClearSession()
        {
            TaskSessionCache<ISubRecogTaskSession, SpeechRecogTaskSessionFactory>.Instance.Clear();
        }

        protected virtual SubSpeechRecogAction CreateSubSpeechRecogAction()
        {
            return new SubSpeechRecogAction();
        }

        /// <summary>
        /// The old worker is stopped before the new one is built, and the pending actions are moved
        /// in before the threads start.
        /// </summary>
        public void Start()
        {
            this._stopped = false;
            ClearWorker();

            _worker = new TaskScheduler(this.GetMaxRecogThreadCount());
            lock (this._pendingActions)
            {
                foreach (var action in _pendingActions)
                {
                    _worker.Add(action);
                }
                _pendingActions.Clear();
            }
            _worker.Start();

            this.ClearSession();
        }

        /// <summary>
        /// Stopped is set before Stop so that threads still running leave at their next loop check.
        /// Nulling the field makes GetFinishedCount report 0 until the next Start.
        /// </summary>
        private void ClearWorker()
        {
            if (this._worker != null)
            {
                this._worker.Stopped = true;
                this._worker.Stop();
                this._worker = null;
            }
        }

        public void Clear()
        {
            lock (this._pendingActions)
            {
                this._pendingActions.Clear();
            }
        }

        public int GetFinishedCount()
        {
            if (this._worker == null)
                return 0;

            return this._worker.GetFinishedCount();
        }

        /// <summary>
        /// The language, callback and filter are copied when the action is created, so later
        /// changes to OnSubRecoged or ResultFilter don't reach actions already added.
        /// </summary>
        public void Add(SubtitleInfo sub)
        {
            SubSpeechRecogAction action = this.CreateSubSpeechRecogAction();

            action.Data = sub.Data;
            action.Subtitle = sub;
            action.Lang = this.Lang == Langs.CN ? "CN" : "EN";
            action.OnSubDetected = this.OnSubRecoged;
            action.ResultFilter = this.ResultFilter;

            if (this._worker != null)
            {
                this._worker.Add(action);
            }
            else
            {
                lock (this._pendingActions)
                {
                    _pendingActions.Add(action);
                }
            }
        }


        public string Name
        {
            get { throw new NotSupportedException(); }
        }

        public Stop StopCmd
        {
            get;
            set;
        }

        public void Recog(List<SubtitleInfo> subtitles)
        {
            throw new NotSupportedException();
        }
    }
}
