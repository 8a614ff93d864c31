/*
 * A clickable control that paints a bitmap stretched over its whole client area and calls the
 * OnClick callback when a mouse button is released over it. HitTest lets a caller check whether a
 * screen point lies over the control while it is visible.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    public partial class UCImageButton : Control
    {
        public UCImageButton()
        {
            this.InitializeComponent();
        }


        public TAction OnClick { get; set; }




        public Bitmap Image { get; set; }



        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            var g = pe.Graphics;

            if (this.Image != null)
            {
                // The bitmap is scaled to the control's current size; with no Image only the base
                // painting runs.
                g.DrawImage(this.Image, new Rectangle(0, 0, this.Width, this.Height));
            }
        }

        private void UCImageButton_MouseUp(object sender, MouseEventArgs e)
        {
            if (OnClick != null)
            {
                OnClick();
            }
        }

        public bool HitTest(Point pos)
        {
            return this.IsActive(this, pos);
        }
        /// <summary>
        /// pos is in screen coordinates and is converted to client coordinates. The bounds are
        /// inclusive on both ends, so for a width of 32 a client X of 32 still counts as a hit.
        /// </summary>
        private bool IsActive(Control c, Point pos)
        {
            if (c.Visible == false)
            {
                return false;
            }
            else
            {
                pos = c.PointToClient(pos);
                if (pos.X >= 0 && pos.Y >= 0 && pos.X <= c.Width && pos.Y <= c.Height)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
