/*
 * Draws an element as a translucent outlined rectangle with its name near the top-left corner,
 * placed by two corner points stored as string properties.
 */
using System.Drawing;
using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard
{
	public class NodeCamera : NodeDrawer
	{
		private Font font;

		public NodeCamera()
		{
		}

		public override void Setup(CyrozoContext cyrozoContext, DocumentElement documentElement)
		{
			base.Setup(cyrozoContext, documentElement);

			//フォント
			font = new Font("MS Pゴシック", 12);
		}

		public override void Draw(DrawerContext drawerContext)
		{
			var g = drawerContext.graphics;
			var x0 = int.Parse(Element.GetProperty("DocumentX0"));
			var y0 = int.Parse(Element.GetProperty("DocumentY0"));
			var x1 = int.Parse(Element.GetProperty("DocumentX1"));
			var y1 = int.Parse(Element.GetProperty("DocumentY1"));
			var name = Element.Name;

			using(var pen = new Pen(Color.FromArgb(96,230,220,255),2))
			{
				// The size is the difference between the corners, e.g. DocumentX0 10 and
				// DocumentX1 110 give width 100.
				g.DrawRectangle(pen, x0, y0, x1 - x0, y1 - y0);
			}
			g.DrawString(name, font, Brushes.White, x0 + 16, y0 + 16);
		}
	}
}
