/*
 * Holds a window handle, a list of file paths and an integer X, Y position as freely settable
 * properties, passed as event data with no checks on any value.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing.Imaging;

using System.Timers;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    using ptr = System.IntPtr;

    public class ElevatedDragDropArgs : EventArgs
    {
        public ElevatedDragDropArgs()
        {
            // Starts with an empty list so callers can add paths at once; the setter can still
            // replace it, even with null.
            Files = new List<string>();
        }

        ptr m_HWnd;
        public ptr HWnd { get { return m_HWnd; } set { m_HWnd = value; } }

        List<string> m_Files;
        public List<string> Files { get { return m_Files; } set { m_Files = value; } }

        int m_X;
        public int X { get { return m_X; } set { m_X = value; } }
        int m_Y;
        public int Y { get { return m_Y; } set { m_Y = value; } }

    }
}
