/*
 * Variant of the batch task that takes its thread limit and session clearing from the
 * SpeechBDRecogTaskSessionFactory cache and queues CandidateSubSpeechRecogAction instances.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    public class CandidateBatchSubSpeechRecogTask : BatchSubSpeechRecogTask
    {
        protected override int GetMaxRecogThreadCount()
        {
            return TaskSessionCache<ISubRecogTaskSession, SpeechBDRecogTaskSessionFactory>.Instance.MaxThreadCount;
        }

        protected override void ClearSession()
        {
            TaskSessionCache<ISubRecogTaskSession, SpeechBDRecogTaskSessionFactory>.Instance.Clear();
        }

        protected override SubSpeechRecogAction CreateSubSpeechRecogAction()
        {
            return new CandidateSubSpeechRecogAction();
        }
    }
}
