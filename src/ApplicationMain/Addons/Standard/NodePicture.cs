/*
 * Draws an element's picture stretched to its x, y, w, h box, with a translucent blue fill and a
 * white outline on top while selected. The bitmap is fetched once in Setup from the shared bitmap
 * cache, keyed by the "Picture" property.
 */
using System.Drawing;
using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard
{
	public class NodePicture : NodeDrawer
	{
		private Bitmap Picture;

		public NodePicture()
		{
		}

		public override void Setup(CyrozoContext cyrozoContext, DocumentElement documentElement)
		{
			base.Setup(cyrozoContext, documentElement);

			//パスのチェックできねぇな・・・

			Picture = cyrozoContext.bitmapCache.Load(Element.GetProperty("Picture"));
		}

		public override void Draw(DrawerContext drawerContext)
		{
			var g = drawerContext.graphics;
			var x = int.Parse(Element.GetProperty("x"));
			var y = int.Parse(Element.GetProperty("y"));
			var w = int.Parse(Element.GetProperty("w"));
			var h = int.Parse(Element.GetProperty("h"));
			// Any positive "select" counts as selected; a missing value reads as 0.
			var select = int.Parse(Element.GetProperty("select", "0"));

			//#描画
			if (Picture != null)
			{
				RectangleF rect = new RectangleF(x,y,w,h);
				g.DrawImage(Picture, rect);
			}

			//#選択中の状態は、別の絵を描画して差し替えるべきだけど準備できてないし
			//　というかドキュメントコンテキストで対応できる気がする
			//　今は仮実装
			if(select > 0){

				using(Brush brush = new SolidBrush(Color.FromArgb(64,128,128,255)))
				{
					using(Pen pen = new Pen(Color.FromArgb(224,255,255,255)))
					{
						//位置もサイズも設定して描画する。
						g.FillRectangle(brush, x, y, w, h);
						g.DrawRectangle(pen, x, y, w, h);
					}
				}
			}
		}
	}
}
