/*
 * Shows a list of links above a type choice, text and URL boxes and add and delete buttons, tied
 * to a surface through BindSurface. Each time the page becomes visible, and after each successful
 * add or delete, the list is fetched again for the surface's file hash and kept in _links in row
 * order. A change also makes the surface load its own links again.
 */
using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// The marks page of the side box: the video links of the clip on the surface, and adding one
    /// of a chosen type at the current time (for Setting.DefaultVideoLinkDuration seconds) or
    /// deleting the selected one on the video-links API; the surface then loads them again.
    /// </summary>
    public class UCNotes : UserControl
    {
        UCComboSurface _surface;
        VideoLinkSet _links;
        readonly ListBox _lbLinks = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        readonly ComboBox _cbType = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        readonly TextBox _tbText = new TextBox { Dock = DockStyle.Top };
        readonly TextBox _tbUrl = new TextBox { Dock = DockStyle.Top, Text = "http://" };

        public UCNotes()
        {
            BackColor = Color.White;
            // The order matters: AddLink turns index 1, 2 and 3 into the map, outside-link and buy
            // types, and anything else into info.
            _cbType.Items.AddRange(new object[] { "信息", "地图", "链接", "购买" });
            _cbType.SelectedIndex = 0;
            var btnAdd = new Button { Text = "添加", Dock = DockStyle.Top, Height = 30 };
            var btnDelete = new Button { Text = "删除", Dock = DockStyle.Bottom, Height = 30 };
            btnAdd.Click += (s, e) => AddLink();
            btnDelete.Click += (s, e) => DeleteLink();
            // Docked controls added later are laid out first, so the type box ends up at the top
            // and the list fills what is left.
            Controls.Add(_lbLinks);
            Controls.Add(btnDelete);
            Controls.Add(btnAdd);
            Controls.Add(_tbUrl);
            Controls.Add(_tbText);
            Controls.Add(_cbType);
            VisibleChanged += (s, e) =>
            {
                if (Visible) Reload();
            };
        }

        internal void BindSurface(UCComboSurface surface)
        {
            _surface = surface;
        }

        bool HasVideo
        {
            get { return _surface != null && !string.IsNullOrEmpty(_surface.FileHash); }
        }

        void Reload()
        {
            _lbLinks.Items.Clear();
            // Without a bound surface or a file hash the list stays empty.
            if (!HasVideo) return;
            _links = VideoMarkSession.Instance.LoadVideoLinksFromWeb(_surface.FileHash);
            foreach (var link in _links)
                _lbLinks.Items.Add(string.Format("{0:0.0}-{1:0.0}s {2} {3}", link.Start, link.End, link.Text, link.Url));
        }

        void AddLink()
        {
            if (!HasVideo) return;
            int type = _cbType.SelectedIndex;
            VideoLink link = type == 1 ? new MapVideoLink() : type == 2 ? new OutLinkVideoLink() : type == 3 ? new BuyVideoLink() : (VideoLink)new InfoVideoLink();
            link.Start = _surface.Current;
            // Example: a current time of 12.5 with a duration of 5 gives a link from 12.5 to 17.5.
            link.End = _surface.Current + Setting.DefaultVideoLinkDuration;
            link.Text = _tbText.Text.Trim();
            link.Url = _tbUrl.Text.Trim();
            // The data record is allocated for the file hash and serialized before link.Data goes
            // to the session.
            link.AllocVideoMarkData(_surface.FileHash);
            link.Serialize();
            if (VideoMarkSession.Instance.Add(link.Data)) Changed();
        }

        void DeleteLink()
        {
            if (_links == null || _lbLinks.SelectedIndex < 0) return;
            var data = _links[_lbLinks.SelectedIndex].Data;
            // The selected row index is used as the _links index, because Reload lists the links
            // in the same order.
            if (VideoMarkSession.Instance.Delete(data.VideoId, data.Id, data.Account)) Changed();
        }

        void Changed()
        {
            _surface.LoadVideoLinks(_surface.FileHash);
            Reload();
        }
    }
}
