/*
 * Base node of the draw tree; Priority sets its order when a group sorts.
 */
namespace BRADANIX.Core {
	public class Drawer {
		public string Name { get; set; }
		public int Priority { get; set; }

		public virtual void Draw(DrawerContext drawerContext) { }

		public virtual void Sort() { }
	}
}
