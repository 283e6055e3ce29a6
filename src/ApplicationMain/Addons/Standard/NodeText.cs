using System.Drawing;
using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard
{
	public class NodeText : NodeDrawer
	{
		string name;
		Pen p;
		Font font;
		SizeF size;

		public NodeText()
		{
		}

		public override void Setup(CyrozoContext cyrozoContext, DocumentElement documentElement)
		{
			base.Setup(cyrozoContext, documentElement);

			p = new Pen(Color.White, 2);

			//効率化しないとPC壊れるのでこちらへ移管
			font = new Font("MS Pゴシック", 24);
		}

		public override void Draw(DrawerContext drawerContext)
		{
			//4# Element.PropertyList["Text"]; って最初に1行で書いちゃう
			this.name = Element.PropertyList["Text"];

			var g = drawerContext.graphics;
			var x = int.Parse( Element.GetProperty("x") );
			var y = int.Parse( Element.GetProperty("y") );
			var w = int.Parse( Element.GetProperty("w") );
			var h = int.Parse( Element.GetProperty("h") );
			var select = int.Parse(Element.GetProperty("select", "0"));

			float iconWidth = 0;

			//文字列
			size = g.MeasureString ( name, font );

			if (select > 0) {
				g.DrawRectangle(p, x, y, iconWidth + size.Width, h); //iconstringサイズとなる
			}

			g.DrawString(this.name,font,Brushes.White,new RectangleF(x + iconWidth, y, size.Width, size.Height));
		}
	}
}
