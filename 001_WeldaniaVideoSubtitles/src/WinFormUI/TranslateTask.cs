/*
 * Holds one subtitle line's original text and gets its translation from the assigned session.
 * Translate sets IsTranslated even when there is no text or no session, so the flag means the task
 * was attempted, not that it succeeded. A debug log line is written when logging is on and a
 * translation came back.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    using Weldania.Video.Subtitles.Serialize;

    public class TranslateTask
    {
        private static ErrorCorrection _ec;

        public SubtitleInfo Subtitle;

        public string Original;

        public string Translation;

        public bool IsTranslated;

        public string OriginalLanguage;

        public bool IsCandidateTask;

        private static ErrorCorrection EC
        {
            get
            {
                if (_ec == null) _ec = new ErrorCorrection();
                return _ec;
            }
        }

        public ITranslateTaskSession Session { get; set; }

        public void Translate()
        {
            if (Original!=null)
            {
                TranslateCore();
            }
            IsTranslated = true;
        }

        private void TranslateCore()
        {
            if (Session == null) return;
            Translation = Session.Translate(Original,OriginalLanguage);
            if (Translation != null && Setting.LogDebugInfo)
            {
                string engineName = Session.GetEngineName();
                // The engine name gets a "2" suffix in the log when this is a candidate task.
                if (IsCandidateTask) engineName += "2";
                string log = string.Format("字幕({0}-{1}) {2} 翻译结果 - {3}", Subtitle.StartStr, Subtitle.EndStr, engineName, Translation);
                Log.Save(log, true);
            }
        }
    }
}
