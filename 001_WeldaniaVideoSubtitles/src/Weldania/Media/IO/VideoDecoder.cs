using System;
using System.Runtime.InteropServices;
using Weldania.Image;

namespace Weldania.Media.IO
{
    /// <summary>
    /// The video stream, decoded frame by frame to RGB images (bytes in Rgb24 order: blue, green,
    /// red), every decoded frame once.
    /// </summary>
    public class VideoDecoder : MediaDecoder
    {
        private int _frames;
        private int _outWidth;
        private int _outHeight;
        private byte[] _frame;

        internal VideoDecoder(MediaFile file, int width, int height, double frameRate, int frameCount, double duration)
            : base(file, duration)
        {
            Width = width;
            Height = height;
            FrameRate = frameRate;
            FrameCount = frameCount > 0 ? frameCount : (int)Math.Round(Duration.TotalSeconds * frameRate);
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Frames per second; 0 when ffprobe reports none.
        /// </summary>
        public double FrameRate { get; private set; }

        public int FrameCount { get; private set; }

        /// <summary>
        /// Seconds at which the next frame is due: the seek position plus the frames read since.
        /// </summary>
        public double Time
        {
            get { return _start + (FrameRate > 0 ? _frames / FrameRate : 0); }
        }

        public void Seek(double seconds, bool keyFrame)
        {
            _file.Seek(seconds, keyFrame);
        }

        internal override void SeekTo(double seconds, bool keyFrame)
        {
            base.SeekTo(seconds, keyFrame);
            _frames = 0;
        }

        protected override string OutputArguments()
        {
            return "-an -sn -map 0:v:0 -fps_mode passthrough -f rawvideo -pix_fmt bgr24 -s " + _outWidth + "x" + _outHeight;
        }

        public ImageRgb24 NextFrame()
        {
            return NextFrame(Width, Height);
        }

        /// <summary>
        /// The next frame scaled to width x height, or null at the end of the stream.
        /// </summary>
        public unsafe ImageRgb24 NextFrame(int width, int height)
        {
            if (width != _outWidth || height != _outHeight)
            {
                // A new size needs a new ffmpeg process, started where the old one stopped.
                _start = Time;
                _frames = 0;
                Close();
                _outWidth = width;
                _outHeight = height;
                _frame = new byte[width * height * 3];
            }
            if (ReadFully(_frame, _frame.Length) < _frame.Length) return null;
            _frames++;
            var img = new ImageRgb24(width, height);
            Marshal.Copy(_frame, 0, (IntPtr)img.Start, _frame.Length);
            return img;
        }
    }
}
