/*
 * Panel that keeps an ordered list of ImageButtons, lays them out in a row or a column, and
 * deselects the other buttons when one becomes selected. AddButton registers the bar as each
 * button's OnSelectedChanged handler; LayoutButtons, which also runs on every resize, re-adds the
 * buttons to Controls and positions them; OnButtonClick is then raised for the button that was
 * just selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.FlatUI.Controls
{
    public partial class CommandBar : Panel
    {
        public enum BarState
        {
            /// <summary>
            /// 正常显示
            /// </summary>
            Normal,
            /// <summary>
            /// 显示最小化按钮
            /// </summary>
            Minimize,
            /// <summary>
            /// 显示最大化按钮
            /// </summary>
            Maximize
        }
        public enum BarDirection
        {
            /// <summary>
            /// 水平排列
            /// </summary>
            Horizontal,
            /// <summary>
            /// 垂直排列
            /// </summary>
            Vertical
        }

        /// <summary>
        /// List order is layout order.
        /// </summary>
        IList<ImageButton> Buttons = new List<ImageButton>();

        public CommandBar()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = System.Drawing.Color.Transparent;
            InitializeComponent();

        }

        public int ButtonGap
        {
            get;
            set;
        }

        public BarDirection Direction
        {
            get;
            set;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        /// <summary>
        /// 预先添加按钮
        /// </summary>
        /// <param name="btn"></param>
        public void AddButton(ImageButton btn)
        {
            if (btn == null) return;
            // Replaces any OnSelectedChanged the button already had. The button is not added to
            // Controls until LayoutButtons runs.
            btn.OnSelectedChanged = OnButtonSelectedChanged;
            Buttons.Add(btn);
        }

        public void OnButtonSelectedChanged(ImageButton btn)
        {
            // Deselection returns here, so each false assignment in the loop below re-enters this
            // method and stops at once. OnButtonClick therefore fires only for the newly selected
            // button.
            if (!btn.Selected) return;
            btn.Selected = true;
            foreach (ImageButton button in Buttons)
            {
                if (button != btn)
                    button.Selected = false;
            }
            if (OnButtonClick != null) OnButtonClick(btn);
        }

        public void Clear()
        {
            this.Controls.Clear();
            Buttons.Clear();
        }

        public void LayoutButtons()
        {
            // Controls are cleared and re-added on every call, so any child that is not in Buttons
            // is removed.
            Controls.Clear();
            int left = Padding.Left;
            int top = Padding.Top;
            for (int i = 0; i < Buttons.Count; i++)
            {
                ImageButton btn = Buttons[i];

                // Horizontal example with zero padding and ButtonGap 4: two Normal buttons 80 wide
                // land at x=0 and x=84. A BarCmd button is placed flush against the right edge
                // (Width minus both paddings minus its width) and advances the cursor only by its
                // width, with no gap.
                int btnLeft = left;
                int btnTop = top;
                Controls.Add(btn);
                if (Direction == BarDirection.Horizontal)
                {
                    if (btn.State == ImageButton.ImageButtonState.BarCmd)
                    {
                        btnTop = Padding.Top;
                        btnLeft = this.Width - Padding.Left - Padding.Right - btn.Width;
                        left += btn.Width;
                    }
                    else
                    {
                        left += ButtonGap + btn.Width;
                    }
                }
                else
                {
                    if (btn.State == ImageButton.ImageButtonState.BarCmd)
                    {
                        // Vertically, a BarCmd button is right-aligned at Width minus its width,
                        // with no padding taken off, and it stays at the current top cursor.
                        btnLeft = this.Width - btn.Width;
                        top += btn.Height;
                    }
                    else
                    {
                        top += ButtonGap + btn.Height;
                    }
                }
                btn.Location = new System.Drawing.Point(btnLeft, btnTop);
            }
        }

        public Action<ImageButton> OnButtonClick;

        public BarState State
        {
            get;
            set;
        }

        private void CommandBar_Resize(object sender, EventArgs e)
        {
            LayoutButtons();
        }
    }
}
