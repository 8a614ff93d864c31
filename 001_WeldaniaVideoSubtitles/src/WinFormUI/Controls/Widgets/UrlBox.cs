/*
 * A widget that fills its bounds with a rounded rectangle (corner value 4) in semi-transparent
 * white at alpha 120 of 255.
 */
using Weldania.Controls;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Weldania.Video.Subtitles.WinFormUI.Controls.Widgets
{
    public class UrlBox : DisplayObject
    {
        public override void Draw(Graphics g)
        {
            GraphicsPath path = UIHelper.CreateRoundedRectanglePath(new Rectangle(0, 0, (int)Width, (int)Height), 4);

            using (Brush brush = new SolidBrush(Color.FromArgb(120, Color.White)))
            {
                g.FillPath(brush, path);
            }
        }

    }
}
