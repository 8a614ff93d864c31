/*
 * Provides static audio helpers for raw 16-bit PCM. One overload compresses an in-memory buffer to
 * MP3. Another compresses a PCM file to MP3. A resampler rewrites a PCM file at a lower rate, and
 * CutPeak reshapes a list of 0–255 levels. The progress parameters let one callback span two
 * stages: the resampler defaults to the 0–0.3 range and the file compressor to 0.3–1, so running
 * them in that order fills one 0–1 bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WaveLib;
using Yeti.Lame;
using Yeti.MMedia.Mp3;
using System.IO;

namespace Weldania.Video.Subtitles
{
    /// <summary>
    /// 音频工具类
    /// </summary>
    public class PCMHelper
    {
        /// <summary>
        /// 将指定的Pcm数据压缩为Mp3
        /// </summary>
        /// <param name="data">Pcm数据</param>
        public static byte[] CompressToMp3(byte[] data,Action<double> onProgress=null)
        {
            // The buffer holds 8192 bytes and is reused for every chunk, so each write passes an
            // explicit length instead of the whole buffer.
            byte[] readBuffer = new byte[0x2000];
            int readed = 0;
            int totalProcessed = 0;
            using (MemoryStream ms = new MemoryStream())
            {
                // The encoder input is declared as 16000 Hz, 16-bit, mono, so the data must
                // already be in that layout, for example the output of ConvertPcmData with
                // newSampleRate 16000.
                Mp3Writer writer = new Mp3Writer(ms, new WaveFormat(16000, 16, 1), new BE_CONFIG(new WaveFormat(16000, 16, 1), 64));
                for (int todo = 0; todo < data.Length; todo += 0x2000)
                {
                    // Only the last chunk can be short: 20000 bytes go in as 8192, 8192 and 3616.
                    readed = Math.Min(0x2000, data.Length - todo);
                    Array.Copy(data, todo, readBuffer, 0, readed);
                    writer.Write(readBuffer, 0, readed);
                    totalProcessed += readed;
                    if (onProgress != null)
                    {
                        // The reported fraction runs from 0 to 1 over the buffer. An empty array
                        // skips the loop and reports nothing.
                        onProgress((double)totalProcessed / data.Length);
                    }
                }
                // Close runs before ToArray so that anything the writer still holds reaches ms
                // before the bytes are copied out.
                writer.Close();

                return ms.ToArray();
            }
        }
        /// <summary>
        /// 将指定的Pcm文件压缩为Mp3
        /// </summary>
        /// <param name="filePath">Pcm文件的路径</param>
        public static byte[] CompressToMp3(string filePath,Action<double> onProgress=null,double minProgress=0.3,double maxProgress=1)
        {
            // A missing or empty path returns null rather than throwing, so callers must check for
            // null.
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return null;
            
            byte[] readBuffer = new byte[0x2000];
            int totalLen = 0;
            int readed = 0;
            int totalProcessed = 0;

            using (FileStream pcmStream = new FileStream(filePath, FileMode.Open))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    Mp3Writer writer = new Mp3Writer(ms, new WaveFormat(16000, 16, 1), new BE_CONFIG(new WaveFormat(16000, 16, 1), 64));
                    // The stream length is narrowed to int, and that value bounds both the loop
                    // and the progress ratio.
                    totalLen = (int)pcmStream.Length;
                    for (int todo = 0; todo < totalLen; todo += 0x2000)
                    {
                        readed = Math.Min(0x2000, totalLen - todo);
                        pcmStream.Read(readBuffer, 0, readed);
                        writer.Write(readBuffer, 0, readed);
                        totalProcessed += readed;
                        if (onProgress != null)
                        {
                            // Progress is mapped into [minProgress, maxProgress]. With the
                            // defaults 0.3 and 1, half the file processed reports 0.3 + 0.7 × 0.5
                            // = 0.65.
                            onProgress(minProgress + (maxProgress - minProgress) * totalProcessed / totalLen);
                        }
                    }
                    writer.Close();

                    return ms.ToArray();
                }
            }
        }
        /// <summary>
        /// Pcm降采样
        /// </summary>
        public unsafe static void ConvertPcmData(string fromPcmPath,string toPcmPath, int oldSampleRate, int newSampleRate, Action<double> onProgress = null, double minProgress = 0, double maxProgress = 0.3)
        {
            //每转换1秒音频的数据
            var originData = new byte[2 * oldSampleRate];
            // Both buffers hold one second of 16-bit mono audio (2 bytes per sample), so each pass
            // of the loop below resamples one second independently.
            var pcmData = new byte[2 * newSampleRate];
            // sRate is the output-to-input ratio, for example 16000 / 48000 ≈ 0.333.
            var sRate =(double) newSampleRate / (double)oldSampleRate;
            int changeRate = 0, lastChangeRate = 0;
            if (!File.Exists(fromPcmPath))
                throw new NotSupportedException("文件不存在:"+fromPcmPath);
            using (var fromPcmFile = new FileStream(fromPcmPath, FileMode.Open))
            {
                using (var toPcmFile = new FileStream(toPcmPath, FileMode.Create))
                {
                    // Each pass reads up to one second. The last read may be shorter, and
                    // readLength carries the actual size.
                    while (fromPcmFile.Position < fromPcmFile.Length)
                    {
                        //读取数据
                        int readLength = fromPcmFile.Read(originData, 0, originData.Length);
                        //取得PCM数据
                        var writeOffset = 0;
                        fixed (byte* orgipPointer = originData)
                        {
                            fixed (byte* pcmPointer = pcmData)
                            {
                                short* orgShortPointer = (short*)orgipPointer;
                                short* pcmShortPointer = (short*)pcmPointer;
                                int length = readLength / 2;
                                var cur = 0;
                                for (int i = 0; i < length; i++)
                                {
                                    // A sample is kept when floor(i × sRate) first passes the
                                    // output count. With sRate 0.5: i=0 and i=1 give step 0 and
                                    // are skipped, i=2 gives step 1 and is written, i=3 is
                                    // skipped, i=4 is written. So roughly every second input
                                    // sample survives.
                                    var step = (int)(i * sRate);
                                    // The output can take at most one sample per input sample, so
                                    // a ratio above 1 does not add samples. The newSampleRate
                                    // bound keeps writes inside pcmData.
                                    if(cur < step && cur<newSampleRate)
                                    {
                                        pcmShortPointer[cur] = orgShortPointer[i];
                                        ++cur;
                                    }
                                }
                                // cur is reset for every chunk, so the selection pattern restarts
                                // at each one-second boundary.
                                writeOffset = cur * 2/*一个short占用两个byte*/;
                            }
                        }

                        //写数据
                        if (writeOffset > 0)
                            toPcmFile.Write(pcmData, 0, writeOffset);
                        // Progress is reduced to whole percent through integer division, and the
                        // callback fires only when that percent rises. This limits calls to about
                        // 100.
                        changeRate = Convert.ToInt32(100 * fromPcmFile.Position / fromPcmFile.Length);
                        if (changeRate > lastChangeRate)
                        {
                            lastChangeRate = changeRate;
                            if(onProgress!=null)
                                onProgress(minProgress + (maxProgress-minProgress) * 0.01 * lastChangeRate);
                        }
                    }
                    //100%进度
                    lastChangeRate = 100;
                    // A final 100% report is sent even if the loop already reached it, so callers
                    // always see the end of this stage.
                    if (onProgress != null)
                        onProgress(minProgress + (maxProgress - minProgress) * 0.01 * lastChangeRate);
                }
            }
        }

        /// <summary>
        /// 给pcm数据去除尖峰
        /// </summary>
        /// <param name="data">电平值列表 每一项范围[0,255]</param>
        public static void CutPeak(List<byte> data)
        {
            // Null or empty input returns without changes.
            if (data == null || data.Count == 0) return;
            var totalCnt = data.Count;
            var distrib = new int[256];
            foreach (var l in data)
            {
                // Every byte value indexes 0–255, so the 256-slot histogram counts each level
                // directly.
                distrib[l]++;
            }
            int mediumCount = totalCnt/2;
            // For 1000 levels, the median threshold is 500 and the upper threshold is 995. The
            // scan finds the first level whose running count exceeds each.
            int maxCount = (int)(totalCnt * 0.995);
            int tmpSum = 0;
            int tmpMaxSum = 0;
            int mediumIdx = 0;
            int maxMappingIdx = 0;
            for (int i = 0; i < 256; i++)
            {
                int v = distrib[i];
                // Zero doubles as "not yet found": if a threshold is crossed at level 0, the
                // search goes on and settles on level 1.
                if(mediumIdx == 0)
                {
                    tmpSum += v;
                    if (tmpSum > mediumCount)
                    {
                        mediumIdx = i;
                    }
                }
                if (maxMappingIdx == 0)
                {
                    tmpMaxSum += v;
                    if (tmpMaxSum > maxCount)
                    {
                        maxMappingIdx = i;
                    }
                }
                
            }
            // The clamps keep mediumIdx at least 1 and maxMappingIdx above it, so the slope
            // division below never divides by zero.
            mediumIdx = Math.Max(1, mediumIdx);
            maxMappingIdx = Math.Max(mediumIdx + 1, maxMappingIdx);
            // Levels below the 99.5% mark are stretched to 0–200, and the rest are squeezed into
            // 200–255. With maxMappingIdx 100, level 50 maps to 100 and level 255 maps to about
            // 200 + 155 × 0.353 ≈ 255.
            double normalSlope = 200.0 / maxMappingIdx;
            double overflowSlope = (255 - 200.0) / Math.Max(1, 256 - maxMappingIdx);
            for(int i = 0; i < 256; i++)
            {
                double value = 0;
                if (i < maxMappingIdx)
                    value = i * normalSlope;
                else
                    value = 200 + (i - maxMappingIdx) * overflowSlope;
                var it = (int)Math.Round(value);
                if (it < 0) it = 0;
                else if (it > 255) it = 255;
                // The histogram array is reused as the level lookup table once its counts are no
                // longer needed.
                distrib[i] = it;
            }

            for(int i = 0; i < totalCnt; i++)
            {
                // The caller's list is rewritten in place through the table.
                data[i] = (byte)distrib[data[i]];
            }
        }
    }
}
