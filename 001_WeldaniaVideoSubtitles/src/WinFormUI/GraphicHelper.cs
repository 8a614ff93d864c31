/*
 * Paints a control's background panel and a two-pixel bottom baseline from its Width and Height,
 * truncated to int. DrawBackground fills every row except the last two, and DrawBaseline draws
 * exactly those two rows, so calling both covers the whole area. The one-argument DrawBaseline
 * supplies default colours to the full overload.
 */
using Weldania.Controls;
using System.Drawing;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public static class GraphicHelper
    {
        public static void DrawBaseline(Graphics g, DisplayObject ui)
        {
            Color deepLineColor = Color.FromArgb(0x2e, 0x40, 0x51);
            Color lightLineColor = Color.FromArgb(0x58, 0x6f, 0x83);

            DrawBaseline(g, ui, deepLineColor, lightLineColor);
        }

        public static void DrawBaseline(Graphics g, DisplayObject ui,
            Color deepLineColor,
            Color lightLineColor)
        {
            int w = (int)ui.Width;
            int h = (int)ui.Height;

            using(SolidBrush deepLineBrush=new SolidBrush(deepLineColor))
            using(SolidBrush lightLineBrush=new SolidBrush(lightLineColor))
            using(Pen deepLinePen=new Pen(deepLineBrush))
            using(Pen lightLinePen=new Pen(lightLineBrush))
            {
                // The darker line sits one row above the lighter one, so with Height 40 they land
                // on rows 38 and 39.
                g.DrawLine(deepLinePen, 0, h - 2, w, h - 2);
                g.DrawLine(lightLinePen, 0, h - 1, w, h - 1);
            }
        }

        public static void DrawBackground(Graphics g, DisplayObject ui)
        {
            int w = (int)ui.Width;
            int h = (int)ui.Height;

            Color bgColor = Color.FromArgb(0x39, 0x50, 0x65);

            using(SolidBrush bgBrush=new SolidBrush(bgColor))
            {
                g.FillRectangle(bgBrush, 0, 0, w, h - 2);
            }
        }
    }
}
