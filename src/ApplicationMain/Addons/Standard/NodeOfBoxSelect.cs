using System.Drawing;
using System.Drawing.Design;
using System.Xml.Serialization;

using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard {
	/// <summary>
	/// Draws the rubber band while a box selection is in progress. It reads the corners directly
	/// from the selector, in whatever transform is active when it runs.
	/// </summary>
	public class NodeOfBoxSelect : Drawer {
		[XmlIgnore]
		private SelectorAddonContext hostcontrol;
		public NodeOfBoxSelect() { }
		public NodeOfBoxSelect(SelectorAddonContext host) { hostcontrol = host; }

		public override void Draw(DrawerContext drawerContext) {
			if(!hostcontrol._boxselect_enable) {
				return;
			}
			
			int bw = hostcontrol._x0;
			int bh = hostcontrol._y0;
			int bwe = hostcontrol._x1;
			int bhe = hostcontrol._y1;
			// Ordering the corners is needed because drawing a rectangle with a negative width or
			// height shows nothing.
			if(bw>bwe) { int tmp = bw; bw = bwe; bwe = tmp; }
			if(bh>bhe) { int tmp = bh; bh = bhe; bhe = tmp; }

			if(hostcontrol._boxselect_enable) {
				using(Brush brush = new SolidBrush(Color.FromArgb(64,128,128,255)))
				using(Pen pen = new Pen(Color.FromArgb(64+160,255,255,255),1)) {
					drawerContext.graphics.FillRectangle(brush,bw,bh,bwe-bw,bhe-bh);
					drawerContext.graphics.DrawRectangle(pen,bw,bh,bwe-bw,bhe-bh);
				}
			}
		}
	}
}
