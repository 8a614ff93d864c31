using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Horizontal progress bar from 0 to Maximum: the elapsed part is filled with the bar colours,
    /// the editable clips (seconds of a Duration-long media) are shaded behind it, and a click or
    /// drag sets Value and raises ValueChanged.
    /// </summary>
    public class UCColorSlider : Control
    {
        int _value, _maximum = 100;

        public event EventHandler ValueChanged;

        public Color BarInnerColor { get; set; } = Color.LightSteelBlue;
        public Color BarOuterColor { get; set; } = Color.LightSteelBlue;
        public Color ClipsBackColor { get; set; }
        public Size BorderRoundRectSize { get; set; }
        public Size ThumbRoundRectSize { get; set; }
        public int ThumbSize { get; set; }
        public uint SmallChange { get; set; } = 1;
        public uint LargeChange { get; set; } = 5;
        public List<SegmentData> Clips { get; set; }

        /// <summary>
        /// Length in seconds of what the bar stands for; clips are placed against it.
        /// </summary>
        public double Duration { get; set; }

        public UCColorSlider()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public int Maximum
        {
            get { return _maximum; }
            set { _maximum = Math.Max(1, value); if (_value > _maximum) _value = _maximum; Invalidate(); }
        }

        public int Value
        {
            get { return _value; }
            set
            {
                value = Math.Max(0, Math.Min(_maximum, value));
                if (_value == value) return;
                _value = value;
                Invalidate();
                if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Moves the bar as playback advances without raising ValueChanged, so it is not taken
        /// for a seek by the user.
        /// </summary>
        public void SetValueWithOutFireVideoChangedEvent(int value)
        {
            _value = Math.Max(0, Math.Min(_maximum, value));
            Invalidate();
        }

        /// <summary>
        /// Value at pixel x: 0 at the left edge, Maximum at the right one.
        /// </summary>
        internal int ValueAt(int x)
        {
            if (Width <= 0) return 0;
            return (int)Math.Round(Math.Max(0, Math.Min(1.0, (double)x / Width)) * _maximum);
        }

        /// <summary>
        /// Pixel span of each clip on a bar of the given width; none while Duration is unknown.
        /// </summary>
        internal List<Rectangle> ClipRects(int width, int height)
        {
            var rects = new List<Rectangle>();
            if (Clips == null || Duration <= 0) return rects;
            foreach (var clip in Clips)
            {
                int x1 = (int)(Math.Max(0, clip.Start) / Duration * width), x2 = (int)(Math.Min(Duration, clip.End) / Duration * width);
                if (x2 > x1) rects.Add(new Rectangle(x1, 0, x2 - x1, height));
            }
            return rects;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            using (var back = new SolidBrush(BackColor))
                g.FillRectangle(back, ClientRectangle);
            if (ClipsBackColor != Color.Empty)
                using (var clipBrush = new SolidBrush(ClipsBackColor))
                    foreach (var r in ClipRects(Width, Height)) g.FillRectangle(clipBrush, r);
            int x = (int)((long)Width * _value / _maximum);
            if (x > 0)
                using (var bar = new LinearGradientBrush(new Rectangle(0, 0, x, Height + 1), BarOuterColor, BarInnerColor, LinearGradientMode.Vertical))
                    g.FillRectangle(bar, 0, 0, x, Height);
            if (ThumbSize > 0)
                using (var thumb = new SolidBrush(BarInnerColor))
                    g.FillEllipse(thumb, Math.Max(0, Math.Min(Width - ThumbSize, x - ThumbSize / 2)), (Height - ThumbSize) / 2, ThumbSize, ThumbSize);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left) Value = ValueAt(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left) Value = ValueAt(e.X);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Left) Value -= (int)SmallChange;
            else if (e.KeyCode == Keys.Right) Value += (int)SmallChange;
            else if (e.KeyCode == Keys.PageDown) Value -= (int)LargeChange;
            else if (e.KeyCode == Keys.PageUp) Value += (int)LargeChange;
        }
    }

    namespace Controls
    {
        /// <summary>
        /// The player command bar names the slider in this namespace.
        /// </summary>
        public class UCColorSlider : WinFormUI.UCColorSlider { }
    }
}
