/*
 * Lays out a table header for subtitle rows: number, time, original text, an optional translation
 * column, and a command column. Captions, clear and timer buttons, rate widgets, a language picker
 * and a bilingual toggle are all child controls. LayoutControls sets their X positions, and the
 * bitmap background holds only the borders and separators. Both are redone on SizeChanged and when
 * IsTranslateMode changes. The owner reacts through the TAction callback properties; each click is
 * forwarded only if its callback is set.
 */
using Weldania.Utils;
using Weldania.Utils.WinForm;
using Weldania.Video.Subtitles.WinFormUI.Language;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    public partial class UCSubTableHeader : Panel
    {
        /// <summary>
        /// Column widths in pixels used by every X computation. Changing them takes effect at the
        /// next layout or resize.
        /// </summary>
        public int NumColumnWidth = 40;
        public int TimeColumnWidth = 144;
        public int CmdColumnWidth = 80;

        Label
            lbRawTitle,
            lbTransTitle,
            lbTimeTitle,
            lbToogleTitle,

            lbOperation;

        UCLangs cmbLangTo;
        UCImageButton
            btnClearRaw,
            btnClearAll,
            btnClearTranslate,
            btnTimer;
        UCRate rtRaw;
        UCRate rtTranslate;
        UCLangToogle toogle;

        /// <summary>
        /// Half of the width left after the three fixed columns; Width 1000 gives (1000 - 40 - 144
        /// - 80) / 2 = 368.
        /// </summary>
        private int HalfContentWidth
        {
            get { return (this.Width - NumColumnWidth - TimeColumnWidth - CmdColumnWidth) / 2; }
        }

        private int TextBoxWidth
        {
            // In translate mode the original text gets half the content width; otherwise it gets
            // all of it (736 at Width 1000).
            get { return IsTranslateMode ? HalfContentWidth : (this.Width - NumColumnWidth - TimeColumnWidth - CmdColumnWidth); }
        }
        /// <summary>
        /// X of the middle of the content area; Width 1000 gives 40 + 144 + 368 = 552.
        /// </summary>
        private int ColumnHalfX
        {
            get { return NumColumnWidth + TimeColumnWidth + HalfContentWidth; }
        }
        private int ColumnText1X
        {
            get { return NumColumnWidth + TimeColumnWidth; }
        }
        /// <summary>
        /// Outside translate mode this equals ColumnCmdX (920 at Width 1000), so the translation
        /// column has zero width.
        /// </summary>
        private int ColumnText2X
        {
            get { return NumColumnWidth + TimeColumnWidth + TextBoxWidth; }
        }
        private int ColumnCmdX
        {
            get { return this.Width - CmdColumnWidth; }
        }
        /// <summary>
        /// Write-only and passed straight to the rate widget; there is no getter.
        /// </summary>
        public int RawRate
        {
            set
            {
                rtRaw.Rate = value;
            }
        }
        public int TranslateRate
        {
            set
            {
                rtTranslate.Rate = value;
            }
        }
        public string RawTitle { set { lbRawTitle.Text = value; } }
        public string TransTitle { set { lbTransTitle.Text = value; } }

        /// <summary>
        /// Owner callbacks. Each is invoked only when non-null, so leaving one unset makes its
        /// control do nothing.
        /// </summary>
        public TAction<string> OnLangToChange { get; set; }
        public TAction OnClearAll { get; set; }
        public TAction OnClearRaw { get; set; }
        public TAction OnClearTranslate { get; set; }
        public TAction OnToogleClick { get; set; }
        public TAction OnAdjustTime { get; set; }

        /// <summary>
        /// Backed by the toggle's On state. Assigning the current value returns early; a real
        /// change re-lays out the controls and redraws the separators, because the column split
        /// depends on the mode.
        /// </summary>
        public bool IsTranslateMode
        {
            get { return toogle.On; }
            set
            {
                if (toogle.On == value)
                    return;
                toogle.On = value;
                LayoutControls();
                UpdateBackgroudImage();
            }
        }
        public string LangFrom;
        public string LangTo;
        /// <summary>
        /// Uses the current LangFrom and LangTo fields, which are plain fields with no change
        /// notification, so set them before calling.
        /// </summary>
        public void Reload()
        {
            cmbLangTo.Lang = LangTo;
            cmbLangTo.Reload(LangFrom);
        }
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public UCSubTableHeader()
        {
            InitializeComponent();
            CreateChilds();
        }

        /// <summary>
        /// Every button is 15×15 at y 12 and starts at x 0; LayoutControls gives it its real X. The
        /// image is cloned so the button holds its own Bitmap.
        /// </summary>
        private UCImageButton CreateButton(Bitmap image,TAction onClick = null)
        {
            UCImageButton bt = new UCImageButton();
            bt.Width = 15;
            bt.Height = 15;
            if (image != null)
            {
                bt.Image = image.Clone() as Bitmap;
            }
            bt.Location = new Point(0, 12);
            bt.OnClick = onClick;
            return bt;
        }
        private UCRate CreateRate()
        {
            UCRate rate = new UCRate();
            rate.Width = 100;
            rate.Height = 20;
            rate.Location = new Point(0, 10);
            return rate;
        }
        private UCLangToogle CreateToogle()
        {
            UCLangToogle toogle = new UCLangToogle();
            toogle.Width = 36;
            toogle.Height = 18;
            toogle.Location = new Point(0, 10);
            // Only forwards the click; it does not change IsTranslateMode itself.
            toogle.OnToogleClick = () =>
            {
                if (OnToogleClick != null)
                    OnToogleClick();
            };
            return toogle;
        }
        /// <summary>
        /// All labels share y 10, the same font and a light blue text colour; their X comes from
        /// LayoutControls.
        /// </summary>
        private Label CreateLabel(int width = 20, string text = null)
        {

            Label lb = new Label();
            lb.Font = new Font("Microsoft YaHei", 9);
            lb.Location = new Point(0, 10);
            lb.ForeColor = Color.FromArgb(197, 227, 255);
            lb.Width = width;
            lb.Text = text;
            return lb;
        }
        /// <summary>
        /// Children are created at x 0. LayoutControls is not called here, so they are positioned
        /// at the first SizeChanged or the first change of IsTranslateMode.
        /// </summary>
        private void CreateChilds()
        {
            lbRawTitle = CreateLabel(130, SR.OriginalTextSR);

            lbTimeTitle = CreateLabel(80, SR.TimeSR);

            lbTransTitle = CreateLabel(80, SR.TranslationSR);
            lbToogleTitle = CreateLabel(95, SR.BilingualSwitchSR);
            lbOperation = CreateLabel(80, SR.OperationSR);

            cmbLangTo = new UCLangs();
            cmbLangTo.Width = 100;
            // Placed higher (y 3) than the labels, to line up its taller box.
            cmbLangTo.Location = new Point(0, 3);
            cmbLangTo.OnChanged += cmbLangTo_OnChanged;

            btnClearAll = CreateButton(Resources.icon_clear, () =>
            {
                if (OnClearAll != null)
                    OnClearAll();
            });
            btnClearRaw = CreateButton(Resources.icon_clear, () =>
            {
                if (OnClearRaw != null)
                    OnClearRaw();
            });

            btnClearTranslate = CreateButton(Resources.icon_clear, () =>
            {
                if (OnClearTranslate != null)
                    OnClearTranslate();
            });
            btnTimer = CreateButton(Resources.icon_timer, () =>
            {
                if (OnAdjustTime != null)
                    OnAdjustTime();
            });

            rtRaw = CreateRate();
            // Temporary width; LayoutControls replaces it with a clamped value.
            rtRaw.Width = 20;

            rtTranslate = CreateRate();

            toogle = CreateToogle();

            this.Controls.Add(lbRawTitle);
            this.Controls.Add(lbTimeTitle);
            this.Controls.Add(lbTransTitle);
            this.Controls.Add(lbToogleTitle);
            this.Controls.Add(cmbLangTo);
            this.Controls.Add(lbOperation);
            this.Controls.Add(btnClearAll);
            this.Controls.Add(btnClearRaw);
            this.Controls.Add(btnClearTranslate);
            this.Controls.Add(btnTimer);
            this.Controls.Add(rtRaw);
            this.Controls.Add(rtTranslate);
            this.Controls.Add(toogle);

            // Draws the separators now; no child positions are needed for that.
            UpdateBackgroudImage();
        }

        private void cmbLangTo_OnChanged(UCLangs sender, EventArgs e)
        {
            // LangTo is stored before the callback runs, so the callback and a later Reload see
            // the new choice.
            LangTo = sender.Lang;
            if (OnLangToChange != null)
                OnLangToChange(LangTo);
        }

        /// <summary>
        /// Sets visibility and X for every child from the column edges. At Width 1000 in translate
        /// mode: Text1X 184, HalfX 552, Text2X 552, CmdX 920.
        /// </summary>
        private void LayoutControls()
        {
            bool b = IsTranslateMode;
            // Controls for the translation column show only in translate mode.
            rtTranslate.Visible = b;
            btnClearTranslate.Visible = b;
            cmbLangTo.Visible = b;
            lbTransTitle.Visible = b;

            lbTimeTitle.SetX(NumColumnWidth + 2);

            lbRawTitle.SetX(ColumnText1X + 2);

            int halfWidth = HalfContentWidth;

            // Toggle caption starts 150 px left of the middle line and, being 95 px wide, ends 55
            // px before it. The toggle sits at HalfX - 40.
            lbToogleTitle.SetX(ColumnHalfX - 150);
            lbTransTitle.SetX(ColumnText2X + 2);


            // Centers the 80 px label in the command column: CmdX + 40 - 40 + 2, which is 922 at
            // Width 1000.
            lbOperation.SetX(this.Width - CmdColumnWidth + CmdColumnWidth / 2 - lbOperation.Width / 2 + 2);

            cmbLangTo.SetX(ColumnText2X + 85);

            // Clear-all and timer buttons sit inside the time column, left of the text separator:
            // 154 and 129 at Width 1000.
            btnClearAll.SetX(ColumnText1X - 30);
            btnClearRaw.SetX(ColumnHalfX - 150 - 20);
            btnClearTranslate.SetX(ColumnCmdX - 30);

            btnTimer.SetX(ColumnText1X - 55);

            rtRaw.SetX(ColumnText1X + 132);
            rtTranslate.SetX(ColumnText2X + 200);

            // Clamped to 40..200 and based on half the content width even outside translate mode.
            // A half of 368 gives 368 - 305 = 63; a half of 600 gives 200.
            rtRaw.Width = Math.Max(40, Math.Min(200, halfWidth - 280-25));
            // A half of 368 gives 128.
            rtTranslate.Width = Math.Max(40, Math.Min(200, halfWidth - 240));

            toogle.SetX(ColumnHalfX - 40);
        }
        private void UCTableHeader_SizeChanged(object sender, EventArgs e)
        {
            // Layout runs before the redraw, and both read the same column edges.
            LayoutControls();

            UpdateBackgroudImage();
            Invalidate();
        }

        /// <summary>
        /// Only the fill and lines go into the bitmap; all text comes from child labels. Sizes
        /// under 2 px keep the old image.
        /// </summary>
        private void UpdateBackgroudImage()
        {
            if (Width < 2 || Height < 2)
                return;

            // Disposed after the new bitmap is assigned, so the control never shows a disposed
            // image.
            System.Drawing.Image old = BackgroundImage;
            Bitmap bmp = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);


            Graphics g = Graphics.FromImage(bmp);
            g.FillRectangle(new SolidBrush(Color.FromArgb(57, 80, 101)), new Rectangle(0, 0, bmp.Width, bmp.Height));
            DrawLines(g);


            BackgroundImage = bmp;

            if (old != null)
                old.Dispose();
        }

        /// <summary>
        /// Draws dark top and bottom edges, a lighter second row, and separators inset 5 px at x
        /// 40, ColumnText1X, ColumnCmdX, plus ColumnText2X in translate mode.
        /// </summary>
        private void DrawLines(Graphics g)
        {
            var clrLight = Color.FromArgb(92, 121, 150);
            var clrHills = Color.FromArgb(88, 111, 131);
            var clrShadow = Color.FromArgb(44, 60, 75);

            using (var brush1 = new SolidBrush(clrLight))
            {
                using (var brush2 = new SolidBrush(clrHills))
                {
                    using (var brush3 = new SolidBrush(clrShadow))
                    {
                        using (var lightLine = new Pen(brush1))
                        {
                            using (var hillsLine = new Pen(brush2))
                            {
                                using (var shadowLine = new Pen(brush3))
                                {

                                    g.DrawLine(shadowLine, 0, 0, this.Width, 0);
                                    g.DrawLine(hillsLine, 0, 1, this.Width, 1);
                                    g.DrawLine(shadowLine, 0, this.Height - 1, this.Width, this.Height - 1);

                                    g.DrawLine(lightLine, NumColumnWidth, 5, NumColumnWidth, this.Height - 5);

                                    g.DrawLine(lightLine, ColumnText1X, 5, ColumnText1X, this.Height - 5);
                                    // Outside translate mode ColumnText2X equals ColumnCmdX, so
                                    // this separator would only repeat the command one.
                                    if (IsTranslateMode)
                                    {
                                        g.DrawLine(lightLine, ColumnText2X, 5, ColumnText2X, this.Height - 5);
                                    }
                                    g.DrawLine(lightLine, ColumnCmdX, 5, ColumnCmdX, this.Height - 5);

                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // UCSubTableHeader
            this.SizeChanged += new System.EventHandler(this.UCTableHeader_SizeChanged);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
