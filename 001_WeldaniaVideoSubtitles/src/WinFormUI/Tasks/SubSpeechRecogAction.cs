/*
 * Recognizes the audio of one subtitle with a session borrowed from a shared cache, stores the
 * filtered text on the subtitle and reports it. Get and Put are virtual so a subclass can use
 * another cache. Stop reaches the session only while _currentSession is set.
 */
using Weldania.Media.IO;

namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    public class SubSpeechRecogAction : TaskAction
    {
        private ISubRecogTaskSession _currentSession = null;
        public string Lang { get; set; }

        public SubtitleInfo Subtitle { get; set; }
        public byte[] Data { get; set; }

        public override void Run()
        {
            this.RunCore();
            // Dropping the audio buffer stops finished actions from holding it while they remain
            // in the scheduler's list.
            this.Data = null;
        }

        public override void Stop()
        {
            if(this._currentSession != null)
            {
                this._currentSession.Stop();
            }
        }

        protected virtual void RunCore()
        {
            // Subtitles already recognized, for example by MustRecognizedLessThan, return here
            // without borrowing a session.
            if (this.Subtitle.IsRecognized)
                return;

            string srcText = null;
            var session = this.Get();

            srcText = session.Recog(this.Data, this.Lang);

            // A null result becomes empty before filtering, so the filter and the callback receive
            // text rather than null.
            if (srcText == null)
                srcText = string.Empty;

            if (Setting.LogDebugInfo)
            {
                string engineName = session.GetEngineName();
                string logMessage = string.Format("字幕({0}-{1}) {2} 识别结果 - {3}", this.Subtitle.StartStr, this.Subtitle.EndStr, session.GetEngineName(), srcText);
                Log.Save(logMessage, true);
            }

            if (this.ResultFilter != null)
                srcText = this.ResultFilter(srcText, this.Subtitle);

            this.Subtitle.IsRecognized = true;
            this.Subtitle.TextRaw = srcText;

            // The session goes back to the cache before OnSubDetected runs, so the callback
            // doesn't hold it.
            this.Put(session);

            if (this.OnSubDetected != null)
                this.OnSubDetected(this.Subtitle.Start, this.Subtitle.End, srcText);
        }

        protected virtual ISubRecogTaskSession Get()
        {
            this._currentSession = TaskSessionCache<ISubRecogTaskSession, SpeechRecogTaskSessionFactory>.Instance.Get();
            return this._currentSession;
        }

        protected virtual void Put(ISubRecogTaskSession session)
        {
            this._currentSession = null;
            TaskSessionCache<ISubRecogTaskSession, SpeechRecogTaskSessionFactory>.Instance.Put(session);
        }
    }
}
