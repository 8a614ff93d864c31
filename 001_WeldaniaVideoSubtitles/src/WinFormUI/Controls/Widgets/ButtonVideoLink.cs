/*
 * Draws square icon buttons over a video frame. ButtonVideoLink paints one of two bitmaps, the
 * active one while the mouse is over it or it is selected, scaled to its own Width and Height, and
 * Measure sizes it in proportion to the display frame width. Each subclass passes a fixed type
 * string to the base and picks its own pair of resource bitmaps.
 */
using Weldania.Controls;
using System;
using System.Drawing;

namespace Weldania.Video.Subtitles.WinFormUI.Controls.Widgets
{
    public class ButtonVideoLink : VideoLink
    {
        public Bitmap Image { get; set; }
        public Bitmap ActiveImage { get; set; }

        public ButtonVideoLink(string type)
        {
            this.Type = type;
            this.Cursor = Cursors.Hand;
        }

        public override void Draw(Graphics g)
        {
            // If the chosen bitmap is null, nothing is drawn.
            Bitmap img = IsMouseOver || Selected ? ActiveImage : Image;

            if (img != null)
            {
                // The caller's interpolation mode is saved and restored afterwards, so bicubic
                // scaling does not carry over to later drawing on the same Graphics.
                System.Drawing.Drawing2D.InterpolationMode intermode = g.InterpolationMode;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
                g.DrawImage(img, new Rectangle(0, 0, (int)Width, (int)Height));
                g.InterpolationMode = intermode;
            }
        }

        public override void Measure(int displayFrameWidth)
        {
            // The button is 32 pixels per 640 of frame width, so a 1280 frame gives 64 by 64 and
            // 100 gives 5. Dividing by 640d keeps fractions.
            this.Width = this.Height = displayFrameWidth * 32 / 640d;
        }
    }

    public class WikiVideoLink : ButtonVideoLink
    {
        public WikiVideoLink()
            : base("wiki")
        {
            this.Image = Properties.Resources.vlWiki;
            this.ActiveImage = Properties.Resources.vlWikiActive;
        }
    }

    public class OutLinkVideoLink : ButtonVideoLink
    {
        public OutLinkVideoLink()
            : base("link")
        {
            this.Image = Properties.Resources.vlLink;
            this.ActiveImage = Properties.Resources.vlLinkActive;
        }
    }

    public class InfoVideoLink : ButtonVideoLink
    {
        public InfoVideoLink()
            : base("info")
        {
            this.Image = Properties.Resources.vlInfo;
            this.ActiveImage = Properties.Resources.vlInfoActive;
        }
    }

    public class BuyVideoLink : ButtonVideoLink
    {
        public BuyVideoLink()
            : base("buy")
        {
            this.Image = Properties.Resources.vlShoppingCart;
            this.ActiveImage = Properties.Resources.vlShoppingCartActive;
        }
    }

    public class MapVideoLink : ButtonVideoLink
    {
        /// <summary>
        /// Like the other subclasses, it sets only a type string and its normal and active bitmaps.
        /// </summary>
        public MapVideoLink()
            : base("map")
        {
            this.Image = Properties.Resources.vlMap;
            this.ActiveImage = Properties.Resources.vlMapActive;
        }
    }
}
