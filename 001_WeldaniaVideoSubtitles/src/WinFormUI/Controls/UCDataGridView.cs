using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Read-only grid whose columns are given by the subclass in Init; rows fill the width and
    /// are selected whole.
    /// </summary>
    public class UCDataGridView : DataGridView
    {
        public virtual void Init()
        {
            AutoGenerateColumns = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            BackgroundColor = Color.White;
            Columns.Clear();
        }
    }
}
