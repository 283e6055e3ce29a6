namespace BRADANIX.Core {
	public class DrawerRenderingTargetPop : Drawer {
		/// <summary>
		/// Releases the graphics that the matching push made and restores the one it saved.
		/// </summary>
		public override void Draw(DrawerContext drawerContext) {
			drawerContext.graphics.Dispose();
			drawerContext.graphics = drawerContext.RenderingTargetStack.Pop();
		}
	}
}
