/*
 * Draws its context's message as gray text centered along the top edge, and draws nothing in
 * frames where the message is null.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Xml.Serialization;
using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard {
	internal class NodeOfMessage : Drawer {
		[XmlIgnore]
		private MessageWidgetAddonContext hostcontrol;

		public NodeOfMessage(MessageWidgetAddonContext host) {
			this.hostcontrol = host;
		}

		public override void Draw(DrawerContext drawerContext) {
			if(hostcontrol.Message == null) {
				return;
			}

			// A new font is created on every frame and disposed after it.
			Font font = new Font("system",16);
			SizeF size = drawerContext.graphics.MeasureString(hostcontrol.Message,font);
			// Centering uses the clip width: an 800-wide clip and 200-wide text start the text at
			// x=300.
			drawerContext.graphics.DrawString(hostcontrol.Message,font,Brushes.Gray,(drawerContext.Width-size.Width)/2,0);
			font.Dispose();
		}
	}
}
