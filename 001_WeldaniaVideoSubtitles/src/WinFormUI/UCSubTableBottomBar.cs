using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Bottom bar of the subtitle tables: the pager with its search box, which can hide the box or,
    /// when the table shows every row on one page, the page buttons.
    /// </summary>
    public class UCSubTableBottomBar : UCPager
    {
        bool _isPagable = true;

        public bool IsPagable
        {
            get { return _isPagable; }
            set
            {
                _isPagable = value;
                foreach (Control c in Controls)
                    if (!(c is UCKeyword)) c.Visible = value;
            }
        }

        public bool HideSearchBox
        {
            get { return !Controls.OfType<UCKeyword>().First().Visible; }
            set { Controls.OfType<UCKeyword>().First().Visible = !value; }
        }

        public void SetBgColor(Color color)
        {
            BackColor = color;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Page buttons are rebuilt on every update, so each new one follows IsPagable.
            if (!(e.Control is UCKeyword)) e.Control.Visible = _isPagable;
        }
    }

    /// <summary>
    /// Search box: every edit hands the trimmed text to OnSearch, an empty text clearing the filter.
    /// </summary>
    public class UCKeyword : UserControl
    {
        TextBox _tb = new TextBox { BorderStyle = BorderStyle.FixedSingle, Dock = DockStyle.Fill, Font = new Font("Microsoft YaHei", 9f) };
        bool _silent;

        public Action<string> OnSearch { get; set; }

        public UCKeyword()
        {
            _tb.TextChanged += (s, e) => { if (!_silent && OnSearch != null) OnSearch(_tb.Text.Trim()); };
            Controls.Add(_tb);
            new ToolTip().SetToolTip(_tb, Language.SR.SearchSubSR);
        }

        /// <summary>
        /// Empties the box without searching, as the table is cleared by its owner.
        /// </summary>
        public void Clear()
        {
            _silent = true;
            _tb.Text = "";
            _silent = false;
        }
    }

    /// <summary>
    /// One page button: a click hands its PageNum to OnClick; the current page is highlighted.
    /// </summary>
    public class UCPageButton : Label
    {
        bool _isCurrent;

        public int PageNum { get; set; }
        public new Action<int> OnClick { get; set; }

        public bool IsCurrent
        {
            get { return _isCurrent; }
            set { _isCurrent = value; BackColor = value ? Color.FromArgb(119, 153, 184) : Color.Transparent; }
        }

        public UCPageButton()
        {
            Height = 22;
            Location = new Point(0, 2);
            TextAlign = ContentAlignment.MiddleCenter;
            Cursor = Cursors.Hand;
            ForeColor = Color.FromArgb(128, 128, 128);
            MouseUp += (s, e) => { if (Enabled && OnClick != null) OnClick(PageNum); };
        }
    }

    /// <summary>
    /// "Go" box: the typed page number (counted from 1) goes to OnPage as a 0-based page,
    /// kept inside the page count.
    /// </summary>
    public class UCGotoPageButton : UserControl
    {
        TextBox _tb = new TextBox { Width = 36, Location = new Point(0, 2) };
        Button _btn = new Button { Width = 36, Height = 22, Location = new Point(38, 1), FlatStyle = FlatStyle.Flat };
        int _pages;

        public Action<int> OnPage { get; set; }

        public UCGotoPageButton()
        {
            Size = new Size(76, 26);
            _btn.Text = Language.SR.GoSR;
            _btn.Click += (s, e) => Go();
            _tb.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) Go(); };
            Controls.Add(_tb);
            Controls.Add(_btn);
        }

        public void SetPage(int pageNum, int pages)
        {
            _pages = pages;
            _tb.Text = (pageNum + 1).ToString();
        }

        void Go()
        {
            int n;
            if (!int.TryParse(_tb.Text.Trim(), out n) || _pages <= 0) return;
            n = Math.Max(1, Math.Min(_pages, n));
            if (OnPage != null) OnPage(n - 1);
        }
    }
}
