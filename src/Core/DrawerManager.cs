/*
 * Owns the root of the draw tree and the control it renders into. Draw clears any transform left
 * over before walking the tree.
 */
using System.Windows.Forms;
using System.Drawing;

namespace BRADANIX.Core {
	public class DrawerManager {
		private delegate void RefreshDelegate();

		public NodeGraphControl control;
		public void Refresh() {
			// Calls from other threads are marshalled to the control's UI thread with a blocking
			// Invoke that re-enters Refresh there.
			if(control.InvokeRequired) {
				control.Invoke(new RefreshDelegate(Refresh));
			} else {
				control.Refresh();
			}
		}

		public DrawerGroup Root = new DrawerGroup();

		public void Draw(DrawerContext drawerContext) {
			drawerContext.graphics.ResetTransform();
			Root.Draw(drawerContext);
		}

		/// <summary>
		/// Writes each drawer's type and name, indenting children by 64 pixels per level.
		/// </summary>
		private void DrawDrawers(DrawerContext drawerContext,Drawer drawer,int x,int y) {
			Font font = new Font("system",16);
			drawerContext.graphics.DrawString(string.Format("{0}:{1}",drawer.GetType().Name,drawer.Name),font,Brushes.White,x,y);
			y += 20;
			if(drawer is DrawerGroup) {
				foreach(Drawer child in ((DrawerGroup)drawer).DrawerList) {
					DrawDrawers(drawerContext,child,x+64,y);
					y += 20;
				}
			}
		}
	}
}
