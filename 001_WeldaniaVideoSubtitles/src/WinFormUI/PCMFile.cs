/*
 * Reads a raw file of 16-bit samples (default rate 16000) and splits it into speech segments by
 * short-time energy. The constructor opens one FileStream and BinaryReader, and every method that
 * reads samples shares them. Each such method rewinds the stream to 0 before and after its scan.
 * GetPcm moves the same position to cut out a byte range. The main path is Split, then
 * SplitByEnergy over the stream to build one mean amplitude per window of rate/10 samples, then
 * SplitByEnergy over that array to find loud runs, which AddToList filters and cuts, then Merge to
 * join close short pieces. The instance owns both handles; Dispose closes them and the finalizer
 * calls Dispose too.
 */
using System;
using System.IO;
using Weldania.Utils;
using System.Collections.Generic;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class PcmFile : IDisposable
    {

        private string _pcmPath;
        private FileStream _stream;
        private BinaryReader _reader;
        /// <summary>
        /// Samples per second. Together with two bytes per sample it turns seconds into byte
        /// offsets in duration and GetPcm.
        /// </summary>
        private int _audioRate;

        /// <summary>
        /// Set once in the constructor from the file length and is not updated afterwards.
        /// </summary>
        public double duration { get; set; }

        /// <summary>
        /// Uses a rate of 16000 samples per second.
        /// </summary>
        public PcmFile(string pcmPath)
            : this(pcmPath, 16000)
        {

        }

        public PcmFile(string pcmPath, int rate)
        {
            this._pcmPath = pcmPath;
            // The mode-only FileStream constructor opens read-write with FileShare.Read, so a
            // missing file throws here and other writers are blocked while this instance lives.
            _stream = new FileStream(pcmPath, FileMode.Open);
            _reader = new BinaryReader(_stream);
            _audioRate = rate;

            long size = _stream.Length;
            // Two bytes per sample; for example 320000 bytes at 16000 gives 160000 samples, which
            // is 10 seconds. The float division keeps half a sample for an odd byte count.
            this.duration = (size / 2f) / _audioRate;
        }

        /// <summary>
        /// The null checks in Dispose make this call a no-op when Dispose has already run.
        /// </summary>
        ~PcmFile()
        {
            this.Dispose();
        }

        /// <summary>
        /// 字幕检测
        /// </summary>
        /// <returns></returns>
        public List<AudioSegment> Detect(TAction<double> onProgress, Stop stop, double threshold = 0.003, double splitTimeSpanMS = 100, double headExtendMS = 100, double tailExtendMS = 300)
        {
            // stop is polled once per sample; when it ends the scan, the windows read so far are
            // still segmented and returned.
            return this.Split(_stream, _reader, stop, _audioRate, onProgress, threshold, splitTimeSpanMS, headExtendMS, tailExtendMS);
        }

        /// <summary>
        /// 字幕检测
        /// </summary>
        /// <returns></returns>
        public List<AudioSegment> DetectByMFCC(TAction<double> onProgress = null)
        {
            // Goes through the same energy Split as Detect, using its default limits (0.003, 100,
            // 100, 300) and the shared Stop.Empty instead of a caller's Stop.
            return this.Split(_stream, _reader, Stop.Empty, _audioRate, onProgress);
        }

        /// <summary>
        /// 获取指定时间段的PCM数据
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public byte[] GetPcm(double start, double end)
        {
            byte[] data = null;
            // Convert.ToInt32 throws OverflowException for files longer than int.MaxValue bytes.
            int size = Convert.ToInt32(_stream.Length);
            // The cast to int comes before doubling, so offsets stay even and aligned to sample
            // boundaries. For example, start 1.5 and end 2.0 at 16000 give bytes 48000 to 64000,
            // which is 16000 bytes.
            int fromPos = (int)(start * this._audioRate) * 2;
            int toPos = (int)(end * this._audioRate) * 2;
            // Clamping to [0, size] lets negative or past-end times read only what exists.
            fromPos = Math.Min(fromPos, size);
            fromPos = Math.Max(fromPos, 0);
            toPos = Math.Min(toPos, size);
            toPos = Math.Max(toPos, 0);
            // An empty or inverted range returns null, not an empty array.
            if (toPos > fromPos)
            {
                // This leaves the shared stream position moved; the split methods set it back to 0
                // before they read.
                _stream.Position = fromPos;
                data = new byte[toPos - fromPos];
                _stream.Read(data, 0, data.Length);//数据从指定文件流 自当前位置读长度大小到data中
            }
            return data;
        }   

        #region Split

        /// <summary>
        /// 分割字段，不能太长
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="reader"></param>
        /// <param name="onProgress"></param>
        /// <param name="threshold"></param>
        /// <param name="splitTimeSpanMS">段落之间的最小间隔，小于这个间隔会被忽略</param>
        /// <param name="headExtendMS"></param>
        /// <param name="tailExtendMS"></param>
        /// <returns></returns>
        public List<AudioSegment> Split(FileStream stream, BinaryReader reader, Stop stop, int rate,
            TAction<double> onProgress = null, double threshold = 0.003, double splitTimeSpanMS = 100, 
            double headExtendMS = 100, double tailExtendMS = 300)
        {
            // length counts 16-bit samples. step is one tenth of a second of samples, for example
            // 1600 at 16000. A rate below 10 makes step 0 and the later length / step throws
            // DivideByZeroException.
            var length = stream.Length / 2;
            int step = rate / 10;
            var list = this.SplitByEnergy(stream, reader, stop, length, step, onProgress, threshold, splitTimeSpanMS, headExtendMS, tailExtendMS);
            // Merge runs with its own fixed gap and length limits, not with the caller's
            // splitTimeSpanMS.
            return this.Merge(list);
        }

        /// <summary>
        /// 句合并
        /// </summary>
        /// <returns></returns>
        private List<AudioSegment> Merge(List<AudioSegment> list, double splitTimeSpanMS = 100)
        {
            // A null or empty list is returned as is.
            if (list == null || list.Count == 0)
                return list;

            // Each pass can join several pairs. After a RemoveAt, i still advances, so the grown
            // seg1 is compared with its new neighbour only in the next pass; looping until a pass
            // changes nothing covers that.
            while (true)
            {
                bool dirty = false;
                for (int i = 0; i < list.Count - 1; i++)
                {
                    var seg1 = list[i];
                    var seg2 = list[i + 1];
                    // Gap up to 0.1: join when either piece is shorter than 4 and the joined span
                    // stays under 6. For example, 1.0–3.0 and 3.05–5.5 become 1.0–5.5.
                    if (seg2.StartSeconds - seg1.EndSeconds <= 0.1)
                    {
                        if (seg2.EndSeconds - seg2.StartSeconds < 4 || seg1.EndSeconds - seg1.StartSeconds < 4)
                        {
                            if (seg2.EndSeconds - seg1.StartSeconds < 6)
                            {
                                // The join copies the window index End, so seg1 keeps its Start
                                // and takes over seg2's end.
                                seg1.End = seg2.End;
                                dirty = true;
                                list.RemoveAt(i + 1);
                            }
                        }
                    }
                    else if (seg2.StartSeconds - seg1.EndSeconds <= 0.2)
                    {
                        // Gap over 0.1 and up to 0.2 uses tighter limits: either piece shorter
                        // than 3 and the joined span under 4.
                        if (seg2.EndSeconds - seg2.StartSeconds < 3 || seg1.EndSeconds - seg1.StartSeconds < 3)
                        {
                            if (seg2.EndSeconds - seg1.StartSeconds < 4)
                            {
                                seg1.End = seg2.End;
                                dirty = true;
                                list.RemoveAt(i + 1);
                            }
                        }
                    }
                }
                if (!dirty)
                {
                    break;
                }
            }
            return list;
        }


        /// <summary>
        /// 根据能量区分
        /// </summary>
        /// <returns></returns>
        private List<AudioSegment> SplitByEnergy(FileStream stream, BinaryReader reader, Stop stop, long length, int step,
            TAction<double> onProgress = null, double threshold = 0.003, double splitTimeSpanMS = 100, 
            double headExtendMS = 100, double tailExtendMS = 300)
        {
            // The scan reads from byte 0, whatever GetPcm or an earlier call left behind.
            stream.Position = 0;

            // The extra slot holds the last partial window; when length divides evenly it stays 0.
            long n = length / step + 1;
            double[] arr = new double[n];

            // Samples with magnitude below 200 count as silence. 32767 scales the rest to roughly
            // 0..1.
            double shortThreshold = 200;
            double shortThresholdVal = 32767;
            int val = 0;
            int val2 = 0;
            int i2 = 0;

            #region 1.未做音量处理

            for (int i = 0; i < length; i++)
            {
                if (stop.On)
                {
                    break;
                }

                // Progress runs up to 0.9 while reading, every 1024 samples; the remaining part is
                // reported as 1 after segmentation.
                if (i % 1024 == 0)
                {
                    onProgress?.Invoke(0.9 * i / length);
                }
                val = reader.ReadInt16();
                // For example, a constant hum of amplitude 150 is zeroed and adds no energy at
                // all.
                if (Math.Abs(val) < shortThreshold)
                    val = 0;

                int j = i / step;
                if (j != i2)
                {
                    i2 = j;
                }

                double vol = Math.Abs(val) / shortThresholdVal;

                // Adding vol/step makes arr[j] the mean normalized amplitude of the window. A full
                // window of magnitude 3277 gives about 0.1, far above the default threshold 0.003.
                arr[j] += vol / step;

                if (val != 0)
                    val2 = val;
            }

            #endregion
            // The time step of 0.1 matches step = rate/10, so each array index is one tenth of a
            // second.
            var segments = this.SplitByEnergy(arr, threshold, 0.1, splitTimeSpanMS, headExtendMS, tailExtendMS);

            stream.Position = 0;

            // Reported after segmentation, even when stop cut the scan short.
            onProgress?.Invoke(1);

            return segments;
        }

        /// <summary>
        /// 根据能量区分
        /// </summary>
        /// <returns></returns>
        private List<AudioSegment> Split(FileStream stream, BinaryReader reader, long length, int step, Action<double> onProgress = null, double threshold = 0.003, double splitTimeSpanMS = 100, double headExtendMS = 100, double tailExtendMS = 300)
        {
            // This variant builds the same per-window energy and also counts sign changes. It then
            // raises the threshold by 0.001 per round until the mean segment length drops below
            // 10, or one or no segment is left.
            stream.Position = 0;

            long n = length / step + 1;
            double[] arr = new double[n];
            // Per-window count of changes from positive to negative samples.
            int[] arrCount = new int[n];

            int maxLen = 2048;
            // Holds up to the first 2048 signed, normalized samples of the current window. It is
            // overwritten for each window and is only written.
            double[] tmpVol = new double[maxLen];

            double shortThreshold = 200;
            double shortThresholdVal = 32767;
            int val = 0;
            int val2 = 0;
            int i2 = 0;


            #region 1.未做音量处理

            for (int i = 0; i < length; i++)
            {
                if (i % 1024 == 0)
                {
                    onProgress?.Invoke(0.9 * i / length);
                }
                val = reader.ReadInt16();
                if (Math.Abs(val) < shortThreshold)
                    val = 0;


                int j = i / step;
                if (j != i2)
                {
                    i2 = j;
                }

                int k = i % step;
                if (k < maxLen)
                {
                    tmpVol[k] = val / shortThresholdVal;
                }

                // val2 is the last non-zero sample, so gated zeros in between do not hide a
                // crossing. For example, 500, 0, -300 counts one change.
                if (val < 0 && val2 > 0)
                {
                    arrCount[j]++;
                }

                //未做音量处理
                double vol = Math.Abs(val) / shortThresholdVal;

                arr[j] += vol / step;

                if (val != 0)
                    val2 = val;
            }




            #endregion


            // Mean window energy and mean change count over all windows, including the trailing
            // slot.
            double avgVal = 0;
            double avgSignChange = 0;
            foreach (var val1 in arr)
            {
                avgVal += val1;
            }
            avgVal /= arr.Length;
            foreach (var val1 in arrCount)
            {
                avgSignChange += val1;
            }
            avgSignChange /= arrCount.Length;

            List<AudioSegment> segments = null;
            bool autoThreshold = true;
            // For example, two segments of 12 and 14 give a mean of 13, so the threshold goes from
            // 0.003 to 0.004 and the array is segmented again. The loop ends once the threshold is
            // above every window, because no segments are left.
            while (true)
            {
                if (autoThreshold)
                {
                    segments = this.SplitByEnergy(arr, threshold, 0.1, splitTimeSpanMS, headExtendMS, tailExtendMS);
                }
                if (segments.Count > 1)
                {
                    double spanSum = 0;
                    foreach (AudioSegment seg in segments)
                    {
                        spanSum += seg.EndSeconds - seg.StartSeconds;
                    }
                    double spanAvg = spanSum / segments.Count;
                    if (spanAvg < 10)// 片段平均宽度<10s
                    {
                        break;
                    }
                    else if (spanAvg >= 10)
                    {
                        threshold += 0.001;
                    }
                }
                else
                {
                    // With one or no segments the length test is skipped and the current result
                    // stands.
                    break;
                }
            }

            stream.Position = 0;

            onProgress?.Invoke(1);

            return segments;
        }

        /// <summary>
        /// 根据能量区分
        /// </summary>
        /// <param name="pcm"></param>
        /// <returns></returns>
        private List<AudioSegment> SplitByEnergy(double[] pcm, double threshold, double timeStep, double splitTimeSpanMS, double headExtendMS, double tailExtendMS)
        {
            // Walks the window energies: a loud window opens or extends a segment, and a quiet
            // window may close it after a look-ahead decides how much trailing silence to keep.
            // Closed segments go through AddToList. At the end, interior segments get their head
            // padding.
            List<AudioSegment> list = new List<AudioSegment>();
            AudioSegment seg = null;
            // Converts milliseconds to window counts. With timeStep 0.1, the AudioSegmentSetting
            // values 500, 500 and 200 give splitStep 5, tailStep 5 and headStep 2; Detect's
            // defaults 100, 300 and 100 give 1, 3 and 1.
            int splitStep = (int) Math.Round(splitTimeSpanMS / (1000 * timeStep));
            int tailStep = (int)Math.Round(tailExtendMS / (1000 * timeStep));
            int headStep = (int)Math.Round(headExtendMS / (1000 * timeStep));

            for (int i = 0; i < pcm.Length; i++)
            {
                // A window exactly equal to threshold counts as quiet here but stops the
                // look-ahead below, which tests with a strict <.
                if (pcm[i] > threshold)
                {
                    if (seg == null)
                    {
                        seg = new AudioSegment();
                        seg.TimeStep = timeStep;
                        seg.Start = i;
                        seg.End = i;
                    }
                    else
                    {
                        seg.End = i;
                    }
                }
                else
                {
                    // Counts consecutive quiet windows, including this one, over at most 10
                    // windows and fewer near the end of the array. So nsil never exceeds 10, and a
                    // splitStep above 10 never closes a segment before the array ends.
                    int nwin = Math.Min(10, pcm.Length - i);
                    int nsil = 1;
                    for (int ji = 1; ji < nwin; ji++)
                    {
                        if (pcm[i + ji] < threshold)
                        {
                            nsil++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // With tail 5 and head 2: a run of 10 (over 7) keeps ed 5; a run of 6 keeps
                    // max(1, 6 − 2) = 4; a run of 5 or less keeps ed = nsil. Long gaps keep the
                    // full tail and medium gaps give up room for the next segment's head.
                    var ed = nsil;
                    if (ed > tailStep + headStep)
                    {
                        ed = tailStep;
                    }
                    else if (ed > tailStep)
                    {
                        ed = Math.Max(1, nsil - headStep);
                    }

                    // A shorter quiet run leaves the segment open. Each following quiet window is
                    // checked again with a smaller count, so the gap is bridged if loud windows
                    // return.
                    if (nsil >= splitStep && seg != null)
                    {
                        // Moves End forward by ed − 1 windows. This can pass the last index near
                        // the end of the array, which IsSpeak tolerates.
                        seg.End += ed - 1;

                        this.AddToList(list, seg, pcm, threshold);
                        seg = null;
                    }
                }
            }

            // A segment still open at the last window is closed without tail padding.
            if (seg != null)
            {
                this.AddToList(list, seg, pcm, threshold);
                seg = null;
            }

            // Only segments with both neighbours get head padding; the first and last keep their
            // start.
            for (int i = 1; i < list.Count - 1; i++)
            {
                AudioSegment prev = list[i - 1];
                AudioSegment cur = list[i];
                AudioSegment next = list[i + 1];

                // Padding is applied only when the gap from the previous end is wider than
                // headStep. For example, with headStep 2, Start 30 after prev.End 25 becomes 28,
                // while Start 27 stays.
                if (cur.Start - prev.End > headStep)
                    cur.Start -= headStep;
            }

            return list;
        }

        /// <summary>
        /// True when some window in the segment is louder than three times the split threshold, for
        /// example above 0.009 when the threshold is 0.003. A run that only grazes the threshold is
        /// dropped as noise.
        /// </summary>
        private bool IsSpeak(AudioSegment seg, double[] pcm, double threshold)
        {
            double t = threshold * 3;
            bool result = false;
            for (int i = seg.Start; i <= seg.End; i++)
            {
                // Skips indices past the array that tail padding may have added.
                if (i < pcm.Length)
                {
                    if (pcm[i] > t)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Cuts the segment at its quietest window, searching only from Start + 10 to End − 10 (one
        /// second in from each edge at 0.1 per window). The strict &lt; keeps the earliest minimum.
        /// </summary>
        private List<AudioSegment> SplitLongSegment(AudioSegment seg, double[] pcm, double threshold)
        {
            var result = new List<AudioSegment>();
            int pos = -1;
            double minVal = 10000;
            for (int i = seg.Start + 10; i < seg.End - 10; i++)
            {
                if (pcm[i] < minVal)
                {
                    pos = i;
                    minVal = pcm[i];
                }
            }
            // pos stays −1 when the search range is empty, and the segment comes back unsplit.
            if (pos > 0)
            {
                var seg2 = new AudioSegment();
                seg2.End = seg.End;
                seg2.Start = pos + 1;
                seg2.TimeStep = seg.TimeStep;

                // seg is changed in place to end at the cut; the second piece starts one window
                // later and keeps the same time step.
                seg.End = pos;
                result.Add(seg);
                result.Add(seg2);
            }
            else
            {
                result.Add(seg);
            }
            return result;
        }

        /// <summary>
        /// Accepts a finished segment into list, or drops it, or splits it. Pieces from a split go
        /// through the same checks again.
        /// </summary>
        private void AddToList(List<AudioSegment> list, AudioSegment seg, double[] pcm, double threshold)
        {
            // Drops runs where End − Start is 1 or less, which is at most two windows.
            if (seg.End - seg.Start <= 1)
                return;

            if (!this.IsSpeak(seg, pcm, threshold))
                return;

            List<AudioSegment> segments;
            // Longer segments are halved at their quietest point, again and again through
            // recursion, until every piece is at most 10. A quiet piece can then fail IsSpeak and
            // vanish.
            if (seg.EndSeconds - seg.StartSeconds > 10) // >10s
            {
                segments = this.SplitLongSegment(seg, pcm, threshold);
                foreach (var seg2 in segments)
                {
                    this.AddToList(list, seg2, pcm, threshold);
                }
            }
            else
            {
                list.Add(seg);
            }
        }
        #endregion
        /// <summary>
        /// 根据MFCC系数检测声音
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="reader"></param>
        /// <param name="rate"></param>
        /// <returns></returns>
        public List<AudioSegment> SplitByMFCC(FileStream stream, BinaryReader reader, int rate, Action<double> onProgress = null)
        {
            // Uses the same windowing as Split (rate/10 samples per window), but with its own
            // segmentation.
            var length = stream.Length / 2;
            int step = rate / 10;
            return this.SplitByMFCC(stream, reader, length, step, onProgress);
        }

        #region SplitByMFCC

        private List<AudioSegment> SplitByMFCC(FileStream stream, BinaryReader reader, long length, int step, Action<double> onProgress = null)
        {
            stream.Position = 0;

            // No noise gate here: every sample adds its normalized magnitude to its window's mean.
            double[] arr = new double[length / step + 1];
            double shortThresholdVal = 32767;
            int val = 0;

            for (int i = 0; i < length; i++)
            {
                if (i % 1024 == 0)
                {
                    onProgress?.Invoke(0.9 * i / length);
                }
                val = reader.ReadInt16();
                double vol = Math.Abs(val) / shortThresholdVal;

                int j = i / step;
                arr[j] += vol / step;
            }

            double avgVal = 0;
            foreach (var val1 in arr)
            {
                avgVal += val1;
            }
            avgVal /= arr.Length;

            // Fixed threshold 0.006 and 0.1 per window; there are no gap, head or tail settings.
            var segments = this.SplitByMFCC(arr, 0.006, 0.1);

            stream.Position = 0;

            onProgress?.Invoke(1);

            return segments;
        }

        /// <summary>
        /// 根据能量区分
        /// </summary>
        /// <param name="pcm"></param>
        /// <returns></returns>
        private List<AudioSegment> SplitByMFCC(double[] pcm, double threshold, double timeSpan)
        {
            // Plain threshold runs: a segment spans consecutive windows above threshold and ends
            // at the first window at or below it, with no look-ahead or padding.
            List<AudioSegment> list = new List<AudioSegment>();
            AudioSegment seg = null;
            for (int i = 0; i < pcm.Length; i++)
            {
                if (pcm[i] > threshold)
                {
                    if (seg == null)
                    {
                        seg = new AudioSegment();
                        seg.TimeStep = timeSpan;
                        seg.Start = i;
                        seg.End = i;
                    }
                    else
                    {
                        seg.End = i;
                    }
                }
                else
                {
                    if (seg != null)
                    {
                        // Keeps runs where End − Start is over 1, which means at least three
                        // windows.
                        if (seg.End - seg.Start > 1)
                        {
                            list.Add(seg);
                        }

                        seg = null;
                    }
                }
            }

            // A run still open at the last window is not added, because segments are only stored
            // when a quiet window closes them.
            return list;
        }
        #endregion


        /// <summary>
        /// Closes the reader first and then the stream, and nulls both. Later calls, such as the
        /// one from the finalizer, do nothing, and any read after this throws.
        /// </summary>
        public void Dispose()
        {
            if (_reader != null)
            {
                _reader.Close();
                _reader = null;
            }
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
        }


    }
}
