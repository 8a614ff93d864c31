using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Controls;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using MouseButtons = System.Windows.Forms.MouseButtons;
using Cursors = System.Windows.Forms.Cursors;
using Weldania.Image;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UCTeamWorkSoundDisplay : WinStage
    {
        int PaddingTop = 20;
        public delegate bool SegmentCallback(SegmentInfo seg);

        UCTeamWorkspace _player;
        internal SegmentSet Segments;
        public SegmentInfo ActiveSegment = null;
        Bitmap _cache;
        SegmentInfo _tmp;
        int _tmpX = 0;
        public SegmentCallback OnPrepareAddSegment { get; set; }
        public SegmentCallback OnPrepareUpdateSegment { get; set; }

        public bool Editable { get; set; }

        bool _isSpaceDownAccessable = true;

        private System.ComponentModel.IContainer components = null;

        //Sound Display
        private Font FontText = new Font("微软雅黑", 8);
        private string TimeString { get; set; }

        public UCTeamWorkSoundDisplay()
        {
            InitializeComponent();
            Editable = true;
            DoubleBuffered = true;
        }

        public UCTeamWorkSoundDisplay(IContainer container)
            : this()
        {
        }

        //Editing & modes

        public bool MouseEditable
        {
            get
            {
                if (_player != null)
                {
                    return Editable && _player.Paused;
                }
                return false;
            }
        }

        public bool SpaceEditable
        {
            get
            {
                if (_player != null)
                {
                    return !_player.Paused;
                }
                return false;
            }
        }

        public bool CanAddByDrag
        {
            get;
            set;
        }

        private bool _dragging = false;
        public bool Dragging
        {
            get
            {
                return _dragging;
            }
        }

        private Point _lastPos;

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!MouseEditable) return;
            if (!CanAddByDrag) return;

            if (CanInsert(e.Location.X))
            {
                this.Cursor = Cursors.IBeam;
            }
            else
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            if (!MouseEditable) return;
            if (!CanAddByDrag) return;


            if (!CanInsert(e.Location.X)) return;

            GlobalMouseHandler.SetOnMouseUpCallback(OnGlobalMouseUp);
            GlobalMouseHandler.SetOnMouseMoveCallback(OnGlobalMouseMove);

            _dragging = true;
            _lastPos = PointToScreen(e.Location);
            _tmpX = e.X;
            AddTmpSegment(e.Location.X);
        }

        TimeRegion insertLimit;

        internal void AddTmpSegment(int locationX)
        {
            this.insertLimit = FindInsertLimit(locationX);
            if (insertLimit == null) return;
            _tmp = new SegmentInfo();
            _tmp.Start = insertLimit.LeftTime;
            _tmp.End = _tmp.Start + 0.1;
            UpdateSegmentDisplay(_tmp);
        }

        internal void PressSpaceDown()
        {
            if (!SpaceEditable || !_isSpaceDownAccessable) return;

            _isSpaceDownAccessable = false;

            if (_tmp == null)
            {
                _dragging = false;
                this.AddTmpSegment(TimeToLocation(Player.Current));
            }
            else if (!_dragging && this.insertLimit != null && _tmp != null)
            {
                UpdateSegmentEndTime(_tmp, this.Player.Current, insertLimit);
                FlushTmpSubtitle(false);
            }
        }

        internal void PressSpaceUp()
        {
            _isSpaceDownAccessable = true;
        }

        internal void UpdateTmpSubtitle(double time)
        {
            if (_dragging || _tmp == null) return;

            bool isFinished = false;
            if (time >= insertLimit.RightTime)
            {
                time = insertLimit.RightTime;
                isFinished = true;
            }
            else if (time <= insertLimit.LeftTime - 1)
            {
                isFinished = true;
            }
            else if (time > _tmp.Start)
            {
                _tmp.End = time;
            }

            if (isFinished) FlushTmpSubtitle(false);
        }

        private void OnGlobalMouseUp(Point cur)
        {
            GlobalMouseHandler.ClearMouseMoveCallback();
            GlobalMouseHandler.ClearMouseUpCallback();

            _dragging = false;
            FlushTmpSubtitle(true);

            TimeString = null;
            Invalidate();
        }

        private void FlushTmpSubtitle(bool activeTmpSubtitle = true)
        {
            if (_tmp != null)
            {
                if (OnPrepareAddSegment != null && !OnPrepareAddSegment(_tmp))
                {
                    _tmp = null;
                    return;
                }
                Segments.Add(_tmp);
                Segments.UpdateNum();
            }
            _tmp = null;
        }

        private void OnGlobalMouseMove(Point cur)
        {
            if (!MouseEditable) return;

            if (!(_dragging && _tmp != null) || insertLimit == null) return;

            cur = PointToClient(cur);
            double time = UpdateBandWidth(_tmp, cur.X, insertLimit);

            TimeString = CommonHelper.FormatTimeToMiniSeconds(time);
            Invalidate();
        }

        private void UpdateSegmentDisplay(SegmentInfo item)
        {
            if (item.UI == null)
            {
                CreateUI(item);
                Add(item.UI);
            }

            LayoutBand(item.UI);
        }

        internal void LayoutBand(UCSegmentBand sui)
        {
            sui.Width = this.TimeSpanToWidth(sui.Segment.Duration);
            sui.X = this.TimeToLocation(sui.Segment.Start);
        }

        internal double TimeSpanToWidth(double seconds)
        {
            return Math.Max(1, seconds * this.Width / Player.TotalTime);
        }

        internal int TimeToLocation(double time)
        {
            return (int)Math.Round(time * this.Width / Player.TotalTime);
        }

        internal double LocationToTime(int x)
        {
            double time = x * Player.TotalTime / this.Width;
            time = Math.Max(0, time);
            time = Math.Min(time, Player.TotalTime);
            return time;
        }
       
        public UCTeamWorkspace Player
        {
            get
            {
                return _player;
            }
            set
            {
                _player = value;
                if (_player != null)
                {
                    _player.OnVideoChanged += new BaseWorkspace.VideoChangedEventHandler(Player_OnVideoChanged);
                }
            }
        }

        public double Current
        {
            get
            {
                return Player.Current;
            }
        }

        void Player_OnVideoChanged(BaseWorkspace sender, EventArgs e)
        {
            Update(Player.Current, Player.Samples);
        }

        private void UpdateDisplay()
        {
            Update(Player.Current, Player.Samples);
        }

        private List<int> GetDisplaySamples(List<byte> soundSamples)
        {
            if (soundSamples == null) return null;
            int width = this.Width;
            List<int> samples = new List<int>(width);
            if (soundSamples.Count > 0)
            {
                for (int i = 0; i < width; i++)
                {
                    samples.Add(soundSamples[(soundSamples.Count * i / width)]);
                }
            }
            return samples;
        }       

        public void Update(double currentTime, List<byte> soundSamples)
        {
            if (soundSamples == null) return;
            if (this.Width < 10 || this.Height < 30) return;
            List<int> dsSamples = GetDisplaySamples(soundSamples);

            int width = Width;
            int height = Height;
            double vScale = (height - PaddingTop) / 255.0;

            double p0 = 0;
            double p1 = height;
            int x0 = (int)p0;

            using (var bmp = new ImageRgb24(width, height))
            {
                bmp.Fill(Setting.ConvertToRgb24(Setting.ThemeColor));
                var waveColor = new Rgb24(14, 112, 194);
                for (int i = 0; i < dsSamples.Count; i++)
                {
                    double q0 = p1 - dsSamples[i] * vScale;
                    int y0 = (int)q0;
                    int y1 = (int)(p1 - q0);
                    if (y0 + y1 < height) y1 = height - y0;
                    bmp.Fill(i, y0, 1, y1, waveColor);
                }
                //current
                float r0 = (float)(width * currentTime / Player.TotalTime);
                Weldania.Image.PointF p = new Weldania.Image.PointF(r0, 0);
                Weldania.Image.PointF q1 = new Weldania.Image.PointF(r0 - 2f, height);
                Weldania.Image.PointF q = new Weldania.Image.PointF(r0 + 2f, height);
                bmp.Fill(((int)q1.X), 15, 2, Height,new Rgb24(255, 255, 255));
                ShowBg(bmp);
            }
            UpdateSegments();           
        }

        private void RemoveAllBands()
        {
            this.SuspendLayout();
            while (Controls.Count > 1)
            {
                Controls.RemoveAt(0);
            }
            this.ResumeLayout();
        }

        private void UpdateSegments()
        {
            if (Player.Segments == null)
            {
                RemoveAllBands();
                return;
            }


            SegmentSet set = this.Player.Segments;
            SegmentInfo current = set.FindCurrent(this.Player.Current);
            this.ActiveSegment = current;
            if (this.DisplayObjects != null) this.DisplayObjects.Clear();
            for (int i = 0; i < this.Segments.Count; i++)
            {
                SegmentInfo s = this.Segments[i];
                if (!set.Contains(s))
                {
                    if (s.UI != null && this.Contains(s.UI))
                    {
                        this.Remove(s.UI);
                        s.UI = null;
                    }
                }
            }

            for (int i = 0; i < set.Count; i++)
            {
                SegmentInfo s = set[i];
                bool neddAdd = false;
                UCSegmentBand sbd = null;
                if (s.UI == null)
                {
                    CreateUI(s);
                    neddAdd = true;
                }
                else
                {
                    if (!this.Contains(s.UI)) neddAdd = true;
                }

                sbd = s.UI;
                sbd.Selected = s == current;
                LayoutBand(sbd);
                if (neddAdd)
                    Add(sbd);
            }

            this.Segments = set;

            if (_tmp != null) UpdateSegmentDisplay(_tmp);
        }

        private void CreateUI(SegmentInfo item)
        {
            item.UI = new UCSegmentBand();
            item.UI.Height = Height-PaddingTop-2;
            item.UI.Y = PaddingTop;
            item.UI.Segment = item;
            item.UI.OnSegmentDelete = OnSegmentDelete;
            item.UI.OnSegmentClick = OnSegmentClick;
            item.UI.OnDragEnd = OnSegmentDragEnd;
            item.UI.OnDragging = this.OnSegmentDragging;
            item.UI.SoundBox = this;
            item.OnChanged -= item_OnChanged;
            item.OnChanged += item_OnChanged;
        }

        void item_OnChanged(SegmentInfo sender, EventArgs e)
        {
            if (sender.UI != null && !sender.UI.Dragging)
            {
                UpdateSegmentDisplay(sender);
                Invalidate();
            }
        }

        void ShowBg(ImageRgb24 img)
        {
            if (_cache != null) _cache.Dispose();
            _cache = img.ToBitmap();
            Invalidate();
        }

        private void OnSegmentDelete(SegmentInfo seg)
        {
            if (seg != null)
            {
                this.Player.Pause();
                if (FrmMessageBox.Show("删除这一条分段?", "删除确认", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.Segments.Remove(seg);
                    this.Segments.UpdateNum();
                    if (Contains(seg.UI))
                    {
                        Remove(seg.UI);
                    }
                    Invalidate();
                }
            }
        }

        private void OnSegmentClick(SegmentInfo sub)
        {
            if (sub != null)
            {
                Player.Seek(sub.Start,sub.Start, false);
            }
        }

        private void OnSegmentDragEnd(SegmentInfo sub)
        {
            if (OnPrepareUpdateSegment != null) OnPrepareUpdateSegment(sub);
            TimeString = null;
            Invalidate();
        }

        private void OnSegmentDragging(SegmentInfo sub, double time)
        {
            TimeString = CommonHelper.FormatTimeToMiniSeconds(time);
            Invalidate();
        }

        private void UpdateSegmentEndTime(SegmentInfo seg, double end, TimeRegion region)
        {
            if (end > region.RightTime) end = region.RightTime;
            if (end < seg.Start + 0.1) end = seg.Start + 0.1;
            seg.End = end;
            LayoutBand(seg.UI);
        }

        private double UpdateBandWidth(SegmentInfo seg, int newX, TimeRegion region)
        {
            double time = LocationToTime(newX);

            UpdateSegmentEndTime(seg, time, region);
            return seg.End;
        }

        private TimeRegion FindInsertLimit(int x)
        {
            double t = LocationToTime(x);
            double start = 0;
            double end = Player.TotalTime;
            var region = FindInnerLimit(t, start, end);
            if (region != null) region.LeftTime = t;
            return region;
        }

        private TimeRegion FindInnerLimit(double t, double start, double end)
        {
            if (this.Segments == null) return null;
            SegmentInfo prev = null, next = null;
            int len = Segments.Count;
            for (int i = 0; i < len; i++)
            {
                SegmentInfo s = Segments[i];
                if (s.Start - 0.1 < t && s.End + 0.1 > t) return null;

                if (s.End < t)
                {
                    if (prev == null || s.End > prev.End)
                        prev = s;
                }
                else if (s.Start > t)
                {
                    if (next == null || s.Start < next.Start)
                        next = s;
                }
            }
            if (prev != null) start = Math.Max(prev.End, start);
            if (next != null) end = Math.Min(next.Start, end);
            var region = new TimeRegion();
            region.LeftTime =  Math.Max(0,start + 0.1);
            region.RightTime = Math.Min(Player.TotalTime,end - 0.1);
            return region;
        }

        public PointD FindLimit(SegmentInfo item)
        {
            PointD p = new PointD(item.Start, item.End);
            double start = 0;
            double end = Player.TotalTime;
            int idx = Segments.IndexOf(item);

            if (idx >= 0)
            {
                if (idx > 0)
                {
                    var prev = Segments[idx - 1];
                    p.X = prev.End + 0.02;
                }
                else
                {
                    p.X = start + 0.1;
                }

                if (idx < Segments.Count - 1)
                {
                    var next = Segments[idx + 1];
                    p.Y = next.Start - 0.02;
                }
                else
                {
                    p.Y = end - 0.1;
                }
            }
            p.X = Math.Max(0, p.X);
            p.Y = Math.Min(Player.TotalTime, p.Y);
            return p;
        }

        private bool CanInsert(int x)
        {
            var region = FindInsertLimit(x);
            return region != null && region.RightTime - region.LeftTime >= 0.1;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (DesignMode) return;
            if (_cache != null)
            {
                e.Graphics.DrawImage(_cache, new Point());
            }
            base.OnPaint(e);

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Near;


            if (AccountSession.Instance.ActiveTime != double.MinValue)
            {
                string time = CommonHelper.FormatTimeToMiniSeconds(AccountSession.Instance.ActiveTime);
                RectangleF rf = new RectangleF(0, 0, this.Width, this.Height);
                e.Graphics.DrawString(time, FontText, new SolidBrush(Color.White), rf, sf);
            }

            if (TimeString != null)
            {

                e.Graphics.DrawString(TimeString, FontText, new SolidBrush(Color.White), new RectangleF(0, 0, this.Width, 15), sf);
            }
        }

        internal void Clear()
        {
            _tmp = null;
        }

        private void UCSoundDisplay_SizeChanged(object sender, EventArgs e)
        {
            if (Player != null && Player.Samples != null)
            {
                Update(Player.Current, this.Player.Samples);
            }

            Invalidate();
        }




        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SizeChanged += new System.EventHandler(this.UCSoundDisplay_SizeChanged);
        }

        #endregion
    }

}
