/*
 * Holds one run of 16-bit samples placed on a timeline. Offset is a sample index at SampleRate, so
 * Start and End convert it to seconds. FetchSamples uses Match to copy out the part of the run
 * that overlaps a time range. ToSampleRate and Clone always return a new segment with its own
 * list.
 */
using System;
using System.Collections.Generic;

namespace Weldania.Video.Subtitles
{
    public class SampleSeg
    {
        public List<short> Samples;

        public int SampleRate;

        public int Offset; 

        public SampleSeg Clone()
        {
            SampleSeg clone = new SampleSeg();
            clone.SampleRate = this.SampleRate;
            clone.Offset = this.Offset;
            if (this.Samples != null)
            {
                clone.Samples = new List<short>(this.Samples.Count);
                clone.Samples.AddRange(this.Samples);
            }
            return clone;
        }

        public double Start
        {
            get
            {
                return (double)this.Offset / (double)this.SampleRate;
            }
        }

        public double End
        {
            get
            {
                // Example: at 16000 Hz, Offset 16000 with 8000 samples gives Start 1.0 and End
                // 1.5.
                return (double)(this.Offset + (this.Samples == null ? 0 : this.Samples.Count)) / (double)this.SampleRate;
            }
        }

        public void FetchSamples(List<short> resultsAddedInto,double start,double end)
        {
            if (this.Match(start, end) && this.Samples != null && resultsAddedInto != null)
            {
                // Seconds are turned into list indexes relative to Offset and clamped to the list.
                // At 16000 Hz with Offset 16000, the range 1.25–3.0 yields indexes 4000 up to the
                // list end.
                int startIdx = (int)Math.Round(start * SampleRate - Offset);
                int endIdx = (int)Math.Round(end * this.SampleRate - Offset);
                startIdx = Math.Max(0, startIdx);
                endIdx = Math.Min(endIdx, this.Samples.Count);
                for (int i = startIdx; i < endIdx; i++)
                {
                    resultsAddedInto.Add(Samples[i]);
                }
            }
        }

        public bool Match(double start, double end)
        {
            // The ranges are treated as half-open, so a range that only touches the segment edge
            // does not match.
            return start < End && end > Start;
        }

        private static int ConvertIdx(long idx, int oldSampleRate, int newSampleRate)
        {
            // The product is computed in long before dividing, so large indexes times a rate do
            // not overflow. The integer division rounds down.
            return (int)(idx * newSampleRate / oldSampleRate);
        }

        public SampleSeg ToSampleRate(int sampleRate)
        {
            if (this.SampleRate == sampleRate)
                return this.Clone();
            SampleSeg result = new SampleSeg();
            result.SampleRate = sampleRate;
            result.Offset = ConvertIdx(this.Offset, this.SampleRate, sampleRate);
            if (this.Samples != null)
            {
                result.Samples = new List<short>();
                var startIdx = result.Offset;
                var endIdx = ConvertIdx(this.Offset + this.Samples.Count, this.SampleRate, sampleRate);
                var counter = endIdx - startIdx;
                for(int i = 0; i < counter; i++)
                {
                    var ii = i + startIdx;
                    // Each output index maps back to the source sample at or below it. From 8000
                    // to 16000 Hz with Offset 100, output index 200 maps to source index 100,
                    // minus 100 gives list index 0, so every source sample appears twice.
                    ii = ConvertIdx(ii, sampleRate, this.SampleRate);
                    ii -= this.Offset;
                    if (ii < 0) ii = 0;
                    else if(ii >= this.Samples.Count) ii = this.Samples.Count-1;
                    result.Samples.Add(this.Samples[ii]);
                }
            }
            return result;
        }
    }
}
