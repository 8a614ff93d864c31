/*
 * Mutable cancellation flag that long-running loops poll to stop early.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public class Stop
    {
        public readonly static Stop Empty = new Stop();

        public bool On { get; set; }

        public Stop() { }
    }
}
