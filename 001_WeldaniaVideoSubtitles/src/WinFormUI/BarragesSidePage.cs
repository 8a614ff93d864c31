/*
 * Hosts a UCBarrages control and keeps its OnSend callback in step. A callback set before the
 * control exists is copied in CreateControl, and one set later is pushed straight to the live
 * control.
 */
using Weldania.Video.Subtitles.WinFormUI.Controls;
using System;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class BarragesSidePage:BaseSidePage
    {
        public Action<string> OnSend
        {
            get { return _onSend; }
            set
            {
                _onSend = value;
                if (_ctrl != null)
                    _ctrl.OnSend = OnSend;
            }
        }

        public BarragesSidePage() : base("弹幕") { }

        private Action<string> _onSend;
        UCBarrages _ctrl;
        protected override System.Windows.Forms.UserControl CreateControl()
        {
            _ctrl = new UCBarrages();
            _ctrl.OnSend = OnSend;
            return _ctrl;
        }
    }
}
