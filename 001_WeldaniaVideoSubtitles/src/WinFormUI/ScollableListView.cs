using System;
using System.Windows.Forms;
using Weldania.Controls;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Stage holding a vertical ListView of rows with a scroller on the right; the wheel, the
    /// scroller and ScrollToItem move the list by changing its Y.
    /// </summary>
    public class ScollableListView : WinStage
    {
        const int ScrollerWidth = 16;
        protected ListView _cvs;
        protected VScoller _vScoller;
        DateTime _lastWheelTime = DateTime.MinValue;

        public virtual void Init()
        {
            if (_cvs == null)
            {
                _cvs = new ListView();
                _cvs.Width = Width - ScrollerWidth;
                Add(_cvs);
            }
            if (_vScoller == null)
            {
                _vScoller = new VScoller();
                _vScoller.Width = ScrollerWidth;
                _vScoller.Height = Height;
                _vScoller.X = Width - ScrollerWidth;
                _vScoller.OnChange = OnScrollerChange;
                Add(_vScoller);
            }
        }

        public bool IsScrollerThumbDragging
        {
            get { return _vScoller != null && _vScoller.IsThumbDragging; }
        }

        /// <summary>
        /// True for 3 seconds after a wheel turn, so following playback does not undo the
        /// user's own scrolling.
        /// </summary>
        public bool IsJustScrollByMouseWheel()
        {
            return (DateTime.Now - _lastWheelTime).TotalSeconds < 3;
        }

        /// <summary>
        /// Range the list may move through; 0 when all rows fit.
        /// </summary>
        double ScrollRange
        {
            get { return Math.Max(0, _cvs.RealHeight - Height); }
        }

        /// <summary>
        /// Sets the list's Y, kept between -ScrollRange and 0, and repaints.
        /// </summary>
        protected void ScrollTo(double y)
        {
            _cvs.Y = Math.Max(-ScrollRange, Math.Min(0, y));
            Invalidate();
        }

        /// <summary>
        /// Brings a row that is out of sight to the top of the view; a visible row stays put.
        /// </summary>
        public void ScrollToItem(SubEditView view)
        {
            if (_cvs == null || view == null) return;
            _cvs.Update();
            double top = _cvs.Y + view.Y;
            if (top < 0 || top + view.Height > Height) ScrollTo(-view.Y);
        }

        void OnScrollerChange(double pos)
        {
            if (pos >= 0 && pos <= 1) ScrollTo(-pos * ScrollRange);
        }

        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (_cvs == null) return;
            _lastWheelTime = DateTime.Now;
            ScrollTo(_cvs.Y + e.Delta / 2);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_cvs != null) _cvs.Width = Width - ScrollerWidth;
            if (_vScoller != null)
            {
                _vScoller.X = Width - ScrollerWidth;
                _vScoller.Height = Height;
            }
            if (_cvs != null) ScrollTo(_cvs.Y);
        }

        protected override void Update()
        {
            base.Update();
            if (_cvs == null || _vScoller == null) return;
            double range = ScrollRange;
            // Rows may have been removed since the last scroll, so the list is kept in range.
            _cvs.Y = Math.Max(-range, Math.Min(0, _cvs.Y));
            _vScoller.Visible = range > 0;
            if (range <= 0) return;
            _vScoller.ThumbHeight = Height * (double)Height / _cvs.RealHeight;
            _vScoller.ThumbPosition = -_cvs.Y / range;
        }
    }
}
