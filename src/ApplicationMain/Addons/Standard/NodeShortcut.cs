/*
 * Draws a file shortcut as its shell icon with the file name to its right, outlined in white while
 * selected. The icon and the lowercased extension are fixed in Setup; the name is reread on each
 * Draw.
 */
using System;
using System.Drawing;
using System.IO;
using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard
{
	public class NodeShortcut : NodeDrawer
	{
		private Bitmap appIconBmp;
		private Font font;
		private Pen pen;

		private string extension;
		private string fileName;

		public NodeShortcut()
		{
		}

		public override void Setup(CyrozoContext cyrozoContext, DocumentElement documentElement)
		{
			base.Setup(cyrozoContext, documentElement);

			//1# ロード
			var shortcut = Element.PropertyList["Shortcut"];
			appIconBmp = cyrozoContext.iconCache.Load(shortcut);

			extension = System.IO.Path.GetExtension(@"" + shortcut);
			extension = extension.ToLower();

			//だるいのでここでフォントロードしちゃう
			font = new Font("MS Pゴシック", 12);
			pen = new Pen(Color.White, 2);
		}

		public override void Draw(DrawerContext drawerContext)
		{
			// Read on every draw, so a renamed file shows its new name at once.
			fileName = System.IO.Path.GetFileName(@"" + Element.PropertyList["Shortcut"]);

			var g = drawerContext.graphics;
			var x = int.Parse( Element.GetProperty("x") );
			var y = int.Parse( Element.GetProperty("y") );
			var w = int.Parse( Element.GetProperty("w") );
			var h = int.Parse( Element.GetProperty("h") );
			var select = int.Parse(Element.GetProperty("select", "0"));

			// 2# 文字列の描画
			//テキストサイズ
			float iconWidth = 0;
			// ".ico" files get a zero text size, so no label is drawn and the outline covers only
			// the icon.
			var fileNameSize = extension == ".ico" ? new SizeF(0,0) : g.MeasureString(fileName, font);

			//描画
			if (appIconBmp != null)
			{
				iconWidth = appIconBmp.Width;
				g.DrawImage(appIconBmp, x, y);
			}

			//文字列
			if (select > 0) {
				// The outline width is icon plus text, e.g. a 32 px icon and an 80 px name give
				// 112; the height comes from "h".
				g.DrawRectangle(pen, x, y, iconWidth + fileNameSize.Width, h); //iconstringサイズとなる
			}

			//拡張子を除く
			if(extension != ".ico")
			{
				// Without an icon, iconWidth stays 0 and the label starts at x.
				g.DrawString(fileName, font, Brushes.White, new RectangleF(x + iconWidth, y, fileNameSize.Width, fileNameSize.Height));
			}
		}
	}
}
