/*
 * Shows a scrollable list of rows on a drawing stage, with an optional header, a canvas holding
 * the rows and a vertical scroller. Subclasses fill _list and call UpdateDisplayList, which copies
 * every row onto the canvas and picks a scroll position. Scrolling moves the canvas's Y up from
 * the header line. Update derives the thumb size and position from that Y, while OnScrollerChange
 * maps a thumb position back to Y. Init must run after the control has its size and before any
 * rows are shown, because it creates the canvas, scroller and header.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    using Weldania.Controls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

    public class UCBaseList : WinStage, IToolTipManager
    {
        /// <summary>
        /// Source rows in display order; the canvas only shows them after UpdateDisplayList copies
        /// them over.
        /// </summary>
        protected List<ListRow> _list = new List<ListRow>();
        /// <summary>
        /// Read only by Init, so a subclass must set it before calling Init.
        /// </summary>
        protected bool IsHeaderVisible = true;
        private ListCanvas _cvs;
        private VScoller _vScoller;
        private ListHeader _header;
        private IContainer components;
        private ToolTip toolTip;

        public UCBaseList()
        {
            this.InitializeComponent();
        }

        internal void Add(ListRow row, bool invalidate = true, bool addToHead = false)
        {
            // Rows added to the head go before existing rows; with invalidate true the whole
            // display is rebuilt and scrolled back to the top.
            if (addToHead)
            {
                this._list.Insert(0, row);
            }
            else
            {
                this._list.Add(row);
            }
            if (invalidate)
            {
                this.UpdateDisplayList(ScrollMode.ToHead);
            }
        }

        private void ClearList()
        {
            if (this._list != null)
            {
                this._list.Clear();
            }
            this.UpdateDisplayList(ScrollMode.ToHead);
        }

        protected virtual ListHeader CreateHeader() => 
            new ListHeader();

        /// <summary>
        /// Each part is created only when still null, so repeated calls add nothing twice. The
        /// header is created first because HeaderHeight, used to place the canvas and scroller, is
        /// 0 while it is null.
        /// </summary>
        public void Init()
        {
            if (this._header == null && this.IsHeaderVisible)
            {
                this._header = this.CreateHeader();
                this._header.Width = base.Width;
            }
            if (this._cvs == null)
            {
                ListCanvas listCanvas = new ListCanvas();
                listCanvas.Y = this.HeaderHeight;
                listCanvas.Width = base.Width;
                listCanvas.Height = base.Height - this.HeaderHeight;
                base.Add(listCanvas);
                this._cvs = listCanvas;
            }
            if (this._vScoller == null)
            {
                this._vScoller = this.CreateScroller();
                this._vScoller.Height = base.Height - this.HeaderHeight;
                this._vScoller.Width = 16.0;
                this._vScoller.X = base.Width - this._vScoller.Width;
                this._vScoller.Y = this.HeaderHeight;
                // The scroller sits at the right edge, 16 wide, below the header, and reports
                // thumb moves through OnScrollerChange.
                this._vScoller.OnChange = new System.Action<double>(this.OnScrollerChange);
                base.Add(this._vScoller);
            }
            if (this._header != null)
            {
                base.Add(this._header);
            }
        }

        protected virtual VScoller CreateScroller() => 
            new VScoller();

        public void ShowToolTip(string tip)
        {
            Point point = base.PointToClient(System.Windows.Forms.Control.MousePosition);
            // The tip appears 20 pixels below the pointer and stays up to 8000 milliseconds.
            this.toolTip.Show(tip, this, point.X, point.Y + 20, 8000);
        }

        public void HideToolTip()
        {
            this.toolTip.Hide(this);
        }

        public void UpdateDisplayList(ScrollMode scroll = ScrollMode.ToHead)
        {
            // Before Init there is no canvas, so the call does nothing.
            if (this._cvs != null)
            {
                object syncRoot = this._cvs.SyncRoot;
                // The canvas is cleared and refilled while holding its SyncRoot, so other code
                // locking the same object never sees a half-filled canvas.
                Monitor.Enter(syncRoot);
                try
                {
                    this._cvs.Clear();
                    foreach (ListRow row in this._list)
                    {
                        this._cvs.Add(row);
                    }
                    if (scroll == ScrollMode.ToHead)
                    {
                        this._cvs.Y = this.HeaderHeight;
                    }
                    else if (scroll == ScrollMode.ToBottom)
                    {
                        // Aligns the canvas bottom with the control's bottom. With height 330 and
                        // content 500, Y = min(30, -170) = -170; content shorter than the area
                        // stays at the header line.
                        this._cvs.Y = Math.Min(this.HeaderHeight, (double) (base.Height - this._cvs.RealHeight));
                    }
                    this._cvs.Invalidate(false);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
                base.Invalidate(true);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (this._vScoller.Visible)
            {
                // Integer division: one wheel notch up (Delta 120) passes -12. The method relies
                // on Init having created the scroller.
                this._vScoller.ChangeThumbY((double) (-e.Delta / 10));
            }
        }

        protected void OnScrollerChange(double pos)
        {
            if ((pos >= 0.0) && (pos <= 1.0))
            {
                // With header 30, container 300 and content 900, pos 0.5 gives Y = 30 - 0.5 × 600
                // = -270, and pos 0 keeps the content at the header line.
                this._cvs.Y = this.HeaderHeight - (pos * (this._cvs.RealHeight - this.ContainerHeight));
                base.Invalidate(true);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (this._cvs != null)
            {
                this._cvs.Width = base.Width;
                this._cvs.Height = base.Height - this.HeaderHeight;
                this._cvs.Invalidate(false);
            }
            if (this._vScoller != null)
            {
                this._vScoller.X = base.Width - this._vScoller.Width;
                this._vScoller.Height = base.Height - this.HeaderHeight;
                this._vScoller.Invalidate(false);
            }
            if (this._header != null)
            {
                this._header.Width = base.Width;
                this._header.Invalidate(false);
            }
        }

        protected override void Update()
        {
            if ((this._cvs != null) && (this._vScoller != null))
            {
                double realHeight = this._cvs.RealHeight;
                double containerHeight = this.ContainerHeight;
                // The scroller shows only when the content is taller than the visible area.
                this._vScoller.Visible = realHeight > containerHeight;
                // Thumb height matches the visible share of the content: 300 × 300 / 900 = 100.
                this._vScoller.ThumbHeight = (containerHeight * containerHeight) / realHeight;
                // Inverse of OnScrollerChange: Y = -270 with header 30 gives 1 - (-300 + 900 -
                // 300) / 600 = 0.5.
                this._vScoller.ThumbPosition = 1.0 - (((this._cvs.Y - this.HeaderHeight) + this._cvs.RealHeight) - containerHeight) / (this._cvs.RealHeight - containerHeight);
            }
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
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            base.SuspendLayout();
            base.ResumeLayout(false);
        }

        public VScoller VScroller =>
            this._vScoller;

        /// <summary>
        /// Zero when no header was created, so the canvas then starts at the top edge.
        /// </summary>
        private double HeaderHeight =>
            ((this._header == null) ? 0.0 : ((double) this._header.Height));

        private double ContainerHeight =>
            (((double) base.Height) - this.HeaderHeight);

        public enum ScrollMode
        {
            ToHead,
            ToBottom,
            None
        }
    }
}
