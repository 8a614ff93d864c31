/*
 * Fills the top command menu with one item per action, choosing the set by whether the pro layout
 * is requested and by the engine and lab flags in Setting. Each item is bound to one of the
 * TAction properties, and a Language expander always comes last. The control is then sized to its
 * children.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UCTopCmdList : UCBaseCmdList
    {

        public UCTopCmdList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each handler is passed to AddCmdItem when Init runs, so assign these before calling
        /// Init. A handler assigned later does not reach an item that is already built.
        /// </summary>
        public Weldania.Utils.TAction OnOpenVideoFile { get; set; }
        public Weldania.Utils.TAction OnOpenVideoList { get; set; }
        public Weldania.Utils.TAction OnSetShortcutKey { get; set; }
        public Utils.TAction OnSave { get; set; }
        public Utils.TAction OnRecogSetting { get; set; }
        public Utils.TAction OnOpenOnlineVideo { get; set; }
        public Utils.TAction OnOpenIndexPage { get; set; }
        public Utils.TAction OnUploadAutoSubtitle { get; set; }
        public Utils.TAction OnSaveAudioHashFeatures { get; set; }
        public Utils.TAction OnAutoSubSetting { get; set; }
        public Utils.TAction OnSensitivePartDetect { get; set; }

        /// <summary>
        /// Rebuilds the menu from scratch each call. Pro mode offers file, file list and shortcut
        /// commands. The other mode offers video, network video and subtitle settings. Engine
        /// settings appear in both modes when IsEngineOptionEnabled is set, and IsLabVision adds
        /// lab-only commands.
        /// </summary>
        public void Init(bool isProVersion)
        {
            Controls.Clear();
            if (isProVersion)
            {
                AddCmdItem(SR.OpenFileSR, OnOpenVideoFile);
                AddCmdItem(SR.OpenFileListSR, OnOpenVideoList);
                AddCmdItem(SR.ShortcutSettingsSR, OnSetShortcutKey);
                if (Setting.IsEngineOptionEnabled)
                {
                    AddCmdItem(SR.EngineSettingsSR, OnRecogSetting);
                }
                if (Setting.IsLabVision)
                {
                    AddCmdItem(SR.ExtractAudioFeaturesSR, OnSaveAudioHashFeatures);
                    AddCmdItem(SR.SensitiveContentDetectionSR, OnSensitivePartDetect);
                }
                AddCmdItemExpand(SR.LanguageSR, null);
            }
            else
            {
                AddCmdItem(SR.OpenVideoSR, OnOpenVideoFile);
                AddCmdItem(SR.OpenNetworkVideoSR, OnOpenOnlineVideo);
                AddCmdItem(SR.SubtitleSettingsSR, OnAutoSubSetting);
                if (Setting.IsEngineOptionEnabled)
                {
                    AddCmdItem(SR.EngineSettingsSR, OnRecogSetting);
                }
                if (Setting.IsLabVision)
                {
                    AddCmdItem(SR.UploadCloudSR, OnUploadAutoSubtitle);
                }
                AddCmdItemExpand(SR.LanguageSR, null);
            }
            // Height is 30 pixels per child control plus 10 pixels of padding, the same layout
            // rule as the language list.
            Height = Controls.Count * 30 + 10;
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
