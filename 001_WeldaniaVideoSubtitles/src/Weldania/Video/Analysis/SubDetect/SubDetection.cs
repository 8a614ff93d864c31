/*
 * Turns the lower part of video frames into caption masks and groups consecutive frames that show
 * the same caption. SubWindowDetector.Handle crops each frame and has SubFrame.CalcSubMask build a
 * 0/255 mask. It then starts, extends or ends a run using a window of up to three frames. OnMatch
 * fires once a run gains two extra matching frames, and OnDetected fires when the run ends. The
 * detector disposes the frames it creates, including ones already handed to callbacks, once the
 * window is cleared.
 */
using Weldania.Image;
using Weldania.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldania.Video.Analysis.SubDetect
{
    /// <summary>
    /// Pairs a frame image with its caption mask and frame index; Dispose releases whichever of the
    /// two is set.
    /// </summary>
    public unsafe class SubFrame : IDisposable
    {
        public ImageRgb24 Image;
        public ImageU8 Mask;
        public int Index;

        public void Dispose()
        {
            if (Image != null) Image.Dispose();
            if (Mask != null) Mask.Dispose();
        }

        /// <summary>
        /// Builds Mask only once and leaves an existing one untouched. It uses the same
        /// edge-and-distance steps as SimpleSubDetector, but with gray = (B + 2G + R) / 4, a
        /// brightness bound of 230 when isWhiteHD is set or 150 otherwise, and a final mask of 255
        /// on caption pixels and 0 elsewhere.
        /// </summary>
        public void CalcSubMask(bool isWhiteHD = false)
        {
            if (this.Mask != null) return;
            int w = this.Image.Width;
            int h = this.Image.Height;
            ImageRgb24 img = this.Image;
            ImageU8 img3 = new ImageU8(img.Width, img.Height);
            int blackBound = isWhiteHD ? 230 : 150;
            {
                int mCountB = 0;
                var len = img.Length;
                var dst3 = img3.Start;
                var src = img.Start;
                var src2e = img.Start + img.Length;
                while (src != src2e)
                {
                    *dst3 = (byte)((src->Blue + src->Green + src->Green + src->Red) >> 2);
                    // mCountB rises by one each time a pixel is brighter than its current value,
                    // so it stays tiny only for nearly black bands. For 1920 x 324 pixels the
                    // limit is about 3.1, so a count of 3 or less yields an all-zero mask.
                    if (*dst3 > mCountB) mCountB++;
                    ++src;
                    ++dst3;
                }
                if (mCountB < 0.000005 * img3.Length)
                {
                    img3.Fill(0);
                    Mask = img3;
                    return;
                }
            }

            //字幕一般的压缩的高梯度
            //构造一个预检测矩阵，根据区域进行全部白或者黑填充
            var marks = new List<PointS>();
            // Marks pixels brighter than blackBound that differ by more than 80 from a
            // four-neighbour.
            for (int y = 3; y < img3.Height - 3; y++)
            {
                var dstPtr = img3.Start + y * w;
                for (int x = 3; x < w - 3; x++)
                {
                    var src = dstPtr + x;
                    var v = *src;
                    if (v > blackBound)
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
            var lenG = img.Length;
            {
                img3_2.Fill(0xff);
                foreach (var item in marks)
                {
                    img3_2[item] = 0;
                }
                ApplyDistanceTransformFast(img3_2);
                {
                    var src = img3_2.Start;
                    var src2 = img3.Start;
                    var end = src2 + lenG;
                    while (!(src2 == end))
                    {
                        // Seeds are pixels within one step of an edge and at least blackBound
                        // bright, so the higher bound drops dimmer text.
                        if (*src > 1 || *src2 < blackBound)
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
                ApplyDistanceTransformFast(img3_2);

                // The outer 10% on each side gets distance 255, so it always ends as 0 in the
                // final mask.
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
                var src = img3_2.Start;
                var src2 = img3.Start;
                var end = src2 + lenG;
                while (src2 != end)
                {
                    // The mask is inverted relative to the distance image: 255 marks pixels within
                    // two steps of a seed and at least 100 bright, so fill rate counts caption
                    // pixels.
                    if (*src > 2 || *src2 < 100)
                    {
                        *src = 0;
                    }
                    else
                    {
                        *src = 0xff;
                    }
                    src++;
                    src2++;
                }
            }

            img3.Dispose();
            Mask = img3_2;
        }
        /// <summary>
        /// Same distance pass as in SimpleSubDetector: zero pixels are seeds, and others get
        /// roughly one more than their smallest neighbour, capped at 255.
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
    }
    static unsafe class SubHelper
    {
        /// <summary>
        /// Returns the fraction of non-zero bytes, so 622 set pixels out of 622080 give about
        /// 0.001. An empty image gives 0 / 0, which is NaN.
        /// </summary>
        internal static double CalcFillRate(ImageU8 img)
        {
            byte* ptr = img.Start;
            byte* end = ptr + img.Length;
            int c = 0;
            while (ptr < end)
            {
                if (*ptr > 0) c++;
                ptr++;
            }
            return (double)c / img.Length;
        }
    }

    public class SubWindowDetector : ISubDetector
    {
        // 滑动窗口
        List<SubFrame> _window = new List<SubFrame>(12);
        /// <summary>
        /// Masks with a smaller fill rate count as having no caption and end the current run.
        /// </summary>
        public double LowThreshold = 0.001;
        public TAction<SubFrame, int> OnDetected { get; set; }
        public TAction<SubFrame> OnMatch { get; set; }
        public bool IsWhiteHD { get; set; }
        private int _minContinueFrames = 2;
        /// <summary>
        /// _window holds at most this many frames; its first frame is the one passed to both
        /// callbacks.
        /// </summary>
        private int _windowSize = 3;

        /// <summary>
        /// Counts frames that matched after the window filled; those frames are released at once,
        /// so they are only counted.
        /// </summary>
        private int _continueFrames = 0;
        /// <summary>
        /// Frames in the run so far: a full window of 3 plus 4 matches gives 7.
        /// </summary>
        public int MatchCount { get { return _continueFrames + _window.Count; } }
        /// <summary>
        /// The returned array is a copy, but the frames are shared with the window and disposed
        /// when it is cleared.
        /// </summary>
        public SubFrame[] GetFrameWindow()
        {
            SubFrame[] res = new SubFrame[_window.Count];
            for (int i = 0; i < _window.Count; i++)
            {
                res[i] = _window[i];
            }
            return res;
        }
        /// <summary>
        /// Crops rows from yStartRatio to yEndRatio of the input height, at least one row; the
        /// defaults keep the bottom 30%, starting at row 756 of a 1080-row frame. frameInput is
        /// neither stored nor disposed here.
        /// </summary>
        public void Handle(SubFrame frameInput, float yStartRatio = 0.7f, float yEndRatio = 1f)
        {
            ImageRgb24 img = frameInput.Image;
            var h = Math.Max(1, (int)(img.Height * (yEndRatio - yStartRatio)));
            var imgInput = new ImageRgb24(img.Width, h);
            imgInput.CopyFrom(img, new PointS(0, (int)(yStartRatio * img.Height)), imgInput.Rect, new PointS(0, 0));
            SubFrame frame = new SubFrame();
            frame.Index = frameInput.Index;
            frame.Image = imgInput;
            frame.CalcSubMask(IsWhiteHD);
            var filterRate = SubHelper.CalcFillRate(frame.Mask);

            //在此过滤掉一些比率过低的帧
            if (filterRate < LowThreshold)
            {
                // An empty frame ends the run, firing OnDetected if the run was long enough.
                ResetWindows();
                ReleaseFrame(frame);
            }
            else
            {
                // Frames join an unfilled window without matching, so the first three non-empty
                // frames always form a window.
                if (!IsWindowFull())
                {
                    _window.Add(frame);
                }
                else
                {
                    // A matching frame only advances the count and is released, and OnMatch fires
                    // once, when the count reaches exactly _minContinueFrames. A mismatch ends the
                    // run and this frame starts a new window.
                    if (Match(frame, 0.5))
                    {
                        _continueFrames++;
                        if (_continueFrames == _minContinueFrames && OnMatch != null)
                        {
                            OnMatch(_window[0]);
                        }

                        ReleaseFrame(frame);
                    }
                    else
                    {

                        ResetWindows();
                        _window.Add(frame);
                    }
                }
            }
        }





        /// <summary>
        /// Scores each window mask by the share of the new mask's set pixels that agree with it and
        /// takes the minimum. With 0/255 masks, a difference above 30 means the window pixel is 0.
        /// </summary>
        private unsafe bool Match(SubFrame frame, double minLikelihood = 0.5)
        {
            double bestLikelihood = 1;
            foreach (var item in _window)
            {
                var item2 = frame.Mask;
                var item3 = item.Mask;
                var ptr = item2.Start;
                var ptr2 = item3.Start;
                var end = ptr + item2.Length;

                int COne = 1;
                int CDif = 0;
                while (ptr < end)
                {
                    if (*ptr != 0)
                    {
                        COne++;
                        if (Math.Abs(*ptr - *ptr2) > 30)
                        {
                            CDif++;
                        }
                    }
                    ptr++;
                    ptr2++;
                }
                var rate = (double)(COne - CDif) / COne;
                bestLikelihood = Math.Min(rate, bestLikelihood);
            }
            return bestLikelihood > minLikelihood;
        }
        private bool IsWindowFull()
        {
            return _window.Count >= _windowSize;
        }

        /// <summary>
        /// OnDetected receives the run's first frame and MatchCount just before that frame is
        /// disposed.
        /// </summary>
        private void ResetWindows()
        {
            if (_continueFrames >= _minContinueFrames)
            {
                if (OnDetected != null)
                {
                    OnDetected(_window[0], MatchCount);
                }
            }
            ClearWindow();
        }
        /// <summary>
        /// Drops the window and the count without firing OnDetected.
        /// </summary>
        public void Clear()
        {
            ClearWindow();
        }
        private void ClearWindow()
        {
            foreach (var item in _window)
            {
                ReleaseFrame(item);
            }
            _window.Clear();
            this._continueFrames = 0;
        }
        /// <summary>
        /// Disposes both images directly, so the frame must have both Image and Mask set.
        /// </summary>
        private void ReleaseFrame(SubFrame frame)
        {
            if (frame != null)
            {
                frame.Mask.Dispose();
                frame.Image.Dispose();
            }
        }
    }


}
