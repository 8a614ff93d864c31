using System.Collections.Generic;
using System.Drawing;
using Weldania.Image;
using Cursor = System.Windows.Forms.Cursor;

namespace Weldania.Controls
{
    internal enum MouseKind { Down, Up, Move, Click, Wheel }

    /// <summary>
    /// Light-weight element drawn by a WinStage. X and Y are relative to its parent; mouse events
    /// reach it from the stage in its own coordinates and then bubble up to its parents.
    /// </summary>
    public class DisplayObject
    {
        bool _created;

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool Visible { get; set; } = true;
        public Color BackColor { get; set; }
        public Cursor Cursor { get; set; }
        public WinStage Stage { get; internal set; }
        public Container Parent { get; internal set; }

        /// <summary>
        /// While set, the stage sends every mouse move and release to this object, wherever the
        /// pointer is.
        /// </summary>
        public bool Capture
        {
            get { return Stage != null && Stage.Captured == this; }
            set
            {
                if (Stage == null) return;
                if (value) Stage.Captured = this;
                else if (Stage.Captured == this) Stage.Captured = null;
            }
        }

        /// <summary>
        /// Converts a point from this object's coordinates to the stage's.
        /// </summary>
        public PointD LocalToGlobal(PointD p)
        {
            for (DisplayObject o = this; o != null; o = o.Parent)
            {
                p.X += o.X;
                p.Y += o.Y;
            }
            return p;
        }

        public void Invalidate(bool invalidateChildren)
        {
            if (Stage != null) Stage.Invalidate(invalidateChildren);
        }

        /// <summary>
        /// Called once, when the object first reaches a stage; children are built here.
        /// </summary>
        public virtual void Create()
        {
        }

        /// <summary>
        /// Called before every drawing, to lay out the object from its current state.
        /// </summary>
        public virtual void Update()
        {
        }

        public virtual void Draw(Graphics g)
        {
            DrawBackground(g);
        }

        protected virtual void DrawBackground(Graphics g)
        {
            if (BackColor.A == 0) return;
            using (var brush = new SolidBrush(BackColor))
            {
                g.FillRectangle(brush, 0, 0, (float)Width, (float)Height);
            }
        }

        protected virtual void OnMouseDown(MouseEventArgs e) { }
        protected virtual void OnMouseUp(MouseEventArgs e) { }
        protected virtual void OnMouseMove(MouseEventArgs e) { }
        protected virtual void OnMouseClick(MouseEventArgs e) { }
        protected virtual void OnMouseWheel(MouseEventArgs e) { }
        protected virtual void OnMouseEnter() { }
        protected virtual void OnMouseOut() { }

        internal void RaiseMouse(MouseKind kind, MouseEventArgs e)
        {
            switch (kind)
            {
                case MouseKind.Down: OnMouseDown(e); break;
                case MouseKind.Up: OnMouseUp(e); break;
                case MouseKind.Move: OnMouseMove(e); break;
                case MouseKind.Click: OnMouseClick(e); break;
                default: OnMouseWheel(e); break;
            }
        }

        internal void RaiseHover(bool enter)
        {
            if (enter) OnMouseEnter();
            else OnMouseOut();
        }

        /// <summary>
        /// Sets the stage on this object and its children, calling Create on each the first time.
        /// </summary>
        internal void Attach(WinStage stage)
        {
            Stage = stage;
            if (!_created)
            {
                _created = true;
                Create();
            }
            var children = (this as Container)?.Controls;
            if (children == null) return;
            for (int i = 0; i < children.Count; i++) children[i].Attach(stage);
        }

        /// <summary>
        /// Topmost visible object under a point given in the parent's coordinates. Children are
        /// tested even outside their parent's bounds, as some are placed there. An object with no
        /// height of its own, such as a line of text in a list row, reaches down to its parent's
        /// bottom, where it draws.
        /// </summary>
        internal DisplayObject HitTest(double x, double y)
        {
            if (!Visible) return null;
            x -= X;
            y -= Y;
            var children = (this as Container)?.Controls;
            if (children != null)
            {
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    var hit = children[i].HitTest(x, y);
                    if (hit != null) return hit;
                }
            }
            double height = Height > 0 || Parent == null ? Height : Parent.Height - Y;
            return x >= 0 && y >= 0 && x < Width && y < height ? this : null;
        }

        /// <summary>
        /// Updates and draws a visible object at its position.
        /// </summary>
        internal static void Render(DisplayObject o, Graphics g)
        {
            if (!o.Visible) return;
            o.Update();
            var state = g.Save();
            g.TranslateTransform((float)o.X, (float)o.Y);
            o.Draw(g);
            g.Restore(state);
        }
    }

    /// <summary>
    /// Display object with children, drawn after its background in the order they were added.
    /// </summary>
    public class Container : DisplayObject
    {
        /// <summary>
        /// Null until the first Add.
        /// </summary>
        public List<DisplayObject> Controls { get; private set; }
        public Bitmap BackgroundImage { get; set; }

        public void Add(DisplayObject child)
        {
            if (Controls == null) Controls = new List<DisplayObject>();
            child.Parent = this;
            Controls.Add(child);
            if (Stage != null) child.Attach(Stage);
        }

        public void Clear()
        {
            if (Controls != null) Controls.Clear();
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            DrawBackgroundImage(g);
            if (Controls == null) return;
            for (int i = 0; i < Controls.Count; i++) Render(Controls[i], g);
        }

        protected virtual void DrawBackgroundImage(Graphics g)
        {
            if (BackgroundImage != null) g.DrawImage(BackgroundImage, 0, 0, (float)Width, (float)Height);
        }
    }
}
