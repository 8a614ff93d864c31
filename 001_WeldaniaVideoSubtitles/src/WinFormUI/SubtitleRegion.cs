/*
 * Holds a left and right time, a width per second (default 0.1), and an anchor time and x
 * position; ToString prints both bounds.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public class TimeRegion
    {
        public double LeftTime;

        public double RightTime;

        public double WidthPerSecond = 0.1;

        public double AnchorTime;

        public double AnchorX;

        public override string ToString()
        {
            return "left-" + LeftTime.ToString() + ", right-" + RightTime.ToString();
        }
    }

}
