/*
 * Lets the user pick an SRT or ASS subtitle file and import it into the session's current video.
 * ASS input is first turned into SRT lines plus a style table, then an SrtParser reads the lines
 * using one or two language codes chosen by the content radio buttons. Replace mode, after a
 * confirmation, swaps the video's subtitle list for the parsed one. Insert mode appends the parsed
 * subtitles only when none overlaps an existing one, then sorts. Both paths save the session and
 * close the dialog with OK, so Session must be set before the user presses the import button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Parsers;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI.Forms
{
    public partial class FrmImportSub : BaseSizeablePopupForm
    {
        public FrmImportSub()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            InitializeComponent();
        }
        /// <summary>
        /// Read by ImportSubFile for the target video and for saving, so the caller must assign it
        /// before the dialog is used.
        /// </summary>
        public AccountSession Session;
        /// <summary>
        /// Copied into the read-only path box on load; after that the box, not this field, holds
        /// the file that gets imported.
        /// </summary>
        public string Path;
        private void btnOk_Click(object sender, EventArgs e)
        {
            // A file that cannot be read or parsed gives a message instead of an unhandled error.
            try
            {
                this.ImportSubFile();
            }
            catch (NotSupportedException ex)
            {
                FrmMessageBox.Show(ex.Message, false);
            }
            catch (Exception)
            {
                FrmMessageBox.Show(SR.ImportSubErrorSR, false);
            }
        }

        private void btnOpenFile_Click(object sender, EventArgs e)
        {
            // The path box is read-only, so this callback and the Path field are the only ways its
            // text is set.
            FormHelper.OpenSubFile(this, path =>
            {
                this.tbImport.Text = path;
            }, "");
        }

        private void ImportSubFile()
        {
            AccountSession.WebLog("ImportSubFile");

            VideoData video = Session.Video;
            string path = this.tbImport.Text;

            if (string.IsNullOrEmpty(path))
            {
                FrmMessageBox.Show(SR.ImportChooseSR, false);
                return;
            }

            // Answering No to the confirmation leaves the video untouched and the dialog open.
            if (this.btnReplaceMode.Checked)
            {                
                if (FrmMessageBox.Show(SR.AllInOneWarnSR + "?", SR.OperationSR + SR.ConfirmSR, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Parsing runs before the old list is cleared, so a read or parse exception
                    // keeps the current subtitles.
                    var parser = ParseSrtFile(video, path);                                        
                    // Clear empties the existing list object itself, so any other reference to
                    // that list also sees it empty.
                    if (video.Subtitles != null)
                        video.Subtitles.Clear();
                    video.Subtitles = parser.Subtitles;
                    this.Session.Save(false);
                    this.DialogResult = DialogResult.OK;
                }
            }
            else
            {
                var parser = ParseSrtFile(video, path);
                // On any overlap nothing is added and the dialog stays open.
                if (CheckOverlap(parser.Subtitles, video.Subtitles))
                {
                    FrmMessageBox.Show(SR.ImportSubErrorSR, false);
                    return;
                }
                else
                {
                    // A missing list is replaced outright; only an appended list needs re-sorting,
                    // since new items land at its end.
                    if (video.Subtitles == null)
                        video.Subtitles = parser.Subtitles;
                    else
                    {
                        video.Subtitles.AddRange(parser.Subtitles);
                        video.Sort();
                    }
                    this.Session.Save(false);                        
                    this.DialogResult = DialogResult.OK;
                }
            }            
        }

        /// <summary>
        /// Compares every new subtitle against every existing one; null or empty input on either
        /// side reports no overlap.
        /// </summary>
        private bool CheckOverlap(List<SubtitleData> left, List<SubtitleData> right)
        {
            if (left == null || right == null || left.Count == 0 || right.Count == 0)
                return false;            
            foreach (var item in left)
            {
                foreach (var node in right)
                {
                    // Two ranges are disjoint only if one starts strictly after the other ends, so
                    // touching ends count as overlap: 5–8 against 8–10 gives 5 > 10 false and 8 <
                    // 8 false, hence true.
                    if (item.Start > node.End || item.End < node.Start)
                        continue;
                    else
                        return true;
                }
            }
            return false;
        }

        private SrtParser ParseSrtFile(VideoData video, string path)
        {
            // Both stay null for SRT input, so the parser gets no default style and no style
            // table.
            SubtitleStyle firstStyle = null;
            Dictionary<string, SubtitleStyle> styles = null;

            string[] srt = null;
            // Any path not ending in "srt" is read as ASS. An invalid ASS file throws
            // NotSupportedException, whose message btnOk_Click shows.
            if (path.EndsWith("srt", StringComparison.OrdinalIgnoreCase))
            {
                srt = File.ReadAllLines(path);
            }
            else
            {
                var reader = new Ass2Srt.AssReader(path);

                if (!reader.IsValid())
                {
                    throw new NotSupportedException(SR.NotCorrectASSFileSR + ": " + path);
                }

                var assScript = reader.ReadDialogues();
                styles = reader.ReadStyles();                
                var assAnalyzer = new Ass2Srt.AssAnalyzerForSrt(assScript);                
                srt = assAnalyzer.Analyze();                
                // The named style becomes the default only when the style table holds that key;
                // otherwise the default stays null.
                if (assAnalyzer.DefautName != null)
                {
                    if(styles.ContainsKey(assAnalyzer.DefautName))
                    {
                        firstStyle = styles[assAnalyzer.DefautName];
                    }
                }
            }            

            return ParseSrtFile(video, srt, firstStyle, styles);
        }

        private SrtParser ParseSrtFile(VideoData video, string[] lines, SubtitleStyle defaultStyle, Dictionary<string, SubtitleStyle> styles)
        {
            // The language list follows the content mode: mode10 gives LangFrom only, mode01 gives
            // LangTo only, and anything else gives LangFrom then LangTo.
            var list = new List<string>();
            if (this.btnMode10.Checked)
            {
                list.Add(video.LangFrom);
            }
            else if (this.btnMode01.Checked)
            {
                list.Add(video.LangTo);
            }
            else
            {
                list.Add(video.LangFrom);
                list.Add(video.LangTo);
            }
            var parser = new SrtParser(defaultStyle, styles);
            parser.Parse(lines, list.ToArray());

            return parser;
        }

        private void FrmImportSub_Load(object sender, EventArgs e)
        {
            this.tbImport.Text = this.Path;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;
        private TextBox tbImport;
        private UCButton btnOpenFile;
        private UCButton btnOk;
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmImportSub));
            this.btnOk = new Weldania.Video.Subtitles.WinFormUI.Forms.UCButton();
            this.btnMode11 = new System.Windows.Forms.RadioButton();
            this.btnMode01 = new System.Windows.Forms.RadioButton();
            this.btnMode10 = new System.Windows.Forms.RadioButton();
            this.btnOpenFile = new Weldania.Video.Subtitles.WinFormUI.Forms.UCButton();
            this.tbImport = new System.Windows.Forms.TextBox();
            this.ucText1 = new Weldania.Video.Subtitles.WinFormUI.Controls.UCText();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ucText2 = new Weldania.Video.Subtitles.WinFormUI.Controls.UCText();
            this.btnReplaceMode = new System.Windows.Forms.RadioButton();
            this.btnInsertMode = new System.Windows.Forms.RadioButton();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(80)))), ((int)(((byte)(101)))));
            this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOk.ForeColor = System.Drawing.Color.White;
            this.btnOk.Location = new System.Drawing.Point(564, 318);
            this.btnOk.Margin = new System.Windows.Forms.Padding(4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(130, 30);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = global::Weldania.Video.Subtitles.WinFormUI.Language.SR.ImportSubSR + "(&I)";
            this.btnOk.UseVisualStyleBackColor = false;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnMode11
            // 
            this.btnMode11.AutoSize = true;
            this.btnMode11.Checked = true;
            this.btnMode11.Location = new System.Drawing.Point(75, 114);
            this.btnMode11.Margin = new System.Windows.Forms.Padding(4);
            this.btnMode11.Name = "btnMode11";
            this.btnMode11.Size = new System.Drawing.Size(135, 24);
            this.btnMode11.TabIndex = 5;
            this.btnMode11.TabStop = true;
            this.btnMode11.Text = global::Weldania.Video.Subtitles.WinFormUI.Language.SR.ImportContainBothSR;
            this.btnMode11.UseVisualStyleBackColor = true;
            // 
            // btnMode01
            // 
            this.btnMode01.AutoSize = true;
            this.btnMode01.Location = new System.Drawing.Point(75, 79);
            this.btnMode01.Margin = new System.Windows.Forms.Padding(4);
            this.btnMode01.Name = "btnMode01";
            this.btnMode01.Size = new System.Drawing.Size(105, 24);
            this.btnMode01.TabIndex = 4;
            this.btnMode01.Text = global::Weldania.Video.Subtitles.WinFormUI.Language.SR.ImportContainTransSR;
            this.btnMode01.UseVisualStyleBackColor = true;
            // 
            // btnMode10
            // 
            this.btnMode10.AutoSize = true;
            this.btnMode10.Location = new System.Drawing.Point(75, 45);
            this.btnMode10.Margin = new System.Windows.Forms.Padding(4);
            this.btnMode10.Name = "btnMode10";
            this.btnMode10.Size = new System.Drawing.Size(105, 24);
            this.btnMode10.TabIndex = 3;
            this.btnMode10.Text = global::Weldania.Video.Subtitles.WinFormUI.Language.SR.ImportContainOriSR;
            this.btnMode10.UseVisualStyleBackColor = true;
            // 
            // btnOpenFile
            // 
            this.btnOpenFile.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(80)))), ((int)(((byte)(101)))));
            this.btnOpenFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOpenFile.ForeColor = System.Drawing.Color.White;
            this.btnOpenFile.Location = new System.Drawing.Point(564, 92);
            this.btnOpenFile.Margin = new System.Windows.Forms.Padding(4);
            this.btnOpenFile.Name = "btnOpenFile";
            this.btnOpenFile.Size = new System.Drawing.Size(110, 30);
            this.btnOpenFile.TabIndex = 1;
            this.btnOpenFile.Text = global::Weldania.Video.Subtitles.WinFormUI.Language.SR.ImportChooseSR + "(&O)";
            this.btnOpenFile.UseVisualStyleBackColor = false;
            this.btnOpenFile.Click += new System.EventHandler(this.btnOpenFile_Click);
            // 
            // tbImport
            // 
            this.tbImport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
            this.tbImport.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbImport.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.tbImport.Location = new System.Drawing.Point(51, 92);
            this.tbImport.Margin = new System.Windows.Forms.Padding(4);
            this.tbImport.Multiline = true;
            this.tbImport.Name = "tbImport";
            this.tbImport.ReadOnly = true;
            this.tbImport.Size = new System.Drawing.Size(503, 30);
            this.tbImport.TabIndex = 0;
            this.tbImport.TabStop = false;
            // 
            // ucText1
            // 
            this.ucText1.AutoSize = true;
            this.ucText1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ucText1.Location = new System.Drawing.Point(16, 9);
            this.ucText1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.ucText1.Name = "ucText1";
            this.ucText1.Size = new System.Drawing.Size(103, 19);
            this.ucText1.TabIndex = 6;
            this.ucText1.Text = global::Weldania.Video.Subtitles.WinFormUI.Language.SR.ImportFileOptSR + ":";
            this.ucText1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ucText1);
            this.panel1.Controls.Add(this.btnMode10);
            this.panel1.Controls.Add(this.btnMode11);
            this.panel1.Controls.Add(this.btnMode01);
            this.panel1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.panel1.Location = new System.Drawing.Point(20, 161);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(310, 137);
            this.panel1.TabIndex = 7;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ucText2);
            this.panel2.Controls.Add(this.btnReplaceMode);
            this.panel2.Controls.Add(this.btnInsertMode);
            this.panel2.Location = new System.Drawing.Point(341, 161);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(250, 137);
            this.panel2.TabIndex = 8;
            // 
            // ucText2
            // 
            this.ucText2.AutoSize = true;
            this.ucText2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ucText2.Location = new System.Drawing.Point(16, 9);
            this.ucText2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.ucText2.Name = "ucText2";
            this.ucText2.Size = new System.Drawing.Size(73, 19);
            this.ucText2.TabIndex = 6;
            this.ucText2.Text = global::Weldania.Video.Subtitles.WinFormUI.Language.SR.ImportOptSR + ":";
            this.ucText2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnReplaceMode
            // 
            this.btnReplaceMode.AutoSize = true;
            this.btnReplaceMode.Checked = true;
            this.btnReplaceMode.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnReplaceMode.Location = new System.Drawing.Point(75, 45);
            this.btnReplaceMode.Margin = new System.Windows.Forms.Padding(4);
            this.btnReplaceMode.Name = "btnReplaceMode";
            this.btnReplaceMode.Size = new System.Drawing.Size(120, 24);
            this.btnReplaceMode.TabIndex = 3;
            this.btnReplaceMode.TabStop = true;
            this.btnReplaceMode.Text = global::Weldania.Video.Subtitles.WinFormUI.Language.SR.ImportOverwriteSubSR;
            this.btnReplaceMode.UseVisualStyleBackColor = true;
            // 
            // btnInsertMode
            // 
            this.btnInsertMode.AutoSize = true;
            this.btnInsertMode.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnInsertMode.Location = new System.Drawing.Point(75, 79);
            this.btnInsertMode.Margin = new System.Windows.Forms.Padding(4);
            this.btnInsertMode.Name = "btnInsertMode";
            this.btnInsertMode.Size = new System.Drawing.Size(120, 24);
            this.btnInsertMode.TabIndex = 4;
            this.btnInsertMode.Text = global::Weldania.Video.Subtitles.WinFormUI.Language.SR.ImportInsertSubSR;
            this.btnInsertMode.UseVisualStyleBackColor = true;
            // 
            // FrmImportSub
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
            this.ClientSize = new System.Drawing.Size(730, 389);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnOpenFile);
            this.Controls.Add(this.tbImport);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmImportSub";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = global::Weldania.Video.Subtitles.WinFormUI.Language.SR.ImportSubSR;
            this.Load += new System.EventHandler(this.FrmImportSub_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton btnMode11;
        private System.Windows.Forms.RadioButton btnMode01;
        private System.Windows.Forms.RadioButton btnMode10;
        private Controls.UCText ucText1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private Controls.UCText ucText2;
        private System.Windows.Forms.RadioButton btnReplaceMode;
        private System.Windows.Forms.RadioButton btnInsertMode;
    }
}
