using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Edits the shortcut keys kept in Setting: a pressed key combination is added to the list,
    /// Delete removes the selected one, and OK saves them to global.dat.
    /// </summary>
    public class FrmShortcutKeys : BaseFieldPopupForm
    {
        ListBox _list;
        TextBox _key;

        public FrmShortcutKeys()
        {
            Text = SR.ShortcutSettingsSR;
            _list = AddField(SR.ShortcutSettingsSR, new ListBox { Height = 120 });
            // A null array gives an empty list, and empty entries are dropped.
            if (Setting.ShortcutKeyArray != null) _list.Items.AddRange(Setting.ShortcutKeyArray.Where(k => k.Length > 0).ToArray<object>());
            _key = AddField(SR.InputNewShortcutSR, new TextBox { ReadOnly = true, ShortcutsEnabled = false });
            _key.KeyDown += (s, e) =>
            {
                // SuppressKeyPress keeps the pressed key from reaching the box as typed input.
                e.SuppressKeyPress = true;
                // A modifier alone is not a shortcut; the entry waits for the key it modifies,
                // e.g. Ctrl then S gives "Ctrl+S".
                if (e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.Menu) return;
                _key.Text = new KeysConverter().ConvertToString(e.KeyData);
                // Contains compares the strings by value, so a combination already listed is not
                // added twice.
                if (!_list.Items.Contains(_key.Text)) _list.Items.Add(_key.Text);
            };
            var del = AddField(null, new Button { Text = SR.DeleteSR, FlatStyle = FlatStyle.Flat, Height = 26 }, 80);
            del.Click += (s, e) => { if (_list.SelectedIndex >= 0) _list.Items.RemoveAt(_list.SelectedIndex); };
        }

        protected override bool Accept()
        {
            // Joined with ';', e.g. "Ctrl+S;F5"; an empty list stores null rather than an empty
            // string.
            Setting.ShorcutKeys = _list.Items.Count == 0 ? null : string.Join(";", _list.Items.Cast<string>());
            Setting.Save();
            return true;
        }
    }
}
