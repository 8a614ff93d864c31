namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    partial class UCSubtitleViewer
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

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lbRaw = new System.Windows.Forms.Label();
            this.lbTrans = new System.Windows.Forms.Label();
            this.txtTrans = new Weldania.Video.Subtitles.WinFormUI.Controls.UCText();
            this.txtRaw = new Weldania.Video.Subtitles.WinFormUI.Controls.UCText();
            this.SuspendLayout();
            // 
            // lbRaw
            // 
            this.lbRaw.AutoSize = true;
            this.lbRaw.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbRaw.ForeColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.lbRaw.Location = new System.Drawing.Point(8, 14);
            this.lbRaw.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbRaw.Name = "lbRaw";
            this.lbRaw.Size = new System.Drawing.Size(50, 24);
            this.lbRaw.TabIndex = 2;
            this.lbRaw.Text = Weldania.Video.Subtitles.WinFormUI.Language.SR.OriginalTextSR + ":";
            // 
            // lbTrans
            // 
            this.lbTrans.AutoSize = true;
            this.lbTrans.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbTrans.ForeColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.lbTrans.Location = new System.Drawing.Point(8, 48);
            this.lbTrans.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbTrans.Name = "lbTrans";
            this.lbTrans.Size = new System.Drawing.Size(50, 24);
            this.lbTrans.TabIndex = 3;
            this.lbTrans.Text = Weldania.Video.Subtitles.WinFormUI.Language.SR.TranslationSR + ":";
            // 
            // txtTrans
            // 
            this.txtTrans.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTrans.BackColor = System.Drawing.Color.Transparent;
            this.txtTrans.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtTrans.ForeColor = System.Drawing.Color.White;
            this.txtTrans.Location = new System.Drawing.Point(66, 48);
            this.txtTrans.Margin = new System.Windows.Forms.Padding(0);
            this.txtTrans.Name = "txtTrans";
            this.txtTrans.Size = new System.Drawing.Size(768, 38);
            this.txtTrans.TabIndex = 1;
            this.txtTrans.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtRaw
            // 
            this.txtRaw.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRaw.BackColor = System.Drawing.Color.Transparent;
            this.txtRaw.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtRaw.ForeColor = System.Drawing.Color.White;
            this.txtRaw.Location = new System.Drawing.Point(66, 0);
            this.txtRaw.Margin = new System.Windows.Forms.Padding(0);
            this.txtRaw.Name = "txtRaw";
            this.txtRaw.Size = new System.Drawing.Size(768, 38);
            this.txtRaw.TabIndex = 0;
            this.txtRaw.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // UCSubtitleViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(57, 80, 101);
            this.Controls.Add(this.lbTrans);
            this.Controls.Add(this.lbRaw);
            this.Controls.Add(this.txtTrans);
            this.Controls.Add(this.txtRaw);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "UCSubtitleViewer";
            this.Size = new System.Drawing.Size(834, 86);
            this.Load += new System.EventHandler(this.UCSubtitleViewer_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.UCSubtitleViewer_Paint);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private UCText txtRaw;
        private UCText txtTrans;
        private System.Windows.Forms.Label lbRaw;
        private System.Windows.Forms.Label lbTrans;
    }
}
