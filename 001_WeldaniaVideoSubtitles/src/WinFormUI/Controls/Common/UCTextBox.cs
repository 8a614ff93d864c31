/*
 * A TextBox subclass that fixes its look at construction, with a light grey background, near-black
 * text and a single-line border set in InitializeComponent. It adds no behaviour of its own.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls.Common
{
    public class UCTextBox : TextBox
    {

        public UCTextBox()
        {
            InitializeComponent();

        }

        /// <summary>
        /// A plain TextBox does not raise OnPaint unless the UserPaint style is set, so this
        /// pass-through override usually never runs.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        #region 自动生成代码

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
            // InitializeComponent never creates a container, so components stays null and only
            // base.Dispose does any work.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UCTextBox
            // 
            this.BackColor = System.Drawing.Color.FromArgb(216, 216, 216);
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ForeColor = System.Drawing.Color.FromArgb(24, 24, 24);

            this.ResumeLayout(false);

        }

        #endregion
    }
}
