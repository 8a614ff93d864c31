/*
 * Base unit of work for TaskScheduler. The scheduler uses Dispatched and Finished to give each
 * action to a single thread, and subclasses override Run and, optionally, Stop.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    public class TaskAction
    {
        public bool Dispatched { get; set; }

        public int ErrorCount { get; set; }

        public bool Finished { get; set; }

        public OnSubDetectedAction OnSubDetected { get; set; }

        public TextFilterFunc ResultFilter { get; set; }

        public virtual void Run()
        {

        }

        public virtual void Stop()
        {
        }
    }
}
