/*
 * Builds a vertical menu of clickable text rows on a user control. AddCmdItem and AddCmdItemExpand
 * each create a 30-pixel row at the control's current width, stack it under the existing children,
 * and give it a callback to run on click. The expanding row also owns a language list. The list
 * shows on the main form beside the row while the pointer is over either of them, and choosing a
 * language switches the interface language.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    using Weldania.Utils;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class UCBaseCmdList : UserControl
    {
        private IContainer components;

        public UCBaseCmdList()
        {
            this.InitializeComponent();
        }

        public void AddCmdItem(string title, TAction onClick)
        {
            // Each row goes below all current children, so with two children present the new row
            // gets y = 5 + 30 × 2 = 65; Width is copied once here and nothing in this control
            // resizes the row later.
            UCCmdItem child = new UCCmdItem {
                Width = base.Width,
                Height = 30,
                OnItemClick = onClick,
                Text = title,
                Location = new Point(0, 5 + (30 * base.Controls.Count))
            };
            base.Controls.Add(child);
        }

        /// <summary>
        /// Same stacking rule as AddCmdItem, but this row also draws an arrow and opens a language
        /// list on hover.
        /// </summary>
        public void AddCmdItemExpand(string title, TAction onClick)
        {
            UCCmdItemExpand expand = new UCCmdItemExpand {
                Width = base.Width,
                Height = 30,
                OnItemClick = onClick,
                Text = title,
                Location = new Point(0, 5 + (30 * base.Controls.Count))
            };
            base.Controls.Add(expand);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        public class UCCmdItem : System.Windows.Forms.Control
        {
            public UCCmdItem()
            {
                this.Cursor = Cursors.Hand;
            }

            protected override void OnClick(EventArgs e)
            {
                // A row whose callback is null ignores clicks.
                if (this.OnItemClick != null)
                {
                    this.OnItemClick();
                }
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                base.OnMouseEnter(e);
                this.BackColor = Color.FromArgb(220, 220, 220);
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);
                this.BackColor = Color.WhiteSmoke;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Graphics graphics = e.Graphics;
                if (this.Text != null)
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(30, 30, 30)))
                    {
                        // Text is drawn in 10-point type at a fixed offset of 10,8 inside the row,
                        // and only when Text is not null.
                        graphics.DrawString(this.Text, new Font("Microsoft YaHei", 10f), brush, 10f, 8f);
                    }
                }
            }

            public TAction OnItemClick { get; set; }
        }

        public class UCCmdItemExpand : UCBaseCmdList.UCCmdItem
        {
            /// <summary>
            /// The list is hosted by the main form, not by this row, so its bounds are computed in
            /// that form's coordinates.
            /// </summary>
            private Weldania.Video.Subtitles.WinFormUI.UCLanguageList _list = null;

            public UCCmdItemExpand()
            {
                this._list = new Weldania.Video.Subtitles.WinFormUI.UCLanguageList();
                this._list.Width = 100;
                this._list.Init();
                this._list.Visible = false;
                // Picking a language hides the list, applies the chosen code, then shows the
                // message SR provides after the switch.
                this._list.LanguageChoose += delegate (string langName, string langCode) {
                    this._list.Visible = false;
                    Weldania.Video.Subtitles.WinFormUI.Language.SR.SetLang(langCode);
                    FrmMessageBox.Show(Weldania.Video.Subtitles.WinFormUI.Language.SR.SwitchLangSR, false);
                };
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                // The list is added to the main form only on the first hover, then moved to child
                // index 0 so it is drawn above the form's other controls.
                if (!Program.MainUI.Controls.Contains(this._list))
                {
                    Program.MainUI.Controls.Add(this._list);
                    Program.MainUI.Controls.SetChildIndex(this._list, 0);
                }
                this._list.Visible = true;
                // On each global mouse move the list hides once the point is outside both this row
                // and the list, so the pointer can move from the row into the list without closing
                // it.
                GlobalMouseHandler.SetOnMouseMoveCallback(delegate (Point p) {
                    if (!CommonClassHelper.HitTest(this, p) && !CommonClassHelper.HitTest(this._list, p))
                    {
                        this._list.Visible = false;
                    }
                });
                // x = Width in row coordinates is the row's right edge; converting to screen and
                // then to main-form coordinates puts the list's left edge there, level with the
                // row's top.
                Rectangle rectangle = new Rectangle(base.Width, 0, this._list.Width, this._list.Height);
                rectangle = Program.MainUI.RectangleToClient(base.RectangleToScreen(rectangle));
                this._list.SetBounds(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                base.OnMouseEnter(e);
            }

            /// <summary>
            /// For a 30-pixel row the corners are (Width-10, 10), (Width-10, 20) and tip (Width-5,
            /// 15), a right-pointing arrow drawn over the base text.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                int arrowWidth = 10;
                int arrowX = base.Width - arrowWidth;
                Point top = new Point(arrowX, (base.Height - 10) / 2);
                Point bottom = new Point(arrowX, (base.Height / 2) + 5);
                Point tip = new Point(base.Width - 5, base.Height / 2);
                base.OnPaint(e);
                e.Graphics.FillPolygon(new SolidBrush(Color.FromArgb(80, Color.Black)), new Point[] { top, bottom, tip });
            }
        }

        public class UCCmdItemSelection : UCBaseCmdList.UCCmdItem
        {
            public bool IsSelected;

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (this.IsSelected)
                {
                    // A 4×4 marker ending one pixel from the right edge; for a 30-pixel row it
                    // spans y 13 to 17.
                    e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(80, Color.Black)), new Rectangle(base.Width - 5, (base.Height / 2) - 2, 4, 4));
                }
            }
        }
    }
}
