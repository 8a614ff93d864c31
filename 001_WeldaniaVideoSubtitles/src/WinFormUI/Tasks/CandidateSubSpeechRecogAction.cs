/*
 * Recognition action that borrows and returns sessions through the SpeechBDRecogTaskSessionFactory
 * cache instead of the default cache, and inherits RunCore unchanged.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    public class CandidateSubSpeechRecogAction : SubSpeechRecogAction
    {
        protected override ISubRecogTaskSession Get()
        {
            return TaskSessionCache<ISubRecogTaskSession, SpeechBDRecogTaskSessionFactory>.Instance.Get();
        }

        protected override void Put(ISubRecogTaskSession session)
        {
            TaskSessionCache<ISubRecogTaskSession, SpeechBDRecogTaskSessionFactory>.Instance.Put(session);
        }
    }
}
