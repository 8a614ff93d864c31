/*
 * Decodes a media file's audio into blocks of UncompressedBytesPerSecond bytes and derives from
 * them a byte-scaled overview curve, 16-bit PCM files, per-block callbacks and zero-crossing
 * counts. Handle and ForEachSeg share one loop: each reopens the file by name, copies decoded
 * frames into the block buffer, and whenever the block fills hands it to TakePcmAndSamples, which
 * appends overview points to samples and PCM values to pcm. Handle writes pcm to a file and scales
 * samples to 0–255, and that curve is cached per file hash at AccountSession.GetSpectrumFilePath;
 * ForEachSeg passes each block to a visitor instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldania.Media.IO;
using System.IO;
using Weldania.Image;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    unsafe class VideoHelper
    {
        /// <summary>
        /// Returns the cached curve when its file exists; otherwise it decodes without writing PCM
        /// (empty path) and caches the result. It returns null if media is null or has no audio
        /// stream, and nothing is cached then.
        /// </summary>
        public static List<byte> LoadOrDecodeSoundSpectrum(string fileHash, MediaFile media,
            TAction<double> onProgress = null)
        {
            var wave = TryLoadSoundSpectrum(fileHash);
            if (wave == null)
            {
                wave = Handle(media, string.Empty, onProgress);
                if (wave != null)
                {
                    File.WriteAllBytes(AccountSession.GetSpectrumFilePath(fileHash), wave.ToArray());
                }
            }
            return wave;
        }

        /// <summary>
        /// Always decodes, ignoring any cache, writes PCM to pcmPath when that is non-empty, and
        /// overwrites the cached curve. On a null result from Handle the cache file is left as it
        /// was.
        /// </summary>
        public static byte[] PrepareSoundData(MediaFile reader, string fileHash, string pcmPath,
            TAction<double> onProgress = null)
        {
            byte[] data = null;
            var wave = Handle(reader, pcmPath, onProgress);
            if (wave != null)
            {
                data = wave.ToArray();
                File.WriteAllBytes(AccountSession.GetSpectrumFilePath(fileHash), wave.ToArray());
            }
            return data;
        }

        /// <summary>
        /// Null means no cache file exists, as distinct from an existing but empty curve.
        /// </summary>
        public static List<byte> TryLoadSoundSpectrum(string fileHash)
        {
            var specFile = AccountSession.GetSpectrumFilePath(fileHash);
            byte[] data = null;
            if (File.Exists(specFile))
            {
                data = File.ReadAllBytes(specFile);
                var specData = new List<byte>(data.Length);
                specData.AddRange(data);
                return specData;
            }
            return null;
        }

        /// <summary>
        /// Decodes at the stream's own rate into a temporary file named relative to the working
        /// directory, converts that file to 16000 Hz into pcmPath, then deletes it.
        /// </summary>
        public static void SavePCM16K(MediaFile reader, string pcmPath)
        {
            var tmpPcmPath = "_tmp_pcm.dat";
            SavePCM(reader, tmpPcmPath);
            PCMHelper.ConvertPcmData(tmpPcmPath, pcmPath, reader.AudioStream.SampleRate, 16000);
            if (File.Exists(tmpPcmPath)) File.Delete(tmpPcmPath);
        }

        /// <summary>
        /// Same as SavePCM16K with an 8000 Hz target; CalcAudioHashFeatures relies on this rate.
        /// </summary>
        public static void SavePCM8K(MediaFile reader, string pcmPath)
        {
            var tmpPcmPath = "_tmp_pcm.dat";
            SavePCM(reader, tmpPcmPath);
            PCMHelper.ConvertPcmData(tmpPcmPath, pcmPath, reader.AudioStream.SampleRate, 8000);
            if (File.Exists(tmpPcmPath)) File.Delete(tmpPcmPath);
        }

        /// <summary>
        /// Removes any old file first, then decodes; the curve Handle returns is discarded, and
        /// with an empty pcmPath no file is written.
        /// </summary>
        public static void SavePCM(MediaFile reader, string pcmPath,
            TAction<double> onProgress = null)
        {
            if (File.Exists(pcmPath)) File.Delete(pcmPath);
            Handle(reader, pcmPath, onProgress);
        }

        /// <summary>
        /// Calls visiteSeg once per block, including a zero-padded last one. The same SampleSeg and
        /// the same pcm list are reused, and Samples is cleared right after each call, so a visitor
        /// that keeps values must copy them. Offset is the running count of values delivered before
        /// the current block, e.g. 0, n, 2n for blocks of n values. stop is checked before each
        /// frame read; breaking still flushes a partial block.
        /// </summary>
        public static void ForEachSeg(MediaFile media, TAction<SampleSeg> visiteSeg, Stop stop,
            TAction<double> onProgress)
        {
            using (var newMedia = new MediaFile(media.Filename))
            {
                if (newMedia.AudioStream == null) return;

                var samples = new List<float>();
                var pcm = new List<Int16>();

                var duration = (int)newMedia.RawDuration;

                var seg = new SampleSeg();
                seg.Offset = 0;
                seg.SampleRate = newMedia.AudioStream.SampleRate;
                seg.Samples = pcm;

                var buffer = new byte[newMedia.AudioStream.UncompressedBytesPerSecond];
                var idx = 0;
                var total = buffer.Length;

                // Progress is bytes processed over truncated RawDuration times the block size;
                // with a duration below 1 the denominator is 0, giving NaN and then infinity.
                double wholePcmLegth = duration * buffer.Length;
                double pcmSaved = 0;

                AudioBuffer newBuffer = new AudioBuffer(1920000);

                var ds = newMedia.AudioStream;
                while (true)
                {
                    if (stop.On) break;
                    try
                    {
                        // End of stream arrives as EndOfStreamException and ends the loop; any
                        // other exception propagates.
                        ds.ReadAudioFrame(newBuffer);
                    }
                    catch (EndOfStreamException)
                    {
                        break;
                    }

                    if (total - idx >= newBuffer.Length)
                    {
                        for (int i = 0; i < newBuffer.Length; i++)
                        {
                            buffer[idx + i] = newBuffer.Data[i];
                        }
                        idx += newBuffer.Length;
                    }
                    else
                    {
                        // The frame overflows the block: fill the rest, process the block, then
                        // move the frame's leftover bytes to the start. Example: total 1000, idx
                        // 900, frame 300 → 100 bytes complete the block (n = 100), and the other
                        // 200 go to buffer[0..199], leaving idx = 200.
                        if (idx > 0)
                        {
                            var n = 0;
                            for (int i = idx; i < buffer.Length; i++)
                            {
                                buffer[i] = newBuffer.Data[i - idx];
                                n++;
                            }

                            TakePcmAndSamples(newMedia.AudioStream.SampleRate,
                            newMedia.AudioStream.SampleSize,
                            newMedia.AudioStream.Channels,
                            samples, pcm, buffer);

                            if (visiteSeg != null)
                                visiteSeg(seg);

                            // Offset advances before the clear, while Samples still holds this
                            // block's values.
                            seg.Offset += seg.Samples.Count;
                            pcm.Clear();

                            pcmSaved += buffer.Length;

                            idx = 0;
                            for (int i = idx; n < newBuffer.Length; i++, n++, idx++)
                            {
                                buffer[i] = newBuffer.Data[n];
                            }
                        }
                    }

                    if (idx == total)
                    {
                        TakePcmAndSamples(newMedia.AudioStream.SampleRate,
                            newMedia.AudioStream.SampleSize,
                            newMedia.AudioStream.Channels,
                            samples, pcm, buffer);

                        if (visiteSeg != null)
                            visiteSeg(seg);

                        seg.Offset += seg.Samples.Count;
                        pcm.Clear();

                        pcmSaved += buffer.Length;

                        idx = 0;
                    }

                    if (onProgress != null)
                        onProgress(pcmSaved / wholePcmLegth);
                }

                // The partial last block is zero-filled to full length, so it is converted like
                // any other block.
                if (idx > 0)
                {
                    for (int i = idx; i < total; i++)
                    {
                        buffer[i] = 0;
                    }

                    TakePcmAndSamples(newMedia.AudioStream.SampleRate,
                        newMedia.AudioStream.SampleSize,
                        newMedia.AudioStream.Channels,
                        samples, pcm, buffer);

                    if (visiteSeg != null)
                        visiteSeg(seg);

                    seg.Offset += seg.Samples.Count;
                    pcm.Clear();

                    pcmSaved += buffer.Length;

                    if (onProgress != null)
                        onProgress(pcmSaved / wholePcmLegth);
                }
            }
        }

        /// <summary>
        /// Runs the same block loop as ForEachSeg, without a stop check. pcm and the output file
        /// exist only for a non-empty pcmPath; otherwise pcm stays null, Write does nothing, and
        /// only overview points are gathered. The finally block closes the writer, which also
        /// closes the file stream, even when decoding throws.
        /// </summary>
        private static List<byte> Handle(MediaFile media, string pcmPath,
            TAction<double> onProgress)
        {
            if (media == null) return null;

            using (var newMedia = new MediaFile(media.Filename))
            {
                if (newMedia.AudioStream == null) return null;

                var samples = new List<float>();

                List<Int16> pcm = null;
                var duration = (int)newMedia.RawDuration;

                FileStream fs = null;
                if (!string.IsNullOrEmpty(pcmPath))
                {
                    pcm = new List<Int16>();
                    fs = new FileStream(pcmPath, FileMode.Create);
                }

                var buffer = new byte[newMedia.AudioStream.UncompressedBytesPerSecond];
                var idx = 0;
                var total = buffer.Length;

                double wholePcmLegth = duration * buffer.Length;
                double pcmSaved = 0;

                BinaryWriter bw = null;

                try
                {
                    if (fs != null) bw = new BinaryWriter(fs);

                    AudioBuffer newBuffer = new AudioBuffer(1920000);

                    var ds = newMedia.AudioStream;
                    while (true)
                    {
                        try
                        {
                            ds.ReadAudioFrame(newBuffer);
                        }
                        catch (EndOfStreamException)
                        {
                            break;
                        }

                        if (total - idx >= newBuffer.Length)
                        {
                            for (int i = 0; i < newBuffer.Length; i++)
                            {
                                buffer[idx + i] = newBuffer.Data[i];
                            }
                            idx += newBuffer.Length;
                        }
                        else
                        {
                            if (idx > 0)
                            {
                                var n = 0;
                                for (int i = idx; i < buffer.Length; i++)
                                {
                                    buffer[i] = newBuffer.Data[i - idx];
                                    n++;
                                }

                                TakePcmAndSamples(newMedia.AudioStream.SampleRate,
                                newMedia.AudioStream.SampleSize,
                                newMedia.AudioStream.Channels,
                                samples, pcm, buffer);

                                // Write empties pcm afterwards, so each block's values go to the
                                // file once.
                                Write(bw, pcm);

                                pcmSaved += buffer.Length;

                                idx = 0;
                                for (int i = idx; n < newBuffer.Length; i++, n++, idx++)
                                {
                                    buffer[i] = newBuffer.Data[n];
                                }
                            }
                        }

                        if (idx == total)
                        {
                            TakePcmAndSamples(newMedia.AudioStream.SampleRate,
                                newMedia.AudioStream.SampleSize,
                                newMedia.AudioStream.Channels,
                                samples, pcm, buffer);

                            Write(bw, pcm);

                            pcmSaved += buffer.Length;

                            idx = 0;
                        }

                        if (onProgress != null)
                            onProgress(pcmSaved / wholePcmLegth);
                    }

                    // Flushes the zero-padded partial block, adding its overview points to
                    // samples.
                    if (idx > 0)
                    {
                        for (int i = idx; i < total; i++)
                        {
                            buffer[i] = 0;
                        }

                        TakePcmAndSamples(newMedia.AudioStream.SampleRate,
                            newMedia.AudioStream.SampleSize,
                            newMedia.AudioStream.Channels,
                            samples, pcm, buffer);

                        pcmSaved += buffer.Length;

                        if (onProgress != null)
                            onProgress(pcmSaved / wholePcmLegth);
                    }
                }
                finally
                {
                    if (bw != null) bw.Close();
                }

                return AdjustAudioSamples(samples);
            }
        }

        /// <summary>
        /// BinaryWriter writes each Int16 as two little-endian bytes. If either argument is null,
        /// nothing is written or cleared.
        /// </summary>
        private static void Write(BinaryWriter bw, List<Int16> list)
        {
            if (bw == null || list == null) return;

            foreach (var i in list)
            {
                bw.Write(i);
            }

            list.Clear();
        }

        /// <summary>
        /// Scales every value against the largest, which maps to 255; e.g. [0.5, 2.0] gives max 2,
        /// then 63.75 and 255.0, truncated to 63 and 255. max starts at 0.00001 so all-zero input
        /// divides safely and yields zeros; empty input yields an empty list.
        /// </summary>
        private static List<byte> AdjustAudioSamples(List<float> samples)
        {
            var ret = new List<byte>(Math.Max(4, samples.Count));
            var max = 0.00001f;
            foreach (var s in samples)
            {
                if (max < s) max = s;
            }
            foreach (var s in samples)
            {
                var d = (float)s;
                d = d / max;
                d *= 255;
                byte y = (byte)d;
                ret.Add(y);
            }
            return ret;
        }

        /// <summary>
        /// Picks the converter by bits per sample, at 100 overview points a second (the rate
        /// UCSoundDisplay draws by); other sizes leave samples and pcm unchanged.
        /// </summary>
        private static void TakePcmAndSamples(int sampleRate, int sampleSize,
            int channels, List<float> samples, List<Int16> pcm, byte[] data)
        {
            switch (sampleSize)
            {
                case 8:
                    new AudioSampleingU8().TakePcmAndSamples(data, samples, pcm,
                        sampleRate, sampleSize, channels, 100);
                    break;
                case 16:
                    new AudioSampleingInt16().TakePcmAndSamples(data, samples, pcm,
                        sampleRate, sampleSize, channels, 100);
                    break;
                case 24:
                    new AudioSampleingInt24().TakePcmAndSamples(data, samples, pcm,
                        sampleRate, sampleSize, channels, 100);
                    break;
                case 32:
                    new AudioSampleingInt32().TakePcmAndSamples(data, samples, pcm,
                        sampleRate, sampleSize, channels, 100);
                    break;
            }
        }

        /// <summary>
        /// Picks the seek target from a start/end range. An end below 1 seeks to 0 with the flag
        /// true; a zero-length range seeks to end; otherwise it seeks to the midpoint, e.g. 10 and
        /// 14 → 12.
        /// </summary>
        public static void SeekVideo(VideoDecoder reader, double start, double end)
        {
            if (end < 1)
            {
                reader.Seek(0, true);
            }
            else if (start == end)
            {
                reader.Seek(end, false);
            }
            else
            {
                reader.Seek((0.5f * (start + end)), false);
            }
        }

        /// <summary>
        /// Copies each int into the pinned byte array through an Int32 pointer, so n features
        /// become 4n bytes in the machine's byte order, written as one file.
        /// </summary>
        private unsafe static void SaveAudioHashFeatures(int[] hashFeatures, string path)
        {
            var buf = new byte[hashFeatures.Length * 4];
            fixed (byte* p = buf)
            {
                var ip = (Int32*)p;

                for (int i = 0; i < hashFeatures.Length; i++)
                {
                    ip[i] = hashFeatures[i];
                }
            }

            File.WriteAllBytes(path, buf);
        }

        internal static void CalcAndSaveAudioHashFeatures(string filePath, 
            string hashFilePath, int step = 200)
        {
            var hashFeatures = CalcAudioHashFeatures(filePath, step);
            SaveAudioHashFeatures(hashFeatures, hashFilePath);
        }

        /// <summary>
        /// Counts, for each run of step PCM values at 8000 Hz, how often the signal goes from
        /// negative straight to positive; a pass through zero (-3, 0, 4) is not counted. Example:
        /// 450 values, step 200 → 1 + 2 = 3 entries; value i counts toward entry i / step, so
        /// entries 0 and 1 cover 200 values each and entry 2 covers 50. Any exception makes the
        /// result null.
        /// </summary>
        internal unsafe static int[] CalcAudioHashFeatures(string filePath, int step = 200)
        {
            int[] hashFeatures = null;

            try
            {
                using (var media = new MediaFile(filePath))
                {
                    // The temporary name is relative to the working directory and is overwritten
                    // on each call.
                    var tmpAudioPCMPath = "tmp_audio_8k.pcm";

                    SavePCM8K(media, tmpAudioPCMPath);

                    var pcmData = File.ReadAllBytes(tmpAudioPCMPath);

                    int[] features = null;

                    fixed (byte* p = pcmData)
                    {
                        var ip = (Int16*)p;

                        // Each PCM value is two bytes, so an odd trailing byte is not read.
                        var len = pcmData.Length / 2;

                        features = new int[1 + len / step];

                        for (int i = 1; i < len; i++)
                        {
                            var idx = i / step;

                            if (ip[i - 1] < 0 && ip[i] > 0)
                                features[idx]++;
                        }
                    }

                    hashFeatures = features;
                }
            }
            catch { }

            return hashFeatures;
        }
    }
}
