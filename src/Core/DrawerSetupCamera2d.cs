/*
 * Applies the context camera as the graphics transform so document coordinates draw at their
 * screen positions. Without a camera, the transform is left unchanged.
 */
using System.Drawing.Drawing2D;

namespace BRADANIX.Core {
	public class DrawerSetupCamera2d : Drawer {
		public override void Draw(DrawerContext drawerContext) {
			if(drawerContext.camera2D==null) {
				return;
			}

			Camera2D camera2D = drawerContext.camera2D;
			drawerContext.graphics.TranslateTransform(camera2D.ScreenX,camera2D.ScreenY);
			drawerContext.graphics.ScaleTransform(camera2D.ViewScale,camera2D.ViewScale);
			// Each call is prepended, so a point is first offset by -View, then scaled, then moved
			// by Screen. Example: ViewX=100, scale 2 and ScreenX=50 map document x 110 to screen x
			// 70.
			drawerContext.graphics.TranslateTransform(-camera2D.ViewX,-camera2D.ViewY);

			drawerContext.camera2D.ConvertScreenToDocumentX(0);
			drawerContext.camera2D.ConvertScreenToDocumentY(0);
			drawerContext.camera2D.ConvertScreenToDocumentX(drawerContext.Width);
			drawerContext.camera2D.ConvertScreenToDocumentY(drawerContext.Height);
		}
	}
}
