/*
 * A WinForms list control shows subtitle styles as rows and lets the user create, edit, delete and
 * apply them, with styles loaded from and saved to the account session. The header's create action
 * runs a title dialog with a duplicate-name check, then an edit dialog. Row clicks are dispatched
 * by action type to edit, delete or apply. Each change rewrites the whole style set through
 * SaveStyles, which also synchronizes the open video's style and raises OnApply when that style
 * changed.
 */
using System;
using System.Collections.Generic;
using Weldania.Controls;
using Language = Weldania.Video.Subtitles.WinFormUI.Language;
using System.Windows.Forms;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
	public class UCSubStyleList : UCBaseList
	{
		/// <summary>
		/// Used here only as the header's height.
		/// </summary>
		private static int RowHeight = 40;

		/// <summary>
		/// Called with the row's style after it is applied to the open video, or with the video's
		/// style after a save synchronizes it.
		/// </summary>
		public Action<SubtitleStyle> OnApply { get; set; }

		private System.ComponentModel.IContainer components = null;

		public UCSubStyleList()
		{
			InitializeComponent();
			IsHeaderVisible = true;
		}

		protected override ListHeader CreateHeader()
		{
			var header = new SubStyleListCmdHeader();
			header.BackColor = this.BackColor; header.Height = RowHeight;
			header.OnCreate = (UIElement e) => { AddStyle(); };
			return header;
		}

		/// <summary>
		/// Validator for the title dialog: it reports a duplicate by throwing when any row's style
		/// already has exactly this title, and returns quietly when there is no list.
		/// </summary>
		private void CheckStyleName(string name)
		{
			if (this._list == null) return;
			foreach (ListRow row in this._list)
			{
				var srow = row as SubStyleRow;
				if (srow != null && srow.SubStyle != null && srow.SubStyle.Title == name)
				{
					throw new InvalidOperationException(Language.SR.StyleHaveSR + ": " + name);
				}
			}
		}

		/// <summary>
		/// A style is added and saved only if both dialogs return OK and the chosen title is
		/// non-empty.
		/// </summary>
		private void AddStyle()
		{
			var frm = new FrmSetSubStyleTitle();
			frm.CheckStyleName = CheckStyleName;
			if (frm.ShowDialog() == DialogResult.OK)
			{
				var title = frm.StyleTitle;
				if (!string.IsNullOrEmpty(title))
				{
					var style = new SubtitleStyle();
					style.Title = title;
					var frm2 = new FrmEditSubStyle();
					frm2.SubStyle = style;
					if (frm2.ShowDialog() == DialogResult.OK)
					{
						style = frm2.SubStyle;
						this.Add(style, true);
						this.SaveStyles();
					}
				}
			}
		}

		private void OnRowClick(SubStyleRow row, SubStyleActionType type)
		{
			if (type == SubStyleActionType.Edit)
			{
				var frm = new FrmEditSubStyle();
				// Editing a clone means a cancelled dialog leaves the row's style untouched.
				frm.SubStyle = row.SubStyle.Clone();
				if (frm.ShowDialog() == DialogResult.OK)
				{
					row.SubStyle = frm.SubStyle.Clone();
					this.SaveStyles();
				}
			}
			else if (type == SubStyleActionType.Delete)
			{
				if (FrmMessageBox.Show(Language.SR.WhetherToDeleteStyleSR + "?", Language.SR.DeleteConfirmSR, System.Windows.Forms.MessageBoxButtons.OKCancel) == DialogResult.OK)
				{
					this._list.Remove(row);
					this.SaveStyles();
					base.UpdateDisplayList(UCBaseList.ScrollMode.None);
				}
			}
			else if (type == SubStyleActionType.Accept)
			{
				if (AccountSession.Instance.Video == null)
				{
					FrmMessageBox.Show(Language.SR.FirstOpenVideoSR, false);
				}
				else
				{
					// When the margin check fails, nothing is applied or saved.
					if (!SubStyleClassHelper.CheckMarginForCurrentVideo(row.SubStyle)) return;
					FrmNote.ShowDialog(
						Language.SR.ApplyGlobalStyleSR + ": " + row.SubStyle.Title, 1000
						);
					// A clone is stored so later edits to the row's style do not change the
					// video's copy.
					AccountSession.Instance.Video.SubStyle = (row.SubStyle.Clone());
					AccountSession.Instance.Save(false);
					if (this.OnApply != null) this.OnApply(row.SubStyle);
				}
			}
		}

		/// <summary>
		/// Null styles are ignored; each row is wired to OnRowClick so its actions come back here.
		/// </summary>
		public void Add(SubtitleStyle style, bool invalidate = false)
		{
			if (style == null) return;
			var row = new SubStyleRow();
			row.SubStyle = style;
			row.OnClick = OnRowClick;

			base.Add(row, invalidate, true);
		}

		public void LoadStyles()
		{
			var lib = AccountSession.Instance.LoadStyles();
			if (lib.Styles != null)
			{
				foreach (var style in lib.Styles)
				{
					this.Add(style);
				}
			}
			// Display is refreshed once after all rows are added, scrolled to the top.
			this.UpdateDisplayList(UCBaseList.ScrollMode.ToHead);
		}

		private void SaveStyles()
		{
			var list = new List<SubtitleStyle>();
			// Walking backwards saves styles in reverse of list order, e.g. rows [A, B, C] are
			// stored as [C, B, A]; rows that are not style rows or have no style are skipped.
			for (int i = this._list.Count - 1; i >= 0; i--)
			{
				var item = this._list[i];
				if (item is SubStyleRow)
				{
					var srev = ((SubStyleRow)item).SubStyle;
					if (srev != null) list.Add(srev);
				}
			}
			var lib = new SubStyleSet();
			lib.Styles = list;

			if (AccountSession.Instance.Video != null)
			{
				// The session is saved and OnApply raised only when Synchronize reports a change
				// to the open video.
				if (SubStyleClassHelper.Synchronize(lib, AccountSession.Instance.Video))
				{
					AccountSession.Instance.Save(false);
					if (this.OnApply != null) this.OnApply(AccountSession.Instance.Video.SubStyle);
				}
			}

			// The style set is saved whether or not a video is open.
			AccountSession.Instance.Save(lib);
		}

		/// <summary>
		/// Adds 20 numbered test styles and one whose title repeats the test text 11 times, then
		/// shows the list from the top.
		/// </summary>
		public void AddTestStyles()
		{
			for (int i = 0; i < 20; i++)
			{
				var style = new SubtitleStyle();
				style.Title = Language.SR.TestStyleSR + (i + 1).ToString();
				this.Add(style);
			}

			var style02 = new SubtitleStyle();
			style02.Title = Language.SR.TestStyleSR + Language.SR.TestStyleSR + Language.SR.TestStyleSR + Language.SR.TestStyleSR + Language.SR.TestStyleSR + Language.SR.TestStyleSR + Language.SR.TestStyleSR + Language.SR.TestStyleSR + Language.SR.TestStyleSR + Language.SR.TestStyleSR + Language.SR.TestStyleSR;

			this.Add(style02, false);

			this.UpdateDisplayList(UCBaseList.ScrollMode.ToHead);
		}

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
			this.components = new System.ComponentModel.Container();
		}

	}
}
