/*
 * Shows editable text in a lightweight display object by placing a real WinForms RichTextBox over
 * it only while it is within the stage control's area. The boxes come from a static pool shared by
 * every TextEditor: UpdateInnerState takes one when the editor comes into view, and when it leaves
 * view it saves the text and returns the box. On every text change the box content is rebuilt so
 * that each entry of Swords.Words appears in red and the rest in ForeColor. Focus changes in the
 * box set IsEdit and SelectIndex, report through OnFocus and save the text through LoseFocus and
 * OnSave.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    using Weldania;
    using Weldania.Controls;
    using Weldania.Media;
    using Weldania.Utils;

    using System.Drawing;
    using System.Windows.Forms;
    using Weldania.Video.Subtitles.Serialize;
    using Weldania.Image;
    using Cursors = Weldania.Controls.Cursors;
    using MouseEventArgs = Weldania.Controls.MouseEventArgs;



    public class TextEditor : DisplayObject
    {
        #region 临时方案


        /// <summary>
        /// A pool of RichTextBoxes shared by all editors and guarded by a lock on itself, so only
        /// editors that are in view hold a live box.
        /// </summary>
        static System.Collections.Generic.Stack<RichTextBox> Cache = new System.Collections.Generic.Stack<RichTextBox>();
        /// <summary>
        /// A position off the control's visible area. Free parks boxes here, and UpdateInnerState
        /// treats this location as the mark of a recycled box.
        /// </summary>
        internal static Point CachingLocation = new Point(-1000, -1000);


        /// <summary>
        /// Reuses a pooled box if one is left and creates a configured one otherwise. A reused box
        /// keeps the text, colours and size it last had until the caller sets them.
        /// </summary>
        static RichTextBox Alloc() 
        {
            lock(Cache)
            {
                RichTextBox box = null;
                if (Cache.Count > 0)
                {
                    box = Cache.Pop();
                }
                else
                {
                    box = new RichTextBox();
                    box.BorderStyle = BorderStyle.None;
                    box.AutoSize = false;
                    box.Multiline = true;
                    box.TabStop = false;
                    box.WordWrap = true;
                    box.TabIndex = 1;
                    box.ScrollBars = RichTextBoxScrollBars.None;
                    box.Font = new Font("Microsoft YaHei", 10.0f);
                }
                return box;
            }
        }
        /// <summary>
        /// The box is only moved out of sight, not removed from the Controls collection it belongs
        /// to, so a reused box is still a child of its old parent.
        /// </summary>
        static void Free(RichTextBox tb)
        {
            tb.Location = CachingLocation;
            lock (Cache)
            {
                Cache.Push(tb);
            }
        }


        #endregion



        #region Propertys

        public string Text { get; set; }
        public float FontSize { get; set; } = 10.0f;
        public Color ForeColor { get; set; }
        public bool IsNeedTips = false;


        public Action<TextEditor> OnFocus { get; set; }
        public KeyPressEventHandler OnKeyPress { get; set; }
        public Action<string> OnSave { get; set; }

        /// <summary>
        /// IsEdit is true while the box has focus. SelectIndex holds the caret position to restore,
        /// or -1 when there is none.
        /// </summary>
        public bool IsEdit = false;
        public int SelectIndex = -1;

        System.Drawing.Font _font = null;
        System.Drawing.Brush _brush = null;
        RichTextBox _tbBox = null;

        #endregion


        #region 初始化
        public TextEditor()
        {
        }

        
        #endregion

        #region methord
        /// <summary>
        /// 更改内部组件状态
        /// </summary>
        public void UpdateInnerState() 
        {
            // Works out whether this editor lies within the stage control and takes or returns a
            // pooled box to match. Callers run it after every layout change, because the box is
            // placed at this object's global position. Without a stage control, Visible stays
            // false and nothing else is done.
            Point p;
            bool visible = false; ;
            Control ctrl = null;



            var pgb = new PointD();
            pgb = this.LocalToGlobal(pgb);
            p = pgb.ToPoint();
            if (Stage != null) ctrl = Stage as Control;

            if (ctrl != null)
            {
                // Even partial overlap counts as visible. Example: with a stage 600 high and
                // Height 50, Y from -50 to 600 keeps the box.
                if (p.Y > ctrl.Height || p.Y < -Height || p.X > ctrl.Width || p.X < -Width)
                    visible = false;
                else visible = true;

            }
            Visible = visible;

            if (ctrl != null)
            {
                if (!Visible)
                {
                    if (_tbBox != null)
                    {
                        _tbBox.LostFocus -= _tbBox_LostFocus;
                        _tbBox.GotFocus -= _tbBox_GotFocus;
                        _tbBox.Click -= _tbBox_Click;
                        _tbBox.TextChanged -= _tbBox_TextChanged;

                        
                        // The text is saved before the box goes back to the pool, so edits are not
                        // lost when the editor scrolls away.
                        LoseFocus(_tbBox.Text);

                        // The caret position is kept, and focus is moved to the stage so that the
                        // freed box does not keep the keyboard.
                        if (IsEdit)
                        {
                            SelectIndex = _tbBox.SelectionStart;
                            var ctrl2 = Stage as Control;
                            ctrl2.Focus();
                        }

                        Free(_tbBox);
                        _tbBox = null;
                    }
                }
                else
                {
                    if (_tbBox == null)
                    {
                        _tbBox = Alloc();

                        // Set before the handlers are attached, so it raises no recolouring pass here;
                        // the pass runs once the font below is set.
                        if (_tbBox.Text != Text) 
                            _tbBox.Text = Text;

                        // Restores focus and caret to a box that was being edited when it scrolled
                        // out.
                        if (IsEdit)
                        {
                            if (SelectIndex >= 0)
                            {
                                _tbBox.SelectionStart = SelectIndex;
                            }
                            _tbBox.Focus();
                        }

                        _tbBox.LostFocus += _tbBox_LostFocus;
                        _tbBox.GotFocus += _tbBox_GotFocus;
                        _tbBox.Click += _tbBox_Click;
                        _tbBox.TextChanged += _tbBox_TextChanged;
                        
                        _tbBox.KeyDown += _tbBox_KeyDown;

                        _tbBox.Font = new Font("Microsoft YaHei", FontSize);
                        // Setting the font repaints every word in it, so the sensitive words are coloured again.
                        _tbBox_TextChanged(_tbBox, EventArgs.Empty);
                    }

                    // A new box is added to the control here. A recycled box is still parked at
                    // CachingLocation, so it is not added again; the bounds update below brings it
                    // into place.
                    if (_tbBox.Location != TextEditor.CachingLocation)
                    {
                        if (!ctrl.Controls.Contains(_tbBox))
                        {
                            Rectangle _pRect = new Rectangle(p, new Size((int)Width, (int)Height));
                            _tbBox.SetBounds(_pRect.X, _pRect.Y, _pRect.Width, _pRect.Height);

                            ctrl.Controls.Add(_tbBox);
                        }
                    }

                    if (_tbBox.BackColor != this.BackColor)
                        _tbBox.BackColor = this.BackColor;


                    // Setting the colour repaints every word in it, so the sensitive words are coloured again.
                    if (_tbBox.ForeColor != ForeColor)
                    {
                        _tbBox.ForeColor = ForeColor;
                        _tbBox_TextChanged(_tbBox, EventArgs.Empty);
                    }

                    // The bounds are set only when they differ, to avoid needless layout work on
                    // every Update.
                    var pRect = new Rectangle(p, new Size((int)Width, (int)Height));
                    if (_tbBox.Bounds != pRect)
                    {

                        _tbBox.SetBounds(pRect.X, pRect.Y, pRect.Width, pRect.Height);
                    }

                }
            }
        }

        /// <summary>
        /// Return without Ctrl is swallowed, and focus moves to the main window, which raises
        /// LostFocus and so saves the text. Ctrl+Return is left to the box.
        /// </summary>
        private void _tbBox_KeyDown(object sender, KeyEventArgs e)
        {
            //chr 13 || chr 10==return
            if (e.KeyCode == Keys.Return && !e.Control)
            {
                e.SuppressKeyPress = true;

               (Program.MainUI as ContainerControl).ActiveControl = null;
                Program.MainUI.Focus(); 

            }

        }

        private void _tbBox_TextChanged(object sender, EventArgs e)
        {
            // Rebuilds the whole content so that the colouring is redone, then puts the caret back
            // at its old position. The rebuild's own changes are not handled again.
            var rtb = sender as RichTextBox;
            // The caret is read before the content is cleared, because clearing moves it; it is
            // restored after the rebuild.
            var index = rtb.SelectionStart;
            if (rtb != null)
            {
                var text = rtb.Text;
                rtb.TextChanged -= _tbBox_TextChanged;
                rtb.Text = "";
                IniTextBox(rtb, text, 0, text?.Length);
                rtb.TextChanged += _tbBox_TextChanged;
            }
            rtb.SelectionStart = index;
        }

        /// <summary>
        /// Appends text[index, index+hcount) to the box: the part before the first match in red,
        /// then the word, then the rest handled by a recursive call. Example: text "abXcd" with "X"
        /// listed, index 0, hcount 5 finds X at 2, appends "ab" through a call with count 2, then a
        /// red "X", then "cd" through a call with index 3 and count 5+0-2-1 = 2.
        /// </summary>
        void IniTextBox(RichTextBox box,string text,int index,int? hcount) 
        {



            if (string.IsNullOrEmpty(text)) return;
            // Also ends the recursion when a match sits right at the start of the range (count 0).
            if (hcount.Value<=0) return;

            //在指定下标之后找到了敏感词
            //记录下敏感词的起始下标
            int i = index;
            // Words are tried in list order, and the first word found anywhere in the range splits
            // it, not the match that comes earliest in the text.
            foreach (string 敏感词 in Swords.Words)
            {
                // Only the current range is searched, so no match can run past its end.
                index = text.IndexOf(敏感词, i,hcount.Value);
                if (index != -1)
                {
                    //敏感之前的内容，原文替换
                    IniTextBox(box,text,i,index - i);
                    box.SelectionColor = Color.Red;
                    box.AppendText(敏感词);
                    //敏感词过滤后面的内容，递归调用
                    IniTextBox(box, text,  index + 敏感词.Length, hcount.Value+i-index-敏感词.Length);

                    return;

                }
            }
            //敏感词不存在
            box.SelectionColor = ForeColor;
            // A selection colour set just before AppendText applies to the appended run.
            box.AppendText( text.Substring(i, hcount.Value));

            return;
        }

        /// <summary>
        /// Keeps SelectIndex up to date while editing so that scrolling away and back restores the
        /// caret.
        /// </summary>
        private void _tbBox_Click(object sender, EventArgs e)
        {
            if (IsEdit)
            {
                SelectIndex = _tbBox.SelectionStart;
            }
        }

        /// <summary>
        /// Entering the box marks the editor as editing and reports it; in a subtitle row this also
        /// causes a seek.
        /// </summary>
        private void _tbBox_GotFocus(object sender, EventArgs e)
        {
            IsEdit = true;
            SelectIndex = -1;
            if (OnFocus != null) OnFocus(this);
        }

        /// <summary>
        /// Leaving the box saves its text through LoseFocus.
        /// </summary>
        private void _tbBox_LostFocus(object sender, EventArgs e)
        {
            IsEdit = false;
            SelectIndex = -1;
            LoseFocus(_tbBox.Text);

        }

        /// <summary>
        /// Stores the text and hands it to OnSave. It is called both on loss of focus and when the
        /// box is freed.
        /// </summary>
        public void LoseFocus(string text)
        {
            Text = text;
            if (OnSave != null)
            {
                OnSave(this.Text);
            }
        }

        public void OnTextboxKeyPress(Object sender, KeyPressEventArgs e)
        {
            if (OnKeyPress != null)
            {
                OnKeyPress(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Sets the text cursor and builds the font and brush from FontSize and ForeColor as they
        /// stand at this call.
        /// </summary>
        public override void Create()
        {
            Cursor = Cursors.TextInsertion;
            _font = new System.Drawing.Font("Microsoft YaHei", FontSize);
            _brush = new SolidBrush(ForeColor);

            base.Create();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (OnFocus != null)
            {
                OnFocus(this);
            }
            base.OnMouseDown(e);

        }

        /// <summary>
        /// The tooltip shows Text only when IsNeedTips is set and the stage can show tooltips.
        /// </summary>
        protected override void OnMouseEnter()
        {
            base.OnMouseEnter();
            if (IsNeedTips && Stage is IToolTipManager)
            {
                var stage = (Stage as IToolTipManager);
                stage.ShowToolTip(Text);
            }
        }

        protected override void OnMouseOut()
        {
            base.OnMouseOut();
            if (IsNeedTips && Stage is IToolTipManager)
            {
                var stage = (Stage as IToolTipManager);
                stage.HideToolTip();
            }
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);



        }

        /// <summary>
        /// Pushes Text into a live box and puts the caret back at SelectIndex. Assigning the box
        /// text raises TextChanged, which recolours the content. Without a live box nothing
        /// happens, and the text is copied when a box is next taken.
        /// </summary>
        public void UpdateText()
        {
            if (_tbBox != null)
            {
                if (_tbBox.Text != Text)
                {
                    _tbBox.Text = Text;
                    if (SelectIndex >= 0)
                    {
                        _tbBox.SelectionStart = SelectIndex;
                    }
                }
            }
        }

    }
}
