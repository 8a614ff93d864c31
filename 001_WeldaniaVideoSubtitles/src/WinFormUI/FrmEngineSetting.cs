/*
 * Shows the recognition engine keys held in Setting, one text box for each, filled when the form
 * is built. On OK, Accept writes each box's trimmed text back to Setting and then saves Setting.
 */
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Edits the recognition engine keys kept in Setting and saves them to global.dat on OK.
    /// </summary>
    public class FrmEngineSetting : BaseFieldPopupForm
    {
        TextBox _ms1, _ms2, _ms3, _ms4, _gid, _gsecret, _grefresh;

        public FrmEngineSetting()
        {
            Text = SR.EngineSettingsSR;
            _ms1 = AddField("微软密钥1", new TextBox { Text = Setting.MS_Id1 });
            _ms2 = AddField("微软密钥2", new TextBox { Text = Setting.MS_Id2 });
            _ms3 = AddField("微软密钥3", new TextBox { Text = Setting.MS_Id3 });
            _ms4 = AddField("微软密钥4", new TextBox { Text = Setting.MS_Id4 });
            _gid = AddField("谷歌 Client Id", new TextBox { Text = Setting.GoogleClient_id });
            _gsecret = AddField("谷歌 Client Secret", new TextBox { Text = Setting.GoogleClient_secret });
            _grefresh = AddField("谷歌 Refresh Token", new TextBox { Text = Setting.GoogleRefresh_token });
        }

        protected override bool Accept()
        {
            // Trimming drops stray spaces from pasted keys; a blank box stores an empty string.
            Setting.MS_Id1 = _ms1.Text.Trim();
            Setting.MS_Id2 = _ms2.Text.Trim();
            Setting.MS_Id3 = _ms3.Text.Trim();
            Setting.MS_Id4 = _ms4.Text.Trim();
            Setting.GoogleClient_id = _gid.Text.Trim();
            Setting.GoogleClient_secret = _gsecret.Text.Trim();
            Setting.GoogleRefresh_token = _grefresh.Text.Trim();
            // Save runs only after all seven values are written, so they are stored together.
            Setting.Save();
            return true;
        }
    }
}
