/*
 * List rows that draw a two-tone baseline as their background and sort header rows ahead of all
 * others. MessageRow draws one line of message text and opens its Url when clicked.
 * TeamWorkRowHeader recomputes the positions of its column captions from the row width on each
 * Update.
 */
namespace Weldania.Video.Subtitles.WinFormUI {
	using Control = System.Windows.Forms.Control;
	using Weldania.Controls;
	using System;
	using System.Drawing;
	using System.Diagnostics;

	public class ListRow : Container, IComparable<ListRow> {
		public Bitmap Image { get; set; }
		public DateTime Time { get; set; }

		public Color DeepLineColor { get; set; }
		public Color LightLineColor { get; set; }

		protected Color _fontColor = Color.White;
		protected bool _isHeader = false;

		public ListRow() {
			DeepLineColor = Color.FromArgb(46, 64, 81);
			LightLineColor = Color.FromArgb(88, 111, 131);
		}

		public Color FontColor {
			get {
				return _fontColor;
			}
			set {
				_fontColor = value;
			}
		}

		/// <summary>
		/// Headers compare equal to each other and sort before every other row. Other rows sort
		/// newest first: a row at 10:00 sorts before one at 09:00, because the comparison calls
		/// other.Time.CompareTo(Time).
		/// </summary>
		public int CompareTo( ListRow other ) {
			if ( _isHeader && other._isHeader )
				return 0;
			else if ( _isHeader )
				return -1;
			else if ( other._isHeader )
				return 1;
			else
				return other.Time.CompareTo(Time); // 实现时间倒序排列
		}

		protected override void DrawBackground( Graphics g ) {
			GraphicHelper.DrawBaseline(g, this, DeepLineColor, LightLineColor);
		}
	}

	public class MessageRow : ListRow {
		public string Message { get; set; }

		public string Url { get; set; }

		public MessageRow() {
			
		}

		/// <summary>
		/// The hand cursor is set only when Url is present, and no shown code resets it.
		/// </summary>
		public override void Update() {
			if ( !string.IsNullOrEmpty(Url) )
				Cursor = Cursors.Hand;
		}

		protected override void OnMouseClick( MouseEventArgs e ) {
			base.OnMouseClick(e);

			if ( !string.IsNullOrEmpty(Url) )
				ClassHelper.OpenUrl(Url);
		}

		public override void Draw( Graphics g ) {
			DrawBackground(g);

			if ( Message != null ) {
				var font = new Font("Microsoft YaHei", 10);

				using ( var brush = new SolidBrush(FontColor) ) {
					// The message is drawn with 20 of space on the left and 10 on the right, in a
					// 20-high band starting at y 10.
					var rect = new RectangleF(20, 10, (int)Width - 30, 20);

					g.DrawString(Message, font, brush, rect);
				}
			}
		}
	}

	/// <summary>
	/// 任务行
	/// </summary>
	public class TeamWorkRowHeader : ListRow {
		private ListTextView _txt;
		private ListTextView _creator;
		private ListTextView _status;
		private ListTextView _time;

		private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ListHeaderImageButton, TeamWorkActionType>> _actionMap;

		public TeamWorkRowHeader() {
			Image = Properties.Resources.iconTaskWork_Dark;

			_txt = new ListTextView() { Y = 0, X = 60 };
			_txt.Cursor = Cursors.Hand;
			_creator = new ListTextView() { Y = 0, X = 300 };
			_status = new ListTextView() { Y = 0, X = 300 };
			_time = new ListTextView() { Y = 0, X = 300 };
			_isHeader = true;

			Add(_txt);
			Add(_creator);
			Add(_status);
			Add(_time);
		}

		/// <summary>
		/// Columns are anchored to the right edge. For a row 800 wide, the creator caption starts
		/// at X 350, the time at 500 and the status at 650.
		/// </summary>
		public override void Update() {
			_txt.Text = "任务名称";
			_txt.FontColor = FontColor;
			_txt.Width = ( Width - 60 ) - 350;

			_creator.X = Width - 100 - 150 - 50 - 150;
			_creator.Width = 150;
			_creator.FontColor = FontColor;
			_creator.Text = "发起人";

			_status.Text = "状态";
			_status.FontColor = FontColor;
			_status.Width = 100;
			_status.X = Width - 100 - 50;

			_time.Text = "发起时间";
			_time.FontColor = FontColor;
			_time.Width = 150;
			_time.X = Width - 100 - 50 - 150;
		}

		protected override void DrawBackground( Graphics g ) {
			base.DrawBackground(g);
		}
	}
}
