/*
 * Builds a vertical list of selectable language entries, one per entry in SR.Langs, with the entry
 * whose key matches SR.CurrentLang.Lang shown as selected. Init rebuilds the list from scratch and
 * sizes the control to fit, and each entry's click handler moves the selection and reports the
 * pick through LanguageChoose. The control hides itself when there are no languages.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
	public class UCLanguageList : UCBaseCmdList
	{
        /// <summary>
        /// Called with the chosen entry's title and key. It is read at click time, so it can be
        /// assigned before or after Init.
        /// </summary>
        public LanguageChooseHandler LanguageChoose { get; set; }

		public UCLanguageList()
		{
			InitializeComponent();
		}

        public void Init()
        {
            // Clearing first lets Init be called again without stacking duplicate entries.
            Controls.Clear();
            if (SR.Langs.Count == 0)
            {
                Visible = false;
                return;
            }
            foreach (var lang in SR.Langs)
            {
                var item = AddCmdItemSelection(lang.Title);
                if (lang.Key == SR.CurrentLang.Lang)
                {
                    item.IsSelected = true;
                    selectedItem = item;
                }
                // A click on the entry that is already selected does nothing. Otherwise the choice
                // is reported first, then the old entry is cleared and repainted and the new one
                // is marked and repainted.
                item.OnItemClick = delegate
                {
                    if (item != selectedItem)
                    {
                        OnChoose(lang.Title, lang.Key);
                        if (selectedItem != null)
                        {
                            selectedItem.IsSelected = false;
                            selectedItem.Invalidate();
                        }
                        selectedItem = item;
                        selectedItem.IsSelected = true;
                        selectedItem.Invalidate();
                    }
                };
            }
            // Rows are 30 pixels high, with 5 pixels of padding above and below. For 3 languages
            // the height is 3 * 30 + 10 = 100, and the rows sit at y = 5, 35 and 65.
            Height = Controls.Count * 30 + 10;
        }

        public UCCmdItemSelection AddCmdItemSelection(string title)
        {
            UCCmdItemSelection item = new UCCmdItemSelection();
            item.Width = this.Width;
            item.Height = 30;
            item.Text = title;
            // Each new row goes below the rows already added, because Controls.Count is read
            // before the add.
            item.Location = new Point(0, 5 + Controls.Count * 30);
            Controls.Add(item);
            return item;
        }

        /// <summary>
        /// The entry currently drawn as selected. It stays null when no language key matches the
        /// current language.
        /// </summary>
        UCCmdItemSelection selectedItem = null;

        protected void OnChoose(string display, string lang)
        {
            if (LanguageChoose != null)
            {
                LanguageChoose(display, lang);
            }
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
