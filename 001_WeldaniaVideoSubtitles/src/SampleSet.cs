/*
 * Collects sample segments at one fixed rate and serves them back by time range. Add resamples
 * each incoming segment and merges it into the last stored one when they are contiguous.
 * GetSamples and GetPCM concatenate the overlapping parts of the segments in the order they were
 * stored.
 */
using System.Collections.Generic;

namespace Weldania.Video.Subtitles
{
    public class SampleSet
    {
        public int SampleRate { get; private set; }
        List<SampleSeg> _segs = new List<SampleSeg>();

        public SampleSet(int sampleRate)
        {
            SampleRate = sampleRate;
        }

        public unsafe byte[] GetPCM(double start,double end)
        {
            var sams = this.GetSamples(start, end);
            if (sams == null) return null;
            // Each short takes two bytes, written in the machine's native byte order.
            var bytes = new byte[sams.Count * 2];
            fixed (byte* p = bytes)
            {
                var shts = (short*)p;
                for (int i = 0; i < sams.Count; i++)
                {
                    shts[i] = sams[i];
                }
            }
            return bytes;
        }

        public void Add(SampleSeg seg)
        {
            if (seg == null || seg.Samples == null) return;
            if (seg.SampleRate != this.SampleRate)
                seg = seg.ToSampleRate(this.SampleRate);
            if (this._segs.Count == 0)
            {
                // A clone is stored, so later merges that extend this list never change the
                // caller's segment.
                _segs.Add(seg.Clone());
            }
            else
            {
                var lastSeg = _segs[_segs.Count - 1];
                // Only the last stored segment is checked. A segment that starts exactly at its
                // end is appended; anything else, including a gap or an overlap, becomes a new
                // entry.
                if (lastSeg.Offset + lastSeg.Samples.Count == seg.Offset && lastSeg.SampleRate == seg.SampleRate)
                {
                    lastSeg.Samples.AddRange(seg.Samples);
                }
                else
                {
                    _segs.Add(seg.Clone());
                }
            }
        }


        public List<short> GetSamples(double start,double end)
        {
            List<short> results = new List<short>();
            foreach(var seg in this._segs)
            {
                seg.FetchSamples(results, start, end);
            }
            return results;
        }
    }
}
