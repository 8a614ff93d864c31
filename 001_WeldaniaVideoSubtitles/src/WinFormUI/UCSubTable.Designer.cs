namespace Weldania.Video.Subtitles.WinFormUI
{
    partial class UCSubTable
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
            this.SuspendLayout();
            // 
            // UCTable
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Black;
            this.DoubleBuffered = true;
            this.Name = "UCTable";
            this.Size = new System.Drawing.Size(378, 395);
            this.Load += new System.EventHandler(this.UCTable_Load);
            this.Resize += new System.EventHandler(this.UCTable_Resize);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
