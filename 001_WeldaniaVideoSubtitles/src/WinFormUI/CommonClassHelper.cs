using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Small helpers of the web sessions and the command lists (GetFrameRate is in its own file).
    /// </summary>
    public static partial class CommonClassHelper
    {
        /// <summary>
        /// Appends key=value to a form post and returns the same list, so a post can be built in
        /// one expression.
        /// </summary>
        public static List<KeyValuePair<string, string>> Add(List<KeyValuePair<string, string>> list, string key, string value)
        {
            list.Add(new KeyValuePair<string, string>(key, value));
            return list;
        }

        /// <summary>
        /// Drops byte order marks (U+FEFF) that a server left inside or in front of its reply.
        /// </summary>
        public static string RemoveBOMChars(string text)
        {
            return text == null ? null : text.Replace("\uFEFF", "");
        }

        public static bool HitTest(Control c, Point screenPos)
        {
            return c.HitTest(screenPos);
        }

        public static void ShowDialog(Exception ex)
        {
            ex.ShowDialog();
        }
    }
}
