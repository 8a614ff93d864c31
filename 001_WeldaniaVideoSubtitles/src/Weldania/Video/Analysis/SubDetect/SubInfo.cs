/*
 * Holds a detected caption's image, first frame and frame count, and names its image by time span.
 */
using Weldania.Image;
using System;

namespace Weldania.Video.Analysis.SubDetect
{
    public class SubInfo
    {
        public ImageRgb24 Image;
        public int Index;
        public int Count;
        /// <summary>
        /// fps must be non-zero: Index 1500, Count 75 and fps 25 give 1分0秒-1分3秒.jpg.
        /// </summary>
        public string GetName(int fps)
        {
            int startSeconds = Index / fps;
            int endSeconds = (Index + Count) / fps;
            return string.Format("{0}分{1}秒-{2}分{3}秒.jpg", startSeconds / 60, startSeconds % 60,
                endSeconds / 60, endSeconds % 60);
        }
    }
}
