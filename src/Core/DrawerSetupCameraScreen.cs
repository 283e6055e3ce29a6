/*
 * Clears the transform so later drawers paint in raw screen pixels.
 */
using System.Drawing.Drawing2D;

namespace BRADANIX.Core {
	public class DrawerSetupCameraScreen : Drawer {
		public override void Draw(DrawerContext drawerContext) {
			drawerContext.graphics.ResetTransform();
		}
	}
}
