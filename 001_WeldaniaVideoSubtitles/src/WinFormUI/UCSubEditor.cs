/*
 * A row editor for one SubtitleInfo, showing its number, start and end times, raw text and, in
 * translate mode, translated text, plus buttons to delete, preview and restyle it. Assigning
 * Subtitle subscribes to the subtitle's OnChanged, so later changes are pulled into the controls
 * by UpdateContent. InitControls must run after Subtitle is set; it wires the text-box and
 * time-editor handlers and lays out the columns. Text is written back to the subtitle on Enter, on
 * losing focus or through SaveText. The row's background, borders and column lines are painted
 * into a cached bitmap that is rebuilt when the selection, mode or size changes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using System.Drawing.Imaging;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public partial class UCSubEditor : UserControl
    {
        /// <summary>
        /// Callbacks the owning list assigns; each is raised with the current Subtitle and skipped
        /// when unset.
        /// </summary>
        public Action<SubtitleInfo> OnFocus;
        public Action<SubtitleInfo> OnActive;
        public Action<SubtitleInfo> OnSubtitleDelete;
        public Action<SubtitleInfo> OnSubtitlePreview;

        /// <summary>
        /// Set in the Load handler; until then Resize events are ignored, so no layout or bitmap
        /// work runs on the sizes set during construction.
        /// </summary>
        private bool _loaded = false;

        #region 状态参数
        /// <summary>
        /// Width of one text column: the width left after the fixed columns, halved in translate
        /// mode. For an 834-pixel row that is 834 - 40 - 144 - 80 = 570, so 285 per column.
        /// </summary>
        private int TextBoxWidth
        {
            get
            {
                return IsTranslateMode
                ? (this.Width - NumColumnWidth - TimeColumnWidth - CmdColumnWidth) / 2
                : this.Width - NumColumnWidth - TimeColumnWidth - CmdColumnWidth;
            }
        }

        private int ColumnText1X
        {
            get
            {
                return NumColumnWidth + TimeColumnWidth;
            }
        }

        /// <summary>
        /// Left edge of the translated column; with the 834-pixel example, 184 + 285 = 469.
        /// </summary>
        private int ColumnText2X
        {
            get
            {
                return NumColumnWidth + TimeColumnWidth + TextBoxWidth;
            }
        }

        private int ColumnCmdX
        {
            get
            {
                return this.Width - CmdColumnWidth;
            }
        }
        #endregion

        #region 数据参数
        private SubtitleInfo _subtitle;
        public SubtitleInfo Subtitle
        {
            get { return _subtitle; }
            set
            {
                if (_subtitle != null)
                {
                    _subtitle.OnChanged -= Subtitle_OnChanged;
                }
                _subtitle = value;
                if (_subtitle != null)
                {
                    // Removing the handler before adding it keeps one subscription when the same
                    // subtitle instance is assigned twice.
                    _subtitle.OnChanged -= Subtitle_OnChanged;
                    _subtitle.OnChanged += Subtitle_OnChanged;
                }
                UpdateContent();
            }
        }

        private void Subtitle_OnChanged(SubtitleInfo sender, EventArgs e)
        {
            UpdateContent();
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                // Unchanged values return early, so the background bitmap is not rebuilt
                // needlessly.
                if (_selected == value) return;
                _selected = value;
                UpdateBg();
                lbStart.Selected = _selected;
                lbEnd.Selected = _selected;
            }
        }

        Color PassColor = Color.FromArgb(209, 234, 255);
        Color WarnColor = Color.FromArgb(70, 165, 246);
        #endregion

        #region 视觉参数
        public int TextPadding = 10;
        public int NumColumnWidth = 40;
        public int TimeColumnWidth = 144;
        public int CmdColumnWidth = 80;

        /// <summary>
        /// Defaults to true, so a new row starts with two text columns.
        /// </summary>
        bool _isTranslateMode = true;

        public bool IsTranslateMode
        {
            get { return _isTranslateMode; }
            set
            {
                if (_isTranslateMode == value) return;
                _isTranslateMode = value;
                // Both the column positions and the painted separator lines depend on the mode, so
                // both are redone.
                LayoutControls();
                UpdateBackgroudImage();
            }
        }

        public Color SelectedBgColor = Color.FromArgb(255, 230, 230, 230);
        public Color BgColor = Color.FromArgb(255, 241, 241, 241);

        /// <summary>
        /// Starts as an empty Color whose ARGB is 0, which never equals either opaque background,
        /// so the first UpdateBg always builds the background bitmap.
        /// </summary>
        Color _backColor;

        void UpdateBg()
        {
            //行背景
            if (Selected)
            {
                // Colours are compared by ToArgb because Color equality also compares named-colour
                // state; each property is assigned only when the value really differs.
                if (this.tbRaw.BackColor.ToArgb() != SelectedBgColor.ToArgb())
                    this.tbRaw.BackColor = SelectedBgColor;
                if (this.tbTranslated.BackColor.ToArgb() != SelectedBgColor.ToArgb())
                    this.tbTranslated.BackColor = SelectedBgColor;
                if (_backColor.ToArgb() != SelectedBgColor.ToArgb())
                {
                    _backColor = SelectedBgColor;
                    UpdateBackgroudImage();
                }
            }
            else
            {
                if (this.tbRaw.BackColor.ToArgb() != BgColor.ToArgb())
                    this.tbRaw.BackColor = BgColor;
                if (this.tbTranslated.BackColor.ToArgb() != BgColor.ToArgb())
                    this.tbTranslated.BackColor = BgColor;
                if (_backColor.ToArgb() != BgColor.ToArgb())
                {
                    _backColor = BgColor;
                    UpdateBackgroudImage();
                }
            }
        }

        void UpdateBackgroudImage()
        {
            // A bitmap needs a positive size, and the border drawing subtracts up to 2 pixels, so
            // tiny sizes are skipped.
            if (this.Width < 2 || this.Height < 2)
                return;
            System.Drawing.Image old = this.BackgroundImage;
            Bitmap bitmap = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bitmap);
            g.FillRectangle(new SolidBrush(_backColor), new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            DrawLines(g);
            // The new bitmap is assigned before the old one is disposed, so the control never
            // holds a disposed image.
            this.BackgroundImage = bitmap;
            if (old != null)
                old.Dispose();
        }

        #endregion

        public UCSubEditor()
        {
            InitializeComponent();
        }

        private void UCSubEditor_Load(object sender, EventArgs e)
        {
            _loaded = true;
            UpdateBg();
            ImeHelper.SetIme(this);
        }

        /// <summary>
        /// Does nothing while Subtitle is null, so Subtitle has to be assigned first; width and
        /// height are set before LayoutControls, which computes every position from them.
        /// </summary>
        public void InitControls(int width, int height)
        {
            if (Subtitle == null) return;

            this.Width = width;
            this.Height = height;
            this.SuspendLayout();

            tbRaw.KeyPress += tbRaw_KeyPress;
            tbTranslated.KeyPress += tbTranslated_KeyPress;
            tbRaw.LostFocus += tbRaw_LostFocus;
            tbTranslated.LostFocus += tbTranslated_LostFocus;
            lbStart.OnActive = FireOnActive;
            lbEnd.OnActive = FireOnActive;

            // Both time editors share this row's subtitle; only lbStart is flagged IsStart.
            lbStart.Subtitle = Subtitle;
            lbStart.IsStart = true;
            lbEnd.Subtitle = Subtitle;

            lbStart.Invalidate();
            lbEnd.Invalidate();

            LayoutControls();
            UpdateContent();
            this.ResumeLayout(true);
        }

        void tbTranslated_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter is swallowed so the multiline box gets no line break; the trimmed text is
            // committed and focus moves to the start-time editor.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                Subtitle.TextTranslated = tbTranslated.Text.Trim();
                lbStart.Focus();
            }
        }

        void tbRaw_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                Subtitle.TextRaw = tbRaw.Text.Trim();
                lbStart.Focus();
            }
        }

        /// <summary>
        /// Committing on focus loss stores edits even when the user clicks elsewhere instead of
        /// pressing Enter.
        /// </summary>
        void tbTranslated_LostFocus(object sender, EventArgs e)
        {
            if (Subtitle == null) return;
            Subtitle.TextTranslated = tbTranslated.Text.Trim();
        }

        void tbRaw_LostFocus(object sender, EventArgs e)
        {
            if (Subtitle == null) return;
            Subtitle.TextRaw = tbRaw.Text.Trim();
        }

        /// <summary>
        /// Lets the owner commit both text boxes at once, trimmed in the same way as the key and
        /// focus handlers.
        /// </summary>
        internal void SaveText()
        {
            if (Subtitle == null) return;
            Subtitle.TextRaw = tbRaw.Text.Trim();
            Subtitle.TextTranslated = tbTranslated.Text.Trim();
        }

        /// <summary>
        /// Does nothing when Subtitle is null.
        /// </summary>
        public void UpdateContent()
        {
            if (Subtitle == null) return;
            // Each control is checked for null, since the Subtitle setter calls this method and
            // may run outside the normal life of the designer-created controls.
            if (tbRaw != null)
                tbRaw.Text = Subtitle.TextRaw;
            if (tbTranslated != null)
                tbTranslated.Text = Subtitle.TextTranslated;
            if (lbStart != null)
                lbStart.Time = Subtitle.Start;
            if (lbEnd != null)
                lbEnd.Time = Subtitle.End;
            if (lbNum != null)
                lbNum.Text = Subtitle.NumString;
        }

        private void SetToolTip(UCMaskBox box)
        {
            toolTip.SetToolTip(box, box.Active ? "取消标记本条字幕" : "标记本条字幕");
        }

        void FireOnFocus()
        {
            if (OnFocus != null)
                OnFocus(Subtitle);
        }

        void FireOnActive()
        {
            if (OnActive != null)
                OnActive(Subtitle);
        }

        private void tbRaw_Click(object sender, EventArgs e)
        {
            FireOnFocus();
        }

        private void tbTranslated_Click(object sender, EventArgs e)
        {
            FireOnFocus();
        }

        /// <summary>
        /// Paints the row frame: a grey outer rectangle, grey separators at each column edge and a
        /// white line one pixel inside each, giving an inset look. The translated-column separator
        /// is drawn only in translate mode. It is called only from UpdateBackgroudImage, so the
        /// lines become part of the cached background.
        /// </summary>
        void DrawLines(Graphics g)
        {
            var c1 = Color.FromArgb(207, 207, 207);
            var c2 = Color.FromArgb(255, 255, 255);
            using (SolidBrush brush1 = new SolidBrush(c1))
            {
                using (SolidBrush brush2 = new SolidBrush(c2))
                {
                    using (Pen pen1 = new Pen(brush1))
                    {
                        using (Pen pen2 = new Pen(brush2))
                        {
                            var isTran = IsTranslateMode;
                            g.DrawRectangle(pen1, new Rectangle(0, 0, this.Width - 1, this.Height - 1));

                            g.DrawLine(pen2, 1, 1, this.Width - 2, 1);
                            // This white line is drawn at y = Height, which is one pixel below the
                            // bitmap.
                            g.DrawLine(pen2, 1, this.Height, this.Width - 2, this.Height);

                            g.DrawLine(pen1, NumColumnWidth, 0, NumColumnWidth, this.Height);
                            g.DrawLine(pen1, ColumnText1X, 0, ColumnText1X, this.Height);
                            if (isTran)
                                g.DrawLine(pen1, ColumnText2X, 0, ColumnText2X, this.Height);
                            g.DrawLine(pen1, ColumnCmdX, 0, ColumnCmdX, this.Height);

                            g.DrawLine(pen2, 1, 1, 1, this.Height - 1);
                            g.DrawLine(pen2, ColumnText1X + 1, 1, ColumnText1X + 1, this.Height - 1);
                            if (isTran)
                                g.DrawLine(pen2, ColumnText2X + 1, 1, ColumnText2X + 1, this.Height - 1);
                            g.DrawLine(pen2, ColumnCmdX + 1, 1, ColumnCmdX + 1, this.Height - 1);

                            UIHelper.DrawTimeEditorBox(g, lbStart, pen1, 2);
                            UIHelper.DrawTimeEditorBox(g, lbEnd, pen1, 2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the text boxes inside their columns with TextPadding on every side. With an
        /// 834x65 row in translate mode, tbRaw sits at (194, 10) and is 285 - 20 = 265 wide and 65
        /// - 20 = 45 high; tbTranslated starts 285 pixels further right.
        /// </summary>
        void LayoutControls()
        {
            tbRaw.Location = new Point(
                    NumColumnWidth + TimeColumnWidth + TextPadding
                    , TextPadding);
            tbRaw.Width = (-TextPadding * 2) + TextBoxWidth;
            tbRaw.Height = this.Height - TextPadding * 2;

            tbTranslated.Visible = _isTranslateMode;
            tbTranslated.Location = new Point(
                NumColumnWidth + TimeColumnWidth + TextPadding + TextBoxWidth
                , TextPadding);
            tbTranslated.Width = (-TextPadding * 2) + TextBoxWidth;
            tbTranslated.Height = this.Height - 2 * TextPadding;

            // The edit hint sits 85 pixels left of the end of the raw column and 20 pixels above
            // the bottom; with the example, (384, 45), and the translated hint is one column width
            // further right at x = 669.
            lbRawTip.Location = new Point(ColumnText2X - 85, this.Height - 20);
            lbTransTip.Visible = _isTranslateMode;
            lbTransTip.Location = new Point(lbRawTip.Location.X + TextBoxWidth, lbRawTip.Location.Y);


        }

        /// <summary>
        /// Recomputes the background colour and control positions for the current size and mode,
        /// then requests a repaint.
        /// </summary>
        public void UpdateLayout()
        {
            UpdateBg();

            LayoutControls();

            Invalidate();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (OnSubtitleDelete != null)
                OnSubtitleDelete(Subtitle);
        }

        private void btnPrev_Click(object sender, EventArgs e)
        {
            if (OnSubtitlePreview != null)
                OnSubtitlePreview(Subtitle);
        }

        private void UCSubEditor_Resize(object sender, EventArgs e)
        {
            if (!_loaded) return;
            // UpdateLayout rebuilds the bitmap only when the background colour changes, so the
            // call after it redraws the background at the new size.
            UpdateLayout();
            UpdateBackgroudImage();
        }

        /// <summary>
        /// Tears the row down: the subtitle handler is removed first so later subtitle changes do
        /// not reach this row, then the time editors are cleared and child controls and the row
        /// itself are disposed.
        /// </summary>
        public void Clear()
        {
            if (_subtitle != null)
            {
                _subtitle.OnChanged -= Subtitle_OnChanged;
            }
            lbStart.Clear();
            lbEnd.Clear();
            btnDelete.Dispose();
            btnPreview.Dispose();
            tbRaw.Dispose();
            tbTranslated.Dispose();
            toolTip.Dispose();
            this.Dispose();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();        //设置文件类型
            saveFileDialog.DefaultExt = "pcm";
            saveFileDialog.CheckFileExists = true;
            saveFileDialog.FileName = "音频片段";
            saveFileDialog.Filter = "PCM文件 (*.pcm)|*.pcm";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {

            }
        }

        /// <summary>
        /// Opens the style dialog for this subtitle. A subtitle with no style of its own and no
        /// text returns after a message. Otherwise the style falls back from the subtitle's own, to
        /// the current video's in AccountSession, to SubtitleStyle.DefaultStyle.
        /// </summary>
        private void btnEditStyle_Click(object sender, EventArgs e)
        {
            var style = Subtitle.SubStyle;
            var text = Subtitle.GetText("11");
            if (text != null)
                text = text.Trim();
            if (style == null
                && string.IsNullOrEmpty(text))
            {
                FrmMessageBox.Show("该片段中并没有字幕信息，请您先编辑字幕信息", false);
                return;
            }

            if (style == null)
            {
                style = AccountSession.Instance.Video.SubStyle;
                if (style == null)
                    style = SubtitleStyle.DefaultStyle;
            }
            FrmEditSubStyle dlg = new FrmEditSubStyle();
            dlg.CheckMargin = true;
            // The dialog gets style.Clone(), and the subtitle's style is replaced only when the
            // dialog returns OK.
            dlg.SubStyle = style.Clone();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Subtitle.SubStyle = dlg.SubStyle;
            }
        }
    }
}
