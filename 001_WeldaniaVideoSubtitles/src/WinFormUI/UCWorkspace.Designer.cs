namespace Weldania.Video.Subtitles.WinFormUI {
    partial class UCWorkspace {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCWorkspace));
            this.cvsLeft = new System.Windows.Forms.Panel();
            this.trace = new UCColorSlider();
            this.box = new UCVideoPlayer();
            this.Viewer = new Weldania.Video.Subtitles.WinFormUI.Controls.UCSubtitleViewer();
            this.cvsSubEditor = new System.Windows.Forms.Panel();
            this.pager = new UCSubTableBottomBar();
            this.EditorTable = new UCFastSubTable();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.cvsSound = new UCSoundDisplay();
            this.AddSubNote = new Weldania.Video.Subtitles.WinFormUI.Controls.UCAddSubNote();
            this.cvsRight = new System.Windows.Forms.Panel();
            this.btnZoomInSoundDisplay = new Weldania.Video.Subtitles.WinFormUI.Controls.UCImageButton();
            this.tableHeader = new Weldania.Video.Subtitles.WinFormUI.Controls.UCSubTableHeader();
            this.btnZoomOutSoundDisplay = new Weldania.Video.Subtitles.WinFormUI.Controls.UCImageButton();
            this.cvsLeft.SuspendLayout();
            this.cvsSubEditor.SuspendLayout();
            this.cvsSound.SuspendLayout();
            this.SuspendLayout();
            // 
            // cvsLeft
            // 
            this.cvsLeft.BackColor = System.Drawing.Color.Transparent;
            this.cvsLeft.Controls.Add(this.trace);
            this.cvsLeft.Controls.Add(this.box);
            this.cvsLeft.Controls.Add(this.Viewer);
            this.cvsLeft.Location = new System.Drawing.Point(0, 0);
            this.cvsLeft.Name = "cvsLeft";
            this.cvsLeft.Size = new System.Drawing.Size(584, 380);
            this.cvsLeft.TabIndex = 9;
            // 
            // trace
            // 
            this.trace.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.trace.BackColor = System.Drawing.Color.FromArgb(44, 60, 75);
            this.trace.BarInnerColor = System.Drawing.Color.LightSteelBlue;
            this.trace.BarOuterColor = System.Drawing.Color.LightSteelBlue;
            this.trace.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.trace.Clips = null;
            this.trace.ClipsBackColor = System.Drawing.Color.Empty;
            this.trace.Cursor = System.Windows.Forms.Cursors.Hand;
            this.trace.Duration = 0D;
            this.trace.LargeChange = 1u;
            this.trace.Location = new System.Drawing.Point(0, 306);
            this.trace.Maximum = 1000000;
            this.trace.Name = "trace";
            this.trace.Size = new System.Drawing.Size(584, 6);
            this.trace.SmallChange = 1u;
            this.trace.TabIndex = 12;
            this.trace.Text = "ucColorSlider1";
            this.trace.ThumbRoundRectSize = new System.Drawing.Size(8, 8);
            this.trace.ThumbSize = 0;
            this.trace.Value = 0;
            // 
            // box
            // 
            this.box.BackColor = System.Drawing.Color.FromArgb(24, 24, 24);
            this.box.EmptyImage = null;
            this.box.Image = null;
            this.box.IsPlaying = false;
            this.box.Location = new System.Drawing.Point(0, 0);
            this.box.Name = "box";
            this.box.OnOpenMediaClick = null;
            this.box.OnOpenMediaFile = null;
            this.box.OnToogle = null;
            this.box.OnVolumeChange = null;
            this.box.Size = new System.Drawing.Size(584, 304);
            this.box.TabIndex = 11;
            this.box.Text = "ucPlayerBox1";
            this.box.Volume = 0;
            // 
            // Viewer
            // 
            this.Viewer.BackColor = System.Drawing.Color.FromArgb(57, 80, 101);
            this.Viewer.Location = new System.Drawing.Point(0, 314);
            this.Viewer.Margin = new System.Windows.Forms.Padding(0);
            this.Viewer.Name = "Viewer";
            this.Viewer.Player = null;
            this.Viewer.Size = new System.Drawing.Size(584, 66);
            this.Viewer.Subtitle = null;
            this.Viewer.TabIndex = 10;
            // 
            // cvsSubEditor
            // 
            this.cvsSubEditor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cvsSubEditor.BackColor = System.Drawing.Color.FromArgb(38, 63, 84);
            this.cvsSubEditor.Controls.Add(this.pager);
            this.cvsSubEditor.Controls.Add(this.tableHeader);
            this.cvsSubEditor.Controls.Add(this.EditorTable);
            this.cvsSubEditor.Location = new System.Drawing.Point(-1, 379);
            this.cvsSubEditor.Name = "cvsSubEditor";
            this.cvsSubEditor.Size = new System.Drawing.Size(1403, 362);
            this.cvsSubEditor.TabIndex = 10;
            // 
            // pager
            // 
            this.pager.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pager.BackColor = System.Drawing.Color.FromArgb(38, 63, 84);
            this.pager.Count = 0;
            this.pager.HideSearchBox = false;
            this.pager.Location = new System.Drawing.Point(1, 334);
            this.pager.Margin = new System.Windows.Forms.Padding(4);
            this.pager.Name = "pager";
            this.pager.IsPagable = false;
            this.pager.PageNum = 0;
            this.pager.Pages = 0;
            this.pager.PageSize = 1;
            this.pager.Size = new System.Drawing.Size(1398, 26);
            this.pager.TabIndex = 3;
            // 
            // EditorTable
            // 
            this.EditorTable.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.EditorTable.BackColor = System.Drawing.Color.FromArgb(38, 63, 84);
            this.EditorTable.IsTranslateMode = true;
            this.EditorTable.IsPagable = false;
            this.EditorTable.Location = new System.Drawing.Point(0, 37);
            this.EditorTable.Margin = new System.Windows.Forms.Padding(4);
            this.EditorTable.Name = "EditorTable";
            this.EditorTable.Pager = null;
            this.EditorTable.Player = null;
            this.EditorTable.Size = new System.Drawing.Size(1403, 294);
            this.EditorTable.Subtitles = null;
            this.EditorTable.TabIndex = 0;
            this.EditorTable.Paint += new System.Windows.Forms.PaintEventHandler(this.EditorTable_Paint);
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 50;
            // 
            // cvsSound
            // 
            this.cvsSound.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cvsSound.BackColor = System.Drawing.Color.FromArgb(38, 63, 84);
            this.cvsSound.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.cvsSound.CanAddByDrag = true;
            this.cvsSound.Controls.Add(this.AddSubNote);
            this.cvsSound.Location = new System.Drawing.Point(584, 239);
            this.cvsSound.Name = "cvsSound";
            this.cvsSound.Player = null;
            this.cvsSound.Size = new System.Drawing.Size(818, 140);
            this.cvsSound.TabIndex = 9;
            this.toolTip.SetToolTip(this.cvsSound, Weldania.Video.Subtitles.WinFormUI.Language.SR.PromptSR);
            // 
            // AddSubNote
            // 
            this.AddSubNote.BackColor = System.Drawing.Color.FromArgb(100, 135, 206, 235);
            this.AddSubNote.Location = new System.Drawing.Point(2, 0);
            this.AddSubNote.Margin = new System.Windows.Forms.Padding(4);
            this.AddSubNote.Name = "AddSubNote";
            this.AddSubNote.Size = new System.Drawing.Size(760, 140);
            this.AddSubNote.TabIndex = 12;
            this.AddSubNote.Visible = false;
            this.AddSubNote.Click += new System.EventHandler(this.AddSubNote_Click);
            // 
            // cvsRight
            // 
            this.cvsRight.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cvsRight.BackColor = System.Drawing.Color.FromArgb(57, 80, 101);
            this.cvsRight.Location = new System.Drawing.Point(584, 0);
            this.cvsRight.Name = "cvsRight";
            this.cvsRight.Size = new System.Drawing.Size(816, 237);
            this.cvsRight.TabIndex = 11;
            // 
            // btnZoomInSoundDisplay
            // 
            this.btnZoomInSoundDisplay.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnZoomInSoundDisplay.BackgroundImage = Weldania.Video.Subtitles.WinFormUI.Properties.Resources.iconZoomIn;
            this.btnZoomInSoundDisplay.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnZoomInSoundDisplay.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnZoomInSoundDisplay.Image = null;
            this.btnZoomInSoundDisplay.Location = new System.Drawing.Point(1354, 241);
            this.btnZoomInSoundDisplay.Name = "btnZoomInSoundDisplay";
            this.btnZoomInSoundDisplay.OnClick = null;
            this.btnZoomInSoundDisplay.Size = new System.Drawing.Size(16, 16);
            this.btnZoomInSoundDisplay.TabIndex = 12;
            this.btnZoomInSoundDisplay.Text = "ucImageButton1";
            this.btnZoomInSoundDisplay.Visible = false;
            this.btnZoomInSoundDisplay.Click += new System.EventHandler(this.btnZoomInSoundDisplay_Click);
            // 
            // tableHeader
            // 
            this.tableHeader.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableHeader.BackColor = System.Drawing.Color.FromArgb(57, 80, 101);
            this.tableHeader.BackgroundImage = (System.Drawing.Image)resources.GetObject("tableHeader.BackgroundImage");
            this.tableHeader.IsTranslateMode = true;
            this.tableHeader.Location = new System.Drawing.Point(0, 0);
            this.tableHeader.Name = "tableHeader";
            this.tableHeader.OnAdjustTime = null;
            this.tableHeader.OnClearAll = null;
            this.tableHeader.OnClearRaw = null;
            this.tableHeader.OnClearTranslate = null;
            this.tableHeader.OnLangToChange = null;
            this.tableHeader.OnToogleClick = null;
            this.tableHeader.Size = new System.Drawing.Size(1403, 37);
            this.tableHeader.TabIndex = 2;
            // 
            // btnZoomOutSoundDisplay
            // 
            this.btnZoomOutSoundDisplay.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnZoomOutSoundDisplay.BackgroundImage = Weldania.Video.Subtitles.WinFormUI.Properties.Resources.iconZoomOut;
            this.btnZoomOutSoundDisplay.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnZoomOutSoundDisplay.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnZoomOutSoundDisplay.Image = null;
            this.btnZoomOutSoundDisplay.Location = new System.Drawing.Point(1378, 241);
            this.btnZoomOutSoundDisplay.Name = "btnZoomOutSoundDisplay";
            this.btnZoomOutSoundDisplay.OnClick = null;
            this.btnZoomOutSoundDisplay.Size = new System.Drawing.Size(16, 16);
            this.btnZoomOutSoundDisplay.TabIndex = 13;
            this.btnZoomOutSoundDisplay.Text = "ucImageButton2";
            this.btnZoomOutSoundDisplay.Visible = false;
            this.btnZoomOutSoundDisplay.Click += new System.EventHandler(this.btnZoomOutSoundDisplay_Click);
            // 
            // UCWorkspace
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.FromArgb(40, 60, 75);
            this.Controls.Add(this.btnZoomOutSoundDisplay);
            this.Controls.Add(this.btnZoomInSoundDisplay);
            this.Controls.Add(this.cvsRight);
            this.Controls.Add(this.cvsSubEditor);
            this.Controls.Add(this.cvsLeft);
            this.Controls.Add(this.cvsSound);
            this.Name = "UCWorkspace";
            this.Size = new System.Drawing.Size(1402, 741);
            this.Load += new System.EventHandler(this.UCWorkspace_Load);
            this.cvsLeft.ResumeLayout(false);
            this.cvsSubEditor.ResumeLayout(false);
            this.cvsSound.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel cvsLeft;
        private System.Windows.Forms.Panel cvsSubEditor;
        private UCSoundDisplay cvsSound;
        private UCFastSubTable EditorTable;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCSubtitleViewer Viewer;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCSubTableHeader tableHeader;
        private UCSubTableBottomBar pager;
        private System.Windows.Forms.ToolTip toolTip;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCAddSubNote AddSubNote;
        private UCVideoPlayer box;
        private UCColorSlider trace;
        private System.Windows.Forms.Panel cvsRight;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCImageButton btnZoomInSoundDisplay;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCImageButton btnZoomOutSoundDisplay;
    }
}
