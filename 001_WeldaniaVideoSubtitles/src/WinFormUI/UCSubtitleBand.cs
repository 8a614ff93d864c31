/*
 * Shows one subtitle as a translucent band on a UCSoundDisplay with a delete button and left and
 * right merge buttons, and lets the user retime it by dragging either edge. Create builds the
 * three 10-pixel buttons and wires them to OnSubtitleDelete, OnSubtitleLeftMerge and
 * OnSubtitleRightMerge, and Update pins them to the band's corners. A left press within 10 pixels
 * of an edge records the cursor position and hands moves and the release to GlobalMouseHandler.
 * Each move converts the horizontal pixel change into seconds with PixelsPerSecond, clamps the new
 * edge time, and resizes the band itself while the opposite edge stays fixed. During the drag the
 * edge time is published through AccountSession.Instance.ActiveTime, and it is reset on release.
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
    public class UCSubtitleBand : Weldania.Controls.Container
    {
        public SubtitleInfo Subtitle { get; set; }
        public UCSoundDisplay SoundBox { get; set; }



        public Action<SubtitleInfo> OnSubtitleDelete;

        public Action<SubtitleInfo> OnSubtitleLeftMerge;

        public Action<SubtitleInfo> OnSubtitleRightMerge;

        public Action<SubtitleInfo> OnSubtitleClick;

        /// <summary>
        /// Which edge a drag moves; None means the press was a click on the subtitle.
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
            set {
                // Setting the value it already has returns early, so BackColor only changes on a
                // real change.
                if (_selected == value)
                    return;
                _selected = value;
                UpdateBg();
            }
        }
        private Weldania.Controls.ImageView btnDelete = new ImageView();
        private Weldania.Controls.ImageView btnLeftMerge = new ImageView();
        private Weldania.Controls.ImageView btnRightMerge = new ImageView();
        /// <summary>
        /// Alpha 50 of 255 keeps the band translucent; SelectedBgColor applies while Selected is
        /// true and BgColor otherwise.
        /// </summary>
        public System.Drawing.Color SelectedBgColor = System.Drawing.Color.FromArgb(50,54,144,224);
        public System.Drawing.Color BgColor = System.Drawing.Color.FromArgb(50, 153, 153, 153);
        /// <summary>
        /// Cursor position at the previous drag step, in the coordinates OnGlobalMouseMove
        /// receives; each move measures its horizontal change from here.
        /// </summary>
        private Weldania.Image.PointD _lastPos;

        private bool _dragging = false;
        public bool Dragging {
            get {
                return _dragging;
            }
        }

        public UCSubtitleBand()
        {
            Subtitle = new SubtitleInfo();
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

            btnDelete.Width = 10;
            btnDelete.Height = 10;
            btnDelete.BackColor = System.Drawing.Color.White;
            btnDelete.Image = Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_deleteClip;
            btnDelete.Cursor = Weldania.Controls.Cursors.Hand;
            // Each button raises its callback with the band's current Subtitle, and a null
            // callback is skipped.
            btnDelete.OnClick = (Weldania.Controls.ImageView view) =>
                {
                    if (OnSubtitleDelete != null)
                        OnSubtitleDelete(this.Subtitle);
                };
            // The buttons become children of the band, so Update can place them relative to its
            // own width and height.
            this.Add(btnDelete);

            btnLeftMerge.Width = 10;
            btnLeftMerge.Height = 10;
            btnLeftMerge.BackColor = System.Drawing.Color.White;
            btnLeftMerge.Image = Weldania.Video.Subtitles.WinFormUI.Properties.Resources.subtitle_merge;
            btnLeftMerge.Cursor = Weldania.Controls.Cursors.Hand;
            btnLeftMerge.OnClick = (Weldania.Controls.ImageView view) =>
            {
                if (OnSubtitleLeftMerge != null)
                    OnSubtitleLeftMerge(this.Subtitle);
            };
            this.Add(btnLeftMerge);

            btnRightMerge.Width = 10;
            btnRightMerge.Height = 10;
            btnRightMerge.BackColor = System.Drawing.Color.White;
            btnRightMerge.Image = Weldania.Video.Subtitles.WinFormUI.Properties.Resources.subtitle_merge;
            btnRightMerge.Cursor = Weldania.Controls.Cursors.Hand;
            btnRightMerge.OnClick = (Weldania.Controls.ImageView view) =>
            {
                if (OnSubtitleRightMerge != null)
                    OnSubtitleRightMerge(this.Subtitle);
            };
            this.Add(btnRightMerge);
        }
        public override void Update()
        {
            base.Update();
            // Delete sits top-right, right merge bottom-right and left merge bottom-left,
            // recomputed from the current size so they follow width changes made by a drag.
            btnDelete.X = Width - btnDelete.Width;
            btnDelete.Y = 0;
            btnRightMerge.X = Width - btnRightMerge.Width;
            btnRightMerge.Y = Height - btnRightMerge.Height;
            btnLeftMerge.X = 0;
            btnLeftMerge.Y = Height - btnLeftMerge.Height;
        }
        protected override void OnMouseMove(Weldania.Controls.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if(this.SoundBox != null && !this.SoundBox.MouseEditable)
                return;
            // These 10-pixel zones match GetMovingDirection, so the horizontal-move cursor appears
            // exactly where a press would start a resize.
            if (e.X < 10 || e.X > Width-10)
            {
                Cursor = Weldania.Controls.Cursors.MoveH;
            }else{
                Cursor = Weldania.Controls.Cursors.Normal;
            }
        }

        void btnDelete_Click(object sender, EventArgs e)
        {
            if (OnSubtitleDelete != null)
                OnSubtitleDelete(this.Subtitle);
        }
        protected override void OnMouseDown(Weldania.Controls.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A press that has just added this band on the waveform is the sound display's drag.
            if (e.Button != Weldania.Controls.MouseButtons.Left || (SoundBox != null && SoundBox.Dragging))
                return;
            _movingDirection = GetMovingDirection(e.X, e.Y);
            if (_movingDirection == Direction.None)
            {
                if (OnSubtitleClick != null)
                    OnSubtitleClick(Subtitle);
          
            }else{
                if(!this.SoundBox.MouseEditable)
                    return;
                // The sound box's screen origin plus the stage position gives the starting point
                // that later global move points are compared against.
                var screemPos = this.SoundBox.PointToScreen(new Point());
                _lastPos = new PointD(e.StageX+screemPos.X, e.StageY+screemPos.Y);
                _dragging = true;
                GlobalMouseHandler.SetOnMouseMoveCallback(OnGlobalMouseMove);
                GlobalMouseHandler.SetOnMouseUpCallback(OnGlobalMouseUp);
            }
            
        }
        /// <summary>
        /// x is in band coordinates and y is not used: with Width 100, x = 5 gives Left, x = 95
        /// gives Right and x = 50 gives None. If the band is narrower than 20 pixels, the left test
        /// wins where the zones overlap.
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
            // Clearing both callbacks first stops any further move from reaching this band once
            // the button is released.
            GlobalMouseHandler.ClearMouseMoveCallback();
            GlobalMouseHandler.ClearMouseUpCallback();

            _dragging = false;
            AccountSession.Instance.ActiveTime = Double.MinValue;
            this.Invalidate(true);
        }

        private void OnGlobalMouseMove(System.Drawing.Point cur)
        {
            if (!this.SoundBox.MouseEditable)
                return;
            if(!_dragging)
                return;
            // Only the horizontal change counts. _lastPos advances before any clamping, so each
            // event applies just the movement since the previous one.
            double dx = (cur.X - _lastPos.X);
            _lastPos = new Weldania.Image.PointD(cur.X,cur.Y);

            // Example: with PixelsPerSecond 100, a 25-pixel move gives dt = 0.25 s, and a
            // -50-pixel move gives -0.5 s.
            var dt = dx / SoundBox.PixelsPerSecond;
            var limit = SoundBox.FindLimit(Subtitle);
            // Clamps run in order: 0.2 s minimum length, then limit.Y as upper bound, then limit.X
            // as lower bound, so the lower bound wins on a conflict. Example with End 5.0 and
            // limit (1.0, 4.5): a start of 4.9 becomes 4.8, then 4.5.
            if (_movingDirection == Direction.Left)
            {
                var start = Subtitle.Start + dt;
                if (start > Subtitle.End - 0.2)
                    start = Subtitle.End - 0.2;
                if (start > limit.Y)
                    start = limit.Y;
                if (start < limit.X)
                    start = limit.X;
                Subtitle.Start = start;
                // The width follows the new duration, and X moves so the right edge stays put.
                // Example: X 200, Width 300, PixelsPerSecond 100, Start 2.0, End 5.0; a -50-pixel
                // move gives Start 1.5, width 350, right 500, X 150.
                var w = (this.Subtitle.End - this.Subtitle.Start) * SoundBox.PixelsPerSecond;
                var right = this.X + this.Width;
                // Math.Round rounds halves to even, so a width of 350.5 becomes 350.
                this.Width = (int)Math.Round(w);
                var left = right - this.Width;
                this.X = left;
                // While dragging, ActiveTime holds the dragged edge's time; OnGlobalMouseUp sets
                // it back to Double.MinValue.
                AccountSession.Instance.ActiveTime = Subtitle.Start;
                this.Invalidate(true);
            }else if (_movingDirection == Direction.Right)
            {
                // Mirror of the left edge. X is not touched, so the left edge stays fixed while
                // Width follows the new duration, and limit.Y, applied last, wins over limit.X.
                var end = Subtitle.End + dt;
                if (end < Subtitle.Start + 0.2)
                    end = Subtitle.Start + 0.2;
                if (end < limit.X)
                    end = limit.X;
                if (end > limit.Y)
                    end = limit.Y;
                Subtitle.End = end;
                this.Width = (int)Math.Round((this.Subtitle.End-this.Subtitle.Start) * SoundBox.PixelsPerSecond);
                AccountSession.Instance.ActiveTime = Subtitle.End;
                this.Invalidate(true);
            }
        }
        private void UCSubtitle_Load(object sender, EventArgs e)
        {
            if (Subtitle == null)
            {
                ;
            }
        }

        public override void Draw(System.Drawing.Graphics g)
        {
            base.Draw(g);
            // Labels the band with the subtitle's NumString in white 8-point text at its top-left
            // corner.
            g.DrawString(Subtitle.NumString.ToString(), new Font("微软雅黑", 8), new SolidBrush(Color.White), new System.Drawing.PointF(2, 0));
        }

        private void OnDeleteButtonClick(Weldania.Controls.ImageView view)
        {
            if (OnSubtitleDelete != null)
                OnSubtitleDelete(this.Subtitle);
        }
        private void OnLeftMergeButtonClick(Weldania.Controls.ImageView view)
        {
            if (OnSubtitleLeftMerge != null)
                OnSubtitleLeftMerge(this.Subtitle);
        }
        private void OnRightMergeButtonClick(Weldania.Controls.ImageView view)
        {
            if (OnSubtitleRightMerge != null)
                OnSubtitleRightMerge(this.Subtitle);
        }
    }
}
