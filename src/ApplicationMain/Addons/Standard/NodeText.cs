/*
 * Draws an element's "Text" property in a 24-point font, boxed in a white outline while selected.
 * The text is reread and measured on each Draw, so the box follows edits.
 */
using System.Drawing;
using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard
{
	public class NodeText : NodeDrawer
	{
		string text;
		Pen pen;
		Font font;
		SizeF size;

		public NodeText()
		{
		}

		public override void Setup(CyrozoContext cyrozoContext, DocumentElement documentElement)
		{
			base.Setup(cyrozoContext, documentElement);

			pen = new Pen(Color.White, 2);

			//効率化しないとPC壊れるのでこちらへ移管
			font = new Font("MS Pゴシック", 24);
		}

		public override void Draw(DrawerContext drawerContext)
		{
			//4# Element.PropertyList["Text"]; って最初に1行で書いちゃう
			this.text = Element.PropertyList["Text"];

			var g = drawerContext.graphics;
			var x = int.Parse( Element.GetProperty("x") );
			var y = int.Parse( Element.GetProperty("y") );
			var w = int.Parse( Element.GetProperty("w") );
			var h = int.Parse( Element.GetProperty("h") );
			var select = int.Parse(Element.GetProperty("select", "0"));

			// Always 0, so the offsets match the shortcut node's layout with no icon.
			float iconWidth = 0;

			//文字列
			size = g.MeasureString ( text, font );

			if (select > 0) {
				g.DrawRectangle(pen, x, y, iconWidth + size.Width, h); //iconstringサイズとなる
			}

			// The layout box is exactly the measured size of the current text.
			g.DrawString(this.text,font,Brushes.White,new RectangleF(x + iconWidth, y, size.Width, size.Height));
		}
	}
}
