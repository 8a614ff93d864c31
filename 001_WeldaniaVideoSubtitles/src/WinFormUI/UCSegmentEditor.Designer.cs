namespace Weldania.Video.Subtitles.WinFormUI
{
    partial class UCSegmentEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbNum = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnPreview = new System.Windows.Forms.PictureBox();
            this.btnDelete = new System.Windows.Forms.PictureBox();
            this.lbEnd = new Weldania.Video.Subtitles.WinFormUI.Controls.UCSegmentTimeEditor();
            this.lbStart = new Weldania.Video.Subtitles.WinFormUI.Controls.UCSegmentTimeEditor();
            ((System.ComponentModel.ISupportInitialize)(this.btnPreview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDelete)).BeginInit();
            this.SuspendLayout();
            // 
            // lbNum
            // 
            this.lbNum.BackColor = System.Drawing.Color.Transparent;
            this.lbNum.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbNum.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))));
            this.lbNum.Location = new System.Drawing.Point(0, 21);
            this.lbNum.Name = "lbNum";
            this.lbNum.Size = new System.Drawing.Size(40, 24);
            this.lbNum.TabIndex = 7;
            this.lbNum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnPreview
            // 
            this.btnPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPreview.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnPreview.Image = global::Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_playClip;
            this.btnPreview.InitialImage = null;
            this.btnPreview.Location = new System.Drawing.Point(783, 22);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(16, 16);
            this.btnPreview.TabIndex = 11;
            this.btnPreview.TabStop = false;
            this.toolTip.SetToolTip(this.btnPreview, "预览此条字幕");
            this.btnPreview.Click += new System.EventHandler(this.btnPrev_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDelete.Image = global::Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_deleteClip;
            this.btnDelete.InitialImage = null;
            this.btnDelete.Location = new System.Drawing.Point(808, 23);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(14, 14);
            this.btnDelete.TabIndex = 10;
            this.btnDelete.TabStop = false;
            this.toolTip.SetToolTip(this.btnDelete, "删除此条字幕");
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // lbEnd
            // 
            this.lbEnd.BackColor = System.Drawing.Color.White;
            this.lbEnd.Location = new System.Drawing.Point(55, 36);
            this.lbEnd.Margin = new System.Windows.Forms.Padding(4);
            this.lbEnd.Name = "lbEnd";
            this.lbEnd.OnChanged = null;
            this.lbEnd.Selected = false;
            this.lbEnd.Size = new System.Drawing.Size(110, 20);
            this.lbEnd.Segment = null;
            this.lbEnd.TabIndex = 9;
            this.lbEnd.Time = 0D;
            // 
            // lbStart
            // 
            this.lbStart.BackColor = System.Drawing.Color.White;
            this.lbStart.Location = new System.Drawing.Point(55, 8);
            this.lbStart.Margin = new System.Windows.Forms.Padding(4);
            this.lbStart.Name = "lbStart";
            this.lbStart.OnChanged = null;
            this.lbStart.Selected = false;
            this.lbStart.Size = new System.Drawing.Size(110, 20);
            this.lbStart.Segment = null;
            this.lbStart.TabIndex = 8;
            this.lbStart.Time = 0D;
            // 
            // UCSegmentEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.btnPreview);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.lbEnd);
            this.Controls.Add(this.lbStart);
            this.Controls.Add(this.lbNum);
            this.DoubleBuffered = true;
            this.Name = "UCSegmentEditor";
            this.Size = new System.Drawing.Size(834, 65);
            this.Load += new System.EventHandler(this.UCSegmentEditor_Load);
            this.Resize += new System.EventHandler(this.UCSubEditor_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.btnPreview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDelete)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lbNum;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCSegmentTimeEditor lbStart;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCSegmentTimeEditor lbEnd;
        private System.Windows.Forms.PictureBox btnDelete;
        private System.Windows.Forms.PictureBox btnPreview;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
