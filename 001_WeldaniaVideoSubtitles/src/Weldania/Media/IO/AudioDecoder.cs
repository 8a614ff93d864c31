using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Weldania.Media.IO
{
    /// <summary>
    /// The audio stream, decoded to interleaved little-endian 16-bit samples at the source rate
    /// and channel count.
    /// </summary>
    public class AudioDecoder : MediaDecoder
    {
        // Samples per channel in one frame, as in the common AAC and MP3 frames.
        private const int FrameSamples = 1024;
        private readonly byte[] _frame;

        internal AudioDecoder(MediaFile file, int sampleRate, int channels, double duration)
            : base(file, duration)
        {
            SampleRate = sampleRate;
            Channels = channels;
            _frame = new byte[FrameSamples * channels * 2];
        }

        public int SampleRate { get; private set; }

        public int Channels { get; private set; }

        /// <summary>
        /// Bits per sample of the decoded data.
        /// </summary>
        public int SampleSize { get { return 16; } }

        public int UncompressedBytesPerSecond { get { return SampleRate * Channels * SampleSize / 8; } }

        protected override string OutputArguments()
        {
            return "-vn -sn -map 0:a:0 -f s16le -acodec pcm_s16le -ac " + Channels + " -ar " + SampleRate;
        }

        /// <summary>
        /// Fills buffer with the next frame of whole samples. At the end of the stream buffer.Length
        /// becomes 0 and EndOfStreamException is thrown.
        /// </summary>
        public unsafe void ReadAudioFrame(AudioBuffer buffer)
        {
            int n = ReadFully(_frame, Math.Min(_frame.Length, buffer.Capacity));
            n -= n % (Channels * 2);
            buffer.Length = n;
            if (n == 0) throw new EndOfStreamException();
            Marshal.Copy(_frame, 0, (IntPtr)buffer.Data, n);
        }
    }
}
