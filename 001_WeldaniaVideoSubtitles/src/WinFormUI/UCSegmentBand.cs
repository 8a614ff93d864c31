/*
 * Shows one segment as a translucent band on a UCTeamWorkSoundDisplay and lets the user resize it
 * by dragging either edge. A left press within 10 pixels of an edge starts a drag and hands later
 * mouse moves and the release to GlobalMouseHandler, so tracking continues when the cursor leaves
 * the band. Each move maps the cursor to a time on the sound box, clamps it against a 0.2-second
 * minimum length and the box's FindLimit bounds, writes it into Segment, and asks the box to lay
 * the band out again. OnDragging reports the edge time at the press and on each move, and
 * OnDragEnd fires on release.
 */
using Weldania.Controls;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using Weldania.Image;
using Weldania.Utils;
using ControlExs;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UCSegmentBand : Weldania.Controls.Container
    {
        public SegmentInfo Segment { get; set; }
        public UCTeamWorkSoundDisplay SoundBox { get; set; }

        public Action<SegmentInfo> OnSegmentDelete;
        public Action<SegmentInfo> OnSegmentClick;
        public Action<SegmentInfo> OnDragEnd;
        public TAction<SegmentInfo, double> OnDragging;

        /// <summary>
        /// Which edge a drag moves; None means the press landed between the edge zones and counts
        /// as a click on the segment.
        /// </summary>
        private enum Direction{
            None=0,
            Left=1,
            Right=2
        };
        private Direction _movingDirection = Direction.None;
        private bool _selected = false;
        public bool Selected {
            get {
                return _selected;
            }
            // Setting the value it already has returns early, so BackColor is only reassigned on a
            // real change.
            set {
                if (_selected == value)
                    return;
                _selected = value;
                UpdateBg();
            }
        }
        private Weldania.Controls.ImageView btnDelete = new ImageView();
        /// <summary>
        /// Alpha 50 of 255 keeps the band translucent; SelectedBgColor applies while Selected is
        /// true and BgColor otherwise.
        /// </summary>
        public System.Drawing.Color SelectedBgColor = System.Drawing.Color.FromArgb(50,54,144,224);
        public System.Drawing.Color BgColor = System.Drawing.Color.FromArgb(50, 153, 153, 153);

        private bool _dragging = false;
        public bool Dragging {
            get {
                return _dragging;
            }
        }

        public UCSegmentBand()
        {
            Segment = new SegmentInfo();
        }
        private void UpdateBg()
        {
            if (Selected)
            {
                this.BackColor = SelectedBgColor;
            }else{
                this.BackColor = BgColor;
            }
        }
        public override void Create()
        {
            base.Create();
            this.BackColor = Selected ? SelectedBgColor : BgColor;
        }
        public override void Update()
        {
            base.Update();
            btnDelete.X = Width - btnDelete.Width;
            btnDelete.Y = 0;
        }
        protected override void OnMouseMove(Weldania.Controls.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if(this.SoundBox != null && !this.SoundBox.MouseEditable)
                return;
            // These 10-pixel edge zones are the same ones GetMovingDirection tests, so the
            // horizontal-move cursor shows exactly where a press would start a resize.
            if (e.X < 10 || e.X > Width-10)
            {
                Cursor = Weldania.Controls.Cursors.MoveH;
            }else{
                Cursor = Weldania.Controls.Cursors.Normal;
            }
        }

        void btnDelete_Click(object sender, EventArgs e)
        {
            if (OnSegmentDelete != null)
                OnSegmentDelete(this.Segment);
        }
        protected override void OnMouseDown(Weldania.Controls.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A band the sound box has just put under a press that starts a new segment leaves it to the box.
            if (e.Button != Weldania.Controls.MouseButtons.Left || (SoundBox != null && SoundBox.Dragging))
                return;
            _movingDirection = GetMovingDirection(e.X, e.Y);
            if (_movingDirection == Direction.None)
            {
                if (OnSegmentClick != null)
                    OnSegmentClick(Segment);
          
            }else{
                if(!this.SoundBox.MouseEditable)
                    return;
                // Reports the dragged edge's current time before any movement, so listeners get
                // the starting point of the drag.
                if (OnDragging != null)
                    OnDragging(this.Segment,_movingDirection==Direction.Left?this.Segment.Start:this.Segment.End);
                _dragging = true;
                // These callbacks carry the rest of the drag until OnGlobalMouseUp clears them.
                GlobalMouseHandler.SetOnMouseMoveCallback(OnGlobalMouseMove);
                GlobalMouseHandler.SetOnMouseUpCallback(OnGlobalMouseUp);
            }
            
        }
        /// <summary>
        /// x is in band coordinates and y is not used: with Width 100, x = 5 gives Left, x = 95
        /// gives Right and x = 50 gives None. On a band narrower than 20 pixels the zones overlap
        /// and the left test, checked first, wins.
        /// </summary>
        private Direction GetMovingDirection(Double x, Double y)
        {
            if (x < 10)
                return Direction.Left;
            else if (Width - x < 10)
                return Direction.Right;
            return Direction.None;
        }

        private void OnGlobalMouseUp(System.Drawing.Point cur)
        {
            // Both callbacks are cleared before anything else, so no further move reaches this
            // band after the release.
            GlobalMouseHandler.ClearMouseMoveCallback();
            GlobalMouseHandler.ClearMouseUpCallback();

            _dragging = false;
            AccountSession.Instance.ActiveTime = Double.MinValue;
            this.Invalidate(true);
            if (OnDragEnd != null)
                OnDragEnd(Segment);
        }

        private void OnGlobalMouseMove(System.Drawing.Point cur)
        {
            if (!this.SoundBox.MouseEditable)
                return;
            if(!_dragging)
                return;
            // The point is turned into the sound box's client space before LocationToTime maps its
            // X to seconds.
            cur = this.SoundBox.PointToClient(cur);
            var t = this.SoundBox.LocationToTime(cur.X);
            var limit = SoundBox.FindLimit(Segment);
            // Clamps run in order: 0.2 s minimum length, then limit.Y as upper bound, then limit.X
            // as lower bound, so the lower bound wins on a conflict. Example with End 5.0 and
            // limit (1.0, 4.5): a cursor at 4.9 s becomes 4.8, then 4.5; a cursor at 0.5 s rises
            // to 1.0.
            if (_movingDirection == Direction.Left)
            {
                var start = t;
                if (start > Segment.End - 0.2)
                    start = Segment.End - 0.2;
                if (start > limit.Y)
                    start = limit.Y;
                if (start < limit.X)
                    start = limit.X;
                Segment.Start = start;
                // The sound box places the band from the new times; X and Width are not adjusted
                // here.
                SoundBox.LayoutBand(this);
                if (OnDragging != null)
                    OnDragging(this.Segment,start);
                this.Invalidate(true);
            }else if (_movingDirection == Direction.Right)
            {
                // Mirror of the left edge: the end stays at least 0.2 s after Start, and limit.Y
                // is applied last, so the upper bound wins on a conflict.
                var end = t;
                if (end < Segment.Start + 0.2)
                    end = Segment.Start + 0.2;
                if (end < limit.X)
                    end = limit.X;
                if (end > limit.Y)
                    end = limit.Y;
                Segment.End = end;
                SoundBox.LayoutBand(this);
                if (OnDragging != null)
                    OnDragging(this.Segment, end);
                this.Invalidate(true);
            }
        }
        private void UCSubtitle_Load(object sender, EventArgs e)
        {
            if (Segment == null)
            {
                ;
            }
        }

        public override void Draw(System.Drawing.Graphics g)
        {
            base.Draw(g);
            // Labels the band with the segment's NumString in white 8-point text at its top-left
            // corner.
            g.DrawString(Segment.NumString.ToString(), new Font("微软雅黑", 8), new SolidBrush(Color.White), new System.Drawing.PointF(2, 0));
        }

    }
}
