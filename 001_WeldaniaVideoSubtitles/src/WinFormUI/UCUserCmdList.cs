/*
 * Builds a vertical menu of account commands and rebuilds it on each Init call. User info and
 * logout are always added; the message entry appears only when the info-center panel is hidden,
 * and the task entry only for the pro version with teamwork enabled.
 */
using Weldania.Utils;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI {
    public class UCUserCmdList: UCBaseCmdList {
        public TAction OnShowMyInfo{get;set;}
        public TAction OnShowMsgs{get;set;}
        public TAction OnShowTasks{get;set;}
        public TAction OnSignOut{get;set;}

        private IContainer components = null;
        public UCUserCmdList() {
            InitializeComponent();
        }


        /// <summary>
        /// The callbacks are passed to the entries as they are at this call, so set them before
        /// Init.
        /// </summary>
        public void Init(bool isProVersion) {
            // Clearing first lets Init run again without duplicating entries.
            this.Controls.Clear();
            AddCmdItem(SR.UserInfoSR,OnShowMyInfo);
            if(!Setting.IsInfoCenterPanelVisible)
                AddCmdItem(SR.MsgCenterSR,OnShowMsgs);
            if(isProVersion) {
                if(Setting.IsTeamworkEnable)
                    AddCmdItem(SR.SubtitleTaskSR,OnShowTasks);
            }
            AddCmdItem(SR.LogoutSR,OnSignOut);

            // Height is 30 pixels per child control plus 10, so four children give 4*30+10=130.
            this.Height=this.Controls.Count*30+10;
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
