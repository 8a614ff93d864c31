/*
 * One list row for a subtitle style, made of a clickable title followed by edit, accept and delete
 * icon buttons. Every click, including one on the title, goes through OnButtonClick, which maps
 * the element to an action and raises OnClick with this row. Update lays the buttons out from the
 * right in _actionMap's order and reads SubStyle.Title, so SubStyle must be set first.
 */
using System.Collections.Generic;
using Weldania.Controls;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using System.Drawing;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class SubStyleRow : ListRow
    {
        ListHeaderImageButton _btnEdit;
        ListHeaderImageButton _btnAccept;
        ListHeaderImageButton _btnDelete;
        ListTextView _txt;

        /// <summary>
        /// Fixes the right-to-left layout order: the first entry takes the rightmost slot.
        /// </summary>
        List<KeyValuePair<ListHeaderImageButton, SubStyleActionType>> _actionMap;

        public SubtitleStyle SubStyle { get; set; }

        public SubStyleRow()
        {
            _btnEdit = new ListHeaderImageButton()
            {
                Y = 15,
                Width = 10,
                Height = 10,
                Image = Resources.iconSubStyle_Edit,
                ToolTip = SR.NEditStyleSR,
            };
            _btnAccept = new ListHeaderImageButton()
            {
                Y = 15,
                Width = 10,
                Height = 10,
                Image = Resources.iconSubStyle_Accept,
                ToolTip = SR.ApplyStyleSR,
            };
            _btnDelete = new ListHeaderImageButton()
            {
                Y = 15,
                Width = 10,
                Height = 10,
                Image = Resources.iconSubStyle_Delete,
                ToolTip =SR.DeleteStyleSR,
            };
            _actionMap = new List<KeyValuePair<ListHeaderImageButton, SubStyleActionType>>();
            _actionMap.Add(new KeyValuePair<ListHeaderImageButton, SubStyleActionType>(_btnAccept, SubStyleActionType.Accept));
            _actionMap.Add(new KeyValuePair<ListHeaderImageButton, SubStyleActionType>(_btnDelete, SubStyleActionType.Delete));
            _actionMap.Add(new KeyValuePair<ListHeaderImageButton, SubStyleActionType>(_btnEdit, SubStyleActionType.Edit));

            _txt = new ListTextView()
            {
                Y = 0,
                X = 20,
                Cursor = Cursors.Hand,
                ToolTip = SR.EditStyleInfoSR,
            };
            Add(_txt);
            Add(_btnEdit);
            Add(_btnAccept);
            Add(_btnDelete);

            // One handler serves all four elements and tells them apart by reference.
            _btnEdit.OnClick = _btnAccept.OnClick = _btnDelete.OnClick = _txt.OnClick = OnButtonClick;

        }
        public override void Update()
        {
            // Worked layout for Width 300: Accept goes to X 240, Delete to 220 and Edit to 200.
            // The title starts at X 20 with width 180 and ends at 200, where Edit begins.
            double right =  Width - 40 - 20;
            foreach (var item in _actionMap)
            {
                item.Key.X = right;
                right -= 20;
            }
            _txt.Text = SubStyle.Title;
            _txt.FontColor = FontColor;
            _txt.Width = Width - 20 - 100;
        }
        public TAction<SubStyleRow, SubStyleActionType> OnClick { get; set; }
        void OnButtonClick(UIElement btn)
        {
            // Edit is the fallback, so both the edit button and the title text produce Edit.
            SubStyleActionType type = SubStyleActionType.Edit;
            if (btn == _btnAccept)
                type = SubStyleActionType.Accept;
            else if (btn == _btnDelete)
                type = SubStyleActionType.Delete;

            // With no handler attached, a click is ignored.
            if (OnClick != null)
                OnClick(this, type);
        }

       
    }
}
