namespace BRADANIX.Core {
	public class DrawerRenderingTargetPop : Drawer {
		/// <summary>
		/// Peek after Pop needs the stack to still hold the base graphics underneath the pushed
		/// one.
		/// </summary>
		public override void Draw(DrawerContext drawerContext) {
			drawerContext.RenderingTargetStack.Pop();
			drawerContext.graphics = drawerContext.RenderingTargetStack.Peek();
		}
	}
}
