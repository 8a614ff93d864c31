using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Weldania.Image;
using Buttons = Weldania.Controls.MouseButtons;

namespace Weldania.Controls
{
    /// <summary>
    /// Double-buffered control that draws its display objects in the order they were added and
    /// hands the mouse to the object under the pointer. Mouse messages are taken in WndProc, so
    /// subclasses may override OnMouseDown and the like without calling the base.
    /// </summary>
    public class WinStage : Control
    {
        DisplayObject _hover, _pressed;
        Cursor _appliedCursor;

        public List<DisplayObject> DisplayObjects { get; private set; } = new List<DisplayObject>();

        internal DisplayObject Captured { get; set; }

        public WinStage()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public void Add(DisplayObject obj)
        {
            obj.Parent = null;
            DisplayObjects.Add(obj);
            obj.Attach(this);
            Invalidate();
        }

        public void Remove(DisplayObject obj)
        {
            DisplayObjects.Remove(obj);
            Invalidate();
        }

        public bool Contains(DisplayObject obj)
        {
            return DisplayObjects.Contains(obj);
        }

        public void Clear()
        {
            DisplayObjects.Clear();
            Invalidate();
        }

        /// <summary>
        /// Called before every drawing of the display objects.
        /// </summary>
        protected new virtual void Update()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Update();
            foreach (var obj in DisplayObjects.ToArray()) DisplayObject.Render(obj, e.Graphics);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            long lp = (long)m.LParam;
            int x = (short)lp, y = (short)(lp >> 16);
            switch (m.Msg)
            {
                case 0x200: DispatchMouseMove(x, y); break;
                case 0x201: case 0x203: DispatchMouseDown(Buttons.Left, x, y); break;
                case 0x204: case 0x206: DispatchMouseDown(Buttons.Right, x, y); break;
                case 0x207: case 0x209: DispatchMouseDown(Buttons.Middle, x, y); break;
                case 0x202: DispatchMouseUp(Buttons.Left, x, y); break;
                case 0x205: DispatchMouseUp(Buttons.Right, x, y); break;
                case 0x208: DispatchMouseUp(Buttons.Middle, x, y); break;
                case 0x20A:
                    var p = PointToClient(new System.Drawing.Point(x, y));
                    Raise(HitTest(p.X, p.Y), MouseKind.Wheel, Buttons.None, p.X, p.Y, (short)((long)m.WParam >> 16));
                    break;
                case 0x2A3: SetHover(null); break;
            }
        }

        protected void DispatchMouseMove(double x, double y)
        {
            SetHover(HitTest(x, y));
            Raise(Captured ?? _hover, MouseKind.Move, Buttons.None, x, y, 0);
        }

        protected void DispatchMouseDown(Buttons button, double x, double y)
        {
            _pressed = Captured ?? HitTest(x, y);
            Raise(_pressed, MouseKind.Down, button, x, y, 0);
        }

        /// <summary>
        /// A release over the object that took the press is also a click on it.
        /// </summary>
        protected void DispatchMouseUp(Buttons button, double x, double y)
        {
            var hit = HitTest(x, y);
            Raise(Captured ?? hit, MouseKind.Up, button, x, y, 0);
            if (_pressed != null && _pressed == hit) Raise(hit, MouseKind.Click, button, x, y, 0);
            _pressed = null;
        }

        DisplayObject HitTest(double x, double y)
        {
            for (int i = DisplayObjects.Count - 1; i >= 0; i--)
            {
                var hit = DisplayObjects[i].HitTest(x, y);
                if (hit != null) return hit;
            }
            return null;
        }

        /// <summary>
        /// Sends the event to the target and then to each of its parents, each in its own
        /// coordinates.
        /// </summary>
        void Raise(DisplayObject target, MouseKind kind, MouseButtons button, double x, double y, int delta)
        {
            for (var o = target; o != null; o = o.Parent)
            {
                var origin = o.LocalToGlobal(new PointD());
                o.RaiseMouse(kind, new MouseEventArgs { X = x - origin.X, Y = y - origin.Y, StageX = x, StageY = y, Button = button, Delta = delta });
            }
            if (kind == MouseKind.Move) UpdateCursor(Captured ?? _hover);
        }

        static List<DisplayObject> Chain(DisplayObject o)
        {
            var list = new List<DisplayObject>();
            for (; o != null; o = o.Parent) list.Add(o);
            return list;
        }

        /// <summary>
        /// Objects the pointer left get OnMouseOut, those it entered OnMouseEnter.
        /// </summary>
        void SetHover(DisplayObject hit)
        {
            if (hit == _hover) return;
            var before = Chain(_hover);
            var after = Chain(hit);
            _hover = hit;
            foreach (var o in before.Except(after)) o.RaiseHover(false);
            foreach (var o in after.Except(before)) o.RaiseHover(true);
            if (hit == null) UpdateCursor(Captured);
        }

        /// <summary>
        /// Shows the cursor of the object under the pointer (or of its nearest parent with one);
        /// a cursor the stage set itself is put back to the default once no object asks for one.
        /// </summary>
        void UpdateCursor(DisplayObject o)
        {
            for (; o != null && o.Cursor == null; o = o.Parent) { }
            if (o != null) Cursor = _appliedCursor = o.Cursor;
            else if (_appliedCursor != null)
            {
                if (Cursor == _appliedCursor) Cursor = System.Windows.Forms.Cursors.Default;
                _appliedCursor = null;
            }
        }
    }
}
