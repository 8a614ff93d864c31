/*
 * Transparent container that centres ordinary child controls inside its padding and stretches
 * UCWorkspace children to its full size. Add places each control as it is added, and the Resize
 * handler repeats this for every child.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Weldania.Video.Subtitles.WinFormUI.FlatUI.Controls
{
    public partial class MainBox : Control
    {
        public MainBox()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
            InitializeComponent();
        }

        public void Clear()
        {
            Controls.Clear();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        public void Add(Control item)
        {
            if (item == null) return;
            // A UCWorkspace fills the whole control, ignoring Padding.
            if(item is UCWorkspace)
            {
                item.Width=Width;
                item.Height=Height;
            }
            else
            {
                LayoutControl(item);
            }
            this.Controls.Add(item);
        }

        private void MainBox_Resize(object sender, EventArgs e)
        {
            // This rearranges every child currently in Controls, including ones added without Add.
            foreach(Control c in Controls)
            {
                if(c is UCWorkspace)
                {
                    c.Width = Width;
                    c.Height = Height;
                }
                else
                {
                    LayoutControl(c);
                }
            }
        }

        private void LayoutControl(Control item)
        {
            // Example: Width 400, padding 10 on each side and an item 100 wide give (400-20-100)/2
            // = 140. Integer division truncates, the result is measured from the control's edge
            // without adding Padding.Left, and an item larger than the space gets a negative
            // offset.
            int left = (Width- Padding.Left-Padding.Right - item.Width) / 2;
            int top = (Height - Padding.Top-Padding.Bottom - item.Height) / 2;
            item.Location = new Point(left, top);
        }
    }
}
