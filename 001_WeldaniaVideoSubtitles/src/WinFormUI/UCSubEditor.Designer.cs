namespace Weldania.Video.Subtitles.WinFormUI
{
    partial class UCSubEditor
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

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbNum = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnPreview = new System.Windows.Forms.PictureBox();
            this.btnDelete = new System.Windows.Forms.PictureBox();
            this.lbRawTip = new System.Windows.Forms.Label();
            this.lbTransTip = new System.Windows.Forms.Label();
            this.btnEditStyle = new System.Windows.Forms.PictureBox();
            this.lbEnd = new Weldania.Video.Subtitles.WinFormUI.Controls.UCTimeEditor();
            this.lbStart = new Weldania.Video.Subtitles.WinFormUI.Controls.UCTimeEditor();
            this.tbTranslated = new Weldania.Video.Subtitles.WinFormUI.Controls.UCSubTextBox();
            this.tbRaw = new Weldania.Video.Subtitles.WinFormUI.Controls.UCSubTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.btnPreview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDelete)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEditStyle)).BeginInit();
            this.SuspendLayout();
            // 
            // lbNum
            // 
            this.lbNum.BackColor = System.Drawing.Color.Transparent;
            this.lbNum.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbNum.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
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
            this.btnPreview.Location = new System.Drawing.Point(785, 22);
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
            this.btnDelete.Location = new System.Drawing.Point(806, 23);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(14, 14);
            this.btnDelete.TabIndex = 10;
            this.btnDelete.TabStop = false;
            this.toolTip.SetToolTip(this.btnDelete, "删除此条字幕");
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // lbRawTip
            // 
            this.lbRawTip.AutoSize = true;
            this.lbRawTip.ForeColor = System.Drawing.Color.FromArgb(189, 189, 189);
            this.lbRawTip.Location = new System.Drawing.Point(747, 44);
            this.lbRawTip.Name = "lbRawTip";
            this.lbRawTip.Size = new System.Drawing.Size(77, 12);
            this.lbRawTip.TabIndex = 12;
            this.lbRawTip.Text = "点击进行编辑";
            // 
            // lbTransTip
            // 
            this.lbTransTip.AutoSize = true;
            this.lbTransTip.ForeColor = System.Drawing.Color.FromArgb(189, 189, 189);
            this.lbTransTip.Location = new System.Drawing.Point(359, 23);
            this.lbTransTip.Name = "lbTransTip";
            this.lbTransTip.Size = new System.Drawing.Size(77, 12);
            this.lbTransTip.TabIndex = 13;
            this.lbTransTip.Text = "点击进行编辑";
            // 
            // btnEditStyle
            // 
            this.btnEditStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditStyle.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnEditStyle.Image = global::Weldania.Video.Subtitles.WinFormUI.Properties.Resources.iconSubStyle_EditItem;
            this.btnEditStyle.InitialImage = null;
            this.btnEditStyle.Location = new System.Drawing.Point(763, 22);
            this.btnEditStyle.Name = "btnEditStyle";
            this.btnEditStyle.Size = new System.Drawing.Size(16, 16);
            this.btnEditStyle.TabIndex = 14;
            this.btnEditStyle.TabStop = false;
            this.toolTip.SetToolTip(this.btnEditStyle, "编辑字幕样式");
            this.btnEditStyle.Click += new System.EventHandler(this.btnEditStyle_Click);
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
            this.lbEnd.Subtitle = null;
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
            this.lbStart.Subtitle = null;
            this.lbStart.TabIndex = 8;
            this.lbStart.Time = 0D;
            // 
            // tbTranslated
            // 
            this.tbTranslated.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbTranslated.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.tbTranslated.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbTranslated.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tbTranslated.ForeColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.tbTranslated.ImeMode = System.Windows.Forms.ImeMode.On;
            this.tbTranslated.Location = new System.Drawing.Point(209, 51);
            this.tbTranslated.Multiline = true;
            this.tbTranslated.Name = "tbTranslated";
            this.tbTranslated.Size = new System.Drawing.Size(531, 36);
            this.tbTranslated.TabIndex = 1;
            this.tbTranslated.Click += new System.EventHandler(this.tbTranslated_Click);
            // 
            // tbRaw
            // 
            this.tbRaw.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbRaw.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.tbRaw.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbRaw.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tbRaw.ForeColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.tbRaw.ImeMode = System.Windows.Forms.ImeMode.On;
            this.tbRaw.Location = new System.Drawing.Point(209, 9);
            this.tbRaw.Multiline = true;
            this.tbRaw.Name = "tbRaw";
            this.tbRaw.Size = new System.Drawing.Size(505, 36);
            this.tbRaw.TabIndex = 0;
            this.tbRaw.Click += new System.EventHandler(this.tbRaw_Click);
            // 
            // UCSubEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.btnEditStyle);
            this.Controls.Add(this.lbTransTip);
            this.Controls.Add(this.lbRawTip);
            this.Controls.Add(this.btnPreview);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.lbEnd);
            this.Controls.Add(this.lbStart);
            this.Controls.Add(this.lbNum);
            this.Controls.Add(this.tbTranslated);
            this.Controls.Add(this.tbRaw);
            this.DoubleBuffered = true;
            this.Name = "UCSubEditor";
            this.Size = new System.Drawing.Size(834, 65);
            this.Load += new System.EventHandler(this.UCSubEditor_Load);
            this.Resize += new System.EventHandler(this.UCSubEditor_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.btnPreview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDelete)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEditStyle)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Weldania.Video.Subtitles.WinFormUI.Controls.UCSubTextBox tbRaw;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCSubTextBox tbTranslated;
        private System.Windows.Forms.Label lbNum;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCTimeEditor lbStart;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCTimeEditor lbEnd;
        private System.Windows.Forms.PictureBox btnDelete;
        private System.Windows.Forms.PictureBox btnPreview;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label lbRawTip;
        private System.Windows.Forms.Label lbTransTip;
        private System.Windows.Forms.PictureBox btnEditStyle;
    }
}
