/*
 * Builds a side page that shows a column of clickable picture boxes inside a UCADs control, one
 * box per AD item that has an ImageUrl. LoadAD or LoadDefaultAD sets _adList and then runs
 * LoadADCore through Control.InvokeAction, and LoadADCore rebuilds every box from that list. A
 * missing or empty list is replaced by a built-in two-item list. Each box keeps its AD item in
 * Tag, and the click and visibility handlers read it back from there.
 */
using Weldania.Utils.WinForm;
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using System;
using System.Collections.Generic;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using System.Windows.Forms;
using Weldania.Media;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class ADSidePage:BaseSidePage
    {
        List<AD> _adList;

        public ADSidePage() : base("推荐") { }

        protected override UserControl CreateControl()
        {
            return new UCADs();
        }

        /// <summary>
        /// A null list gets the defaults here. An empty but non-null list is kept, and LoadADCore
        /// swaps it for the defaults.
        /// </summary>
        public void LoadAD(List<AD> list)
        {
            if (list == null)
                CreateDefaultADList();
            else
                _adList = list;

            Control.InvokeAction(LoadADCore);
        }

        void CreateDefaultADList()
        {
            _adList = new List<AD>();
            _adList.Add(new AD() { Start = 3, End = 10, ImageUrl = "http://ads.example/ad/ad02.jpg", Url = "http://www.taobao.com" });
            _adList.Add(new AD() { Start = 3, End = 10, ImageUrl = "http://ads.example/ad/ad03.jpg", Url = "http://www.taobao.com" });
        }

        internal void LoadDefaultAD()
        {
            CreateDefaultADList();
            Control.InvokeAction(LoadADCore);
        }

        void LoadADCore()
        {
            if (_adList == null || _adList.Count == 0)
            {
                CreateDefaultADList();
            }

            // Old boxes are removed first, so repeated loads don't stack boxes.
            Control.Controls.Clear();

            if (_adList != null)
            {
                // y is the top of the next box, and each box takes 240 pixels plus a 20 pixel gap.
                // An item with no ImageUrl is skipped without using a slot.
                int y = 20;
                foreach (var item in _adList)
                {
                    if (string.IsNullOrEmpty(item.ImageUrl)) continue;

                    var picBox = new PictureBox();
                    picBox.BackColor = Color.LightGray;
                    picBox.Width = 320;
                    picBox.Height = 240;
                    picBox.SizeMode = PictureBoxSizeMode.StretchImage;
                    picBox.Location = new Point(20, y);
                    picBox.Tag = item;
                    picBox.Cursor = Cursors.Hand;
                    picBox.Click += new EventHandler(Box_Click);

                    y += picBox.Height + 20;
                    // A box is added only while its bottom plus the gap stays above the control's
                    // height. With Height 600, the boxes at y 20 and y 280 fit (y becomes 280,
                    // then 540). The box at 540 would push y to 800, so the loop stops.
                    if (y < Control.Height)
                    {
                        Control.Controls.Add(picBox);

                        // A box that isn't visible yet waits for VisibleChanged, so its image is
                        // fetched only once it can be seen.
                        if (picBox.Visible)
                            LoadBoxImage(picBox, item);
                        else
                            picBox.VisibleChanged += new EventHandler(Box_VisibleChanged);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            Control.Invalidate();
        }

        private void Box_Click(object sender, EventArgs e)
        {
            var box = (PictureBox)sender;
            var item = box.Tag as AD;
            Uri uri;
            // Only absolute http or https addresses are opened; any other click does nothing.
            if (Uri.TryCreate(item.Url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                ClassHelper.OpenUrl(uri.AbsoluteUri);
            }
        }

        private void Box_VisibleChanged(object sender, EventArgs e)
        {
            LoadBoxImage((PictureBox)sender, ((PictureBox)sender).Tag as AD);
        }

        private System.Drawing.Image CreateImage(string url)
        {
            WebRequest request = WebRequest.Create(url);
            WebResponse response = request.GetResponse();
            var image = System.Drawing.Image.FromStream(response.GetResponseStream());
            return image;
        }

        void LoadBoxImage(PictureBox box, AD ad)
        {
            // Once an image is set, the null-image check prevents a reload. A failed fetch drops
            // its exception and leaves Image null, so the next visibility change tries again.
            if (box.Visible && box.Image == null && ad != null)
            {
                try
                {
                    box.Image = CreateImage(ad.ImageUrl);
                }
                catch
                {
                }
            }
        }
    }
}
