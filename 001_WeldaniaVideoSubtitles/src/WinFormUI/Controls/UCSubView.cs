/*
 * Extends UCDataGridView with four read-only, unsortable text columns bound to the subtitle
 * number, start time, end time and original text.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    using System;
    using System.Windows.Forms;

    public partial class UCSubView : UCDataGridView
    {
        public UCSubView()
        {
            InitializeComponent();
        }
        #region 初始化
        public override void Init()
        {
            base.Init();
            // Columns are added only after base.Init has run; each header is a display title and
            // each second argument names the bound data property.
            this.Columns.AddRange(new DataGridViewColumn[]{
                this.CreateColumn("编号", "Num", 50),
                this.CreateColumn("开始时间", "StartStr", 100),
                this.CreateColumn("结束时间", "EndStr", 100),
                this.CreateColumn("原文", "TextRaw", 300),
            });
        }

        protected DataGridViewTextBoxColumn CreateColumn(String title, String propertyName, Int32 fillFactor)
        {
            var c = new DataGridViewTextBoxColumn();
            c.HeaderText = title;
            c.DataPropertyName = propertyName;
            // Weights of 50, 100, 100 and 300 mean that under fill sizing the text column gets 300
            // of the 550 units.
            c.FillWeight = (float)fillFactor;
            c.ReadOnly = true;
            c.SortMode = DataGridViewColumnSortMode.NotSortable;
            return c;
        }
        #endregion
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }
    }
}
