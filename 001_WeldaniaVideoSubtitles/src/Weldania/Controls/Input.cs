using System;
using Cursor = System.Windows.Forms.Cursor;

namespace Weldania.Controls
{
    /// <summary>
    /// Mouse buttons, with the same values as System.Windows.Forms.MouseButtons.
    /// </summary>
    public enum MouseButtons
    {
        None = 0,
        Left = 0x100000,
        Right = 0x200000,
        Middle = 0x400000
    }

    /// <summary>
    /// Mouse event for a display object: X and Y are in the receiver's own coordinates, StageX and
    /// StageY in the stage control's client coordinates.
    /// </summary>
    public class MouseEventArgs : EventArgs
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double StageX { get; set; }
        public double StageY { get; set; }
        public MouseButtons Button { get; set; }
        public int Delta { get; set; }
    }

    /// <summary>
    /// Cursors a display object shows while the pointer is over it.
    /// </summary>
    public static class Cursors
    {
        public static Cursor Hand { get { return System.Windows.Forms.Cursors.Hand; } }
        public static Cursor TextInsertion { get { return System.Windows.Forms.Cursors.IBeam; } }
        public static Cursor MoveH { get { return System.Windows.Forms.Cursors.SizeWE; } }
        public static Cursor Normal { get { return System.Windows.Forms.Cursors.Default; } }
    }
}
