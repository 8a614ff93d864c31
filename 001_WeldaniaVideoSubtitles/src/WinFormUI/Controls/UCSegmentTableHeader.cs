/*
 * Paints a dark two-column header strip into a bitmap and uses it as the panel's BackgroundImage.
 * The bitmap is built once in the constructor and rebuilt on each SizeChanged, and it replaces the
 * previous image, which is disposed after the swap. Separator lines and the centered white
 * captions both come from the same column X positions: 40, 200 and Width - 60.
 */
using System;
using System.Windows.Forms;
using Weldania.Utils;
using System.Drawing;
namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    public partial class UCSegmentTableHeader : Panel
    {



        private int TextBoxWidth
        {
            // Width left after the 40, 160 and 60 px columns; for example, Width 800 gives 540.
            get { return (Width - 40 - 160 - 60); }
        }

        private int ColumnMemberX
        {
            // Left edge of the second caption column, 40 + 160.
            get { return 200; }
        }

        private int ColumnCmdX
        {
            // The last 60 px are reserved for the command column; Width 800 puts this edge at 740.
            get { return this.Width - 60; }
        }


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public UCSegmentTableHeader()
        {
            InitializeComponent();
            // Sizes under 2 px draw nothing here; the first SizeChanged then builds the image.
            CreateChilds();
        }

        private void CreateChilds()
        {
            UpdateBackgroudImage();
        }

        private void UCSegmentTableHeader_SizeChanged(object sender, EventArgs e)
        {
            UpdateBackgroudImage();
            // Requests a repaint so the rebuilt bitmap appears at the new size.
            Invalidate();
        }

        private void UpdateBackgroudImage()
        {
            // Skips drawing when either side is under 2 px, since a Bitmap cannot have zero size;
            // the old image stays in place.
            if (Width < 2 || Height < 2)
                return;

            // Held so it can be disposed only once the control already points at the new bitmap.
            System.Drawing.Image old = BackgroundImage;
            Bitmap bmp = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Dark blue-grey background; the white caption brush below relies on this
                // contrast.
                g.FillRectangle(new SolidBrush(Color.FromArgb(57, 80, 101)), new Rectangle(0, 0, bmp.Width, bmp.Height));

                // Drawn before the captions so the text sits on top of the lines.
                DrawLines(g);

                using (Brush font = new SolidBrush(Color.White))
                {
                    Font f = new Font("Microsoft YaHei", 10);
                    StringFormat fmt = new StringFormat();
                    fmt.LineAlignment = StringAlignment.Center;
                    fmt.Alignment = StringAlignment.Center;
                    // Time caption box from x 40 to 200, centered both ways.
                    RectangleF time = new RectangleF(40, 1, 160, this.Height);
                    // Second caption spans from x 200 to the command separator.
                    RectangleF member = new RectangleF(ColumnMemberX, 1, (ColumnCmdX - ColumnMemberX), this.Height);

                    g.DrawString("起止时间", f, font, time, fmt);
                    g.DrawString("邀请译员", f, font, member, fmt);
                }

                BackgroundImage = bmp;
            }

            if (old != null)
                old.Dispose();
        }

        /// <summary>
        /// Dark lines mark the top and bottom edges, with a lighter line just under the top edge.
        /// The three column separators are inset 5 px from the top and bottom.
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

                                    // The top edge is dark and the row below it lighter; the
                                    // bottom row at Height - 1 is dark again.
                                    g.DrawLine(shadowLine, 0, 0, this.Width, 0);
                                    g.DrawLine(hillsLine, 0, 1, this.Width, 1);
                                    g.DrawLine(shadowLine, 0, this.Height - 1, this.Width, this.Height - 1);

                                    // Separator after the 40 px number column, shortened by 5 px
                                    // at each end.
                                    g.DrawLine(lightLine, 40, 5, 40, this.Height - 5);


                                    g.DrawLine(lightLine, ColumnMemberX, 5, ColumnMemberX, this.Height - 5);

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
            // UCSegmentTableHeader
            this.SizeChanged += new System.EventHandler(this.UCSegmentTableHeader_SizeChanged);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
