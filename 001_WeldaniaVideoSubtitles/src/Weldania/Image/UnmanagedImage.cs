using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Weldania.Image
{
    /// <summary>
    /// Pixel buffer in unmanaged memory, rows stored top to bottom with no padding, so pixel (x, y)
    /// is Start[y * Width + x] and Length is Width * Height pixels. New buffers are zeroed.
    /// </summary>
    public abstract unsafe class UnmanagedImage<T> : IDisposable where T : unmanaged
    {
        private IntPtr _data;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Length { get { return Width * Height; } }
        public T* Start { get { return (T*)_data; } }
        public Rectangle Rect { get { return new Rectangle(0, 0, Width, Height); } }

        protected UnmanagedImage(int width, int height)
        {
            Width = width;
            Height = height;
            _data = Marshal.AllocHGlobal(Math.Max(1, Length * sizeof(T)));
            Fill(default(T));
        }

        public T this[int index]
        {
            get { return Start[index]; }
            set { Start[index] = value; }
        }

        public T this[int y, int x]
        {
            get { return Start[y * Width + x]; }
            set { Start[y * Width + x] = value; }
        }

        public T this[PointS p]
        {
            get { return Start[p.Y * Width + p.X]; }
            set { Start[p.Y * Width + p.X] = value; }
        }

        public void Fill(T value)
        {
            for (T* p = Start, end = Start + Length; p < end; p++) *p = value;
        }

        /// <summary>
        /// Fills the rectangle clipped to the image.
        /// </summary>
        public void Fill(int x, int y, int width, int height, T value)
        {
            int x1 = Math.Min(Width, x + width);
            int y1 = Math.Min(Height, y + height);
            for (int j = Math.Max(0, y); j < y1; j++)
            {
                T* row = Start + j * Width;
                for (int i = Math.Max(0, x); i < x1; i++) row[i] = value;
            }
        }

        /// <summary>
        /// Copies a block of rect's size from src at srcPos to this image at dstPos, cut to what
        /// fits in both images.
        /// </summary>
        public void CopyFrom(UnmanagedImage<T> src, PointS srcPos, Rectangle rect, PointS dstPos)
        {
            int w = Math.Min(rect.Width, Math.Min(src.Width - srcPos.X, Width - dstPos.X));
            int h = Math.Min(rect.Height, Math.Min(src.Height - srcPos.Y, Height - dstPos.Y));
            if (w <= 0) return;
            long bytes = (long)w * sizeof(T);
            for (int j = 0; j < h; j++)
            {
                Buffer.MemoryCopy(src.Start + (srcPos.Y + j) * src.Width + srcPos.X,
                    Start + (dstPos.Y + j) * Width + dstPos.X, bytes, bytes);
            }
        }

        protected TImage CloneInto<TImage>(TImage copy) where TImage : UnmanagedImage<T>
        {
            long bytes = (long)Length * sizeof(T);
            Buffer.MemoryCopy(Start, copy.Start, bytes, bytes);
            return copy;
        }

        /// <summary>
        /// The pixel format must store sizeof(T) bytes per pixel in T's byte order.
        /// </summary>
        protected Bitmap ToBitmap(PixelFormat format)
        {
            var bmp = new Bitmap(Width, Height, format);
            var data = bmp.LockBits(Rect, ImageLockMode.WriteOnly, format);
            long bytes = (long)Width * sizeof(T);
            for (int y = 0; y < Height; y++)
            {
                Buffer.MemoryCopy(Start + y * Width, (byte*)data.Scan0 + y * data.Stride, bytes, bytes);
            }
            bmp.UnlockBits(data);
            return bmp;
        }

        public void Dispose()
        {
            if (_data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_data);
                _data = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }

        ~UnmanagedImage()
        {
            Dispose();
        }
    }
}
