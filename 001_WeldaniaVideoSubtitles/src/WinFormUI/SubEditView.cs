/*
 * Shows one subtitle as a row of a list: its number, start and end time views, a raw text editor,
 * an optional translation editor and three icon buttons for style, preview and delete. Create must
 * run once Data is set, because it reads Data to build the children and hooks Data.OnChanged so
 * that changes made elsewhere reach the editors. The children never talk to the host directly:
 * their clicks and focus changes are passed out through the OnFocus, OnLoseFocus, OnSeek,
 * OnSubtitlePreview and OnSubtitleDelete fields. Update lays out the columns and copies Data and
 * the selection colour into the children each time it runs, and DrawBackground draws the column
 * separators.
 */
using Weldania.Controls;
using Weldania.Image;
using Weldania.Media;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;
using _Label = Weldania.Controls.Label;
using _ImageView = Weldania.Controls.ImageView;
using Cursors = Weldania.Controls.Cursors;
using MouseEventArgs = Weldania.Controls.MouseEventArgs;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class SubEditView : Container
    {

        public SubtitleInfo Data { get; set; }
       
        /// <summary>
        /// Forwarded from the time views and the text editors with the editor that took focus, so
        /// the host knows which TextEditor is active.
        /// </summary>
        public Action<TextEditor> OnFocus;

        /// <summary>
        /// Called with null after a time view or an icon button is clicked, which lets the host
        /// treat no editor as focused.
        /// </summary>
        public Action<TextEditor> OnLoseFocus;

        public Action<SubtitleInfo> OnActive = null;
        /// <summary>
        /// Host hook that moves playback to Data. It fires on a press on the row, on a time view
        /// click and whenever a text editor gets focus.
        /// </summary>
        public Action<SubtitleInfo> OnSeek=null;
        public Action<SubtitleInfo> OnSubtitleDelete = null;
        public Action<SubtitleInfo> OnSubtitlePreview = null;

        #region Field
        /// <summary>
        /// 列表项背景色
        /// </summary>
        public Color SelectedBgColor = Color.FromArgb(0xff, 0xE6, 0xE6, 0xE6);
        /// <summary>
        /// Update chooses SelectedBgColor or BgColor by Selected and copies the result to every
        /// text editor and time view, so a change to either colour shows only after the next
        /// Update.
        /// </summary>
        public Color BgColor = Color.FromArgb(0xff, 0xF1, 0xF1, 0xF1);


        /// <summary>
        /// 翻译审校通过颜色
        /// </summary>
        private Color PassColor = Color.FromArgb(0xD1, 0xEA, 0xFF);
        /// <summary>
        /// 翻译审校警示颜色
        /// </summary>
        private Color WarnColor = Color.FromArgb(0x46, 0xA5, 0xF6);


        /// <summary>
        /// 文本输入框内容内边距
        /// </summary>
        public int TextPadding = 10;

        /// <summary>
        /// 列表项第一列（序号）宽度
        /// </summary>
        public int NumColumnWidth = 40;
        /// <summary>
        /// 列表项第二列（时间）宽度
        /// </summary>
        public int TimeColumnWidth = 144;
        /// <summary>
        /// 列表项最后一列（操作）宽度
        /// </summary>
        public int CmdColumnWidth = 80;
        #endregion
        #region Property


        private bool _selected;
        /// <summary>
        /// 列表项是否被选中
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            // Storing the flag repaints nothing; the row colour changes on the next Update.
            set
            {
                if (_selected == value) return;
                _selected = value;
            }
        }

        private bool _isTranslateMode = true;
        /// <summary>
        /// 翻译编辑模式开关
        /// </summary>
        public bool IsTranslateMode
        {
            get { return _isTranslateMode; }
            // The column layout, the translation editor's placement and the middle separator line
            // all read this flag, so a change takes effect on the next Update and draw.
            set
            {
                if (_isTranslateMode == value) return;
                _isTranslateMode = value;
            }
        }

        /// <summary>
        /// Children are built in Create rather than here, because building them needs Data.
        /// </summary>
        public SubEditView()
        {
            BackColor = BgColor;
        }
        /// <summary>
        /// The width left over after the number, time and command columns, split in two when both
        /// text columns are shown. Example with Width 800: (800-40-144-80)/2 = 268 in translate
        /// mode, 536 otherwise.
        /// </summary>
        private int TextBoxWidth
        {
            get { return IsTranslateMode ? ((int)Width - NumColumnWidth - TimeColumnWidth - CmdColumnWidth) / 2 :  (int)Width - NumColumnWidth - TimeColumnWidth - CmdColumnWidth; }
        }
        private int ColumnText1X
        {
            get { return NumColumnWidth + TimeColumnWidth; }
        }

        /// <summary>
        /// With Width 800 this is 452 in translate mode. In single-column mode it is 720, the same
        /// as ColumnCmdX, so the raw text column runs up to the command column.
        /// </summary>
        private int ColumnText2X
        {
            get { return NumColumnWidth + TimeColumnWidth + TextBoxWidth; }
        }

        private int ColumnCmdX
        {
            get { return (int)Width - CmdColumnWidth; }
        }
        #endregion

        #region Event

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // OnSeek is called with a null check here, like every other callback in this
            // class.
            if (OnSeek != null) OnSeek(Data);
        }
        #endregion

        _ImageView _btnEditStyle,_btnDelete,_btnPreview;


        #region Method
        /// <summary>
        /// Data must be set first, since every child is filled from it. Each callback closure
        /// checks for null when it fires, so the host may assign the hooks before or after Create.
        /// </summary>
        public override void Create()
        {
            _lbNum = new _Label();
            _lbNum.Height = 65;
            _lbNum.Text = Data.NumString;
            _lbNum.Alignment = ContentAlignment.MiddleCenter;

            _tvStart = new SubTimeView();
            _tvStart.IsStart = true;
            _tvStart.Subtitle = Data;
            _tvStart.OnFocus = (editor) => { if (OnFocus != null)  OnFocus(editor); } ;
            // A click on a time view seeks and then reports that no editor is focused.
            _tvStart.OnClick = (view) =>{ if (OnSeek != null) OnSeek(Data); if (OnLoseFocus != null) OnLoseFocus(null); } ;
            _tvStart.Height = 20;
            _tvStart.BackColor = BackColor;

            _tvEnd = new SubTimeView();
            _tvEnd.IsStart = false;
            _tvEnd.Subtitle = Data;
            _tvEnd.OnFocus = (editor) => { if (OnFocus != null) OnFocus(editor); };
            _tvEnd.OnClick = (view) => { if (OnSeek != null) OnSeek(Data); if (OnLoseFocus != null) OnLoseFocus(null); };

            _tvEnd.Height = 20;
            _tvEnd.BackColor = BackColor;

            _txtRaw = new TextEditor();
            _txtRaw.Text = Data.TextRaw;
            // OnSave fires when the editor loses focus or scrolls out of view, and it writes the
            // edit straight into Data. The lambda ignores its argument and reads the editor's
            // Text, which LoseFocus has just set to the same value.
            _txtRaw.OnSave= (text) => { Data.TextRaw = _txtRaw.Text; };

            // Focusing a text editor also seeks, so playback follows the line being edited.
            _txtRaw.OnFocus = (editor) => { if (OnFocus != null) OnFocus(editor); if (OnSeek != null) OnSeek(Data); };
            _txtRaw.Height = 50;
            _txtRaw.ForeColor = Color.FromArgb(95, 93, 70);
            _txtRaw.BackColor = BackColor;



            _txtTranslate = new TextEditor();
            _txtTranslate.Text = Data.TextTranslated;
            _txtTranslate.OnSave= (text) =>
            {
                Data.TextTranslated = _txtTranslate.Text;
            };

            _txtTranslate.OnFocus=(editor)=> { if (OnFocus != null) OnFocus(editor);if (OnSeek!= null) OnSeek(Data); };
            _txtTranslate.Height = 50;
            _txtTranslate.ForeColor = Color.FromArgb(95, 93, 70);
            _txtTranslate.BackColor = BackColor;

            _btnEditStyle = new _ImageView { Width = 14, Height = 14, Y = 20, Cursor = Cursors.Hand, Image = Resources.iconSubStyle_EditItem };
            _btnPreview = new _ImageView { Width = 14, Height = 14, Y = 20, Cursor = Cursors.Hand, Image = Resources.icon_playClip };
            _btnDelete = new _ImageView { Width = 14, Height = 14, Y = 20, Cursor = Cursors.Hand, Image = Resources.icon_deleteClip };

            _btnPreview.OnClick = (view) => { if (OnSubtitlePreview != null) OnSubtitlePreview(Data);  if (OnLoseFocus != null) OnLoseFocus(null); }; 
            _btnDelete.OnClick = (view) => { if (OnSubtitleDelete != null) OnSubtitleDelete(Data); if (OnLoseFocus != null) OnLoseFocus(null); }; 
            // The dialog is given Data's own style, or a new titled SubtitleStyle if Data has
            // none. Data.SubStyle is reassigned only when the dialog returns OK.
            _btnEditStyle.OnClick = (view) => {
                var style = new SubtitleStyle();
                style.Title = "自定义样式";
                var frm = new FrmEditSubStyle();
                frm.SubStyle = Data.SubStyle??style;
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    style = frm.SubStyle;
                    Data.SubStyle = style;
                }  
            };

            // Keeps the editors in step when Data changes outside this row; see Data_OnChanged.
            Data.OnChanged += Data_OnChanged;

            Add(_tvStart);
            Add(_tvEnd);
            Add(_txtRaw);
            Add(_txtTranslate);
            Add(_lbNum);
            Add(_btnEditStyle);
            Add(_btnPreview);
            Add(_btnDelete);



        }

        /// <summary>
        /// Unlike Update, this pushes the new text into an editor's live RichTextBox through
        /// UpdateText, so the change shows at once.
        /// </summary>
        private void Data_OnChanged(SubtitleInfo sender, EventArgs e)
        {
            _txtRaw.Text = Data.TextRaw;
            _txtRaw.UpdateText();
            _txtTranslate.Text = Data.TextTranslated;
            _txtTranslate.UpdateText();
        }

        /// <summary>
        /// Lays out every child, then calls UpdateInnerState last, because that step reads each
        /// editor's position on screen to place or free its RichTextBox.
        /// </summary>
        public override void Update()
        {
            // UpdateInnerState later recomputes Visible from the position on screen, which is why
            // the X below also moves the editor 500 pixels right in single-column mode, where it
            // usually falls outside the stage so that its box is released.
            this._txtTranslate.Visible = IsTranslateMode;
            _lbNum.X = 0; _lbNum.Y = 0; _lbNum.Text = Data.NumString; _lbNum.Width = NumColumnWidth;

            // The time views sit 12 pixels inside the time column on each side: with the default
            // widths they start at X 52 and are 120 wide, the start view at Y 10 and the end view
            // at Y 33.
            _tvStart.Width = TimeColumnWidth-24; _tvStart.Height = 20;  _tvStart.X = NumColumnWidth+12; _tvStart.Y = 10;

            _tvEnd.X = NumColumnWidth + 12;
            _tvEnd.Height = 20;
            _tvEnd.Y = 33;
            _tvEnd.Width = TimeColumnWidth-24;


            _txtRaw.X = ColumnText1X + 5;
            // Equals TextBoxWidth - 10, leaving 5 pixels each side. Example: 452 - 184 - 10 = 258
            // wide at X 189.
            _txtRaw.Width = ColumnText2X - ColumnText1X - 10;
            _txtRaw.Y = 5;

            _txtTranslate.X = IsTranslateMode? ColumnText2X + 5 : this.ColumnText2X+500;
            _txtTranslate.Y = 5;
            _txtTranslate.Width = ColumnText2X - ColumnText1X - 10;



            // The buttons sit 16 pixels apart from the right edge: with Width 800 delete is at
            // 760, preview at 744 and style at 728, all inside the command column, which starts at
            // 720.
            _btnDelete.X = this.Width - 40;
            _btnPreview.X = this._btnDelete.X-16;
            this._btnEditStyle.X = _btnPreview.X - 16;


            BackColor = Selected ? SelectedBgColor : BgColor;

            _txtTranslate.BackColor = BackColor;
            _txtRaw.BackColor = BackColor;
            _tvEnd.BackColor = BackColor;
            _tvStart.BackColor = BackColor;

            // Setting Text alone does not change a RichTextBox that is already shown;
            // UpdateInnerState copies Text only when it takes a new box from the pool.
            _txtRaw.Text = Data.TextRaw;

            _txtTranslate.Text = Data.TextTranslated;

            _txtRaw.UpdateInnerState();
            _txtTranslate.UpdateInnerState();
            _tvStart.UpdateInnerState();
            _tvEnd.UpdateInnerState();
        }

        /// <summary>
        /// Both texts are trimmed, and a null editor text becomes an empty string. Nothing happens
        /// while Data is null.
        /// </summary>
        internal void SaveText()
        {
            if (Data == null) return;
            if (_txtRaw.Text != null)
            {
                Data.TextRaw = _txtRaw.Text.Trim();
            }
            else
            {
                Data.TextRaw = "";
            }

            if(_txtTranslate.Text!=null)
            { 
            Data.TextTranslated = _txtTranslate.Text.Trim();
            }
            else
            {
                Data.TextTranslated = "";
            }


            _tvStart.BackColor = BackColor;

        }


        #region 子控件
        _Label _lbNum;
        SubTimeView _tvStart;
        SubTimeView _tvEnd;
        TextEditor _txtRaw;
        TextEditor _txtTranslate;
        #endregion 子控件

        #endregion


        #region Draw

        /// <summary>
        /// 绘制分割线
        /// </summary>
        /// <param name="g"></param>
        private void DrawLines(Graphics g)
        {
            // Draws the row border and the column separators. Each dark line has a white line one
            // pixel to its right, and the top edge gets a white line one pixel below the border.
            Color c1 = Color.FromArgb(207, 207, 207);
            Color c2 = Color.FromArgb(255, 255, 255);
            using (SolidBrush blackBrush = new SolidBrush(c1))
            using (SolidBrush whiteBrush = new SolidBrush(c2))
            using (Pen blackPen = new Pen(blackBrush))
            using (Pen whitePen = new Pen(whiteBrush))
            {
                bool translate = IsTranslateMode;

                g.DrawRectangle(blackPen, new Rectangle(0, 0, (int)Width - 1, (int)(Height)-1));

                g.DrawLine(whitePen, 1, 1, (int)Width - 2, 1);
                g.DrawLine(whitePen, 1, (int)(Height), (int)(Width-2), (int)(Height));

                g.DrawLine(blackPen, NumColumnWidth, 0, NumColumnWidth, (int)Height);
                g.DrawLine(blackPen, ColumnText1X, 0, ColumnText1X, (int)Height);
                // The separator between the two text columns exists only in translate mode;
                // otherwise ColumnText2X falls on the command column line.
                if (translate) g.DrawLine(blackPen, ColumnText2X, 0, ColumnText2X, (int)Height);
                g.DrawLine(blackPen, ColumnCmdX, 0, ColumnCmdX, (int)Height);

                g.DrawLine(whitePen, 1, 1, 1, (int)Height - 1);
                g.DrawLine(whitePen, ColumnText1X + 1, 1, ColumnText1X + 1, (int)Height - 1);
                if(translate) g.DrawLine(whitePen, ColumnText2X + 1, 1, ColumnText2X + 1, (int)Height - 1);
                g.DrawLine(whitePen, ColumnCmdX + 1, 1, ColumnCmdX + 1, (int)Height - 1);
            }
        }
        /// <summary>
        /// The base fill runs first so the lines are drawn over it.
        /// </summary>
        protected override void DrawBackground(Graphics g)
        {
            base.DrawBackground(g); 
            DrawLines(g);
        }
        #endregion



    }
}
