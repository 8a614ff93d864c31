/*
 * A vertical scrollbar made of a draggable VThumb inside a VScoller track. The thumb turns mouse
 * drags into vertical deltas, and the scroller clamps the resulting Y into the track and reports
 * the position as a fraction from 0 to 1 through OnChange. Clicking the track outside the thumb
 * moves it by one thumb height. Create must run before any thumb property is used, since it builds
 * the thumb.
 */
using System;
using System.Linq;
using Weldania.Controls;
using System.Drawing;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class VThumb : DisplayObject
    {
        /// <summary>
        /// Time of the last handled mouse event, used to throttle moves.
        /// </summary>
        DateTime _lastDatetime = DateTime.Now;
        public Color ThumbColor = Color.FromArgb(0x66, 0x8a, 0xac);
        public Color ThumbLineColor = Color.FromArgb(0x39, 0x50, 0x65);

        protected double _lastStageY;
        public override void Draw(System.Drawing.Graphics g)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            System.Drawing.Drawing2D.GraphicsPath path = UIHelper.CreateRoundedRectanglePath(new Rectangle(0, 0, (int)Width, (int)Height), (int)(Width) / 2);
            using (SolidBrush brush = new SolidBrush(ThumbColor))
            using (SolidBrush brushLine = new SolidBrush(ThumbLineColor))
            using (Pen penLine = new Pen(brushLine))
            {

                g.FillPath(brush, path);

                // Three grip lines inset 3 pixels on each side, at the vertical centre and 5
                // pixels above and below it; Height 40 gives rows 15, 20 and 25.
                float l = 3;
                float r = (int)Width - 3;
                float yCenter = (int)Height / 2;
                float ySketch = 5;

                float up = yCenter - ySketch;
                float low = yCenter + ySketch;

                g.DrawLine(penLine, l, yCenter, r, yCenter);
                g.DrawLine(penLine, l, up, r, up);
                g.DrawLine(penLine, l, low, r, low);
            }
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
        }

        public Action<double> OnChange { get; set; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _lastDatetime = DateTime.Now;
            _lastStageY = e.StageY;
            Capture = true;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _lastDatetime = DateTime.Now;
            _lastStageY = e.StageY;
            Capture = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moves within 50 milliseconds of the last handled event are dropped. _lastStageY is
            // not updated for them, so the next handled move reports the whole distance gathered
            // since then.
            if ((DateTime.Now - _lastDatetime).TotalMilliseconds < 50) return;
            _lastDatetime = DateTime.Now;
            if (Capture)
            {
                double stageY = e.StageY;
                if (stageY != _lastStageY)
                {
                    if (OnChange != null)
                        OnChange(stageY - _lastStageY);
                    _lastStageY = stageY;
                }
            }
        }
    }
    public class VScoller : Container
    {
        public Color ThumbColor = Color.FromArgb(0x66, 0x8a, 0xac);
        public Color ThumbLineColor = Color.FromArgb(0x39, 0x50, 0x65);

        VThumb _thumb;
        public double MinThumbHeight { get; set; } = 30;
        public double ThumbHeight
        {
            get { return _thumb.Height; }
            // Clamped from below only; changing MinThumbHeight later does not resize an existing
            // thumb.
            set { _thumb.Height = Math.Max(value, MinThumbHeight); }
        }
        public double ThumbPosition
        {
            // Divides by the free track length; a thumb as tall as the scroller is at 0.
            get { return (Height - _thumb.Height) != 0 ? _thumb.Y / (Height - _thumb.Height) : 0; }
            // Writes the thumb directly without clamping or raising OnChange; FireOnChangeEvent
            // can report the new position afterwards.
            set { _thumb.Y = (Height - _thumb.Height) * value; }
        }
        public VScoller()
        {
            BackColor = Color.FromArgb(0x2c, 0x3c, 0x4b);
        }
        public void ChangeThumbY(double delta)
        {
            ChangeToThumbY(_thumb.Y + delta);
        }
        protected override void OnMouseClick(MouseEventArgs me)
        {
            if (me.Y >= _thumb.Y && me.Y <= _thumb.Y + _thumb.Height) return;
            double height = ThumbHeight;
            // Pages toward the click: with a 50-pixel thumb at Y 100, a click above moves it to 50
            // and a click below moves it to 150, before clamping.
            double newY = me.Y < _thumb.Y ? _thumb.Y - height : _thumb.Y + height;
            ChangeToThumbY(newY);
        }
        protected void ChangeToThumbY(double newY)
        {
            // Keeps the thumb inside the track: with Height 200 and a 50-pixel thumb, Y ranges
            // from 0 to 150, so 175 becomes 150 and reports 1.0.
            newY = Math.Max(0, newY);
            newY = Math.Min(Height - _thumb.Height, newY);
            double thumbPosition = (Height - _thumb.Height) != 0 ? newY / (Height - _thumb.Height) : 0;
            ThumbPosition = thumbPosition;
            if (OnChange != null)
                OnChange(thumbPosition);
        }
        public void FireOnChangeEvent()
        {
            if (OnChange != null) OnChange(ThumbPosition);
        }
        public Action<double> OnChange { get; set; }

        public bool IsThumbDragging => _thumb.Capture;
        public override void Create()
        {
            base.Create();
            _thumb = new VThumb()
            {
                ThumbColor = ThumbColor,
                ThumbLineColor = ThumbLineColor,
                X = 2,
                Width = Width - 4,
                OnChange = (deltaY) =>
                 {
                     ChangeToThumbY(_thumb.Y + deltaY);
                 }
            };

            Add(_thumb);
        }

        protected override void DrawBackgroundImage(Graphics g)
        {
            base.DrawBackgroundImage(g);
        }
    }
}
