/*
 * Builds five side pages inside an owner form, lines up their buttons and switches pages when a
 * button is clicked. The barrage page starts visible and receives the send callback, and the notes
 * page is bound to the given surface.
 */
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using Weldania.Video.Subtitles.WinFormUI.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class SidePageController
    {
        private Action<string> _onSendBarrage = null;

        /// <summary>
        /// Setting this forwards the callback to the barrage page, which the constructor alone
        /// would leave null.
        /// </summary>
        internal Action<string> OnSendBarrage {
            get
            {
                return _onSendBarrage;
            }
            set {
                _onSendBarrage = value;
                if(_barragesPage != null) _barragesPage.OnSend = _onSendBarrage;
            }
        }
        public SidePageController(FrmSideBox owner, UCComboSurface surface)
        {
            _owner = owner;
            _adPage = new ADSidePage();
            _notesPage = new NotesSidePage(surface);
            _barragesPage = new BarragesSidePage();
            _barragesPage.OnSend = OnSendBarrage;
           
            _sidePages = new List<BaseSidePage>();
            _sidePages.Add(_barragesPage);
            _sidePages.Add(new EmotionsSidePage());
            _sidePages.Add(_notesPage);
            _sidePages.Add(_adPage);
            _sidePages.Add(new ShareSidePage());
            InitSidePages();
        }

        Control _owner;
        List<BaseSidePage> _sidePages; 
        ADSidePage _adPage;
        NotesSidePage _notesPage;
        BarragesSidePage _barragesPage;
        /// <summary>
        /// Buttons run left to right from (10, 50) with 10 between them, so 50-wide buttons sit at
        /// x 10, 70, 130 and so on; each page fills the owner below the row, from y 84 with 24-high
        /// buttons, with 10-unit margins.
        /// </summary>
        private void InitSidePages()
        {
            int x = 10;
            int y = 50;
            int m = 10;
            foreach (var page in _sidePages)
            {
                page.Button.Location = new System.Drawing.Point(x, y);
                x = x + page.Button.Width + m;
                _owner.Controls.Add(page.Button);
                page.Button.Click += Button_Click;
                page.ApplyLayout(_owner, 10, y + page.Button.Height + 10, 10, 10);
                page.Visible = page is BarragesSidePage;
                _owner.Controls.Add(page.Control);
            }
        }

        /// <summary>
        /// Shows only the page whose button is the sender, compared by reference, and marks that
        /// button active.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            foreach (var t in _sidePages)
                t.Visible = t.Button == sender;
        }
        public void LoadAD(List<AD> list)
        {
            _adPage.LoadAD(list);
        }
    }
}
