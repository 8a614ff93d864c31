/*
 * Renders one subtitle segment as a fixed-height row: a number column, start and end time editors,
 * a row of member account buttons, and on the right an invite button plus delete and preview
 * icons. Assigning Segment subscribes to its OnChanged event, so the times and number refresh
 * whenever the segment changes. Load builds the member buttons from Segment.Members. InitControls
 * needs a non-null Segment; it sizes the row and wires the time editors. The background, grid
 * lines included, is a bitmap that is rebuilt when the selection colour or the size changes, and
 * user actions reach the owner through the public delegate fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public partial class UCSegmentEditor : UserControl
    {
        /// <summary>
        /// Callbacks set by the owner. Each is null-checked before use, so any of them may be left
        /// unset. OnActive is raised when either time editor becomes active, which is wired in
        /// InitControls.
        /// </summary>
        public Action<SegmentInfo> OnFocus;
        public Action<SegmentInfo> OnActive;
        public Action<SegmentInfo> OnSegmentDelete;
        public Action<SegmentInfo> OnSegmentPreview;
        public Action<SegmentInfo> OnSegmentEdited;
        /// <summary>
        /// Raised for clicks on member buttons, not the invite button. The button colours are
        /// refreshed from the members' Status right after it returns.
        /// </summary>
        public TAction<UCSegmentEditor, SegmentInfo, UCTextButton> OnButtonClick;
        /// <summary>
        /// Optional check run before an invite is recorded; a false result aborts the invite with
        /// an error message.
        /// </summary>
        public PrepareInviteCallback OnPrepareInvite;
        /// <summary>
        /// Created in Load, so it is null before then; LayoutInviteButton checks for that.
        /// </summary>
        private UCTextButton _btnInvite;
        /// <summary>
        /// Set by Load; Resize events are ignored until then.
        /// </summary>
        private bool _loaded = false;
        private SegmentInfo _segment = null;
        private bool _selected = false;

        /// <summary>
        /// Colour the current background bitmap was painted with. It starts as the default Color
        /// (ARGB 0), which never equals the opaque BgColor or SelectedBgColor, so the first
        /// UpdateBg always paints.
        /// </summary>
        private Color _backColor;
        private Color PassColor = Color.FromArgb(209, 234, 255);
        private Color WarnColor = Color.FromArgb(70, 165, 246);
        /// <summary>
        /// One button per member, in Segment.Members order, with each button's Tag holding its
        /// SegmentMemberData.
        /// </summary>
        private List<UCTextButton> _btnMembers = new List<UCTextButton>();
        public int TextPadding = 10;
        /// <summary>
        /// Read by UpdateBg. A new value takes effect at the next UpdateBg call, which repaints
        /// only if it differs from the colour already painted.
        /// </summary>
        public Color SelectedBgColor = Color.FromArgb(255, 230, 230, 230);
        public Color BgColor = Color.FromArgb(255, 241, 241, 241);

        /// <summary>
        /// Decides whether the invite button is added, the delete icon shown and the time editors
        /// made editable. It is read in Load, LayoutButtons and InitControls, so it must be set
        /// before those run.
        /// </summary>
        public bool Editable
        {
            get;
            set;
        }

        /// <summary>
        /// Width left after the fixed columns: 40 for the number, 160 more, and 60 for the
        /// commands. An 834-pixel row gives 574.
        /// </summary>
        private int TextBoxWidth
        {
            get
            {
                return Width
                    - 40 - 160 - 60;
            }
        }

        /// <summary>
        /// Left edge of the member column, fixed at 200 px; it sets both the separator line and
        /// where the first member button goes.
        /// </summary>
        private int ColumnMemberX
        {
            get
            {
                return 200;
            }
        }

        /// <summary>
        /// Left edge of the command column, 60 px from the right edge: 774 for the 834-pixel
        /// designer width.
        /// </summary>
        private int ColumnCmdX
        {
            get
            {
                return Width - 60;
            }
        }

        /// <summary>
        /// Shared segment collection, handed to both time editors in Load, so it must be set before
        /// Load for them to receive it.
        /// </summary>
        internal SegmentSet Segments
        {
            get;
            set;
        }

        public SegmentInfo Segment
        {
            get
            {
                return _segment;
            }
            set
            {
                // Detaches from the previous segment so its later changes no longer repaint this
                // row.
                if (_segment != null)
                {
                    _segment.OnChanged -= Segment_OnChanged;
                }
                _segment = value;
                if (_segment != null)
                {
                    // Removing before adding keeps exactly one subscription even if the same
                    // segment is assigned twice.
                    _segment.OnChanged -= Segment_OnChanged;
                    _segment.OnChanged += Segment_OnChanged;
                }
                // Refreshes at once. For a null value UpdateContent does nothing, so the old times
                // stay shown.
                UpdateContent();
            }
        }

        private void Segment_OnChanged(SegmentInfo sender, EventArgs e)
        {
            UpdateContent();
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // An unchanged value returns early, which avoids a needless background repaint.
                if (_selected == value)
                    return;
                _selected = value;
                UpdateBg();
                lbStart.Selected = _selected;
                lbEnd.Selected = _selected;
            }
        }

        private void UpdateBg()
        {
            if (Selected)
            {
                // Compares ARGB values so the bitmap is rebuilt only when the colour really
                // changes.
                if (_backColor.ToArgb() != this.SelectedBgColor.ToArgb())
                {
                    this._backColor = this.SelectedBgColor;
                    UpdateBackgroudImage();
                }
            }
            else
            {
                if (_backColor.ToArgb() != this.BgColor.ToArgb())
                {
                    this._backColor = this.BgColor;
                    UpdateBackgroudImage();
                }
            }
        }

        private void UpdateBackgroudImage()
        {
            // The new bitmap is sized to the control, so a collapsed or tiny control keeps the old
            // background.
            if (this.Width < 2 || this.Height < 2)
                return;
            // The old image is disposed only after the new one is assigned, so the control never
            // holds a disposed image.
            System.Drawing.Image oldimage = this.BackgroundImage;
            Bitmap bmp = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppArgb);
            // Fills first, then draws the grid lines and time-editor boxes on top.
            Graphics g = Graphics.FromImage(bmp);
            g.FillRectangle(new SolidBrush(_backColor), new Rectangle(0, 0, bmp.Width, bmp.Height));
            DrawLines(g);
            this.BackgroundImage = bmp;
            if (oldimage != null)
                oldimage.Dispose();
        }

        public UCSegmentEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the invite button, then one button per existing member, positions them and
        /// paints the background. LayoutButtons needs the buttons to exist, and UpdateBg paints at
        /// the size the control has by then.
        /// </summary>
        private void UCSegmentEditor_Load(object sender, EventArgs e)
        {
            _loaded = true;
            _btnInvite = CreateTextButton("邀请");
            if (Editable)
                this.Controls.Add(_btnInvite);
            if (Segment != null && Segment.Members != null)
            {
                foreach (var mData in Segment.Members)
                {
                    Add(mData);
                }
            }
            LayoutButtons();
            UpdateBg();
            lbStart.Segments = Segments;
            lbEnd.Segments = Segments;
            ImeHelper.SetIme(this);
        }

        private UCTextButton CreateTextButton(string txt)
        {
            // Every button, invite or member, shares Btn_Click, which tells them apart by
            // comparing the sender with _btnInvite.
            var btn = new UCTextButton();
            btn.Click += Btn_Click;
            btn.Width = 60;
            btn.Height = 20;
            btn.Text = txt;
            btn.ForeColor = Color.FromArgb(36, 63, 85);

            btn.BackColor = Color.Transparent;
            btn.Padding = new Padding(5, 0, 5, 0);

            btn.Cursor = Cursors.Hand;

            // Called after Text and Padding are set so the width fits the label; the 60 set above
            // is only a starting value.
            btn.UpdateWidth();

            return btn;
        }

        private void Add(SegmentMemberData data)
        {
            var account = data.Account;
            var btn = CreateTextButton(account);
            // The Tag links the button back to its member, and Remove and the recolouring methods
            // match on it by reference.
            btn.Tag = data;
            // Status -1 shows red and status 1 green; any other value keeps the colour set by
            // CreateTextButton.
            if (data.Status == -1)
                btn.ForeColor = Color.Red;
            else if (data.Status == 1)
                btn.ForeColor = Color.Green;
            _btnMembers.Add(btn);
            this.Controls.Add(btn);
        }

        internal void UpdateDisplay()
        {
            if (_btnMembers == null)
                return;
            foreach (var btn in _btnMembers)
                UpdateDisplay(btn);
            LayoutInviteButton();
        }

        /// <summary>
        /// Unlike UpdateButtons, this leaves the colour unchanged for statuses other than -1 and 1,
        /// so a member whose status returns to 0 is not reset to black.
        /// </summary>
        internal void UpdateDisplay(UCTextButton btn)
        {
            if (btn.Tag != null)
            {
                var data = (SegmentMemberData)btn.Tag;
                if (data.Status == -1)
                    btn.ForeColor = Color.Red;
                else if (data.Status == 1)
                    btn.ForeColor = Color.Green;
            }
        }

        private void Btn_Click(object sender, EventArgs e)
        {
            if (sender == _btnInvite)
            {
                var frm = new FrmInviteTeamMember();
                frm.ShowDialog();
                if (frm.DialogResult == DialogResult.OK)
                {
                    var acc = frm.Account;
                    //检验是否有重复
                    SegmentMemberData tData = null;
                    // Looks for an existing entry with the same account; Segment and its Members
                    // list must be set.
                    foreach (var mData in Segment.Members)
                    {
                        if (mData.Account == acc)
                        {
                            tData = mData;
                            break;
                        }
                    }

                    // An existing entry with Status 0 or 1 blocks a repeat invite. An entry with a
                    // negative status such as -1 lets the invite through and is replaced below.
                    if (tData != null && tData.Status >= 0)
                    {
                        FrmMessageBox.Show( acc + " 已经在您的邀请列表里，无需再次邀请", false);
                        return;
                    }

                    // Accounts that TeamSession rejects stop here, before the optional callback
                    // runs.
                    if (!TeamSession.Instance.CheckAccount(acc))
                    {
                        FrmMessageBox.Show("用户不存在: " + acc, false);
                        return;
                    }

                    if (OnPrepareInvite != null)
                    {
                        if (!OnPrepareInvite(Segment, acc))
                        {
                            FrmMessageBox.Show("发送邀请请求失败", false);
                            return;
                        }
                    }

                    var newData = new SegmentMemberData()
                    {
                        Account = frm.Account,
                        Status = 0,
                    };
                    // Inviting your own account records the member as status 1 at once; anyone
                    // else starts at 0.
                    if (newData.Account == AccountSession.Instance.AccountId)
                        newData.Status = 1;
                    // Replaces the earlier negative-status entry, removing both its data and its
                    // button.
                    if (tData != null)
                    {
                        Remove(tData);
                    }
                    Segment.Members.Add(newData);
                    // The member list has changed, so the segment recomputes its active account
                    // before the new button is added and laid out.
                    Segment.ResetActiveAccount();
                    Add(newData);
                    LayoutButtons();
                }
            }
            else
            {
                // Any other UCTextButton is a member button.
                var btn = sender as UCTextButton;
                if (btn != null)
                {
                    if (OnButtonClick != null)
                    {
                        OnButtonClick(this, Segment, btn);
                        UpdateButtons();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the entry from Segment.Members and then the button whose Tag matches it. If no
        /// button matches, only the data is removed.
        /// </summary>
        public void Remove(SegmentMemberData mData)
        {
            Segment.Members.Remove(mData);
            UCTextButton ui = null;
            foreach (var btn in _btnMembers)
            {
                if (btn.Tag == mData)
                {
                    ui = btn;
                    break;
                }
            }
            if (ui != null)
            {
                this.Controls.Remove(ui);
                _btnMembers.Remove(ui);
            }
        }

        private void LayoutInviteButton()
        {
            if (_btnInvite != null)
            {
                // Right-aligned 2 px left of the command column and centred vertically: in an
                // 834x65 row, a 60x20 button sits at (712, 22).
                this._btnInvite.Location = new Point(
                  ColumnCmdX - _btnInvite.Width - 2,
                  (Height - _btnInvite.Height) / 2
                    );
            }
        }

        private void LayoutButtons()
        {
            LayoutInviteButton();
            // Member buttons run left to right from x=200 with a 10 px gap, so widths of 50 and 70
            // place them at 200 and 260.
            int x = this.ColumnMemberX;
            foreach (var btn in _btnMembers)
            {
                btn.Location = new Point(x, (Height - btn.Height) / 2);
                x += btn.Width + 10;
            }

            // Read-only rows hide the delete icon and move the preview icon into the freed space,
            // 40 px from the right.
            if (!Editable)
            {
                this.btnDelete.Visible = false;
                this.btnPreview.Location = new Point(Width - 40, this.btnPreview.Location.Y);
            }
        }

        /// <summary>
        /// Recolours every member button from its current Status; statuses other than -1 and 1 go
        /// back to black.
        /// </summary>
        public void UpdateButtons()
        {
            foreach (var btn in _btnMembers)
            {
                var mData = btn.Tag as SegmentMemberData;
                if (mData != null)
                {
                    Color color = Color.Black;
                    if (mData.Status == -1)
                        color = Color.Red;
                    else if (mData.Status == 1)
                        color = Color.Green;
                    btn.ForeColor = color;
                }
            }
        }

        /// <summary>
        /// Sizes the row and wires the time editors to the current Segment. It returns without
        /// resizing if Segment is null, so Segment must be assigned first.
        /// </summary>
        public void InitControls(int width, int height)
        {
            if (Segment == null)
                return;

            this.Width = width;
            this.Height = height;

            this.SuspendLayout();

            // Either time editor becoming active raises this row's OnActive with its segment.
            lbStart.OnActive = FireOnActive;
            lbEnd.OnActive = FireOnActive;
            lbStart.Segment = Segment;
            lbStart.IsStart = true;
            lbEnd.Segment = Segment;
            // Copies the current OnSegmentEdited delegate value, so assigning OnSegmentEdited
            // after this call does not reach the time editors.
            this.lbStart.OnEdited = this.lbEnd.OnEdited = this.OnSegmentEdited;

            lbStart.Invalidate();
            lbEnd.Invalidate();

            // Editable is passed down only here, so later changes do not reach the time editors
            // until InitControls runs again.
            this.lbStart.Editable = lbEnd.Editable = Editable;

            UpdateContent();

            this.ResumeLayout(true);
        }

        /// <summary>
        /// Does nothing when Segment is null.
        /// </summary>
        public void UpdateContent()
        {
            if (Segment == null) return;
            // Pushes Start and End into the time editors and NumString into the number label.
            if (lbStart != null)
                lbStart.Time = Segment.Start;
            if (lbEnd != null)
                lbEnd.Time = Segment.End;
            if (lbNum != null)
                lbNum.Text = Segment.NumString;
        }

        private void FireOnFocus()
        {
            if (OnFocus != null)
                OnFocus(Segment);
        }

        private void FireOnActive()
        {
            if (OnActive != null)
                OnActive(Segment);
        }

        private void DrawLines(Graphics g)
        {
            Color normalC = Color.FromArgb(207, 207, 207);
            Color lightC = Color.FromArgb(255, 255, 255);
            using (var normalBrush = new SolidBrush(normalC))
            {
                using (var lightBrush = new SolidBrush(lightC))
                {
                    using (var normalPen = new Pen(normalBrush))
                    {
                        using (var lightPen = new Pen(lightBrush))
                        {
                            g.DrawRectangle(normalPen,
                                new Rectangle(0, 0, Width - 1, Height - 1));

                            g.DrawLine(lightPen, 1, 1, Width - 2, 1);
                            g.DrawLine(lightPen, 1, Height, Width - 2, Height);

                            g.DrawLine(normalPen, 40, 0, 40, Height);
                            g.DrawLine(normalPen, ColumnMemberX, 0, ColumnMemberX, Height);
                            g.DrawLine(normalPen, ColumnCmdX, 0, ColumnCmdX, Height);

                            g.DrawLine(lightPen, 1, 1, 1, Height - 1);
                            g.DrawLine(lightPen, ColumnMemberX + 1, 1, ColumnMemberX + 1, Height - 1);
                            g.DrawLine(lightPen, ColumnCmdX + 1, 1, ColumnCmdX + 1, Height - 1);

                            // Frames each time editor in grey through UIHelper, at its position on
                            // the row.
                            UIHelper.DrawTimeEditorBox(g,lbStart, normalPen, 2);
                            UIHelper.DrawTimeEditorBox(g,lbEnd, normalPen, 2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies the selection colour and invalidates; the bitmap is rebuilt only if that
        /// colour differs from the one painted.
        /// </summary>
        public void UpdateLayout()
        {
            UpdateBg();
            Invalidate();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (OnSegmentDelete != null)
                OnSegmentDelete(Segment);
        }

        private void btnPrev_Click(object sender, EventArgs e)
        {
            if (OnSegmentPreview != null)
                OnSegmentPreview(Segment);
        }

        private void UCSubEditor_Resize(object sender, EventArgs e)
        {
            if (!_loaded)
                return;
            // UpdateLayout alone skips the rebuild when the colour is unchanged, so the bitmap is
            // rebuilt explicitly afterwards; otherwise it would keep the old size.
            UpdateLayout();
            UpdateBackgroudImage();
        }

        /// <summary>
        /// Detaches from the segment, clears both time editors and disposes the icons, the tooltip
        /// and the control itself, so the row cannot be used afterwards.
        /// </summary>
        public void Clear()
        {
            if (_segment != null)
            {
                _segment.OnChanged -= Segment_OnChanged;
            }
            lbStart.Clear();
            lbEnd.Clear();
            this.btnDelete.Dispose();
            this.btnPreview.Dispose();
            this.toolTip.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Returns true to let an invite proceed; false makes Btn_Click show an error and record
        /// nothing.
        /// </summary>
        public delegate bool PrepareInviteCallback(SegmentInfo seg, string account);
    }
}
