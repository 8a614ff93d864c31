using System;
using Weldania.Video.Subtitles.WinFormUI.Forms;
using System.Windows.Forms;
using System.Drawing;


namespace Weldania.Video.Subtitles.WinFormUI
{
    public static class ClassHelper
    {
        /// <summary>
        /// Math.Round uses banker's rounding, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static int Round(this double val)
        {
            return (int)Math.Round(val);
        }


        public static void SetX(this Control ui, int x)
        {
            ui.Location = new Point(x, ui.Location.Y);
        }

        public static void ShowDialog(this Exception ex)
        {
            FrmMessageBox.Show(ex.Message, false);
        }

        /// <summary>
        /// pos is in screen coordinates. Hidden controls never hit, and the right and bottom edges
        /// count as inside.
        /// </summary>
        public static bool HitTest(this Control c, Point  pos)
        {
            if (!c.Visible)
                return false;
            pos= c.PointToClient(pos);

            return pos.X >= 0 && pos.Y >= 0 && pos.X <= c.Width && pos.Y <= c.Height;
        }

        /// <summary>
        /// Opens url with the system's default handler. Mono's shell execute can't start a URL on
        /// Linux, so there xdg-open is run with it.
        /// </summary>
        public static void OpenUrl(string url)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start("xdg-open", "\"" + url + "\"");
            else
                System.Diagnostics.Process.Start(url);
        }
    }
}
