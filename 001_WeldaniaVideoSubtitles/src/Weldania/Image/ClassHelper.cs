using System.Drawing;
using System.Drawing.Drawing2D;

namespace Weldania.Image
{
    /// <summary>
    /// What Resize does with its source bitmap.
    /// </summary>
    public enum DisposePolicy
    {
        /// <summary>The source stays with the caller.</summary>
        Reserve
    }

    public static class ClassHelper
    {
        public static Bitmap Resize(Bitmap src, int width, int height, InterpolationMode mode, DisposePolicy policy)
        {
            var bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = mode;
                g.DrawImage(src, new Rectangle(0, 0, width, height));
            }
            return bmp;
        }

        /// <summary>
        /// A copy with its own pixels, in the same pixel format.
        /// </summary>
        public static Bitmap CloneBitmap(this Bitmap bmp)
        {
            return bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), bmp.PixelFormat);
        }
    }
}
