/*
 * Header bars that act like tab strips, plus the small elements they are built from. Clicking a
 * text button marks it as the only Selected text button in the header. If the selection changed,
 * the header fires the callback for that button and then records the new selection. Update uses
 * the recorded selection to show or hide the add button and pins it to the right edge. Update
 * dereferences BtnAdd, so Create must run before it. UIElement routes clicks to OnClick and sends
 * ToolTip text to the Stage when the Stage implements IToolTipManager.
 */
namespace Weldania.Video.Subtitles.WinFormUI {
	using Weldania.Controls;
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class ListHeader : Container {
		public Color DeepLineColor { get; set; }
		public Color LightLineColor { get; set; }

		/// <summary>
		/// These baseline colours are passed to GraphicHelper.DrawBaseline by the subclasses that
		/// draw a two-tone baseline.
		/// </summary>
		public ListHeader() {
			DeepLineColor = Color.FromArgb(46, 64, 81);
			LightLineColor = Color.FromArgb(88, 111, 131);
		}
	}

	public class InfoCenterListHeader : ListHeader {
		public ListHeaderTextButton BtnMessage;
		public ListHeaderTextButton BtnTask;
		public ListHeaderImageButton BtnAdd;
		/// <summary>
		/// 当前选择，决定『添加』按钮是否可见
		/// </summary>
		private ListHeaderTextButton SelectedButton;

		public InfoCenterListHeader() {
			Height = 46;
		}

		public Action<UIElement> OnSwitchToMsgList { get; set; }
		public Action<UIElement> OnSwitchToTaskList { get; set; }
		public Action<UIElement> OnAddTaskClick { get; set; }

		/// <summary>
		/// BtnAdd is always created, even when teamwork is disabled and it is never added. Update
		/// reads its Width and sets its Visible, so it must exist.
		/// </summary>
		public override void Create() {
			BtnMessage = new ListHeaderTextButton("消息");
			BtnTask = new ListHeaderTextButton("任务");

			BtnMessage.X = 20; BtnMessage.Y = 10;
			BtnMessage.Selected = true;
			SelectedButton = BtnMessage;

			// With the default width of 42, BtnTask lands at X = 20 + 42 + 20 = 82.
			BtnTask.X = BtnMessage.X + BtnMessage.Width + 20; BtnTask.Y = 10;

			BtnMessage.OnClick = BtnTask.OnClick = OnButtonClick;

			BtnAdd = new ListHeaderImageButton();
			BtnAdd.Visible = false;
			BtnAdd.ToolTip = "发起任务";
			BtnAdd.Image = Properties.Resources.iconAdd;
			BtnAdd.Y = 15;
			BtnAdd.OnClick = OnButtonClick;

			Add(BtnMessage);
			if ( Setting.IsTeamworkEnable ) {
                Add(BtnTask);
                Add(BtnAdd);
            }
		}

		/// <summary>
		/// The add button fires OnAddTaskClick only while the task tab is selected. The cast gives
		/// the argument the ListHeaderTextButton type, so text buttons go to the other overload
		/// rather than back into this method.
		/// </summary>
		void OnButtonClick( UIElement btn ) {
			if ( btn == BtnAdd ) {
				if ( SelectedButton == BtnTask && OnAddTaskClick != null )
					OnAddTaskClick(btn);
			}
			else if ( btn is ListHeaderTextButton )
				OnButtonClick(btn as ListHeaderTextButton);
		}

		/// <summary>
		/// Only ListHeaderTextButton children are touched, so BtnAdd is left alone. Clicking a tab
		/// also clears its red highlight dot.
		/// </summary>
		void OnButtonClick( ListHeaderTextButton btn ) {
			foreach ( var b in Controls ) {
				if ( b is ListHeaderTextButton ) {
					var e = b as ListHeaderTextButton;
					e.Selected = e == btn;
				}
			}

			btn.IsHighlight = false;

			// SelectedButton is updated only after the callback runs, so a callback that reads the
			// selection still sees the previous tab. Clicking the tab that is already selected
			// fires nothing.
			if ( SelectedButton != btn ) {
				if ( btn == BtnMessage && OnSwitchToMsgList != null )
					OnSwitchToMsgList(btn);
				else if ( btn == BtnTask && OnSwitchToTaskList != null )
					OnSwitchToTaskList(btn);

				SelectedButton = btn;

				Invalidate(false);
			}
		}

		protected override void DrawBackground( Graphics g ) {
		}

		public override void Update() {
			// The add button shows whenever the message tab is not selected. For a 300-wide
			// header, the 12-wide button sits at X = 300 - 12 - 20 = 268.
			BtnAdd.Visible = SelectedButton != BtnMessage;

			BtnAdd.X = Width - BtnAdd.Width - 20;
		}

		public override void Draw( Graphics g ) {
			// The background and baseline are painted before base.Draw, so the child buttons
			// appear on top of them.
			GraphicHelper.DrawBackground(g, this);
			GraphicHelper.DrawBaseline(g, this);

			base.Draw(g);
		}
	}

	public class TaskListCmdHeader : ListHeader {
		public ListHeaderTextButton BtnMyTasks;
		public ListHeaderTextButton BtnMyTasksAccepted;
		public ListHeaderTextButton BtnMyTasksPending;
		public ListHeaderImageButton BtnAdd;
		private UIElement SelectedButton;
		
		public TaskListCmdHeader() {
			Height = 46;
			BackColor = Color.FromArgb(241, 241, 241);
		}

		public Action<UIElement> OnSwitchToMyTasks { get; set; }
		public Action<UIElement> OnSwitchToMyTasksAccepted { get; set; }
		public Action<UIElement> OnSwitchToMyTasksPending { get; set; }
		public Action<UIElement> OnCreate { get; set; }

		/// <summary>
		/// Every tab made here has a fixed width of 100 and black text. Y defaults to 10.
		/// </summary>
		protected ListHeaderTextButton CreateListHeaderTextButton( string title, double x, double y = 10 ) {
			var btn = new ListHeaderTextButton(title);
			btn.X = x;
			btn.Y = y;
			btn.Width = 100;
			btn.FontColor = Color.Black;
			return btn;
		}

		public override void Create() {
			BtnMyTasks = CreateListHeaderTextButton("我发起的任务", 20, 10);
			// The tabs land at X 20, 140 and 260, with each one starting 20 past the end of the
			// previous one.
			BtnMyTasksAccepted = CreateListHeaderTextButton("我参与的任务", BtnMyTasks.X + BtnMyTasks.Width + 20, 10);
			BtnMyTasksPending = CreateListHeaderTextButton("我接收到的邀请", BtnMyTasksAccepted.X + BtnMyTasksAccepted.Width + 20, 10);

			BtnMyTasks.OnClick = BtnMyTasksAccepted.OnClick = OnButtonClick;
			// BtnAdd has its own handler, so the tab handler only ever receives text buttons.
			BtnMyTasksPending.OnClick = OnButtonClick;

			BtnMyTasks.Selected = true;
			SelectedButton = BtnMyTasks;

			BtnAdd = new ListHeaderImageButton();
			BtnAdd.Visible = false;
			BtnAdd.ToolTip = "发起任务";
			BtnAdd.Image = Properties.Resources.iconAdd_Dark;
			BtnAdd.Y = 15;
			BtnAdd.OnClick = OnButtonAddClick;

			Add(BtnMyTasks);
			Add(BtnMyTasksAccepted);
			Add(BtnAdd);
			Add(BtnMyTasksPending);
		}

		/// <summary>
		/// OnCreate fires only while the first tab, BtnMyTasks, is selected. Update shows the
		/// button only in that case too.
		/// </summary>
		void OnButtonAddClick( UIElement btn ) {
			if ( btn == BtnAdd ) {
				if ( SelectedButton == BtnMyTasks && OnCreate != null )
					OnCreate(btn);
			}
		}

		/// <summary>
		/// This mirrors the info-centre handler, except that it does not clear IsHighlight.
		/// </summary>
		void OnButtonClick( UIElement btn ) {
			foreach ( var b in Controls ) {
				if ( b is ListHeaderTextButton ) {
					var e = b as ListHeaderTextButton;
					e.Selected = e == btn;
				}
			}

			if ( SelectedButton != btn ) {
				if ( btn == BtnMyTasks && OnSwitchToMyTasks != null )
					OnSwitchToMyTasks(btn);
				else if ( btn == BtnMyTasksAccepted && OnSwitchToMyTasksAccepted != null )
					OnSwitchToMyTasksAccepted(btn);
				else if ( btn == BtnMyTasksPending && OnSwitchToMyTasksPending != null )
					OnSwitchToMyTasksPending(btn);

				SelectedButton = btn;

				Invalidate(false);
			}
		}

		public override void Update() {
			BtnAdd.Visible = SelectedButton == BtnMyTasks;

			// The right margin here is 28, not the 20 used in the info-centre header.
			BtnAdd.X = Width - BtnAdd.Width - 28;
		}

		protected override void DrawBackground( Graphics g ) {
			base.DrawBackground(g);
			GraphicHelper.DrawBaseline(g, this, DeepLineColor, LightLineColor);
		}
	}

	public class SubStyleListCmdHeader : ListHeader {
		public ListHeaderImageTextButton BtnAdd;

		public Action<UIElement> OnCreate { get; set; }

		public SubStyleListCmdHeader() { }

		/// <summary>
		/// The background is drawn first, then the two-tone baseline over it.
		/// </summary>
		protected override void DrawBackground( Graphics g ) {
			base.DrawBackground(g);
			GraphicHelper.DrawBaseline(g, this, DeepLineColor, LightLineColor);
		}

		void OnButtonAddClick( UIElement btn ) {
			if ( OnCreate != null )
				OnCreate(btn);
		}

		/// <summary>
		/// The Y of 8 set here is overwritten by Update, which centres the button vertically.
		/// </summary>
		public override void Create() {
			BtnAdd = new ListHeaderImageTextButton();
			BtnAdd.Width = 80;
			BtnAdd.Text = Language.SR.AddStyleSR;
			BtnAdd.ToolTip = Language.SR.AddGlobalStyleSR;
			BtnAdd.Image = Properties.Resources.iconSubStyle_Add;
			BtnAdd.Y = 8;
			BtnAdd.OnClick = OnButtonAddClick;

			Add(BtnAdd);
		}

		public override void Update() {
			base.Update();
			BtnAdd.X = Width - BtnAdd.Width - 20;
			// For a header 40 high and a button 12 high, Y = (40 - 12) × 0.5 = 14.
			BtnAdd.Y = ( Height - BtnAdd.Height ) * 0.5;
		}
	}

	public class ListHeaderTextButton : UIElement {
		public string Text { get; set; }
		public bool Selected { get; set; }
		public bool IsHighlight { get; set; }
		public Color FontColor { get; set; }
		public Color SelectedFontColor { get; set; }

		/// <summary>
		/// The text and selected text colours both default to white, so selection shows only
		/// through the green fill unless one of them is changed.
		/// </summary>
		public ListHeaderTextButton( string txt ) {
			Text = txt;
			Width = 42;
			Height = 24;
			Cursor = Weldania.Controls.Cursors.Hand;

			FontColor = SelectedFontColor = Color.White;
		}

		protected override void OnMouseClick( Weldania.Controls.MouseEventArgs e ) {
			if ( OnClick != null )
				OnClick(this);
		}

		public override void Draw( Graphics g ) {
			var rect = new RectangleF(0, 0, (float)Width, (float)Height);

			if ( Selected ) {
				var c = Color.FromArgb(0, 131, 78);
				using ( var brush = new SolidBrush(c) ) {
					g.FillRectangle(brush, rect);
				}
			}

			if ( IsHighlight ) {
				using ( var brush = new SolidBrush(Color.Red) ) {
					var radius = 4f;
					// The red dot is 8 × 8 and overhangs the top-right corner by 2. For a width of
					// 42 it is drawn at x = 42 - 8 + 2 = 36, y = -2.
					g.FillEllipse(brush, new RectangleF((float)Width - 2 * radius + 2, -2, radius * 2, radius * 2));
				}
			}

			var format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			using ( var brush = new SolidBrush(Selected ? SelectedFontColor : FontColor) ) {
				g.DrawString(Text, Control.DefaultFont, brush, rect, format);
			}
		}
	}

	public class ListTextView : UIElement {
		public string Text { get; set; }
		public Color FontColor { get; set; }
		public StringAlignment HAlign { get; set; }

		public ListTextView() {
			FontColor = Color.White;
			HAlign = StringAlignment.Near;
		}

		/// <summary>
		/// Text is drawn inside a 20-high band starting at y 10, regardless of Height. Near
		/// alignment uses the default layout, and other alignments apply only horizontally.
		/// </summary>
		public override void Draw( Graphics g ) {
			if ( Text != null ) {
				var font = new Font("Microsoft YaHei", 10);

				using ( var brush = new SolidBrush(FontColor) ) {
					var rect = new RectangleF(0, 10, (int)Width, 20);

					if ( HAlign == StringAlignment.Near )
						g.DrawString(Text, font, brush, rect);
					else {
						var format = new StringFormat();
						format.Alignment = HAlign;
						g.DrawString(Text, font, brush, rect, format);
					}
				}
			}
		}
	}

	public class UIElement : DisplayObject {
		public string ToolTip { get; set; }

		public Action<UIElement> OnClick { get; set; }

		protected override void OnMouseClick( Weldania.Controls.MouseEventArgs e ) {
			if ( OnClick != null )
				OnClick(this);
		}

		/// <summary>
		/// Nothing is shown when ToolTip is null or empty, or when the Stage does not implement
		/// IToolTipManager.
		/// </summary>
		protected override void OnMouseEnter() {
			if ( !string.IsNullOrEmpty(ToolTip) && Stage is IToolTipManager ) {
				var man = Stage as IToolTipManager;
				man.ShowToolTip(ToolTip);
			}

			base.OnMouseEnter();
		}

		protected override void OnMouseOut() {
			if ( !string.IsNullOrEmpty(ToolTip) && Stage is IToolTipManager ) {
				var man = Stage as IToolTipManager;
				man.HideToolTip();
			}

			base.OnMouseOut();
		}
	}

	public class ListHeaderImageButton : UIElement {
		public Bitmap Image { get; set; }

		public ListHeaderImageButton() {
			Width = 12;
			Height = 12;
			Cursor = Weldania.Controls.Cursors.Hand;
		}

		/// <summary>
		/// The image is scaled to the button's bounds, which default to 12 × 12.
		/// </summary>
		public override void Draw( Graphics g ) {
			if ( Image != null )
				g.DrawImage(Image, new Rectangle(0, 0, (int)Width, (int)Height));
		}
	}

	public class ListHeaderImageTextButton : UIElement {
		public string Text { get; set; }
		public Bitmap Image { get; set; }
		public Color FontColor { get; set; }

		public ListHeaderImageTextButton() {
			Width = 100;
			Height = 12;
			Cursor = Weldania.Controls.Cursors.Hand;

			FontColor = Color.FromArgb(0xC5, 0xE3, 0xFF);
		}

		public override void Draw( Graphics g ) {
			// The image fills the left 12 pixels at full height, and the text starts 17 in. At a
			// width of 80 the text box is 80 - 5 - 12 = 63 wide.
			int IMG_WIDTH = 12, TEXT_INTERVAL = 5;
			if ( Image != null )
				g.DrawImage(Image, new Rectangle(0, 0, IMG_WIDTH, (int)Height));
			if (Text != null) {
				var rect = new RectangleF(IMG_WIDTH + TEXT_INTERVAL, 0, (float)Width - TEXT_INTERVAL - IMG_WIDTH, (float)Height);
				var format = new StringFormat();
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Center;
				using (var brush = new SolidBrush(FontColor)) {
					g.DrawString(Text, new Font("Microsoft YaHei", 9), brush, rect, format);
				}
			}
		}
	}
}
