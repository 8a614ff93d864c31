/*
 * Paints a fixed two-column header strip into a bitmap and sets that bitmap as the panel's
 * BackgroundImage, rather than drawing in a paint handler. The bitmap is built once in the
 * constructor and rebuilt on every SizeChanged, so its width follows the control. The old image is
 * disposed only after the new one is assigned. DrawLines and the caption rectangles read the same
 * computed X positions, so the separators and the centered captions stay aligned.
 */
using System;
using System.Windows.Forms;
using Weldania.Utils;
using System.Drawing;
namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    public partial class UCSegmentPreviewTableHeader : Panel
    {

        /// <summary>
        /// Opaque light-grey fill for the whole strip. It is read only when the bitmap is rebuilt,
        /// so a change shows at the next resize.
        /// </summary>
        public Color BgColor = Color.FromArgb(0xFF, 0xEC, 0xEC, 0xEC);

        private int TextBoxWidth
        {
            // Width left after a 40 px number column, a 160 px time column and a 60 px command
            // column; for example, Width 600 gives 600 - 260 = 340.
            get { return (Width - 40 - 160 - 60); }
        }

        private int ColumnMemberX
        {
            // Fixed left edge of the member column, equal to 40 + 160, the right edge of the time
            // column.
            get { return 200; }
        }

        private int ColumnCmdX
        {
            // Anchored to the right edge so that the last 60 px form the command column; Width 600
            // gives 540.
            get { return this.Width - 60; }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public UCSegmentPreviewTableHeader()
        {
            InitializeComponent();
            // If the size is still under 2 px here, nothing is drawn until the first SizeChanged.
            CreateChilds();
        }

        private void CreateChilds()
        {
            UpdateBackgroudImage();
        }

        private void UCSegmentPreviewTableHeader_SizeChanged(object sender, EventArgs e)
        {
            UpdateBackgroudImage();
            // Requests a repaint so the freshly built bitmap is shown at the new size.
            Invalidate();
        }

        private void UpdateBackgroudImage()
        {
            // A Bitmap needs positive dimensions and DrawLines uses Width - 2, so below 2 px the
            // previous image is kept.
            if (Width < 2 || Height < 2)
                return;

            // The old image is held so it can be disposed after the swap; disposing it first would
            // leave the control pointing at a disposed image.
            System.Drawing.Image old = BackgroundImage;
            Bitmap bmp = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(new SolidBrush(BgColor), new Rectangle(0, 0, bmp.Width, bmp.Height));

                // Lines are drawn over the fill, and the captions go on last so no line crosses
                // the text.
                DrawLines(g);

                using (Brush font = new SolidBrush(Color.FromArgb(0x18, 0x18, 0x18)))
                {
                    Font f = new Font("Microsoft YaHei", 10);
                    StringFormat fmt = new StringFormat();
                    fmt.LineAlignment = StringAlignment.Center;
                    fmt.Alignment = StringAlignment.Center;
                    // Covers x 40 to 200, the column between the first two separators. The top
                    // starts at 1 so the box sits below the outer border.
                    RectangleF time = new RectangleF(40, 1, 160, this.Height);
                    // Spans from the member separator to the command separator; at Width 600 it is
                    // 340 px wide, with the caption centered in it.
                    RectangleF member = new RectangleF(ColumnMemberX, 1, (ColumnCmdX - ColumnMemberX), this.Height);

                    g.DrawString("起止时间", f, font, time, fmt);
                    g.DrawString("选择主译", f, font, member, fmt);
                }

                BackgroundImage = bmp;
            }

            if (old != null)
                old.Dispose();
        }

        /// <summary>
        /// Draws a grey outer border and grey column separators, with white lines one pixel inside
        /// them for a raised edge.
        /// </summary>
        private void DrawLines(Graphics g)
        {
            var clrLight = Color.FromArgb(0xCF, 0xCF, 0xCF);
            var clrHills = Color.FromArgb(0xFF, 0xFF, 0xFF);

            using (var brush1 = new SolidBrush(clrLight))
            {
                using (var brush2 = new SolidBrush(clrHills))
                {
                    using (var lightLine = new Pen(brush1))
                    {
                        using (var hillsLine = new Pen(brush2))
                        {
                            //outer
                            g.DrawRectangle(lightLine, new Rectangle(0,0,this.Width -1,this.Height - 1));
                            //inner
                            g.DrawLine(hillsLine, 1, 1, this.Width - 2, 1);
                            g.DrawLine(hillsLine, 1, this.Height, this.Width - 2, this.Height);
                            g.DrawLine(lightLine, 40, 0, 40, this.Height);


                            g.DrawLine(lightLine, ColumnMemberX, 0, ColumnMemberX, this.Height);

                            g.DrawLine(lightLine, ColumnCmdX, 0, ColumnCmdX, this.Height);

                            // These white lines sit one pixel right of the left border and of the
                            // member and command separators. The separator at x 40 gets none.
                            g.DrawLine(hillsLine, 1, 1, 1, this.Height - 1);
                            g.DrawLine(hillsLine, ColumnMemberX + 1, 1, ColumnMemberX + 1, this.Height - 1);
                            g.DrawLine(hillsLine, ColumnCmdX + 1, 1, ColumnCmdX + 1, this.Height - 1);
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
            // UCSegmentPreviewTableHeader
            this.SizeChanged += new System.EventHandler(this.UCSegmentPreviewTableHeader_SizeChanged);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
