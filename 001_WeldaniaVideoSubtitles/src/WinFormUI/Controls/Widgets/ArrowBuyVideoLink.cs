/*
 * A buy-link widget drawn as a horizontally stretchable image, whose size follows the width of the
 * displayed frame. VideoLink.Layout positions it and then calls Measure with the frame width,
 * which sets Height, Width and a font scale that Draw later uses. Draw splits the artwork at two
 * source pixel columns, so the two end caps keep their proportions while the middle stretches. It
 * shows the active image while the link is hovered or selected, and it centres the text in the
 * stretched middle.
 */
using Weldania.Controls;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Weldania.Video.Subtitles.WinFormUI.Controls.Widgets
{
    public class ArrowBuyVideoLink : BuyVideoLink
    {
        public double Ratio { get; set; }
        /// <summary>
        /// These are source-image x coordinates that split the artwork into a fixed left cap, a
        /// stretched middle and a fixed right cap; the constructor replaces these defaults with 40
        /// and 212.
        /// </summary>
        int MiddleLeft = 10;
        int MiddleRight = 10;

        /// <summary>
        /// FontSize is the point size at a 32-pixel height, and Measure sets FontScale to grow it
        /// with Height.
        /// </summary>
        float FontSize = 8;
        float FontScale = 1;

        public ArrowBuyVideoLink()
        {
            Image = Resources.vlBuy;
            ActiveImage = Resources.vlBuyActive;
            MiddleLeft = 40;
            MiddleRight = 212;

            Ratio = 5;
            Cursor = Cursors.Hand;
            Url = "http://www.vendor.example";

            this.Type = "arrowBuy";
        }

        public override void Measure(int displayFrameWidth)
        {
            // Height is twice RadiusFrameWidthRatio times the frame width. For example, an
            // 800-pixel frame at 0.025 gives Height 40, Width 200 at Ratio 5, and FontScale 1.25
            // (a 10-point font).
            Height = displayFrameWidth * 2 * RadiusFrameWidthRatio;
            Width = Height * Ratio;
            FontScale = (float)Height / 32;

        }
        public override void Draw(Graphics g)
        {
            // The old mode is saved so it can be restored at the end, which leaves later drawing
            // on the same Graphics unaffected.
            var oldMode = g.InterpolationMode;
            g.InterpolationMode = InterpolationMode.Bicubic;

            var src = (IsMouseOver || Selected) ? ActiveImage : Image;

            if (src != null)
            {
                // A single scale taken from the height is applied to both caps, so they keep their
                // aspect ratio whatever Width is.
                var scale = (float)Height / src.Height;

                var rectDstXStart = 0;
                var rectDstYStart = 0;


                RectangleF rectSrcLeft = new RectangleF(0, 0, MiddleLeft, src.Height);
                RectangleF rectDstLeft = new RectangleF(rectDstXStart, rectDstYStart, MiddleLeft * scale, src.Height * scale);

                RectangleF rectSrcRight = new RectangleF(MiddleRight, 0, src.Width - MiddleRight, src.Height);
                // The right cap is placed flush with the right edge of Width, and the middle fills
                // whatever horizontal space lies between the two caps.
                RectangleF rectDstRight = new RectangleF(rectDstXStart + (float)Width - rectSrcRight.Width * scale, rectDstYStart, rectSrcRight.Width * scale, src.Height * scale);

                RectangleF rectSrcMiddleScaleX = new RectangleF(MiddleLeft, 0, MiddleRight - MiddleLeft, src.Height);
                RectangleF rectDstMiddle = new RectangleF(rectDstLeft.Right, rectDstYStart, rectDstRight.Left - rectDstLeft.Right, rectDstLeft.Height);

                g.DrawImage(src, rectDstLeft, rectSrcLeft, GraphicsUnit.Pixel);
                g.DrawImage(src, rectDstMiddle, rectSrcMiddleScaleX, GraphicsUnit.Pixel);
                g.DrawImage(src, rectDstRight, rectSrcRight, GraphicsUnit.Pixel);

                if (Text != null)
                {
                    StringFormat fmt = new StringFormat();
                    fmt.Alignment = StringAlignment.Center;
                    fmt.LineAlignment = StringAlignment.Center;
                    using (var brush = new SolidBrush(Color.White))
                    {
                        // The text is drawn only over the middle rectangle, centred both ways, so
                        // it never overlaps the caps.
                        g.DrawString(Text, new Font("Microsoft YaHei", FontSize * FontScale), brush, rectDstMiddle, fmt);
                    }

                }
            }

            g.InterpolationMode = oldMode;
        }
    }
}
