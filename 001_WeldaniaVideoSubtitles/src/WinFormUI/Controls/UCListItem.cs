/*
 * Shows a string in an inner UCText box: Text is copied into the box on Load, and Show sets the
 * box directly, so later Text changes stay hidden until Show is called.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    using System;
    using System.Windows.Forms;

    public partial class UCListItem : UserControl
    {
        public UCListItem()
        {
            InitializeComponent();
        }

        public string Text { get; set; }

        private void UCListItem_Load(object sender, EventArgs e)
        {
            Show(this.Text);
        }

        public void Show(string text)
        {
            this.tbText.Text = text;
        }
    }
}
