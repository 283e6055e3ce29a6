/*
 * Saves the current graphics on the context stack and sends later drawing into TargetImage until a
 * pop drawer restores it.
 */
using System.Drawing;

namespace BRADANIX.Core {
	public class DrawerRenderingTargetPush : Drawer {
		public Image TargetImage;

		public override void Draw(DrawerContext drawerContext) {
			drawerContext.RenderingTargetStack.Push(drawerContext.graphics);
			drawerContext.graphics = Graphics.FromImage(TargetImage);
		}
	}
}
