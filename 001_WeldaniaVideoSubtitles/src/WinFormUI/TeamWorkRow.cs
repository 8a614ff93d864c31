/*
 * One list row for a team-work task: an icon with an optional red alert dot, a clickable title,
 * creator, date and status columns, and up to six action icons. Update hides every action, then
 * shows only those ActionFilter accepts and packs them from the right. It fills the columns from
 * TeamWork, so TeamWork must be set first. All clicks, the title included, go through
 * OnButtonClick, which maps the clicked element to an action and raises OnClick with this row.
 */
using System;
using System.Collections.Generic;
using Weldania.Controls;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using System.Drawing;
namespace Weldania.Video.Subtitles.WinFormUI
{
    public class TeamWorkRow : ListRow
    {
        ListHeaderImageButton _btnEdit;
        ListHeaderImageButton _btnReview;
        ListHeaderImageButton _btnMerge;
        ListHeaderImageButton _btnSetting;
        ListHeaderImageButton _btnAccept;
        ListHeaderImageButton _btnReject;
        ListTextView _txt;
        ListTextView _creator;
        ListTextView _status;
        ListTextView _time;

        /// <summary>
        /// Order here is layout order: when all actions pass the filter, Setting gets the rightmost
        /// slot and Accept the leftmost.
        /// </summary>
        List<KeyValuePair<ListHeaderImageButton, TeamWorkActionType>> _actionMap;

        /// <summary>
        /// Decides which actions a row offers; null means all of them.
        /// </summary>
        public Predicate<TeamWorkActionType> ActionFilter { get; set; }

        public TeamWorkMessage TeamWork { get; set; }

        public TeamWorkRow()
        {
            Image = Resources.iconTaskWork_Dark;
            _btnEdit = new ListHeaderImageButton()
            {
                Y = 12,
                Image = Resources.iconTaskWork_Edit_Dark,
                ToolTip = "编辑字幕",
            };
            _btnReview = new ListHeaderImageButton()
            {
                Y = 12,
                Image = Resources.iconTaskWork_Review_Dark,
                ToolTip = "审校字幕",
            };
            _btnMerge = new ListHeaderImageButton()
            {
                Y = 12,
                Image = Resources.iconTaskWork_Merge_Dark,
                ToolTip = "预览与合并字幕",
            };
            _btnSetting = new ListHeaderImageButton()
            {
                Y = 12,
                Image = Resources.iconTaskWork_Setting_Dark,
                ToolTip = "任务详情",
            };
            _btnAccept = new ListHeaderImageButton()
            {
                Y = 12,
                Image = Resources.iconTaskWork_Accept_Dark,
                ToolTip = "接受邀请",
            };
            _btnReject = new ListHeaderImageButton()
            {
                Y = 12,
                Image = Resources.iconTaskWork_Reject_Dark,
                ToolTip = "拒绝邀请",
            };
            _actionMap = new List<KeyValuePair<ListHeaderImageButton, TeamWorkActionType>>();
            _actionMap.Add(new KeyValuePair<ListHeaderImageButton, TeamWorkActionType>(_btnSetting, TeamWorkActionType.Setting));
            _actionMap.Add(new KeyValuePair<ListHeaderImageButton, TeamWorkActionType>(_btnReview, TeamWorkActionType.Review));
            _actionMap.Add(new KeyValuePair<ListHeaderImageButton, TeamWorkActionType>(_btnMerge, TeamWorkActionType.Merge));
            _actionMap.Add(new KeyValuePair<ListHeaderImageButton, TeamWorkActionType>(_btnEdit, TeamWorkActionType.Edit));
            _actionMap.Add(new KeyValuePair<ListHeaderImageButton, TeamWorkActionType>(_btnReject, TeamWorkActionType.Reject));
            _actionMap.Add(new KeyValuePair<ListHeaderImageButton, TeamWorkActionType>(_btnAccept, TeamWorkActionType.Accept));

            _txt = new ListTextView()
            {
                Y = 0,
                X = 60,
                Cursor = Cursors.Hand,
                ToolTip = "点击浏览任务详情",
            };
            _creator = new ListTextView() { Y = 0, X = 300 };
            _status = new ListTextView() { Y = 0, X = 300 };
            _time = new ListTextView() { Y = 0, X = 300 };
            Add(_txt);
            Add(_creator);
            Add(_status);
            Add(_time);
            Add(_btnEdit);
            Add(_btnMerge);
            Add(_btnReview);
            Add(_btnSetting);
            Add(_btnAccept);
            Add(_btnReject);

            _btnEdit.OnClick = _btnMerge.OnClick = _btnReview.OnClick = _btnSetting.OnClick = _btnAccept.OnClick = _btnReject.OnClick = _txt.OnClick = OnButtonClick;
        }

        public override void Update()
        {
            _btnEdit.Visible = _btnMerge.Visible = _btnReview.Visible = _btnSetting.Visible = false;

            // Only accepted actions take a slot, so hidden buttons leave no gaps. With Width 800
            // and a filter that passes only Edit and Reject, Edit goes to X 760 and Reject to 740.
            double right = Width - 20 - 20;
            foreach (var item in _actionMap)
            {
                // Reset first, so an action the current filter rejects does not stay visible from
                // an earlier Update.
                item.Key.Visible = false;
                if (ActionFilter == null || ActionFilter(item.Value))
                {
                    item.Key.X = right;
                    right -= 20;
                    item.Key.Visible = true;
                }
            }

            _txt.Text = TeamWork.Title;
            _txt.FontColor = FontColor;
            // Columns for Width 800: title from 60 to 350, creator from 350 to 500, date from 500
            // to 650 and status from 650 to 700. All of them are measured back from the right
            // edge, so they follow resizes.
            _txt.Width = Width - 60 - 450;

            _creator.X = Width - 100 - 150 - 50 - 150;
            _creator.Width = 150;
            _creator.FontColor = FontColor;
            _creator.Text = TeamWork.Account;

            // Finished equal to 1 selects the first text; any other value, 0 included, selects the
            // second.
            _status.Text = TeamWork.Finished == 1 ? "已结束" : "进行中";
            _status.FontColor = FontColor;
            _status.Width = 50;
            _status.X = Width - 100 - 50;

            _time.FontColor = FontColor;
            _time.Text = Time.ToLongDateString();
            _time.Width = 150;
            _time.X = Width - 100 - 50 - 150;
        }

        public TAction<TeamWorkRow, TeamWorkActionType> OnClick { get; set; }

        void OnButtonClick(UIElement btn)
        {
            // Edit is the fallback and is also the value for the edit button; the title text maps
            // to Setting, the same as the settings button.
            TeamWorkActionType type = TeamWorkActionType.Edit;
            if (btn == _btnMerge)
                type = TeamWorkActionType.Merge;
            else if (btn == _btnReview)
                type = TeamWorkActionType.Review;
            else if (btn == _btnSetting || btn == _txt)
                type = TeamWorkActionType.Setting;
            else if (btn == _btnAccept)
                type = TeamWorkActionType.Accept;
            else if (btn == _btnReject)
                type = TeamWorkActionType.Reject;

            if (OnClick != null)
                OnClick(this, type);
        }

        /// <summary>
        /// Paints the row's icon and, when the task's state changed or an invite is pending, a red
        /// dot. Nothing extra is drawn while TeamWork is null.
        /// </summary>
        protected override void DrawBackground(Graphics g)
        {
            base.DrawBackground(g);
            if (TeamWork != null)
            {
                if (Image != null)
                {
                    g.DrawImage(Image, new Rectangle(30, 10, 16, 16));
                }
                if (TeamWork.IsStateChanged || TeamWork.IsInvitePending)
                {
                    // The 8-pixel dot at (44, 4) overlaps the top-right corner of the 16-pixel
                    // icon drawn at (30, 10).
                    g.FillEllipse(new SolidBrush(Color.Red), new Rectangle(44, 4, 8, 8));
                }
            }
        }
    }
}
