/*
 * Three image types over UnmanagedImage buffers: 24-bit RGB, 8-bit single channel and 32-bit ARGB.
 * Pixels come in from a GDI+ bitmap or image file through ImageArgb32. They leave ImageRgb24 as a
 * bitmap or as JPEG bytes. Each conversion locks the bitmap and walks it row by row, because
 * bitmap rows lie Stride bytes apart while buffer rows are packed. Clone allocates a new image of
 * the same size and copies the whole buffer into it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Weldania.Image
{
    public unsafe class ImageRgb24 : UnmanagedImage<Rgb24>
    {
        public ImageRgb24(int width, int height) : base(width, height) { }

        public ImageRgb24 Clone()
        {
            return CloneInto(new ImageRgb24(Width, Height));
        }

        /// <summary>
        /// A 32-bit bitmap: libgdiplus loses a double-buffered paint that draws a 24-bit one.
        /// </summary>
        public Bitmap ToBitmap()
        {
            var bmp = new Bitmap(Width, Height, PixelFormat.Format32bppRgb);
            var data = bmp.LockBits(Rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            for (int y = 0; y < Height; y++)
            {
                Rgb24* src = Start + y * Width;
                // Destination rows start at Scan0 plus y times Stride, which may exceed Width * 4,
                // while the source row is packed at y * Width pixels.
                Argb32* dst = (Argb32*)((byte*)data.Scan0 + y * data.Stride);
                for (int x = 0; x < Width; x++)
                {
                    dst[x].Blue = src[x].Blue;
                    dst[x].Green = src[x].Green;
                    dst[x].Red = src[x].Red;
                    dst[x].Alpha = 255;
                }
            }
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// JPEG file bytes; quality runs from 0 to 100.
        /// </summary>
        public byte[] ToJpegData(int quality)
        {
            // First throws InvalidOperationException if GDI+ offers no JPEG encoder.
            var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (var bmp = ToBitmap())
            using (var ms = new MemoryStream())
            using (var ps = new EncoderParameters(1))
            {
                // The cast to long selects the 64-bit EncoderParameter constructor for the quality
                // value.
                ps.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                bmp.Save(ms, codec, ps);
                return ms.ToArray();
            }
        }
    }

    public unsafe class ImageU8 : UnmanagedImage<byte>
    {
        public ImageU8(int width, int height) : base(width, height) { }

        public ImageU8 Clone()
        {
            return CloneInto(new ImageU8(Width, Height));
        }
    }

    public unsafe class ImageArgb32 : UnmanagedImage<Argb32>
    {
        public ImageArgb32(Bitmap bmp) : base(bmp.Width, bmp.Height)
        {
            var data = bmp.LockBits(Rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < Height; y++)
            {
                // Copies one row of Width * 4 bytes, since Argb32 matches the 4-byte blue, green,
                // red, alpha order of Format32bppArgb.
                System.Buffer.MemoryCopy((byte*)data.Scan0 + y * data.Stride, Start + y * Width, Width * 4L, Width * 4L);
            }
            bmp.UnlockBits(data);
        }

        /// <summary>
        /// Reads the file into memory and releases it at once, so the file is not kept locked.
        /// </summary>
        public ImageArgb32(string filePath) : this(new Bitmap(filePath), true) { }

        /// <summary>
        /// The chained constructor has copied every pixel before dispose is checked, so the bitmap
        /// can be released here.
        /// </summary>
        private ImageArgb32(Bitmap bmp, bool dispose) : this(bmp)
        {
            if (dispose) bmp.Dispose();
        }

        public Bitmap ToBitmap()
        {
            // Argb32 stores its bytes in Format32bppArgb order, so rows are copied as they stand.
            return ToBitmap(PixelFormat.Format32bppArgb);
        }
    }
}
