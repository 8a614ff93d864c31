using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Controls
{
    /// <summary>
    /// Picture stretched over the object's area; a click calls OnClick.
    /// </summary>
    public class ImageView : DisplayObject
    {
        public Bitmap Image { get; set; }
        public Action<ImageView> OnClick { get; set; }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (OnClick != null) OnClick(this);
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            if (Image != null) g.DrawImage(Image, 0, 0, (float)Width, (float)Height);
        }
    }

    /// <summary>
    /// One line of text placed in the object's area by Alignment.
    /// </summary>
    public class Label : DisplayObject
    {
        static readonly Font TextFont = new Font("Microsoft YaHei", 9f);
        static readonly Color TextColor = Color.FromArgb(0x59, 0x59, 0x59);

        public string Text { get; set; }
        public ContentAlignment Alignment { get; set; } = ContentAlignment.TopLeft;

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            if (string.IsNullOrEmpty(Text)) return;
            int a = (int)Alignment;
            using (var format = new StringFormat())
            using (var brush = new SolidBrush(TextColor))
            {
                // ContentAlignment keeps left, centre and right in separate bits of each row of
                // three (top, middle, bottom).
                format.Alignment = (a & 0x111) != 0 ? StringAlignment.Near : (a & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
                format.LineAlignment = a < 0x10 ? StringAlignment.Near : a < 0x100 ? StringAlignment.Center : StringAlignment.Far;
                g.DrawString(Text, TextFont, brush, new RectangleF(0, 0, (float)Width, (float)Height), format);
            }
        }
    }

    /// <summary>
    /// Panel that paints double-buffered and repaints whole when resized.
    /// </summary>
    public class UCPanel : Panel
    {
        public UCPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}
