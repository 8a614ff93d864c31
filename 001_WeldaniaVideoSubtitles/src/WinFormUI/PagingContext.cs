/*
 * Splits a timeline into pages for a vertical strip of colour tags, where each second of subtitle
 * time takes ColorTagHeightPerSecond pixels. Update sets the page length, current page and page
 * count from the playback time, total time and strip height. DoUp and DoDown then step between
 * pages, and FindVisibleSubtitles, CalcColorTagY and CalcColorTagHeight read the current page to
 * pick and place subtitles.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class PagingContext
    {
        // 页数
        private int PageNum = 0;
        // 页面总数
        private int PageCount = 1;
        // 每页时长
        private double PageSize = 2000;
        // 色块高度每秒
        private const double ColorTagHeightPerSecond = 3;
        // 色块最小高度
        private const double ColorTagMinHeight = 2;
        // 色块间距
        private const double ColorTagMinMergin = 2;

        public bool IsUpActive
        {
            get;
            private set;
        }

        public bool IsDownActive
        {
            get;
            private set;
        }

        public void DoUp()
        {
            if (PageNum > 0)
            {
                PageNum--;
                UpdateState();
            }
        }
        public void DoDown()
        {
            if (PageNum < PageCount - 1)
            {
                PageNum++;
                UpdateState();
            }
        }
        public void Update(double time,double totalTime,double height)
        {
            // 45 pixels are held back before converting height to seconds: a 645-pixel strip gives
            // 600 / 3 = 200 seconds per page, so time 450 lands on page 2 and a total of 1001
            // seconds needs 6 pages.
            PageSize = CalcPageSize(height - 40 - 5);
            PageNum = CalcPageNum(time, PageSize);
            PageCount = CalcPageCount(PageSize, totalTime);
            UpdateState();
        }
        private void UpdateState()
        {
            this.IsUpActive = PageNum > 0;
            this.IsDownActive = PageNum < PageCount - 1;
        }
        private int CalcPageNum(double time, double pageSize)
        {
            double num = time / pageSize;

            return (int)num;
        }
        // 画面高度，一秒有几个色块高度
        private double CalcPageSize(double height)
        {
            return height / ColorTagHeightPerSecond;
        }
        private int CalcPageCount(double pageSize, double totalTime)
        {
            int val = (int)(totalTime / pageSize);
            if (totalTime > val * pageSize)
                val++;
            return val;
        }
        public SubtitleSet FindVisibleSubtitles(SubtitleSet subtitleSet)
        {
            // A subtitle is kept if it overlaps the page at all, so one spanning a page boundary
            // appears on both pages.
            double start = PageNum * PageSize;
            double end = start + PageSize;

            SubtitleSet ret = new SubtitleSet();

            for (int i = 0; i < subtitleSet.Count; i++)
            {
                SubtitleInfo temp = subtitleSet[i];

                // x 大于开始时间
                // x 小于结束时间
                if (temp.End > start && temp.Start < end)
                {
                    ret.Add(temp);
                }
            }


            return ret;
        }
        // 装载在高度的0-height
        // start 时间-开始时间确定y位置
        public double CalcColorTagY(SubtitleInfo subtitle)
        {
            double y = (subtitle.Start - PageNum * PageSize) * ColorTagHeightPerSecond;
            y += CalcColorTagYOffset(subtitle);
            return y;
        }
        /// <summary>
        /// Tags taller than ColorTagMinHeight shrink by ColorTagMinMergin but not below
        /// ColorTagMinHeight, and CalcColorTagYOffset moves them down by half the shrink. Example:
        /// a 10-second subtitle is 30 pixels, drawn 28 high and 1 pixel lower, leaving 2 pixels
        /// between back-to-back tags.
        /// </summary>
        public double CalcColorTagHeight(SubtitleInfo subtitle)
        {
            double h = (subtitle.End - subtitle.Start) * ColorTagHeightPerSecond;
            if(h >ColorTagMinHeight) h= Math.Max(h - ColorTagMinMergin,ColorTagMinHeight);
            return h;
        }
        // 调整色块高度
        private double CalcColorTagYOffset(SubtitleInfo subtitle)
        {
            double oldH = (subtitle.End - subtitle.Start) * ColorTagHeightPerSecond ;
            double newH = oldH;
            if (newH > ColorTagMinHeight) newH = Math.Max(newH - ColorTagMinMergin, ColorTagMinHeight);
            return (oldH - newH) * 0.5;
        }

    }
}
