/*
 * Keeps the chosen alignment in Align and mirrors it into the three boxes. Selecting a box calls
 * OnBoxSelect, which stores the value, pushes it back to every box and raises OnChange.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// 字幕对齐选择器
    /// </summary>
    public partial class UCTextAlignSelector : UserControl
    {
        public UCTextAlignSelector()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 对齐方式
        /// </summary>
        public string Align { get; set; }
        public Action<string> OnChange;

        private void UCTextAlignSelector_Load(object sender, EventArgs e)
        {
            UpdateState();
        }


        public void UpdateState()
        {
            boxLeft.Align = this.Align;
            boxCenter.Align = this.Align;
            boxRight.Align = this.Align;
            // These are plain assignments, so repeated calls replace the callbacks instead of
            // stacking them.
            boxLeft.OnSelect = OnBoxSelect;
            boxCenter.OnSelect = OnBoxSelect;
            boxRight.OnSelect = OnBoxSelect;
        }

        private void OnBoxSelect(string align)
        {
            this.Align = align;
            this.UpdateState();
            // OnChange is optional; when it is null, selection still updates Align but notifies no
            // one.
            if (this.OnChange != null)
                this.OnChange(this.Align);
        }

    }
}
