// Stands in for the outside ControlExs skinned-form library: FormEx, a borderless form with
// rounded corners (Radius) that the user moves by dragging and resizes at its edges when
// CanResize is set, and SystemButtonManager, which draws and runs the form's own close, maximise
// and minimise buttons. Only the members the program calls.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ControlExs
{
    public enum SystemButtonType
    {
        Close,
        Max,
        Min
    }

    public class SystemButton
    {
        public string ToolTip { get; set; }
        internal Rectangle Bounds;
        internal bool Visible;
    }

    /// <summary>
    /// Close, maximise and minimise buttons in the top right corner of a form. The buttons of the
    /// latest manager are reachable through SystemButtonArray, indexed by SystemButtonType.
    /// </summary>
    public class SystemButtonManager
    {
        const int ButtonWidth = 28, ButtonHeight = 24, Top = 8;
        public static SystemButton[] SystemButtonArray;

        readonly Form _owner;
        readonly SystemButton[] _buttons;
        readonly ToolTip _tip = new ToolTip();
        int _hover = -1, _pressed = -1;

        public SystemButtonManager(Form owner, string closeTip, string maxTip, string minTip)
        {
            _owner = owner;
            _buttons = SystemButtonArray = new[] { new SystemButton { ToolTip = closeTip }, new SystemButton { ToolTip = maxTip }, new SystemButton { ToolTip = minTip } };
        }

        void Layout()
        {
            _buttons[0].Visible = true;
            _buttons[1].Visible = _owner.MaximizeBox;
            _buttons[2].Visible = _owner.MinimizeBox;
            int right = _owner.ClientSize.Width - 4;
            foreach (var b in _buttons)
            {
                if (!b.Visible) continue;
                right -= ButtonWidth;
                b.Bounds = new Rectangle(right, Top, ButtonWidth, ButtonHeight);
            }
        }

        internal int ButtonAt(Point p)
        {
            Layout();
            return Array.FindIndex(_buttons, b => b.Visible && b.Bounds.Contains(p));
        }

        internal void Draw(Graphics g)
        {
            Layout();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (var pen = new Pen(Color.White, 1.5f))
            {
                for (int i = 0; i < _buttons.Length; i++)
                {
                    var b = _buttons[i];
                    if (!b.Visible) continue;
                    if (i == _hover)
                    {
                        using (var brush = new SolidBrush(i == 0 ? Color.FromArgb(232, 17, 35) : Color.FromArgb(70, 255, 255, 255)))
                            g.FillRectangle(brush, b.Bounds);
                    }
                    int cx = b.Bounds.X + ButtonWidth / 2, cy = b.Bounds.Y + ButtonHeight / 2;
                    if (i == (int)SystemButtonType.Close)
                    {
                        g.DrawLine(pen, cx - 5, cy - 5, cx + 5, cy + 5);
                        g.DrawLine(pen, cx + 5, cy - 5, cx - 5, cy + 5);
                    }
                    else if (i == (int)SystemButtonType.Min)
                        g.DrawLine(pen, cx - 5, cy, cx + 5, cy);
                    else if (_owner.WindowState == FormWindowState.Maximized)
                    {
                        g.DrawRectangle(pen, cx - 5, cy - 3, 8, 8);
                        g.DrawLines(pen, new[] { new Point(cx - 3, cy - 3), new Point(cx - 3, cy - 5), new Point(cx + 5, cy - 5), new Point(cx + 5, cy + 3), new Point(cx + 3, cy + 3) });
                    }
                    else g.DrawRectangle(pen, cx - 5, cy - 5, 10, 10);
                }
            }
            g.SmoothingMode = SmoothingMode.Default;
        }

        /// <summary>
        /// Follows the pointer over the buttons; true while it is over one.
        /// </summary>
        internal bool MouseMove(Point p)
        {
            int i = ButtonAt(p);
            if (i != _hover)
            {
                _hover = i;
                _tip.Hide(_owner);
                if (i >= 0 && !string.IsNullOrEmpty(_buttons[i].ToolTip))
                    _tip.Show(_buttons[i].ToolTip, _owner, _buttons[i].Bounds.Left, _buttons[i].Bounds.Bottom + 2, 3000);
                _owner.Invalidate(new Rectangle(0, 0, _owner.Width, Top + ButtonHeight));
            }
            return i >= 0;
        }

        internal bool MouseDown(Point p)
        {
            _pressed = ButtonAt(p);
            return _pressed >= 0;
        }

        /// <summary>
        /// Runs the button pressed and released under the pointer; true if the release belonged to
        /// a button press.
        /// </summary>
        internal bool MouseUp(Point p, Action toggleMax)
        {
            int pressed = _pressed;
            _pressed = -1;
            if (pressed < 0) return false;
            if (ButtonAt(p) != pressed) return true;
            _tip.Hide(_owner);
            if (pressed == (int)SystemButtonType.Close) _owner.Close();
            else if (pressed == (int)SystemButtonType.Max) toggleMax();
            else _owner.WindowState = FormWindowState.Minimized;
            return true;
        }
    }

    /// <summary>
    /// Borderless form with rounded corners and its own system buttons. Dragging its free surface
    /// moves it; with CanResize, dragging within a few pixels of an edge resizes it.
    /// </summary>
    public class FormEx : Form
    {
        const int Grip = 6;
        protected SystemButtonManager _systemButtonManager;
        int _radius, _edge = -1;
        Point _downScreen;
        Rectangle _downBounds;

        public bool CanResize { get; set; } = true;

        public int Radius
        {
            get { return _radius; }
            set { _radius = value; UpdateRegion(); }
        }

        public FormEx()
        {
            FormBorderStyle = FormBorderStyle.None;
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
            InitSystemButton();
        }

        protected virtual void InitSystemButton()
        {
            _systemButtonManager = new SystemButtonManager(this, "Close", "Maximize", "Minimize");
        }

        /// <summary>
        /// Called once the form is maximised, to let the maximise button offer Restore.
        /// </summary>
        protected virtual void UpdateRestore()
        {
        }

        /// <summary>
        /// Called once the form is back to normal size, to let the maximise button offer Maximize.
        /// </summary>
        protected virtual void UpdateMax()
        {
        }

        void ToggleMax()
        {
            if (WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Normal;
                UpdateMax();
            }
            else
            {
                MaximizedBounds = Screen.FromControl(this).WorkingArea;
                WindowState = FormWindowState.Maximized;
                UpdateRestore();
            }
        }

        void UpdateRegion()
        {
            if (_radius <= 0 || Width <= 0 || Height <= 0 || WindowState == FormWindowState.Maximized)
            {
                Region = null;
                return;
            }
            int d = _radius * 2;
            using (var path = new GraphicsPath())
            {
                path.AddArc(0, 0, d, d, 180, 90);
                path.AddArc(Width - d, 0, d, d, 270, 90);
                path.AddArc(Width - d, Height - d, d, d, 0, 90);
                path.AddArc(0, Height - d, d, d, 90, 90);
                path.CloseFigure();
                Region = new Region(path);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateRegion();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The caption sits on the left, level with the system buttons.
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(12, 8, Width - 120, 24), Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            if (_systemButtonManager != null) _systemButtonManager.Draw(e.Graphics);
            base.OnPaint(e);
        }

        /// <summary>
        /// Edges under the point as flags: 1 left, 2 right, 4 top, 8 bottom; 0 inside.
        /// </summary>
        int EdgeAt(Point p)
        {
            if (!CanResize || WindowState != FormWindowState.Normal) return 0;
            return (p.X < Grip ? 1 : 0) | (p.X >= Width - Grip ? 2 : 0) | (p.Y < Grip ? 4 : 0) | (p.Y >= Height - Grip ? 8 : 0);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            if (_systemButtonManager != null && _systemButtonManager.MouseDown(e.Location)) return;
            if (WindowState == FormWindowState.Maximized) return;
            _edge = EdgeAt(e.Location);
            _downScreen = Control.MousePosition;
            _downBounds = Bounds;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_edge >= 0)
            {
                int dx = Control.MousePosition.X - _downScreen.X, dy = Control.MousePosition.Y - _downScreen.Y;
                var r = _downBounds;
                if (_edge == 0) r.Offset(dx, dy);
                if ((_edge & 1) != 0) { r.X += dx; r.Width -= dx; }
                if ((_edge & 2) != 0) r.Width += dx;
                if ((_edge & 4) != 0) { r.Y += dy; r.Height -= dy; }
                if ((_edge & 8) != 0) r.Height += dy;
                Bounds = r;
                return;
            }
            if (_systemButtonManager != null && _systemButtonManager.MouseMove(e.Location))
            {
                Cursor = Cursors.Default;
                return;
            }
            int edge = EdgeAt(e.Location);
            Cursor = edge == 1 || edge == 2 ? Cursors.SizeWE : edge == 4 || edge == 8 ? Cursors.SizeNS
                : edge == 5 || edge == 10 ? Cursors.SizeNWSE : edge == 6 || edge == 9 ? Cursors.SizeNESW : Cursors.Default;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _edge = -1;
            if (_systemButtonManager != null) _systemButtonManager.MouseUp(e.Location, ToggleMax);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (_systemButtonManager != null) _systemButtonManager.MouseMove(new Point(-1, -1));
        }
    }
}
