/*
 * Lays out each child as a 42-high row stretched to the canvas width, stacked from Y 0 downward,
 * and sets the canvas height to fit them all. Update holds SyncRoot while it does this.
 */
namespace Weldania.Video.Subtitles.WinFormUI {
	using Weldania.Controls;
	using System.Drawing;
	public class ListCanvas : Container {
		public override void Draw(Graphics g) {
			base.Draw(g);
		}

		protected override void DrawBackground(Graphics g) {
			
		}

		public double RealHeight {
			get {
				// Three rows give a height of 3 × 42 = 126, matching the row pitch used in Update.
				return Controls == null ? 0 : Controls.Count * 42;
			}
		}
		public object SyncRoot = new object();
		public override void Update() {
			if (Controls == null) return;
			lock (SyncRoot) {
				double y = 0;
				for (int i = 0; i < Controls.Count; i++) {
				DisplayObject obj = Controls[i];
					obj.Width = Width;
					obj.Height = 42;
					obj.X = 0;
					obj.Y = y;
					y += 42;
				}
				Height = RealHeight;
			}
		}
	}
}
