/*
 * Per-frame drawing state handed down the drawer tree. Width and Height are the clip size
 * truncated to whole pixels. RenderingTargetStack has no initializer and must be assigned before
 * push or pop drawers run.
 */
using System.Collections.Generic;
using System.Drawing;

namespace BRADANIX.Core {
	public class DrawerContext {
		public Configuration configuration { get; set; }
		public Graphics graphics { get; set; }
		public int Width { get { return (int)graphics.ClipBounds.Width; } }
		public int Height { get { return (int)graphics.ClipBounds.Height; } }
		public Camera2D camera2D { get; set; }

		public Stack<Graphics> RenderingTargetStack;
	}
}
