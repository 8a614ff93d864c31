/*
 * A timed overlay on a video frame, shown while the time lies between Start and End, positioned by
 * XPos and YPos as fractions of the frame, and able to carry a VideoMarkData record. Layout places
 * the link inside the frame and then calls the subclass's Measure to size it. Serialize copies the
 * current fields back into Data. Hover state is tracked for subclasses to draw, a click opens Url
 * only for absolute http or https addresses, and links sort by Start.
 */
using Weldania.Controls;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Weldania.Video.Subtitles.WinFormUI.Controls.Widgets
{
    public class VideoLink : DisplayObject, IComparable<VideoLink>
    {
        public VideoMarkData Data { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// These defaults place a new link at the centre of the frame, active from 0.5 to 100.
        /// </summary>
        public double Start = 0.5;
        public double End = 100;
        public double XPos = 0.5;
        public double YPos = 0.5;

        /// <summary>
        /// Subclasses derive their size from this fraction of the frame width in Measure.
        /// </summary>
        public double RadiusFrameWidthRatio = 0.025;
        protected bool IsMouseOver { get; set; }

        public String Type { get; protected set; }

        public bool Selected { get; set; }


        public bool Match(double time)
        {
            // Both ends are inclusive, so a time equal to Start or to End matches.
            return (Start <= time && End >= time);
        }

        public void AllocVideoMarkData(string vid)
        {   

            // This replaces any existing Data, and the new id is a GUID with its hyphens removed,
            // 32 hex characters long.
            Data = new VideoMarkData();
            Data.Account = string.Empty;

            Data.VideoId = vid;
            Data.Id = Guid.NewGuid().ToString().Replace("-","");

            // ArrowBuyVideoLink passes the BuyVideoLink test and gets 3, while TextVideoLink and
            // other unlisted types get 0, the same code as InfoVideoLink; VideoLinkSet.Add maps
            // these codes back to types.
            if (this is InfoVideoLink)
            {
                Data.Type = 0;
            }
            else if (this is MapVideoLink)
            {
                Data.Type = 1;
            }
            else if (this is OutLinkVideoLink)
            {
                Data.Type = 2;
            }
            else if (this is BuyVideoLink)
            {
                Data.Type = 3;
            }
            else
            {
                Data.Type = 0;
            }
        }

        public void Serialize()
        {
            // Without Data from AllocVideoMarkData or from a loaded mark this does nothing, and
            // each double is narrowed to a float.
            if (Data != null)
            {
                Data.XPos = (float)XPos;
                Data.YPos = (float)YPos;
                Data.Start = (float)Start;
                Data.End = (float)End;
                Data.Url = Url;
                Data.Text = Text;
            }
        }

        public virtual void Measure(int displayFrameWidth)
        {

        }

        public void Layout(Rectangle rectFrame)
        {
            // For example, a frame at x 100 with width 800 and XPos 0.5 gives X 500; size is set
            // afterwards by Measure.
            this.X = (rectFrame.X + rectFrame.Width * XPos);
            this.Y = (rectFrame.Y + rectFrame.Height * YPos);

            Measure(rectFrame.Width);
        }

       
        protected override void OnMouseClick(MouseEventArgs e)
        {
            Uri uri;
            // The empty check comes first, so TryCreate only sees a non-empty string, and relative
            // URIs or other schemes are ignored.
            if (!string.IsNullOrEmpty(Url)
                && Uri.TryCreate(Url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                ClassHelper.OpenUrl(uri.AbsoluteUri);
            }
        }

        protected override void OnMouseEnter()
        {
            base.OnMouseEnter();
            IsMouseOver = true;
            // The redraw lets subclasses switch to their hover image at once.
            this.Invalidate(false);
        }

        protected override void OnMouseOut()
        {
            base.OnMouseOut();
            IsMouseOver = false;
            this.Invalidate(false);
        }


        public int CompareTo(VideoLink other)
        {
            // Links with equal Starts compare as equal, so List.Sort leaves their relative order
            // unspecified.
            return Start.CompareTo(other.Start);
        }
    }
}
