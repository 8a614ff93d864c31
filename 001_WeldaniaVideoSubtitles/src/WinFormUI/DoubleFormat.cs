/*
 * Formats a count of seconds as hh:mm:ss.fff; for example, 3725.5 gives h=1, m=125.5/60→2,
 * s=125.5%60→5 and ss=500, so "01:02:05.500".
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public static class DoubleFormat
    {
        public static string FormatTime(this double time)
        {
            int h = (int)(time / 3600);
            int m = (int)(time % 3600 / 60);
            int s = (int)(time % 3600 % 60);
            int ss = (int)((time - (int)time) * 1000);
            string format = "{0:D2}:{1:D2}:{2:D2}.{3:D3}";
            return string.Format(format, h, m, s, ss);
        }
    }
}
