/*
 * Draws a tab control entirely by its own code, with double buffering. OnPaint lets the base class
 * paint first, then DrawControl covers the whole control in light gray. It draws each tab with
 * DrawTab as a shape with cut corners, filled with its page's back color and with the text
 * centered. Last, it outlines the selected tab and draws one line across the control at the tab
 * strip's height. InitializeComponent switches the control to owner-drawn tabs, adds vertical
 * padding and hooks a DrawItem handler that outlines the client rectangle.
 */
namespace Weldania.Video.Subtitles.WinFormUI.FlatUI.Controls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class BaseTabControl : TabControl
    {
        private IContainer components;

        public BaseTabControl()
            : base()
        {
            // double buffer
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // AllPaintingInWmPaint skips the separate background erase, and UserPaint makes
            // OnPaint do the drawing instead of the system; together they avoid flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            // ResizeRedraw repaints the whole control on every resize, so the full-width fill and
            // line never go stale.
            SetStyle(ControlStyles.ResizeRedraw, true);

            InitializeComponent();

            // Set after InitializeComponent; it matches the fill color DrawControl paints.
            this.BackColor = Color.FromArgb(241, 241, 241);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // DrawControl runs after the base paint, so its full-size fill hides whatever the base
            // drew.
            DrawControl(pe.Graphics);
        }

        #region Draw Control

        internal void DrawControl(Graphics g)
        {
            // A hidden control draws nothing.
            if (!base.Visible)
            {
                return;
            }

            SolidBrush backBrush = new SolidBrush(Color.FromArgb(241, 241, 241));
            g.FillRectangle(backBrush, 0, 0, base.Width, base.Height);

            SolidBrush blackBrush = new SolidBrush(Color.FromArgb(100, 100, 100));

            Pen blackPen;

            // Tabs are drawn before the selection outline so the outline lands on top of them.
            for (int i = 0; i < TabCount; i++)
            {
                DrawTab(g, TabPages[i], i);
            }

            blackPen = new Pen(blackBrush);
            int n = SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, which skips the outline.
            if (n > -1 && TabPages.Count > 0)
            {
                Rectangle nRect = GetTabRect(n);
                int height = nRect.Height;

                // Outlines the top and both sides of the selected tab and leaves its bottom open,
                // then draws a line across the full width at the tab height. Example: a tab from
                // Left 0 to Right 80 with height 30 gets lines (0,0)-(80,0), (0,0)-(0,30) and
                // (80,0)-(80,30), plus (0,30)-(Width,30).
                g.DrawLine(blackPen, nRect.Left, 0, nRect.Right, 0);
                g.DrawLine(blackPen, nRect.Left, 0, nRect.Left, height);
                g.DrawLine(blackPen, nRect.Right, 0, nRect.Right, height);

                g.DrawLine(blackPen, 0, height, Width, height);
            }
        }

        internal void DrawTab(Graphics g, TabPage tabPage, int nIndex)
        {
            Rectangle recTab = this.GetTabRect(nIndex);
            // The same rectangle as floats, used as the layout box for the centered text.
            RectangleF tabTextArea = (RectangleF)this.GetTabRect(nIndex);
            bool bSelected = (this.SelectedIndex == nIndex);

            // Seven points, with the last one repeating the first so the outline closes.
            Point[] pt = new Point[7];
            // For top tabs the two upper corners are cut by 3 px. Example: Left 10 and Top 2 give
            // (10,5) then (13,2). Any other alignment cuts the two lower corners instead.
            if (Alignment == TabAlignment.Top)
            {
                pt[0] = new Point(recTab.Left, recTab.Bottom);
                pt[1] = new Point(recTab.Left, recTab.Top + 3);
                pt[2] = new Point(recTab.Left + 3, recTab.Top);
                pt[3] = new Point(recTab.Right - 3, recTab.Top);
                pt[4] = new Point(recTab.Right, recTab.Top + 3);
                pt[5] = new Point(recTab.Right, recTab.Bottom);
                pt[6] = new Point(recTab.Left, recTab.Bottom);
            }
            else
            {
                pt[0] = new Point(recTab.Left, recTab.Top);
                pt[1] = new Point(recTab.Right, recTab.Top);
                pt[2] = new Point(recTab.Right, recTab.Bottom - 3);
                pt[3] = new Point(recTab.Right - 3, recTab.Bottom);
                pt[4] = new Point(recTab.Left + 3, recTab.Bottom);
                pt[5] = new Point(recTab.Left, recTab.Bottom - 3);
                pt[6] = new Point(recTab.Left, recTab.Top);
            }

            Brush br = new SolidBrush(tabPage.BackColor);
            g.FillPolygon(br, pt);
            br.Dispose();

            // On the selected tab, lines in the page color are drawn over the edge that touches
            // the page, so tab and page look joined. That is two lines for top alignment and three
            // for bottom; left and right alignment get none.
            if (bSelected)
            {
                Pen p = new Pen(tabPage.BackColor);
                switch (this.Alignment)
                {
                    case TabAlignment.Top:
                        g.DrawLine(p, recTab.Left + 1, recTab.Bottom, recTab.Right - 1, recTab.Bottom);
                        g.DrawLine(p, recTab.Left + 1, recTab.Bottom + 1, recTab.Right - 1, recTab.Bottom + 1);
                        break;
                    case TabAlignment.Bottom:
                        g.DrawLine(p, recTab.Left + 1, recTab.Top, recTab.Right - 1, recTab.Top);
                        g.DrawLine(p, recTab.Left + 1, recTab.Top - 1, recTab.Right - 1, recTab.Top - 1);
                        g.DrawLine(p, recTab.Left + 1, recTab.Top - 2, recTab.Right - 1, recTab.Top - 2);
                        break;

                }
                p.Dispose();
            }

            // Centers the title both ways inside the tab rectangle.
            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Center;
            fmt.LineAlignment = StringAlignment.Center;
            br = new SolidBrush(tabPage.ForeColor);
            g.DrawString((string)tabPage.Text, this.Font, br, tabTextArea, fmt);
        }

        #endregion

        /// <summary>
        /// OwnerDrawFixed raises DrawItem for the tabs, and Padding (0,10) adds 10 px of vertical
        /// space around each tab title.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            DrawMode = TabDrawMode.OwnerDrawFixed;

            Padding = new Point(0, 10);

            this.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.BaseTabControl_DrawItem);

            ResumeLayout(false);
        }

        /// <summary>
        /// Outlines the whole client rectangle in near-black, whichever item raised the event.
        /// </summary>
        private void BaseTabControl_DrawItem(object sender, DrawItemEventArgs e)
        {
            Rectangle rec = this.ClientRectangle;

            e.Graphics.DrawRectangle(new Pen(new SolidBrush(Color.FromArgb(10, 10, 10))), rec.X, rec.Y, rec.Width, rec.Height);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes components only on an explicit dispose and only when it was created.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
