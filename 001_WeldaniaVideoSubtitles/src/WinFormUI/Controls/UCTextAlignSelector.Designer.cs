namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    partial class UCTextAlignSelector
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
            this.boxRight = new Weldania.Video.Subtitles.WinFormUI.Controls.UCTextAlign();
            this.boxCenter = new Weldania.Video.Subtitles.WinFormUI.Controls.UCTextAlign();
            this.boxLeft = new Weldania.Video.Subtitles.WinFormUI.Controls.UCTextAlign();
            this.SuspendLayout();
            // 
            // boxRight
            // 
            this.boxRight.ActiveValue = "Right";
            this.boxRight.Align = null;
            this.boxRight.BackColor = System.Drawing.Color.Transparent;
            this.boxRight.Cursor = System.Windows.Forms.Cursors.Hand;
            this.boxRight.Location = new System.Drawing.Point(67, 3);
            this.boxRight.Name = "boxRight";
            this.boxRight.Size = new System.Drawing.Size(20, 20);
            this.boxRight.TabIndex = 2;
            this.boxRight.Text = "ucTextAlign3";
            // 
            // boxCenter
            // 
            this.boxCenter.ActiveValue = "Center";
            this.boxCenter.Align = "";
            this.boxCenter.BackColor = System.Drawing.Color.Transparent;
            this.boxCenter.Cursor = System.Windows.Forms.Cursors.Hand;
            this.boxCenter.Location = new System.Drawing.Point(35, 3);
            this.boxCenter.Name = "boxCenter";
            this.boxCenter.Size = new System.Drawing.Size(20, 20);
            this.boxCenter.TabIndex = 1;
            this.boxCenter.Text = "ucTextAlign2";
            // 
            // boxLeft
            // 
            this.boxLeft.ActiveValue = "Left";
            this.boxLeft.Align = null;
            this.boxLeft.BackColor = System.Drawing.Color.Transparent;
            this.boxLeft.Cursor = System.Windows.Forms.Cursors.Hand;
            this.boxLeft.Location = new System.Drawing.Point(3, 3);
            this.boxLeft.Name = "boxLeft";
            this.boxLeft.Size = new System.Drawing.Size(20, 20);
            this.boxLeft.TabIndex = 0;
            this.boxLeft.Text = "ucTextAlign1";
            // 
            // UCTextAlignSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.boxRight);
            this.Controls.Add(this.boxCenter);
            this.Controls.Add(this.boxLeft);
            this.DoubleBuffered = true;
            this.Name = "UCTextAlignSelector";
            this.Size = new System.Drawing.Size(106, 33);
            this.Load += new System.EventHandler(this.UCTextAlignSelector_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private UCTextAlign boxLeft;
        private UCTextAlign boxCenter;
        private UCTextAlign boxRight;
    }
}
