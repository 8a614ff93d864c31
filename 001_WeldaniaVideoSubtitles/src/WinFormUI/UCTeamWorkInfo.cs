/*
 * Builds a fixed-layout panel for one team task: the constructor stacks labelled rows top to
 * bottom and creates the command buttons, VData copies a task into the fields, and
 * SaveInputToVData copies edits back into it. LayoutControls reads the workspace's ViewMode and
 * Editable to choose which buttons show and which fields lock, then stacks the visible buttons
 * below the rows. UpdateControlsEnable then enables them from the current task, the workspace's
 * segments and the signed-in account. Both methods do nothing until Workspace is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The task panel of the team workspace: title, video, language pair, creator and the end
    /// flag of VData, and the commands the workspace's ViewMode allows (create; save, delete,
    /// review, edit for the creator; accept, reject, edit for an invited account). Each command
    /// only raises its handler; the workspace does the work.
    /// </summary>
    public class UCTeamWorkInfo : UserControl
    {
        TextBox _tbTitle = new TextBox();
        Label _lbFile = new Label { AutoEllipsis = true };
        ComboBox _cbFrom = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Title" };
        ComboBox _cbTo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Title" };
        Label _lbCreator = new Label();
        Label _lbTime = new Label();
        CheckBox _cbFinished = new CheckBox { Text = "任务已结束", AutoSize = true };
        Button _btnNew, _btnStore, _btnDelete, _btnReview, _btnEdit, _btnAccept, _btnReject;
        /// <summary>
        /// Top of the next row: AddRow moves it down 32 per row, so after the seven rows and the
        /// extra 10 it is 20 + 7 × 32 + 10 = 254, where LayoutControls starts the button stack.
        /// </summary>
        int _y = 20;
        TeamVideoData _vData;

        public UCTeamWorkspace Workspace { get; set; }
        public Action<UCTeamWorkInfo> OnNewTeamWork { get; set; }
        public Action<UCTeamWorkInfo> OnStoreTeamWork { get; set; }
        public Action<UCTeamWorkInfo> OnDeleteTeamWork { get; set; }
        public Action<UCTeamWorkInfo> OnAcceptTeamWork { get; set; }
        public Action<UCTeamWorkInfo> OnRejectTeamWork { get; set; }
        public Action<UCTeamWorkInfo> OnEditTeamWork { get; set; }
        public Action<UCTeamWorkInfo> OnReviewTeamWork { get; set; }

        public UCTeamWorkInfo()
        {
            Font = new Font("Microsoft YaHei", 9f);
            // Each combo box gets the result of its own Find call for the two codes; the VData
            // setter also selects by Find, so selection depends on Find returning items that match
            // the ones added here.
            foreach (var code in new[] { "EN", "CN" })
            {
                _cbFrom.Items.Add(LangsHelper.Find(code));
                _cbTo.Items.Add(LangsHelper.Find(code));
            }
            AddRow("任务标题", _tbTitle);
            AddRow("视频文件", _lbFile);
            AddRow("原文语言", _cbFrom);
            AddRow("译文语言", _cbTo);
            AddRow("发起者", _lbCreator);
            AddRow("创建时间", _lbTime);
            // The check box has no label but still sits at x 90 with the fields, and since it is
            // AutoSize, AddRow keeps its own size.
            AddRow(null, _cbFinished);
            _y += 10;
            // The handler is passed as a getter and read at click time, so handlers assigned after
            // construction are still called; the buttons get no position here.
            _btnNew = AddButton("创建任务", () => OnNewTeamWork);
            _btnStore = AddButton("保存任务", () => OnStoreTeamWork);
            _btnDelete = AddButton("删除任务", () => OnDeleteTeamWork);
            _btnReview = AddButton("审校字幕", () => OnReviewTeamWork);
            _btnAccept = AddButton("接受邀请", () => OnAcceptTeamWork);
            _btnReject = AddButton("拒绝邀请", () => OnRejectTeamWork);
            _btnEdit = AddButton("编辑字幕", () => OnEditTeamWork);
        }

        void AddRow(string label, Control c)
        {
            if (label != null) Controls.Add(new Label { Text = label, Location = new Point(16, _y + 3), Size = new Size(70, 20) });
            c.Location = new Point(90, _y);
            // Width is read at call time, and the Right anchor then keeps the field's right edge a
            // fixed distance from the panel's as it resizes.
            if (!c.AutoSize) c.Size = new Size(Width - 110, 24);
            c.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            Controls.Add(c);
            _y += 32;
        }

        Button AddButton(string text, Func<Action<UCTeamWorkInfo>> handler)
        {
            var btn = new Button { Text = text, Size = new Size(100, 30), FlatStyle = FlatStyle.Flat, BackColor = Color.White };
            btn.Click += (s, e) =>
            {
                var h = handler();
                if (h != null) h(this);
            };
            Controls.Add(btn);
            return btn;
        }

        /// <summary>
        /// Fills the fields from the task (a new task's video, a stored task).
        /// </summary>
        public TeamVideoData VData
        {
            get { return _vData; }
            set
            {
                _vData = value;
                // A null task leaves the fields showing what they held but still refreshes the
                // buttons.
                if (_vData != null)
                {
                    _tbTitle.Text = _vData.Title;
                    _lbFile.Text = _vData.VideoFileName;
                    _cbFrom.SelectedItem = LangsHelper.Find(_vData.LangFrom);
                    _cbTo.SelectedItem = LangsHelper.Find(_vData.LangTo);
                    _lbCreator.Text = _vData.Account;
                    _lbTime.Text = _vData.CreatedAt.ToString("yyyy-MM-dd HH:mm");
                    _cbFinished.Checked = _vData.Finished == 1;
                }
                UpdateControlsEnable();
            }
        }

        string Lang(ComboBox cb)
        {
            var item = cb.SelectedItem as LangItem;
            return item == null ? null : item.Key;
        }

        public bool CheckLangs()
        {
            // Two empty selections count as equal, so the check fails when neither language is
            // chosen; EN and CN passes, EN and EN fails.
            return Lang(_cbFrom) != Lang(_cbTo);
        }

        public void SaveInputToVData()
        {
            if (_vData == null) return;
            _vData.Title = _tbTitle.Text.Trim();
            _vData.LangFrom = Lang(_cbFrom);
            _vData.LangTo = Lang(_cbTo);
            // Stored as 1 or 0, the same encoding the VData setter reads back with == 1.
            _vData.Finished = _cbFinished.Checked ? 1 : 0;
        }

        /// <summary>
        /// Shows the commands of the workspace's ViewMode, stacked from the top, and locks the
        /// fields of a task this account may only view.
        /// </summary>
        public void LayoutControls()
        {
            if (Workspace == null) return;
            var mode = Workspace.ViewMode;
            _btnNew.Visible = mode == TeamWorkViewMode.Add;
            _btnStore.Visible = _btnDelete.Visible = _btnReview.Visible = mode == TeamWorkViewMode.Update;
            _btnAccept.Visible = _btnReject.Visible = mode == TeamWorkViewMode.View;
            _btnEdit.Visible = mode != TeamWorkViewMode.Add;
            _tbTitle.ReadOnly = !Workspace.Editable;
            _cbFrom.Enabled = _cbTo.Enabled = Workspace.Editable;
            _cbFinished.Enabled = mode == TeamWorkViewMode.Update;
            // Only visible buttons take a slot, 40 apart in the fixed order: in View mode accept,
            // reject and edit land at 254, 294 and 334.
            int y = _y;
            foreach (var btn in new[] { _btnNew, _btnStore, _btnDelete, _btnReview, _btnAccept, _btnReject, _btnEdit })
            {
                if (!btn.Visible) continue;
                btn.Location = new Point(90, y);
                y += 40;
            }
            // Visibility is set here, but enabling is left to UpdateControlsEnable, which the
            // VData setter also calls, so both follow the current task.
            UpdateControlsEnable();
        }

        /// <summary>
        /// Create needs a video and segments; delete needs no other account to have accepted;
        /// accept, reject and edit need an invitation of this account.
        /// </summary>
        public void UpdateControlsEnable()
        {
            if (Workspace == null) return;
            // Needs an account session; a task that does not list this account as a member
            // disables edit, accept and reject together.
            string me = AccountSession.Instance.AccountId;
            _btnNew.Enabled = _vData != null && Workspace.Segments.Count > 0;
            _btnDelete.Enabled = Workspace.Segments.CanSafeDelete();
            bool member = _vData != null && _vData.ContainMember(me);
            _btnEdit.Enabled = _btnAccept.Enabled = _btnReject.Enabled = member;
        }
    }
}
