/*
 * Shows one subtitle segment as a single row: a number label, start and end times painted onto a
 * generated background bitmap, one clickable button per eligible member, and a preview icon that
 * hands the segment to the OnPreview callback. The background image is rebuilt when BgColor
 * changes or, after Load, when the control is resized. The Load handler adds the member buttons
 * from the current Segment, so Segment should be assigned before the control loads. Clicking a
 * member button makes it the segment's active member and refreshes the selection on all buttons.
 */
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public partial class UCSegmentPreview : UserControl
    {
        public UCSegmentPreview()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cached colour of the current background bitmap; it starts as Color.Empty, so the first
        /// UpdateBg call always differs from BgColor and builds the image.
        /// </summary>
        Color _backColor;
        /// <summary>
        /// Set by the Load handler; until then, Resize events do not rebuild the background.
        /// </summary>
        private bool _loaded = false;                   //表示让该字幕编辑器UC已经加载完毕。可以开始布局或者重新布局工作了。

        private SegmentInfo _segment;                   //当前显示的段落。
        public bool Editable { get; set; }              //是否可编辑

        /// <summary>
        /// The member column starts at x = 200. The command column starts 60 pixels from the right
        /// edge, so with the default width of 834 it sits at x = 774.
        /// </summary>
        private int ColumnMemberX { get { return 200; } }
        private int ColumnCmdX { get { return Width - 60; } }

         
        /// <summary>
        /// Called with the current Segment when the preview icon is clicked; when null, the click
        /// does nothing.
        /// </summary>
        public System.Action<SegmentInfo> OnPreview { get; set; }
        internal SegmentSet Segments { get; set; }
        /// <summary>
        /// 当前显示的段落
        /// </summary>
        public SegmentInfo Segment
        {
            get
            {
                return _segment;
            }
            set
            {
                // Null is accepted; only a non-null segment gets its active account set
                // automatically. The number label is then refreshed either way.
                _segment = value;
                if (_segment !=null)
                    _segment.AutoSetActiveAcount();
                UpdateContent();
            }
        }

        /// <summary>
        /// Refreshes the number label; Clear detaches this handler from the segment.
        /// </summary>
        void Segment_OnChanged(SegmentInfo sender, EventArgs e)
        {
            UpdateContent();
        }

        Color PassColor = Color.FromArgb(209, 234, 255);
        Color WarnColor = Color.FromArgb(70, 165, 246);
        void UpdateBg()
        {
            // Compares ARGB values instead of Color equality, so a named colour and an unnamed
            // colour with the same components count as equal and cause no rebuild.
            if (_backColor.ToArgb() != BgColor.ToArgb())
            {
                _backColor = BgColor;
                UpdateBackgroudImage();
            }

        }

        private List<UCTextButton> _btnMembers = new List<UCTextButton>();
        public Color BgColor = Color.FromArgb(0xFF, 0xF1, 0xF1, 0xF1);



        private void UpdateBackgroudImage()
        {
            // A bitmap cannot have zero size, and the border drawing needs at least two pixels
            // each way, so tiny or collapsed sizes skip the rebuild.
            if (Width < 2 || Height < 2)
                return;

            var old = BackgroundImage;
            Bitmap bmp = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bmp);
            g.FillRectangle(new SolidBrush(_backColor), new Rectangle(0, 0, bmp.Width, bmp.Height));
            DrawLines(g);
            DrawTimeDisplay(g);
            // The new bitmap is assigned before the old one is disposed, so the control never
            // holds a disposed image.
            BackgroundImage = bmp;
            if (old != null)
                old.Dispose();
        }



        /// <summary>
        /// 绘制时间显示
        /// </summary>
        /// <param name="g"></param>
        private void DrawTimeDisplay(Graphics g)
        {
            if (Segment == null)
                return;
            using (Brush br = new SolidBrush(Color.FromArgb(30, 30, 30)))
            {
                Font font = new Font("Microsoft YaHei", 10);
                // The row is split into two halves. For a height of 65, Height/2 is 32, so the
                // start time is drawn at (65, 15) and the end time at (65, 37).
                var rcStart = new RectangleF(40, 0, 160, Height/2);
                var rcEnd = new RectangleF(rcStart.X, rcStart.Bottom, rcStart.Width, rcStart.Height);
                g.DrawString("起: " + CommonHelper.FormatTimeToMiniSeconds(Segment.Start), font, br, rcStart.X + 25, rcStart.Y+15);
                g.DrawString("止: " + CommonHelper.FormatTimeToMiniSeconds(Segment.End), font, br, rcEnd.X + 25, rcEnd.Y+5);
            }
        }


        /// <summary>
        /// Order matters here: buttons are added before LayoutButtons positions them, and _loaded
        /// is set first so later resizes rebuild the background.
        /// </summary>
        private void UCSegmentEditor_Load(object sender, EventArgs e)
        {
            btnPreview.Click += BtnPreview_Click;
            _loaded = true;
            // Member buttons are created only here, from whatever Segment holds at load time.
            if (Segment !=null && Segment.Members !=null)
            {
                foreach (var member in Segment.Members)
                {
                    Add(member);
                }
            }
            LayoutButtons();
            UpdateBg();
            ImeHelper.SetIme(this);
        }

        private void BtnPreview_Click(object sender, EventArgs e)
        {
            if(OnPreview !=null)
                OnPreview(Segment);
        }

        private UCTextButton CreateTextButton(string txt)
        {
            UCTextButton btn = new UCTextButton();
            btn.Width = 60;
            btn.Height = 20;
            btn.Text = txt;
            btn.ForeColor = Color.FromArgb(36, 63, 85);
            btn.BackColor = Color.Transparent;
            btn.Padding = new Padding(15, 0, 15, 0);
            btn.Cursor = Cursors.Hand;
            btn.OnControlClick = this.OnTextButtonClick;
            btn.UpdateWidth();
            return btn;
        }

        private void OnTextButtonClick(UCTextButton btn)
        {
            // The Tag is always set to a SegmentMemberData by Add, so the cast gives that member's
            // data.
            var data = btn.Tag as SegmentMemberData;
            Segment.ActiveMemberAccount = data.Account;
            UpdateButtons();
        }

        private void Add(SegmentMemberData data)
        {
            // Members with a status of zero or below get no button.
            if (data.Status <= 0)   //暂时不支持，无权限，或不在表中状态
                return;
            string email = data.Account;
            var btn = CreateTextButton(email);
            btn.Tag = data;
            // Members whose status is neither Rejected nor Finished keep the default text colour
            // set in CreateTextButton.
            btn.Selected = data.Account == Segment.ActiveMemberAccount;
            if (data.Status == (int)SegmentMemberStatus_Enum.Rejected)
                btn.ForeColor = Color.Red;
            else if (data.Status == (int)SegmentMemberStatus_Enum.Finished)
                btn.ForeColor = Color.Green;
            _btnMembers.Add(btn);
            Controls.Add(btn);
        }

        internal void UpdateDisplay()
        {
            if (_btnMembers == null)
                return;

            foreach (var btn in _btnMembers)
                UpdateDisplay(btn);
        }

        /// <summary>
        /// Only recolours Rejected and Finished members; any other status leaves the button's
        /// current colour unchanged.
        /// </summary>
        internal void UpdateDisplay(UCTextButton btn)
        {
            if (btn.Tag != null)
            {
                SegmentMemberData data = (SegmentMemberData)(btn.Tag);
                if (data.Status == (int)SegmentMemberStatus_Enum.Rejected)
                    btn.ForeColor = Color.Red;
                else if (data.Status == (int)SegmentMemberStatus_Enum.Finished)
                    btn.ForeColor = Color.Green;
            }
        }

        private void LayoutButtons()
        {
            // Buttons are placed left to right from x = 210, 10 pixels apart, and centred
            // vertically. For example, with widths 80 and 90 they land at x = 210 and x = 300; at
            // a height of 65 and a button height of 20, y is 22.
            int x = ColumnMemberX + 10;
            foreach (UCTextButton btn in _btnMembers)
            {
                btn.Location = new Point(x, (Height - btn.Height) / 2);
                x += btn.Width + 10;
            }
            if (!Editable)
            {
                // A read-only row moves the preview icon to 40 pixels from the right edge, keeping
                // its current height.
                btnPreview.Location = new Point(Width - 40, btnPreview.Location.Y);
            }
        }

        /// <summary>
        /// 更新选中效果
        /// </summary>
        public void UpdateButtons()
        {
            foreach (UCTextButton btn in _btnMembers)
            {
                // Exactly the buttons whose account matches the segment's active account are shown
                // as selected; all others are cleared.
                btn.Selected = ((SegmentMemberData)btn.Tag).Account == Segment.ActiveMemberAccount;
                btn.Invalidate();
            }
        }

        public void InitControls(int width, int height)
        {
            if (Segment == null)
                return;

            // Changing the size raises Resize, which rebuilds the background only if the control
            // has already loaded.
            this.Width = width;
            this.Height = height;

            SuspendLayout();

            UpdateContent();


            ResumeLayout(true);
        }

        public void UpdateContent()
        {
            if (lbNum != null && Segment != null)
                lbNum.Text = Segment.NumString;
        }

        private void DrawLines(Graphics g)
        {
            // Draws a grey border and grey column separators at x = 40, the member column and the
            // command column. Each has a white line one pixel inside or to the right, which gives
            // an embossed edge.
            Color color = Color.FromArgb(0xFF, 207, 207, 207);
            Color color2 = Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
            using (SolidBrush br = new SolidBrush(color))
            {
                using (SolidBrush br2 = new SolidBrush(color2))
                {
                    using (Pen pLine = new Pen(br))
                    {
                        using (Pen pLine2 = new Pen(br2))
                        {
                            g.DrawRectangle(pLine, new Rectangle(0, 0, Width - 1, Height - 1));
                            g.DrawLine(pLine2, 1, 1, Width - 2, 1);                             //上
                            g.DrawLine(pLine2, 1, Height, Width - 2, Height);                   //下

                            g.DrawLine(pLine, 40, 0, 40, Height);                               //序号
                            g.DrawLine(pLine, ColumnMemberX, 0, ColumnMemberX, Height);              //参与者
                            g.DrawLine(pLine, ColumnCmdX, 0, ColumnCmdX, Height);                         //操作
                            //左右
                            g.DrawLine(pLine2, 1, 1, 1, Height - 1);
                            g.DrawLine(pLine2, ColumnMemberX + 1, 1, ColumnMemberX + 1, Height - 1);
                            g.DrawLine(pLine2, ColumnCmdX + 1, 1, ColumnCmdX + 1, Height - 1);
                        }
                    }
                }
            }
        }

        public void UpdateLayout()
        {
            // UpdateBg rebuilds the image only when the colour changed, so the Resize handler
            // follows this with an unconditional rebuild for the new size.
            UpdateBg();
            Invalidate();
        }

        private void UCSubEditor_Resize(object sender, EventArgs e)
        {
            if (!_loaded)
                return;
            UpdateLayout();
            UpdateBackgroudImage();
        }

        /// <summary>
        /// Detaches the segment handler, then disposes the preview icon, the tooltip and finally
        /// the control itself; the instance must not be used afterwards.
        /// </summary>
        public void Clear()
        {
            if (_segment != null)
            {
                _segment.OnChanged -= new SegmentInfo.ChangedEventHandler(Segment_OnChanged);
            }

            if (btnPreview != null) btnPreview.Dispose();
            if (toolTip != null) toolTip.Dispose();

            Dispose();
        }
    }
}
