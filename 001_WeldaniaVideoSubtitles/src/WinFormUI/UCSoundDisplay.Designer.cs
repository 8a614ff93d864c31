namespace Weldania.Video.Subtitles.WinFormUI
{
    partial class UCSoundDisplay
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
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.SizeChanged += new System.EventHandler(this.UCSoundDisplay_SizeChanged);
            this.ResumeLayout(false);
        }
    }
}
