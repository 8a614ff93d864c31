// Stands in for the Yeti MP3 compressor library (WaveLib.WaveFormat, Yeti.Lame.BE_CONFIG,
// Yeti.MMedia.Mp3.Mp3Writer), which wraps the Windows lame_enc.dll. Only the members the program
// calls; the encoding is done by Debian's libmp3lame0 (libmp3lame.so.0).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace WaveLib
{
    /// <summary>
    /// The library's WaveFormat also holds wFormatTag, nAvgBytesPerSec, nBlockAlign and cbSize,
    /// which its constructor fills in; this stub keeps only the rate, the bits and the channels.
    /// </summary>
    public class WaveFormat
    {
        public int nSamplesPerSec;
        public short wBitsPerSample;
        public short nChannels;

        public WaveFormat(int rate, int bits, int channels)
        {
            nSamplesPerSec = rate;
            wBitsPerSample = (short)bits;
            nChannels = (short)channels;
        }
    }
}

namespace Yeti.Lame
{
    using WaveLib;

    /// <summary>
    /// Encoder settings: constant bit rate in kbit/s for the given input format.
    /// </summary>
    public class BE_CONFIG
    {
        public WaveFormat Format;
        public int BitRate;

        public BE_CONFIG(WaveFormat format, int bitRate = 128)
        {
            Format = format;
            BitRate = bitRate;
        }
    }

    internal static class Lame
    {
        private const string Lib = "libmp3lame.so.0";

        [DllImport(Lib)] public static extern IntPtr lame_init();
        [DllImport(Lib)] public static extern int lame_set_in_samplerate(IntPtr gfp, int rate);
        [DllImport(Lib)] public static extern int lame_set_num_channels(IntPtr gfp, int channels);
        [DllImport(Lib)] public static extern int lame_set_brate(IntPtr gfp, int kbps);
        [DllImport(Lib)] public static extern int lame_set_mode(IntPtr gfp, int mode);
        [DllImport(Lib)] public static extern int lame_set_bWriteVbrTag(IntPtr gfp, int write);
        [DllImport(Lib)] public static extern int lame_init_params(IntPtr gfp);
        [DllImport(Lib)] public static extern int lame_encode_buffer(IntPtr gfp, short[] left, short[] right, int samples, byte[] mp3, int size);
        [DllImport(Lib)] public static extern int lame_encode_buffer_interleaved(IntPtr gfp, short[] pcm, int samples, byte[] mp3, int size);
        [DllImport(Lib)] public static extern int lame_encode_flush(IntPtr gfp, byte[] mp3, int size);
        [DllImport(Lib)] public static extern int lame_close(IntPtr gfp);
    }
}

namespace Yeti.MMedia.Mp3
{
    using WaveLib;
    using Yeti.Lame;

    /// <summary>
    /// Encodes 16-bit little-endian PCM written to it and writes the MP3 frames to the output
    /// stream. Close writes the frames still held by the encoder.
    /// </summary>
    public class Mp3Writer
    {
        private readonly Stream _output;
        private readonly int _channels;
        private IntPtr _lame;
        private byte[] _pending = new byte[0];

        public Mp3Writer(Stream output, WaveFormat format, BE_CONFIG config)
        {
            if (format.wBitsPerSample != 16) throw new ArgumentException("Only 16-bit PCM is supported");
            _output = output;
            _channels = format.nChannels;
            _lame = Lame.lame_init();
            Lame.lame_set_in_samplerate(_lame, format.nSamplesPerSec);
            Lame.lame_set_num_channels(_lame, _channels);
            Lame.lame_set_brate(_lame, config.BitRate);
            Lame.lame_set_mode(_lame, _channels == 1 ? 3 : 1); // MONO or JOINT_STEREO
            Lame.lame_set_bWriteVbrTag(_lame, 0);
            if (Lame.lame_init_params(_lame) < 0)
            {
                Lame.lame_close(_lame);
                throw new ArgumentException("The MP3 encoder rejects this format");
            }
        }

        public void Write(byte[] buffer, int index, int count)
        {
            // Whole sample frames are encoded; a partial one waits for the next call.
            var data = new byte[_pending.Length + count];
            Buffer.BlockCopy(_pending, 0, data, 0, _pending.Length);
            Buffer.BlockCopy(buffer, index, data, _pending.Length, count);
            int frames = data.Length / (2 * _channels);
            var pcm = new short[frames * _channels];
            Buffer.BlockCopy(data, 0, pcm, 0, pcm.Length * 2);
            _pending = new byte[data.Length - pcm.Length * 2];
            Buffer.BlockCopy(data, pcm.Length * 2, _pending, 0, _pending.Length);

            var mp3 = new byte[frames * 5 / 4 + 7200];
            int n = _channels == 1
                ? Lame.lame_encode_buffer(_lame, pcm, pcm, frames, mp3, mp3.Length)
                : Lame.lame_encode_buffer_interleaved(_lame, pcm, frames, mp3, mp3.Length);
            if (n < 0) throw new IOException("MP3 encoding failed: " + n);
            _output.Write(mp3, 0, n);
        }

        /// <summary>
        /// This Close writes the flushed frames and frees the encoder but leaves the output stream
        /// open, unlike the library's Mp3Writer, which is a BinaryWriter whose Close also closes
        /// the stream.
        /// </summary>
        public void Close()
        {
            if (_lame == IntPtr.Zero) return;
            var mp3 = new byte[7200];
            int n = Lame.lame_encode_flush(_lame, mp3, mp3.Length);
            if (n > 0) _output.Write(mp3, 0, n);
            Lame.lame_close(_lame);
            _lame = IntPtr.Zero;
        }
    }
}
