/*
 * Builds the left-side command bar from icon, label and callback items grouped into twelve
 * CmdGroup entries, then wires every group so it can request a pop-up list of its commands.
 * InitCmdBar reads the callback properties once, while it creates the items, so a host must assign
 * those callbacks first. When a group asks to show its list, OnShowCmdList builds a UCGroupCmdList
 * sized to the item count and hands it to OnShowGroupCmdList, which places it on screen. Picking
 * an entry removes the pop-up and passes the chosen item back to its group.
 */
using Weldania.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// 左侧操作提示栏
    /// </summary>
    public class UCMainBar : LeftSideCmdBar
    {


        /// <summary>
        /// Each of these callbacks is passed by value into a CmdItem during InitCmdBar, so
        /// assigning one after that call does not reach the item already built.
        /// </summary>
        public Action<CmdItem> OnAllInOne { get; set; }

        public Action<CmdItem> OnAutoTimelineByAudio { get; set; }

        public Action<CmdItem> OnAutoTimelineByVideo { get; set; }

        public Action<CmdItem> OnTapMode { get; set; }

        public Action<CmdItem> OnRecogAudio { get; set; }

        public Action<CmdItem> OnRecogVideo { get; set; }

        public Action<CmdItem> OnImport { get; set; }

        public Action<CmdItem> OnAutoTranslate { get; set; }

        public Action<CmdItem> OnExportText { get; set; }

        public Action<CmdItem> OnExportVideo { get; set; }

        public Action<CmdItem> OnShare { get; set; }

        public Action<CmdItem> OnClipOne { get; set; }

        public Action<CmdItem> OnClipMediaHeadAndTail { get; set; }

        public Action<CmdItem> OnClipMediaTail { get; set; }


        public Action<CmdItem> OnRecogOne { get; set; }

        public Action<CmdItem> OnRecogMediaHeadAndTail { get; set; }

        public Action<CmdItem> OnSpeechTextAlign { get; set; }

        public Action<CmdItem> OnSave { get; set; }

        public bool ShowADEditItems { get; set; }

        public UCMainBar()
        {
        }


        public void InitCmdBar()
        {

            // Set through the type rather than this instance, so the active background image is
            // shared by every CmdItem, not only this bar's.
            CmdItem.ActiveBackgroundImage = Resources.icon_bg_active;

            // Groups appear in this order; only the tap/clip group and the recognition group hold
            // more than one item.
            base.Add(new[] {
                    new CmdGroup(new[] {
                        new CmdItem(Resources.icon_allinone,SR.AutoAllInOneSR,OnAllInOne),
                    }),
                    new CmdGroup(new[]{
                        new CmdItem(Resources.icon_split_by_audio,SR.AudioCutSR,OnAutoTimelineByAudio),
                    }),
                    new CmdGroup(new[]{
                        new CmdItem(Resources.icon_split_by_video,SR.SubtitleCutSR,OnAutoTimelineByVideo)
                    }),
                    new CmdGroup(new[]
                    {
                        new CmdItem(Resources.icon_sub_by_tap,SR.PatModeSR,OnTapMode),

                        new CmdItem(Resources.icon_clipHere,SR.CutOneSR,OnClipOne),
                        new CmdItem(Resources.icon_segHeadAndTail,SR.CutHeadEndSR,OnClipMediaHeadAndTail),
                        new CmdItem(Resources.icon_segTail,SR.CutEndSR,OnClipMediaTail),

                    }),
                    new CmdGroup(new[]{
                        new CmdItem(Resources.icon_recog_speek,SR.SpeecRecoSR,OnRecogAudio)
                    }),
                    new CmdGroup(new[]{
                        new CmdItem(Resources.icon_recog_text,SR.SubRecoSR,OnRecogVideo),
                        new CmdItem(Resources.icon_recog_headerAndTail,SR.RecoHeadEndSR,OnRecogMediaHeadAndTail),
                        new CmdItem(Resources.icon_recogCurrentFrame,SR.RecoCurrentSR,OnRecogOne)
                    }),
                    new CmdGroup(new[]
                    {
                        new CmdItem(Resources.icon_import_sub,SR.ImportSubSR,OnImport)
                    }),
                    new CmdGroup(new[]{
                        new CmdItem(Resources.icon_translate,SR.AutomaticTranslationSR,OnAutoTranslate)
                    }),
                    new CmdGroup(new[]{
                        new CmdItem(Resources.icon_export_txt,SR.ExportSubSR,OnExportText)
                    }),
                    new CmdGroup(new[]{
                        new CmdItem(Resources.icon_export_video,SR.ExportVideoSR,OnExportVideo)
                    }),
                    new CmdGroup(new[]
                    {
                        new CmdItem(Resources.icon_share,SR.ShareSR,OnShare)
                    }),
                     new CmdGroup(new[]{
                        new CmdItem(Resources.icon_save,SR.SaveSR,OnSave)
                    }),

                }
            );

            // Relies on DisplayObjects holding only CmdGroup entries, as added above; any other
            // type would make the cast throw.
            foreach (var mItem in DisplayObjects)
            {
                var group = (CmdGroup)mItem;
                group.OnShowCmdList = OnShowCmdList;
            }


        }

        /// <summary>
        /// Receives the finished pop-up; the host has to add it to a parent container, because the
        /// pop-up later removes itself from that parent.
        /// </summary>
        public Action<UCGroupCmdList> OnShowGroupCmdList { get; set; }

        /// <summary>
        /// 显示菜单列表
        /// </summary>
        /// <param name="group"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void OnShowCmdList(CmdGroup group, double x, double y)
        {
            // With no host handler nothing could display the list, so no pop-up is built.
            if (OnShowGroupCmdList == null) return;

            var list = new List<CmdItem>();

            for (int mI = 0; mI < group.Count; mI++)
            {
                list.Add(group[mI]);
            }

            var rs = new UCGroupCmdList();
            rs.Commands = list;
            // Each row takes 36 px plus 10 px of padding, so a four-item group gives 4 × 36 + 10 =
            // 154 px.
            rs.Height = list.Count * (36) + 10;
            rs.Width = 280;
            rs.Init();

            // Hides the pop-up and detaches it before forwarding the choice, so no stale list
            // stays in the parent's controls.
            rs.OnSelect = (p) =>
            {
                rs.Visible = false;
                if (rs.Parent != null) rs.Parent.Controls.Remove(rs);
                group.Select(p);
            };


            // The x and y values are relative to this bar; adding the bar's Location converts them
            // to parent coordinates, nudged 2 px left. For example, a bar at (0,60) with x=70 and
            // y=100 gives (68,160).
            rs.Location = new Point((int)x + Location.X - 2, (int)y + Location.Y);
            OnShowGroupCmdList(rs);
        }
    }
}
