namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    partial class UCComboPlayerCmdBar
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
            this.volume = new System.Windows.Forms.Panel();
            this.btnPrev = new System.Windows.Forms.Panel();
            this.btnNext = new System.Windows.Forms.Panel();
            this.btnPlayToggle = new System.Windows.Forms.Panel();
            this.lbTime = new System.Windows.Forms.Label();
            this.lbBarrages = new System.Windows.Forms.Label();
            this.cmbAutoSub = new Weldania.Video.Subtitles.WinFormUI.Controls.UCComboBox();
            this.trace = new Weldania.Video.Subtitles.WinFormUI.Controls.UCColorSlider();
            this.volumeSlider = new Weldania.Video.Subtitles.WinFormUI.Controls.UCColorSlider();
            this.SuspendLayout();
            // 
            // volume
            // 
            this.volume.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.volume.BackgroundImage = global::Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_volume;
            this.volume.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.volume.Cursor = System.Windows.Forms.Cursors.Default;
            this.volume.Location = new System.Drawing.Point(24, 21);
            this.volume.Name = "volume";
            this.volume.Size = new System.Drawing.Size(30, 30);
            this.volume.TabIndex = 0;
            // 
            // btnPrev
            // 
            this.btnPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.btnPrev.BackgroundImage = global::Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_prev;
            this.btnPrev.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnPrev.Location = new System.Drawing.Point(427, 22);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(32, 32);
            this.btnPrev.TabIndex = 2;
            this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.btnNext.BackgroundImage = global::Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_next;
            this.btnNext.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnNext.Location = new System.Drawing.Point(541, 22);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(32, 32);
            this.btnNext.TabIndex = 3;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPlayToggle
            // 
            this.btnPlayToggle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.btnPlayToggle.BackgroundImage = global::Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_play48;
            this.btnPlayToggle.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnPlayToggle.Location = new System.Drawing.Point(476, 8);
            this.btnPlayToggle.Name = "btnPlayToggle";
            this.btnPlayToggle.Size = new System.Drawing.Size(48, 48);
            this.btnPlayToggle.TabIndex = 4;
            this.btnPlayToggle.Click += new System.EventHandler(this.btnPlayToggle_Click);
            // 
            // lbTime
            // 
            this.lbTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbTime.AutoSize = true;
            this.lbTime.Font = new System.Drawing.Font("Microsoft YaHei", 9F);
            this.lbTime.ForeColor = System.Drawing.Color.White;
            this.lbTime.Location = new System.Drawing.Point(169, 28);
            this.lbTime.Name = "lbTime";
            this.lbTime.Size = new System.Drawing.Size(0, 28);
            this.lbTime.TabIndex = 10;
            // 
            // lbBarrages
            // 
            this.lbBarrages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbBarrages.AutoSize = true;
            this.lbBarrages.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbBarrages.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lbBarrages.Location = new System.Drawing.Point(654, 31);
            this.lbBarrages.Name = "lbBarrages";
            this.lbBarrages.Size = new System.Drawing.Size(94, 21);
            this.lbBarrages.TabIndex = 11;
            this.lbBarrages.Text = "视频互动";
            this.lbBarrages.Visible = false;
            this.lbBarrages.Click += new System.EventHandler(this.lbBarrages_Click);
            // 
            // cmbAutoSub
            // 
            this.cmbAutoSub.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbAutoSub.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(41)))), ((int)(((byte)(52)))));
            this.cmbAutoSub.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(41)))), ((int)(((byte)(52)))));
            this.cmbAutoSub.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(41)))), ((int)(((byte)(52)))));
            this.cmbAutoSub.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAutoSub.Font = new System.Drawing.Font("Microsoft YaHei", 9F);
            this.cmbAutoSub.ForeColor = System.Drawing.Color.White;
            this.cmbAutoSub.FormattingEnabled = true;
            this.cmbAutoSub.ItemHeight = 28;
            this.cmbAutoSub.Items.AddRange(new object[] {
            Weldania.Video.Subtitles.WinFormUI.Language.SR.IntelligentSubtitleClosedSR,
            Weldania.Video.Subtitles.WinFormUI.Language.SR.IntelligentSubtitleEn2CnSR,
            Weldania.Video.Subtitles.WinFormUI.Language.SR.IntelligentSubtitleCn2EnSR});
            this.cmbAutoSub.Location = new System.Drawing.Point(722, 24);
            this.cmbAutoSub.Name = "cmbAutoSub";
            this.cmbAutoSub.Size = new System.Drawing.Size(250, 36);
            this.cmbAutoSub.TabIndex = 9;
            this.cmbAutoSub.SelectedIndexChanged += new System.EventHandler(this.cmbAutoSub_SelectedIndexChanged);
            // 
            // trace
            // 
            this.trace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.trace.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(27)))), ((int)(((byte)(35)))));
            this.trace.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.trace.Clips = null;
            this.trace.ClipsBackColor = System.Drawing.Color.Empty;
            this.trace.Cursor = System.Windows.Forms.Cursors.Hand;
            this.trace.Duration = 0D;
            this.trace.LargeChange = ((uint)(1u));
            this.trace.Location = new System.Drawing.Point(0, 0);
            this.trace.Maximum = 1000000;
            this.trace.Name = "trace";
            this.trace.Size = new System.Drawing.Size(972, 6);
            this.trace.SmallChange = ((uint)(1u));
            this.trace.TabIndex = 8;
            this.trace.Text = "ucColorSlider2";
            this.trace.ThumbRoundRectSize = new System.Drawing.Size(8, 8);
            this.trace.ThumbSize = 0;
            this.trace.Value = 0;
            // 
            // volumeSlider
            // 
            this.volumeSlider.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.volumeSlider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(27)))), ((int)(((byte)(35)))));
            this.volumeSlider.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.volumeSlider.Clips = null;
            this.volumeSlider.ClipsBackColor = System.Drawing.Color.Empty;
            this.volumeSlider.Cursor = System.Windows.Forms.Cursors.Hand;
            this.volumeSlider.Duration = 0D;
            this.volumeSlider.LargeChange = ((uint)(5u));
            this.volumeSlider.Location = new System.Drawing.Point(57, 33);
            this.volumeSlider.Name = "volumeSlider";
            this.volumeSlider.Size = new System.Drawing.Size(90, 6);
            this.volumeSlider.SmallChange = ((uint)(1u));
            this.volumeSlider.TabIndex = 1;
            this.volumeSlider.Text = "ucColorSlider1";
            this.volumeSlider.ThumbRoundRectSize = new System.Drawing.Size(8, 8);
            this.volumeSlider.ThumbSize = 0;
            this.volumeSlider.Value = 80;
            this.volumeSlider.Click += new System.EventHandler(this.volumeSlider_Click);
            // 
            // UCComboPlayerCmdBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(41)))), ((int)(((byte)(52)))));
            this.Controls.Add(this.lbBarrages);
            this.Controls.Add(this.lbTime);
            this.Controls.Add(this.cmbAutoSub);
            this.Controls.Add(this.trace);
            this.Controls.Add(this.btnPlayToggle);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.volumeSlider);
            this.Controls.Add(this.volume);
            this.Name = "UCComboPlayerCmdBar";
            this.Size = new System.Drawing.Size(972, 70);
            this.Load += new System.EventHandler(this.UCComboPlayerCmdBar_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel volume;
        private UCColorSlider volumeSlider;
        private System.Windows.Forms.Panel btnPrev;
        private System.Windows.Forms.Panel btnNext;
        private System.Windows.Forms.Panel btnPlayToggle;
        private UCColorSlider trace;
        private UCComboBox cmbAutoSub;
        private System.Windows.Forms.Label lbTime;
        private System.Windows.Forms.Label lbBarrages;
    }
}
