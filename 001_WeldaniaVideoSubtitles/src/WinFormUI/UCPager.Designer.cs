using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UCPager : UserControl
    {
        public Action<int> OnPage;
        public Action<string> OnSearch;

        private int _count;
        private int _pageSize;
        private int _pageNum;
        private int _pages;

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private UCKeyword keyword;

        public UCPager()
        {
            InitializeComponent();
        }

        public void Clear()
        {
            keyword.Clear();
        }

        public int Count
        {
            get { return _count; }
            set
            {
                if (_count == value) return;
                _count = value;
                UpdateButtons();
            }
        }

        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (value < 1) value = 1;
                if (_pageSize == value) return;
                _pageSize = value;
                UpdateButtons();
            }
        }

        public int PageNum
        {
            get { return _pageNum; }
            set
            {
                if (value >= 0 && value <= Pages)
                {
                    if (_pageNum == value) return;
                    _pageNum = value;
                    UpdateButtons();
                }
            }
        }

        public int Pages
        {
            get { return _pages; }
            set { _pages = value; }
        }

        public void Update(int count, int pageSize, int pageNum)
        {
            if (_count == count && _pageSize == pageSize && _pageNum == pageNum) return;
            _count = count;
            _pageSize = pageSize;
            _pageNum = pageNum;
            UpdateButtons();
        }

        private void UCPager_Load(object sender, EventArgs e)
        {
            UpdateBounds();
            this.keyword.OnSearch = text =>
            {
                if (OnSearch != null)
                {
                    OnSearch(text);
                }
            };
        }

        private void UpdateButtons()
        {
            if (Count <= 0 || PageSize <= 0)
            {
                Pages = 0;
                LayoutButtons();
                return;
            }
            int pages = Count / PageSize;
            if (pages * PageSize < Count)
            {
                pages++;
            }
            Pages = pages;
            LayoutButtons();
        }

        private UCPageButton CreatePageButton(int page, string text, int btnWidth = 24)
        {
            return new UCPageButton { Width = btnWidth, Text = text, PageNum = page, OnClick = OnPage };
        }

        private UCGotoPageButton CreateGotoPageButton(int pageNum, int pages)
        {
            UCGotoPageButton button = new UCGotoPageButton();
            button.SetPage(pageNum, pages);
            button.OnPage = OnPage;
            return button;
        }

        private void LayoutButtons()
        {
            List<Control> controlsToRemove = new List<Control>();
            foreach (Control control in Controls)
            {
                if (!(control is UCKeyword))
                {
                    controlsToRemove.Add(control);
                }
            }
            foreach (Control control in controlsToRemove)
            {
                Controls.Remove(control);
                control.Dispose();
            }

            if (Pages == 0) return;

            SuspendLayout();
            if (_pageNum > 0)
            {
                Controls.Add(CreatePageButton(0, "<<"));
                Controls.Add(CreatePageButton(_pageNum - 1, "<"));
            }

            if (Pages <= 5)
            {
                for (int i = 0; i < Pages; i++)
                {
                    Controls.Add(CreatePageButton(i, (i + 1).ToString()));
                }
            }
            else
            {
                int start = PageNum - 2;
                if (start < 0)
                {
                    start = 0;
                }
                else if (start + 5 >= Pages)
                {
                    start = Pages - 5;
                }

                if (start > 0)
                {
                    Controls.Add(CreatePageButton(0, "1"));
                }
                if (start > 1)
                {
                    Controls.Add(CreatePageButton(-1, "…", 40));
                }
                for (int i = start; i < start + 5; i++)
                {
                    Controls.Add(CreatePageButton(i, (i + 1).ToString()));
                }
                if (start + 5 < Pages - 1)
                {
                    Controls.Add(CreatePageButton(-1, "…", 40));
                }
                if (start + 5 < Pages)
                {
                    Controls.Add(CreatePageButton(Pages - 1, Pages.ToString()));
                }
            }

            if (_pageNum < Pages - 1)
            {
                Controls.Add(CreatePageButton(_pageNum + 1, ">"));
                Controls.Add(CreatePageButton(Pages - 1, ">>"));
            }
            Controls.Add(CreateGotoPageButton(_pageNum, Pages));
            AdjustButtonPostions();
            ResumeLayout();
        }

        private void AdjustButtonPostions()
        {
            int totalWidth = 0;
            for (int i = 0; i < Controls.Count; i++)
            {
                totalWidth += Controls[i].Width;
            }
            int allWidth = totalWidth + 2 * (Controls.Count - 2) + 10;
            double x = 0.5 * (Width - allWidth);

            for (int i = 0; i < Controls.Count; i++)
            {
                Control control = Controls[i];
                UCPageButton button = control as UCPageButton;
                if (button != null)
                {
                    if (button.PageNum < 0 || button.PageNum >= Pages)
                    {
                        button.Enabled = false;
                    }
                    if (button.PageNum == _pageNum)
                    {
                        button.IsCurrent = true;
                    }
                    control.Location = new Point((int)x, control.Location.Y);
                }
                else if (control is UCKeyword)
                {
                    control.Location = new Point(Width - 160, 2);
                }
                else
                {
                    control.Location = new Point((int)x - 2 + 10, control.Location.Y);
                }
                x += control.Width + 2;
            }
        }

        private void UCPager_SizeChanged(object sender, EventArgs e)
        {
            AdjustButtonPostions();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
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
        /// 初始化组件
        /// </summary>
        private void InitializeComponent()
        {
            this.keyword = new UCKeyword();
            this.SuspendLayout();

            this.keyword.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.keyword.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.keyword.Location = new System.Drawing.Point(527, 7);
            this.keyword.Name = "keyword";
            this.keyword.OnSearch = null;
            this.keyword.Size = new System.Drawing.Size(120, 20);
            this.keyword.TabIndex = 0;

            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.keyword);
            this.DoubleBuffered = true;
            this.Margin = new Padding(4);
            this.Name = "UCPager";
            this.Size = new System.Drawing.Size(746, 42);
            this.Load += new System.EventHandler(this.UCPager_Load);
            this.SizeChanged += new System.EventHandler(this.UCPager_SizeChanged);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
