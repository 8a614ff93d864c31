/*
 * Finds bright, sharp-edged caption pixels in the bottom band of a frame and returns a frame only
 * when its caption mask differs from recent ones. Detect copies the band, builds a gray image and
 * marks strong edges. It then grows and thresholds those edges with two passes of
 * ApplyDistanceTransformFast and hands the mask, plus an unaltered copy of the band, to
 * FilterHistory. History persists across calls, so one instance should be fed one stream in frame
 * order. CaptionContext separately counts gray levels and rows one pixel at a time.
 */
using Weldania.Image;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldania.Video.Analysis.SubDetect
{
    public unsafe class SimpleSubDetector
    {
        /// <summary>
        /// captionRegion is the searched fraction of the height, counted from the bottom: h = 1080
        /// and 0.3 give yBegin = 756 and capH = 324. The method returns null unless FilterHistory
        /// accepts the frame.
        /// </summary>
        public SubFrame Detect(ImageRgb24 img,double captionRegion =0.3)
        {
            int w = img.Width;
            int h = img.Height;
            int yBegin = (int)(h - h * captionRegion);
            int capH = h - yBegin;
            var img2 = new ImageRgb24(w, capH);
            // The band is copied as one block, which relies on rows being exactly w pixels apart.
            var imgSrc = img.Start + yBegin * w;
            var imgSrcEnd = imgSrc + img2.Length;
            var imgDst = img2.Start;
            while (imgSrc != imgSrcEnd)
            {
                *imgDst = *imgSrc;
                imgSrc++;
                imgDst++;
            }


            // imgRaw keeps the band's colours from before the last loop blacks out img2, and it
            // becomes the result's Image.
            var imgRaw = img2.Clone();
            img = img2;
            var img3 = new ImageU8(img.Width, img.Height);
            int len = img.Length;
            {
                var dst3 = img3.Start;
                var src = img.Start;
                var src2e = img.Start + img.Length;
                // Strong blue text (blue above 220, red and green low) gets three quarters of its
                // blue value so it can still pass the brightness tests. Other pixels get
                // (R+G+B)/4, so 200,200,200 gives 150.
                while (src != src2e)
                {
                    *dst3 = Math.Max(Math.Max(src->Blue, src->Green), src->Red);

                    //蓝色字，通常是红色最小
                    if (src->Blue > 220 && src->Red < 50 && src->Green < 60)
                    {
                        *dst3 = (byte)((src->Blue + src->Blue + src->Blue) >> 2);
                    }
                    else
                    {
                        *dst3 = (byte)((src->Red + src->Green + src->Blue) >> 2);
                    }
                    ++src;
                    ++dst3;
                }
            }


            //字幕一般的压缩的高梯度
            //构造一个预检测矩阵，根据区域进行全部白或者黑填充
            var marks = new List<PointS>();
            // The 3-pixel margin keeps the ±1 and ±w neighbour reads inside the band. A pixel is
            // marked when it is above 150 and differs by more than 80 from a four-neighbour, e.g.
            // v = 200 next to 100.
            for (int y = 3; y < capH - 3; y++)
            {
                var srcPtr = img.Start + y * w;
                var dstPtr = img3.Start + y * w;
                for (int x = 3; x < w - 3; x++)
                {
                    var src = dstPtr + x;
                    var v = *src;
                    if (v > 150)
                    {
                        var left = src[-1];
                        var right = src[1];
                        var up = src[-w];
                        var down = src[w];
                        var mm0 = Math.Max(Math.Abs(v - left), Math.Abs(v - right));
                        var mm1 = Math.Max(Math.Abs(v - up), Math.Abs(v - down));
                        var mm = Math.Max(mm0, mm1);
                        // 梯度很大，并且色块很亮
                        if (mm > 80)
                        {
                            marks.Add(new PointS(x, y));
                        }
                    }
                }
            }
            var img3_2 = img3.Clone();
            {
                // Edges become 0 and the rest 255, so the distance pass gives each pixel its step
                // count to the nearest edge.
                img3_2.Fill(0xff);
                foreach (var item in marks)
                {
                    img3_2[item] = 0;
                }
                ApplyDistanceTransformFast(img3_2);
                {
                    var src = img3_2.Start;
                    var src2 = img3.Start;
                    var end = src2 + len;
                    while (!(src2 == end))
                    {
                        // Pixels within one step of an edge and at least 150 bright stay 0 as
                        // seeds; the rest become 255.
                        if (*src > 1 || *src2 < 150)
                        {
                            *src = 0xff;
                        }
                        else
                        {
                            *src = 0;
                        }
                        src++;
                        src2++;
                    }
                }
            }
            {
                // The second pass measures distance from those seeds. The outer 10% on each side
                // is then forced to 255; a width of 1920 gives l = 192 and r = 1728.
                ApplyDistanceTransformFast(img3_2);

                int l = (int)(img3.Width * 0.1);
                int r = (int)(img3.Width * 0.9);
                for (int y = 0; y < img3_2.Height; y++)
                {
                    for (int x = 0; x < l; x++)
                    {
                        img3_2[y, x] = 0xff;
                    }
                    for (int x = r; x < img3_2.Width; x++)
                    {
                        img3_2[y, x] = 0xff;
                    }
                }
                var empty = new Rgb24(0, 0, 0);
                var src = img3_2.Start;
                var src2 = img3.Start;
                var src3 = img.Start;
                var end = src3 + len;
                while (src3 != end)
                {
                    // Pixels more than two steps from a seed, or darker than 100, become 255 in
                    // the mask and black in img2; kept pixels keep their distance of 0 to 2.
                    if (*src > 2 || *src2 < 100)
                    {
                        *src = 0xff;
                        *src3 = empty;
                    }
                    src++;
                    src2++;
                    src3++;
                }
            }
           
            img3.Dispose();
            img2.Dispose();
            return FilterHistory(img3_2, imgRaw);
        }
        /// <summary>
        /// Holds earlier masks and images, oldest first; the front entry is disposed when it is
        /// removed.
        /// </summary>
        List<SubFrame> History = new List<SubFrame>();
        private SubFrame FilterHistory(ImageU8 img , ImageRgb24 imgRaw)
        {
            // A mask with under 0.2% non-zero pixels counts as empty: it is zeroed and kept in
            // History, and nothing is returned.
            double filler = SubHelper.CalcFillRate(img);
            if (filler < 0.002)
            {
                img.Fill(0);
                History.Add(new SubFrame() { Image = imgRaw, Mask = img });
                return null;
            }
            // Until History holds three entries, frames only fill it.
            if (History.Count < 3)
            {
                History.Add(new SubFrame() { Image = imgRaw, Mask = img });
                return null;
            }

            double bestLikelihood = 1;
            foreach (var item in History)
            {
                var item2 = item.Mask;
                var ptr = img.Start;
                var ptr2 = item2.Start;
                var end = ptr + img.Length;

                // COne starts at 1 so the division never hits zero. COne counts the new mask's
                // non-zero pixels and CDif those differing from the stored mask by over 30, so
                // 1000 pixels with 300 different give 701 / 1001 ≈ 0.70.
                int COne = 1;
                int CDif = 0;
                while (ptr < end)
                {
                    if(*ptr != 0)
                    {
                        COne++;
                        if (Math.Abs(*ptr - *ptr2)>30)
                        {
                            CDif++;
                        }
                    }
                    ptr++;
                    ptr2++;
                }
                var rate = (double)(COne - CDif) / COne;
                // Taking the minimum means the new mask must resemble every stored mask to be
                // treated as a repeat, which is then disposed.
                bestLikelihood = Math.Min(rate, bestLikelihood);
            }

            if(bestLikelihood > 0.5)
            {
                img.Dispose();
                imgRaw.Dispose();
                return null;
            }
            // A new caption drops the oldest History entry; the returned frame is not itself added
            // to History.
            var n = History[0];
            n.Dispose();
            History.RemoveAt(0);
            var res = new SubFrame() { Image = imgRaw, Mask = img };
            return res;
        }



        /// <summary>
        /// Two-pass distance estimate on a byte mask. Zero pixels are seeds, and every other pixel
        /// becomes roughly one more than its smallest neighbour, capped at 255, with all eight
        /// neighbours costing one step. Rows 0 and h-1 keep their values. A pixel next to a seed
        /// becomes 1, the next one out 2.
        /// </summary>
        static void ApplyDistanceTransformFast(ImageU8 imgMask)
        {
            var ptr = imgMask.Start;
            int w = imgMask.Width;
            int h = imgMask.Height;
            int m;
            for (int y = 1; y < h - 1; y++)
            {
                var p0 = ptr + (y - 1) * w;
                var p1 = ptr + (y + 0) * w;
                var p2 = ptr + (y + 1) * w;
                // The pointers start one column left of the current pixel, so p1[1] is the pixel
                // itself, *p0 and p0[2] are its upper diagonals and *p1 is its left neighbour.
                for (int x = 1; x < w; x++)
                {
                    if (p1[1] > 0)
                    {
                        m = Math.Min(*p0, p0[1]);
                        m = Math.Min(m, *p1);
                        m = Math.Min(m, p0[2]);
                        m = Math.Min(m, p2[1]);
                        m = Math.Min(m + 1, p1[1]);
                        p1[1] = (byte)Math.Min(m, 0xff);
                    }
                    p0++;
                    p1++;
                    p2++;
                }
            }
            for (int y = h - 2; y > 0; y--)
            {
                var p0 = ptr + (y - 1) * w;
                var p1 = ptr + (y + 0) * w;
                var p2 = ptr + (y + 1) * w;
                // This pass runs from the bottom right and uses the right and lower neighbours.
                for (int x = w - 2; x >= 0; x--)
                {
                    if (p1[x] > 0)
                    {
                        m = Math.Min(p2[x + 1], p1[x + 1]);
                        m = Math.Min(m, p2[x]);
                        m = Math.Min(m, p2[x - 1]);
                        m = Math.Min(m + 1, p1[x]);
                        p1[x] = (byte)Math.Min(m, 0xff);
                    }
                }
            }
        }

        public class CaptionContext
        {
            private double Count;
            private int vmaxIndex;
            public double[] hsm = new double[64];
            public double[] vhsm = new double[100];

            public void Reset()
            {
                for (int i = 0; i < hsm.Length; i++)
                {
                    hsm[i] = 0;
                }
                for (int i = 0; i < vhsm.Length; i++)
                {
                    vhsm[i] = 0;
                }
                Count = 0;
                vmaxIndex = 0;
            }

            /// <summary>
            /// gray must be 0..255 so that gray &gt;&gt; 2 fits the 64 bins, and each sample also
            /// counts in both neighbouring bins: gray 130 adds to bins 31, 32 and 33. Rows use
            /// 8-line bins, capped at bin 99.
            /// </summary>
            public bool Receive(int gray, int y)
            {
                int idx = gray >> 2;
                int idxPrev = Math.Max(idx - 1, 0);
                int idxNext = Math.Min(idx + 1, 63);
                Count++;
                hsm[idx]++;
                hsm[idxPrev]++;
                hsm[idxNext]++;
                int row = y >> 3;
                row = Math.Min(row, 99);
                vhsm[row]++;
                if (vhsm[vmaxIndex] <= vhsm[row])
                {
                    vmaxIndex = row;
                }
                // All pixels pass for the first 100000 samples. After that, a pixel passes only if
                // its row bin, or one from row - 8 to row + 7, holds over 5% of the samples.
                double threshold = Count * 0.05;
                if (Count < 100000) return true;
                if (vhsm[row] > threshold) return true;
                int start = Math.Max(row - 8, 0);
                int end = Math.Min(row + 8, 99);
                for (int i = start; i < end; i++)
                {
                    if (vhsm[i] > threshold) return true;
                }
                return false;
            }
        }
    }
}
