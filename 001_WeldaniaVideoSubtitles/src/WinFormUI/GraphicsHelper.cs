/*
 * Draws text on GDI+ surfaces either as a plain fill or as an outlined path, and measures text
 * without a visible surface. The outlined forms build a GraphicsPath, stroke it with a pen and
 * then fill it, restoring the caller's smoothing mode afterwards. The style-based overload reads
 * alignment, colours, border and font from a SubtitleStyle.
 */
using Weldania.Video.Subtitles.Serialize;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Weldania.Video.Subtitles.WinFormUI
{
    internal static class GraphicsHelper
    {
        /// <summary>
        /// Sets extra spacing between characters on a GDI device context.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int SetTextCharacterExtra(IntPtr hdc, int nCharExtra);

        public static void DrawOutlineString(this Graphics g, string txt,
            FontFamily family, float emSize,
            RectangleF rect, StringFormat fmt)
        {
            var _oldMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // While the handle is held the Graphics cannot draw, so it is released before the path
            // is drawn.
            var hdc = g.GetHdc();
            SetTextCharacterExtra(hdc, 10);
            g.ReleaseHdc(hdc);
            using (SolidBrush outlineBrush = new SolidBrush(Color.Black))
            {
                using (Pen outlinePen = new Pen(outlineBrush, 4))
                {
                    using (SolidBrush insideBrush = new SolidBrush(Color.White))
                    {
                        GraphicsPath path = new GraphicsPath();
                        path.AddString(txt, family, 0, emSize, rect, fmt);
                        // Filling after stroking covers the inner half of the 4-unit outline,
                        // leaving a black edge around white glyphs.
                        g.DrawPath(outlinePen, path);
                        g.FillPath(insideBrush, path);
                    }
                }
            }
            g.SmoothingMode= _oldMode;

        }
        /// <summary>
        /// Plain white text with no outline, at emSize points.
        /// </summary>
        public static void DrawString(this Graphics g, string txt,
            FontFamily family, float emSize,
            RectangleF rect, StringFormat fmt)
        {            
            using (SolidBrush insideBrush = new SolidBrush(Color.White))
            { 
                g.DrawString(txt, new Font(family, emSize), insideBrush, rect, fmt);                 
            }
        }
        public static void DrawString(this Graphics g, string txt,
            FontFamily family, float emSize,
            RectangleF rect)
        {
            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Center;
            fmt.LineAlignment = StringAlignment.Center;
            DrawString(g, txt, family, emSize, rect, fmt); 
        }
        /// <summary>
        /// Defaults to bottom-centre; FontAlign Left or Right moves it horizontally, any other
        /// value centres it, and vAlignCenter centres it vertically.
        /// </summary>
        public static void DrawString(this Graphics g, string txt, 
            Rectangle rect, SubtitleStyle setting, bool vAlignCenter = false)
        {
            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Center;
            fmt.LineAlignment = StringAlignment.Far;
            if (setting.FontAlign == "Left") fmt.Alignment = StringAlignment.Near;
            else if (setting.FontAlign == "Right") fmt.Alignment = StringAlignment.Far;
            if (vAlignCenter) fmt.LineAlignment = StringAlignment.Center;
            // A border of zero or less means no outline and a direct DrawString.
            if (setting.BorderThickness <= 0)
            {
                var family = new FontFamily(setting.FontName);
                // Font size is in points while the path's emSize is in world units; taking off a
                // quarter (24 becomes 18) matches 24 pixels at 96 DPI.
                var font = new Font(family, setting.FontSize - setting.FontSize / 4);
                using (SolidBrush insideBrush = new SolidBrush(Color.FromArgb(setting.FontColor)))
                {
                    g.DrawString(txt, font, insideBrush, rect, fmt);
                }
            }
            else
            {
                var _oldMode = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (SolidBrush outlineBrush = new SolidBrush(Color.FromArgb(setting.BorderColor)))
                {
                    using (Pen outlinePen = new Pen(outlineBrush, setting.BorderThickness))
                    {
                        using (SolidBrush insideBrush = new SolidBrush(Color.FromArgb(setting.FontColor)))
                        {
                            GraphicsPath path = new GraphicsPath();
                            path.AddString(txt, new FontFamily(setting.FontName), 0, setting.FontSize, rect, fmt);
                            g.DrawPath(outlinePen, path);
                            g.FillPath(insideBrush, path);
                        }
                    }
                }
                g.SmoothingMode = _oldMode;
            }

        }
       
        /// <summary>
        /// Created on the first Measure and kept for all later calls, only to obtain a Graphics for
        /// measuring.
        /// </summary>
        static Bitmap _bitmap;
        public static SizeF Measure(string content, Font font)
        {
            if (_bitmap == null)
                _bitmap = new Bitmap(2, 2);
            using (Graphics g = Graphics.FromImage(_bitmap))
            {
                return g.MeasureString(content, font);
            }
        }
        /// <summary>
        /// 设定安全边界
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="wMarginRatio">宽边界</param>
        /// <param name="hMarginRatio">高边界</param>
        /// <returns></returns>
        public static Rectangle GetSafeRegion(this Rectangle rect, double wMarginRatio = 0.1, double hMarginRatio = 0.1)
        {
            // Insets are truncated to whole pixels and the result sits at the origin, ignoring
            // rect.X and rect.Y: 1000x600 with 0.1 gives (100, 60, 800, 480).
            int wMargin = (int)(wMarginRatio * rect.Width);
            int hMargin = (int)(hMarginRatio * rect.Height);
            return new Rectangle(wMargin, hMargin, rect.Width - 2 * wMargin, rect.Height - 2 * hMargin);
        }
    }
}
