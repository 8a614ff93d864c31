namespace Weldania.Video.Subtitles.WinFormUI
{
    partial class UCSegmentPreviewTable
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
            this.SuspendLayout();
            // 
            // UCSegmentPreviewTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "UCSegmentTable";
            this.Load += new System.EventHandler(this.UCSegmentPreviewTable_Load);
            this.ResumeLayout(false);
        }
    }
}
