using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The account's saved videos, from the server when signed in, else those saved on this
    /// computer; the chosen one (double click or OK) goes to OnOpen once the list is closed.
    /// </summary>
    public class FrmVideoList : BaseFieldPopupForm
    {
        System.Windows.Forms.ListView _list;
        VideoData _chosen;

        public Action<VideoData> OnOpen { get; set; }

        public FrmVideoList()
        {
            Text = SR.MyMediaSR;
            ClientSize = new Size(640, ClientSize.Height);
            btnOk.Text = SR.OpenSR;
            _list = AddField(null, new System.Windows.Forms.ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Height = 300 }, 608);
            _list.Columns.Add(SR.VideoNameSR, 200);
            _list.Columns.Add(SR.VideoSR, 400);
            _list.DoubleClick += (s, e) => btnOk.PerformClick();
            Load += (s, e) => LoadVideos();
            // Opened once the list is closed, so the video loads with no dialog over it.
            FormClosed += (s, e) => { if (_chosen != null && OnOpen != null) OnOpen(_chosen); };
        }

        void LoadVideos()
        {
            List<VideoData> videos;
            try
            {
                videos = AccountSession.Instance.IsOnline ? AccountSession.GetVideos() : AccountSession.Instance.GetLocalVideos();
            }
            catch (Exception ex)
            {
                FrmMessageBox.Show(ex.Message, false);
                return;
            }
            foreach (var v in videos)
                _list.Items.Add(new ListViewItem(new[] { v.Title, v.VideoPath }) { Tag = v });
            if (videos.Count == 0) FrmMessageBox.Show(SR.VideoListNullSR, false);
        }

        protected override bool Accept()
        {
            if (_list.SelectedItems.Count == 0) return false;
            _chosen = (VideoData)_list.SelectedItems[0].Tag;
            return true;
        }
    }
}
