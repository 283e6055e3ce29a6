/*
 * Paints the selector's rubber-band rectangle while box selection is active, reading the corners
 * straight from the shared selector context on every draw. The corners are put in order so that
 * width and height stay non-negative when dragging up or left. The fill is translucent blue with a
 * mostly opaque white one-pixel outline.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Xml.Serialization;

using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard {
	public class NodeOfBoxSelect : Drawer {
		[XmlIgnore]
		private SelectorAddonContext hostcontrol;
		public NodeOfBoxSelect() { }
		public NodeOfBoxSelect(SelectorAddonContext host) { hostcontrol = host; }

		public override void Draw(DrawerContext drawerContext) {
			if(!hostcontrol._boxselect_enable) {
				return;
			}
			
			int left = hostcontrol._x0;
			int top = hostcontrol._y0;
			int right = hostcontrol._x1;
			int bottom = hostcontrol._y1;
			// Example: _x0=50 and _x1=20 give left 20, right 50 and width 30.
			if(left>right) { int tmp = left; left = right; right = tmp; }
			if(top>bottom) { int tmp = top; top = bottom; bottom = tmp; }

			if(hostcontrol._boxselect_enable) {
				using(Brush brush = new SolidBrush(Color.FromArgb(64,128,128,255)))
				using(Pen pen = new Pen(Color.FromArgb(64+160,255,255,255),1)) {
					drawerContext.graphics.FillRectangle(brush,left,top,right-left,bottom-top);
					drawerContext.graphics.DrawRectangle(pen,left,top,right-left,bottom-top);
				}
			}
		}
	}
}
