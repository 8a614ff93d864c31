using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Weldania.Media.IO
{
    /// <summary>
    /// One stream of a MediaFile, decoded by an ffmpeg process started on the first read from the
    /// current position. A seek ends the process; the next read starts a new one there.
    /// </summary>
    public abstract class MediaDecoder
    {
        protected readonly MediaFile _file;
        protected double _start;
        private bool _keyFrame;
        private Process _process;
        private Stream _pipe;

        protected MediaDecoder(MediaFile file, double duration)
        {
            _file = file;
            Duration = TimeSpan.FromSeconds(duration > 0 ? duration : file.RawDuration);
        }

        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// ffmpeg output options for this stream; the output goes to stdout.
        /// </summary>
        protected abstract string OutputArguments();

        internal virtual void SeekTo(double seconds, bool keyFrame)
        {
            Close();
            _start = Math.Max(0, seconds);
            _keyFrame = keyFrame;
        }

        /// <summary>
        /// Reads count bytes unless the stream ends first; returns the number read.
        /// </summary>
        protected int ReadFully(byte[] buffer, int count)
        {
            if (_pipe == null)
            {
                var seek = _start > 0 ? (_keyFrame ? "-noaccurate_seek " : "") + "-ss "
                    + _start.ToString("0.000", CultureInfo.InvariantCulture) + " " : "";
                _process = MediaFile.Start("ffmpeg", "-v error -nostdin " + seek + "-i " + MediaFile.Quote(_file.Filename)
                    + " " + OutputArguments() + " -");
                _pipe = _process.StandardOutput.BaseStream;
            }
            int n = 0;
            while (n < count)
            {
                int read = _pipe.Read(buffer, n, count - n);
                if (read <= 0) break;
                n += read;
            }
            return n;
        }

        internal void Close()
        {
            if (_process == null) return;
            try
            {
                if (!_process.HasExited) _process.Kill();
            }
            catch (InvalidOperationException) { }
            // It can exit between the check and the kill; Mono then throws this.
            catch (System.ComponentModel.Win32Exception) { }
            _process.Dispose();
            _process = null;
            _pipe = null;
        }
    }
}
