using System;
using System.Drawing;
using Weldania.Image;

namespace Weldania.Controls
{
    /// <summary>
    /// A command: icon, title and the action it runs.
    /// </summary>
    public class CmdItem
    {
        /// <summary>
        /// Drawn behind a command group while the pointer is over it.
        /// </summary>
        public static Bitmap ActiveBackgroundImage { get; set; }

        readonly Action<CmdItem> _action;

        public Bitmap Image { get; private set; }
        public string Text { get; private set; }

        public CmdItem(Bitmap image, string text, Action<CmdItem> action)
        {
            Image = image;
            Text = text;
            _action = action;
        }

        public void Run()
        {
            if (_action != null) _action(this);
        }
    }

    /// <summary>
    /// Cell of the left command bar showing one command of its group. A click runs that command;
    /// in a group of several it asks for the list of them instead (OnShowCmdList, given the
    /// cell's top right corner in bar coordinates), and the one picked from it is shown from then on.
    /// </summary>
    public class CmdGroup : DisplayObject
    {
        static readonly Font TextFont = new Font("Microsoft YaHei", 9f);
        readonly CmdItem[] _items;
        CmdItem _current;
        bool _isMouseOver;

        public Action<CmdGroup, double, double> OnShowCmdList { get; set; }

        public CmdGroup(CmdItem[] items)
        {
            _items = items;
            _current = items[0];
            Cursor = Cursors.Hand;
        }

        public int Count { get { return _items.Length; } }

        public CmdItem this[int index] { get { return _items[index]; } }

        public void Select(CmdItem item)
        {
            _current = item;
            Invalidate(false);
            item.Run();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (Count > 1 && OnShowCmdList != null)
            {
                var p = LocalToGlobal(new PointD(Width, 0));
                OnShowCmdList(this, p.X, p.Y);
            }
            else Select(_current);
        }

        protected override void OnMouseEnter()
        {
            _isMouseOver = true;
            Invalidate(false);
        }

        protected override void OnMouseOut()
        {
            _isMouseOver = false;
            Invalidate(false);
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            if (_isMouseOver && CmdItem.ActiveBackgroundImage != null)
                g.DrawImage(CmdItem.ActiveBackgroundImage, 0, 0, (float)Width, (float)Height);
            var img = _current.Image;
            if (img != null) g.DrawImage(img, (float)(Width - img.Width) / 2, 10, img.Width, img.Height);
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far })
            {
                g.DrawString(_current.Text, TextFont, Brushes.White, new RectangleF(0, 0, (float)Width, (float)Height - 6), format);
            }
            // A group of several commands is marked by a small triangle in its bottom right corner.
            if (Count > 1)
                g.FillPolygon(Brushes.White, new[] { new System.Drawing.PointF((float)Width - 4, (float)Height - 10), new System.Drawing.PointF((float)Width - 4, (float)Height - 4), new System.Drawing.PointF((float)Width - 10, (float)Height - 4) });
        }
    }

    /// <summary>
    /// Vertical bar of command groups, stacked from the top at full width.
    /// </summary>
    public class LeftSideCmdBar : WinStage
    {
        const int GroupHeight = 60;

        public void Add(CmdGroup[] groups)
        {
            foreach (var group in groups) Add(group);
        }

        protected override void Update()
        {
            for (int i = 0; i < DisplayObjects.Count; i++)
            {
                var obj = DisplayObjects[i];
                obj.X = 0;
                obj.Y = i * GroupHeight;
                obj.Width = Width;
                obj.Height = GroupHeight;
            }
        }
    }
}
