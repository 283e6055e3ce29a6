/*
 * Composite drawer that draws its children in list order, so later children paint over earlier
 * ones. Sort reorders the list in place by ascending Priority.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRADANIX.Core {
	public class DrawerGroup : Drawer {
		public IList<Drawer> DrawerList = new List<Drawer>();

		public override void Draw(DrawerContext drawerContext) {
			foreach( Drawer drawer in DrawerList ) {
				drawer.Draw(drawerContext);
			}
		}

		private class PriorityComparer : IComparer {
			public int Compare(object x,object y) {
				Drawer drawerX = (Drawer)x;
				Drawer drawerY = (Drawer)y;
				// Negative when x has the lower priority, so lower values sort first and are drawn
				// underneath.
				return drawerX.Priority - drawerY.Priority;
			}
		}

		public override void Sort() {
			ArrayList.Adapter((IList)DrawerList).Sort(new PriorityComparer());
		}
	}
}
