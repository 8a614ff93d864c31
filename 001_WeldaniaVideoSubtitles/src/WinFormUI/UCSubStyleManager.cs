/*
 * Shows a list of subtitle styles beneath a custom-painted title strip. On load it initializes the
 * list, hands it the current OnApply callback, loads the styles and then calls UpdateDisplay, so
 * OnApply must be assigned before Load for the list to receive it. The list sits at y=37, directly
 * under the painted divider line.
 */
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI {
    public class UCSubStyleManager: UserControl {
        private ColorDialog diaColor;
        private UCSubStyleList styles;

        public Action<SubtitleStyle> OnApply{get;set;}
        private IContainer components = null;
        public UCSubStyleManager() {
            InitializeComponent();
        }

        private void UCSetting_Load(object sender,EventArgs e) {
            styles.Init();
            // Copies the delegate held at this moment, so assigning OnApply after Load does not
            // reach the list.
            styles.OnApply=OnApply;
            styles.LoadStyles();
            UpdateDisplay();
        }
            
        public void UpdateDisplay() {
            if(AccountSession.Instance == null || AccountSession.Instance.Video == null)
                return;
        }
        
        #region visual UI
        protected override void OnPaintBackground(PaintEventArgs e) {
            base.OnPaintBackground(e);

            // The outlined box spans (4,4) to (184,54), and the title text is laid out in its
            // upper 28 pixels.
            Rectangle border=new Rectangle(4,4,180,50);
            Rectangle tiltle=new Rectangle(4,4,180,28);
            Color color=Color.FromArgb(41,56,71);

            var g=e.Graphics;
            using(Brush backBrush=new SolidBrush(Color.FromArgb(57,80,101)))
            using(Brush borderBrush=new SolidBrush(color))
            using(Pen pen=new Pen(backBrush))
            using(Pen borderPen=new Pen(borderBrush,2)) {
                g.DrawRectangle(borderPen,border);
                // The divider at y=37 lines up with the top edge of the style list placed in
                // InitializeComponent.
                g.DrawLine(borderPen,0,37,this.Width,37);
                g.FillRectangle(backBrush,border);

                // A throwaway style supplies the font, size and white color used only to draw the
                // title text.
                var fontStyle=new SubtitleStyle();
                fontStyle.FontName="Microsoft YaHei";
                fontStyle.FontSize=14;
                fontStyle.FontColor=Color.White.ToArgb();
                GraphicsHelper.DrawString(g,SR.SubStyleNameSR,tiltle,fontStyle,false);
            }
        }
        #endregion

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent() {
            this.diaColor = new System.Windows.Forms.ColorDialog();
            this.styles = new UCSubStyleList();
            this.SuspendLayout();
            // 
            // styles
            // 
            this.styles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.styles.BackColor = System.Drawing.Color.FromArgb(57, 80, 101);
            this.styles.Location = new System.Drawing.Point(0, 37);
            this.styles.Name = "styles";
            this.styles.Size = new System.Drawing.Size(520, 227);
            this.styles.TabIndex = 0;
            this.styles.Text = "ucSubStyleList1";
            // 
            // UCSubStyleManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(38, 63, 84);
            this.Controls.Add(this.styles);
            this.DoubleBuffered = true;
            this.Name = "UCSubStyleManager";
            this.Size = new System.Drawing.Size(520, 264);
            this.Load += new System.EventHandler(this.UCSetting_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
