namespace Weldania.Video.Subtitles.WinFormUI
{
    partial class UCSegmentPreview
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbNum = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnPreview = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.btnPreview)).BeginInit();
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
            this.btnPreview.Image = global::Weldania.Video.Subtitles.WinFormUI.Properties.Resources.iconSubDetail;
            this.btnPreview.InitialImage = null;
            this.btnPreview.Location = new System.Drawing.Point(783, 22);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(16, 16);
            this.btnPreview.TabIndex = 11;
            this.btnPreview.TabStop = false;
            this.toolTip.SetToolTip(this.btnPreview, "预览字幕");
            // 
            // UCSegmentPreview
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.btnPreview);
            this.Controls.Add(this.lbNum);
            this.DoubleBuffered = true;
            this.Name = "UCSegmentPreview";
            this.Size = new System.Drawing.Size(834, 65);
            this.Load += new System.EventHandler(this.UCSegmentEditor_Load);
            this.Resize += new System.EventHandler(this.UCSubEditor_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.btnPreview)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lbNum;
        private System.Windows.Forms.PictureBox btnPreview;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
