/*
 * Lays out child controls as a vertical list of equal-height rows, each stretched to the list's
 * width. It grows its own Height to fit them all. It also finds the edit row for a given subtitle
 * or for a point in its own coordinates. SyncRoot is public so code that changes Controls can lock
 * on the same object as Update.
 */
using Weldania.Controls;
using System.Drawing;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class ListView : Container
    {
        public int ItemHeight { get; set; } = 65;
        public object SyncRoot = new object();
        protected override void DrawBackground(Graphics g)
        {
        }

        public double RealHeight
        {
            // Rows overlap by one pixel, so three rows at the default 65 give 3 × 64 = 192.
            get { return Controls == null ? 0 : Controls.Count * (ItemHeight - 1); }
        }

        public override void Update()
        {
            if (Controls == null) return;
            lock (SyncRoot)
            {
                double h = 0;
                for (int i = 0; i < Controls.Count; i++)
                {
                    DisplayObject control = Controls[i];
                    control.Width = Width;
                    control.Height = ItemHeight;
                    control.X = 0;
                    control.Y = h;
                    // Each row starts one pixel above the previous row's bottom, so neighbouring
                    // rows share a border line.
                    h += ItemHeight - 1;
                    control.Update();
                }
                Height = RealHeight;
            }
        }

        internal SubEditView GetDisplay(SubtitleInfo obj)
        {
            // A null subtitle or an empty list yields null rather than a match.
            if (obj == null) return null;
            if (Controls == null) return null;
            foreach (DisplayObject d in Controls)
            {
                SubEditView sd = d as SubEditView;
                if (sd != null)
                {
                    if (sd.Data == obj)
                    {
                        return sd;
                    }
                }
            }
            return null;
        }

        internal SubEditView GetDisplay(Weldania.Image.PointD point)
        {
            if (Controls == null) return null;
            foreach (DisplayObject d in Controls)
            {
                // The first child whose bounds contain the point ends the search, and a child that
                // is not a SubEditView then yields null.
                Rectangle rect = new Rectangle((int)d.X, (int)d.Y, (int)d.Width, (int)d.Height);
                if (rect.Contains((int)point.X, (int)point.Y))
                {
                    return d as SubEditView;
                }
            }
            return null;
        }
    }
}
