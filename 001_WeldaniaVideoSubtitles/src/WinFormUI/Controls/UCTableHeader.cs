/*
 * Builds the header strip that sits above a subtitle table. It is a panel whose background bitmap
 * is painted with column separators. On top of it sit labels, clear and timer buttons, two rate
 * controls, a language picker and a mode toggle, each placed by x-coordinate. Column edges come
 * from three public width fields and the panel width, and translate mode splits the leftover text
 * width in two. Each resize, and each change of IsTranslateMode, lays the children out again and
 * repaints the background. Clicks and language changes are passed on to the public Action
 * properties, which may be left null.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Web;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    public class UCTableHeader : System.Windows.Forms.Panel
    {
        /// <summary>
        /// The panel width minus the number, time and command columns, halved in translate mode.
        /// With width 1000 it is 1000-40-144-80 = 736, or 368 in translate mode; integer division
        /// drops an odd pixel.
        /// </summary>
        private int TextBoxWidth { get { return IsTranslateMode ? ((this.Width - NumColumnWidth - TimeColumnWidth - CmdColumnWidth) / 2) : (this.Width - NumColumnWidth - TimeColumnWidth - CmdColumnWidth); } }
        /// <summary>
        /// These public widths are read on every layout and repaint, so a change shows only at the
        /// next resize or mode change.
        /// </summary>
        public int NumColumnWidth = 40;
        public int TimeColumnWidth = 144;
        public int CmdColumnWidth = 80;
        /// <summary>
        /// Left edge of the first text column; with the default widths it is 40+144 = 184.
        /// </summary>
        private int ColumnText1X { get { return NumColumnWidth + TimeColumnWidth; } }
        /// <summary>
        /// With width 1000 in translate mode this is 184+368 = 552. Outside translate mode it is
        /// 184+736 = 920, the same as ColumnCmdX.
        /// </summary>
        private int ColumnText2X { get { return NumColumnWidth + TimeColumnWidth + TextBoxWidth; } }
        private int ColumnCmdX { get { return this.Width - CmdColumnWidth; } }

        /// <summary>
        /// Write-only; the value goes straight to the rate control of the raw-text column.
        /// </summary>
        public int RawRate {
            set { rtRaw.Rate = value; }
        }
        public int TranslateRate
        {
            set { rtTranslate.Rate = value; }
        }

        private Label lbRawTitle;
        private Label lbTransTitle;
        private UCLangs cmbLangTo;
        private Label lbTimeTitle;
        private Label lbToogleTitle;
        private Label lbOperation;
        private UCImageButton btnClearRaw, btnClearAll,btnClearTranslate ,btnTimer;
        private UCRate rtRaw, rtTranslate;
        private UCLangToogle toogle;
        private System.ComponentModel.IContainer components;


        public string RawTitle { set { lbRawTitle.Text = value; } }
        public string TransTitle { set { lbTransTitle.Text = value; } }
        /// <summary>
        /// LangTo Changed
        /// </summary>
        public Action<string> OnLangToChange { get; set; }
        public Action OnClearAll { get; set; }
        public Action OnClearRaw { get; set; }
        public Action OnClearTranslate { get; set; }
        public Action OnToogleClick { get; set; }
        public Action OnAdjustTime { get; set; }

        /// <summary>
        /// The state lives in the toggle control itself. The setter returns early on an unchanged
        /// value, which skips the relayout and repaint.
        /// </summary>
        public bool IsTranslateMode
        {
            get { return toogle.On; }
            set
            {
                if (toogle.On == value)
                {
                    return;
                }
                // The toggle is set first because LayoutControls and DrawLines both read
                // IsTranslateMode.
                toogle.On = value;
                LayoutControls();
                UpdateBackgroudImage();
            }
        }

        /// <summary>
        /// Plain fields pushed into the picker by Reload; LangTo is also overwritten whenever the
        /// picker changes.
        /// </summary>
        public string LangFrom;
        public string LangTo;

        public void Reload()
        {
            cmbLangTo.Lang = LangTo;
            cmbLangTo.Reload(LangFrom);
        }

        public UCTableHeader()
        {
            InitializeComponent();
            CreateChilds();
        }
        #region Create Layout
        /// <summary>
        /// 创建按钮
        /// </summary>
        /// <param name="image"></param>
        /// <param name="onClick"></param>
        /// <returns></returns>
        private UCImageButton CreateButton(Bitmap image, Weldania.Utils.TAction onClick = null)
        {
            UCImageButton btn = new UCImageButton();
            btn.Width = 15;
            btn.Height = 15;
            // Each button gets its own copy of the bitmap.
            if (image != null) btn.Image = image.Clone() as Bitmap;
            // Only y is fixed here; LayoutControls sets x later.
            btn.Location = new Point(0, 12);
            btn.OnClick = onClick;

            return btn;
        }

        private UCRate CreateRate()
        {
            // Width is overwritten by LayoutControls, which clamps it to 40 through 200.
            return new UCRate() { Width = 100, Height = 20, Location = new Point(0, 10) };
        }

        private UCLangToogle CreateToogle()
        {
            return new UCLangToogle()
            {
                Width = 36,
                Height = 18,
                Location = new Point(0, 10),
                OnToogleClick = () =>
                {
                    // Passes the toggle click on to the public handler only if one is set.
                    if (OnToogleClick != null) OnToogleClick();
                }
            };
        }

        private Label CreateLabel(int width = 20, string text = null)
        {
            return new Label()
            {
                Font = new Font("Microsoft YaHei", 9),
                Location = new Point(0, 10),
                ForeColor = Color.FromArgb(197, 227, 255),
                Width = width,
                Text = text
            };
        }

        /// <summary>
        /// create childs of header 
        /// </summary>
        private void CreateChilds()
        {
            lbRawTitle = CreateLabel(80, "原文（中文）");
            lbTimeTitle = CreateLabel(60, "时间节点");
            lbTransTitle = CreateLabel(36, "译文");
            lbToogleTitle = CreateLabel(60, "双语开关");
            lbOperation = CreateLabel(40, "操作");
            cmbLangTo = new UCLangs();
            cmbLangTo.Width = 100;
            cmbLangTo.Location = new Point(0, 3);
            cmbLangTo.OnChanged += cmbLangTo_OnChanged;
            // Every button forwards its click to the matching Action and does nothing while that
            // Action is null.
            btnClearAll = CreateButton(Properties.Resources.icon_clear, () =>
            {
                if (OnClearAll != null) OnClearAll();
            });
            btnClearRaw = CreateButton(Properties.Resources.icon_clear, () =>
            {
                if (OnClearRaw != null) OnClearRaw();
            });
            btnClearTranslate = CreateButton(Properties.Resources.icon_clear, () =>
            {
                if (OnClearTranslate != null) OnClearTranslate();
            });
            btnTimer = CreateButton(Properties.Resources.icon_timer, () =>
            {
                if (OnAdjustTime != null) OnAdjustTime();
            });
            rtRaw = CreateRate();
            rtTranslate = CreateRate();
            toogle = CreateToogle();
            Controls.Add(lbRawTitle);
            Controls.Add(lbTimeTitle);
            Controls.Add(lbTransTitle);
            Controls.Add(lbToogleTitle);
            Controls.Add(cmbLangTo);
            Controls.Add(lbOperation);
            Controls.Add(btnClearAll);
            Controls.Add(btnClearRaw);
            Controls.Add(btnClearTranslate);
            Controls.Add(btnTimer);
            Controls.Add(rtRaw);
            Controls.Add(rtTranslate);
            Controls.Add(toogle);
            // Paints the background once. The children keep x 0 until the first resize or mode
            // change runs LayoutControls.
            UpdateBackgroudImage();
        }

        private void cmbLangTo_OnChanged(UCLangs sender, EventArgs e)
        {
            // LangTo is stored before the callback, so the field already matches the value the
            // handler receives.
            LangTo = sender.Lang;
            if (OnLangToChange != null)
            {
                OnLangToChange(LangTo);
            }
        }

        private void LayoutControls()
        {
            // Only x positions and two widths are set here. Translate-only controls are hidden
            // outside translate mode but are still positioned.
            bool is_translate_mode = IsTranslateMode;
            rtTranslate.Visible = is_translate_mode;
            btnClearTranslate.Visible = is_translate_mode;
            cmbLangTo.Visible = is_translate_mode;
            lbTransTitle.Visible = is_translate_mode;
            ClassHelper.SetX(lbTimeTitle, NumColumnWidth+16);
            ClassHelper.SetX(lbRawTitle, ColumnText1X + 16);
            int textboxWidth = TextBoxWidth;
            // Placed left of the second text boundary, which outside translate mode is the command
            // column edge.
            ClassHelper.SetX(lbToogleTitle, ColumnText2X - 100);
            ClassHelper.SetX(lbTransTitle, ColumnText2X + 16);
            // Centres the label in the command column. With width 1000: 1000-80+40-20 = 940.
            ClassHelper.SetX(lbOperation, this.Width - CmdColumnWidth + CmdColumnWidth / 2 - lbOperation.Width / 2);
            ClassHelper.SetX(cmbLangTo, ColumnText2X + 54);
            //操作按钮
            ClassHelper.SetX(btnClearAll, ColumnText1X - 30);
            ClassHelper.SetX(btnClearRaw, ColumnText2X - 125);
            ClassHelper.SetX(btnClearTranslate, ColumnCmdX - 30);
            ClassHelper.SetX(btnTimer, ColumnText1X - 55);
            ClassHelper.SetX(rtRaw, ColumnText1X + 100);
            ClassHelper.SetX(rtTranslate, ColumnText2X + 170);
            // Widths are clamped to 40 through 200. With textboxWidth 368 the raw rate gets 108;
            // with 736 it gets 200; with 250 it gets 40.
            rtRaw.Width = Math.Max(40, Math.Min(200, textboxWidth - 260));
            rtTranslate.Width = Math.Max(40, Math.Min(200, textboxWidth - 240));


            ClassHelper.SetX(toogle, ColumnText2X - 40);

        }
        #endregion
        /// <summary>
        /// 大小变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UCTableHeader_SizeChanged(object sender, EventArgs e)
        {
            // Layout runs first, then the background is rebuilt, and Invalidate forces a redraw at
            // the new size.
            LayoutControls();
            UpdateBackgroudImage();
            this.Invalidate();
        }
        private void UpdateBackgroudImage()
        {
            // Skips tiny sizes; a zero-width or zero-height Bitmap would be rejected by its
            // constructor.
            if (this.Width < 2 || this.Height < 2) return;
            // The old image is kept so it can be disposed only after the new one is assigned, so
            // the panel never shows a disposed bitmap.
            var old = BackgroundImage;
            Bitmap bmp = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bmp);
            //背景
            g.FillRectangle(new SolidBrush(System.Drawing.Color.FromArgb(57, 80, 101)), new Rectangle(0, 0, bmp.Width, bmp.Height));
            DrawLines(g);
            BackgroundImage = bmp;
            if (old != null) old.Dispose();
        }
        /// <summary>
        /// 绘制列分隔
        /// </summary>
        /// <param name="g"></param>
        private void DrawLines(Graphics g)
        {
            Color color1 = Color.FromArgb(92, 121, 150);
            Color color2 = Color.FromArgb(88, 111, 131);
            Color color3 = Color.FromArgb(44, 60, 75);
            using (SolidBrush brush1 = new SolidBrush(color1))
            using (SolidBrush brush2 = new SolidBrush(color2))
            using (SolidBrush brush3 = new SolidBrush(color3))
            using (Pen penInner = new Pen(brush1))
            using (Pen penOuter1 = new Pen(brush2))
            using (Pen penOuter2 = new Pen(brush3))
            {
                // The dark top line, lighter second line and dark bottom line form the border. The
                // vertical separators are inset 5 pixels at top and bottom.
                g.DrawLine(penOuter2, 0, 0, this.Width, 0);
                g.DrawLine(penOuter1, 0, 1, this.Width, 1);
                g.DrawLine(penOuter2, 0, this.Height - 1, this.Width, this.Height - 1);
                g.DrawLine(penInner, NumColumnWidth, 5, NumColumnWidth, this.Height - 5);
                g.DrawLine(penInner, ColumnText1X, 5, ColumnText1X, this.Height - 5);
                // The second text boundary is drawn only in translate mode; otherwise it would
                // coincide with the command column line drawn next.
                if (IsTranslateMode)
                    g.DrawLine(penInner, ColumnText2X, 5, ColumnText2X, this.Height - 5);
                g.DrawLine(penInner, ColumnCmdX, 5, ColumnCmdX, this.Height - 5);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, not from a
            // finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.SizeChanged += new System.EventHandler(this.UCTableHeader_SizeChanged);
            this.ResumeLayout(false);
        }

    }
}
