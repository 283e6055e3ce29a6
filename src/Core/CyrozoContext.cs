/*
 * Carries the shared services of one session and is passed to addon factories and input handlers.
 * Only the control event observer is created here; every other property stays null until it is
 * assigned.
 */
using System.Windows.Forms;

using BRADANIX.Core;

namespace BRADANIX.Core {
	public class CyrozoContext {
		public BRADANIX.Library.Log Log { get; set; }
		public Configuration CurrentConfiguration { get; set; }
		public CommandManager CommandManager { get; set; }
		public TimeFrameManager TimeFrameManager { get; set; }
		public Camera2D CurrentCamera2D { get; set; }
		public CameraController cameraController { get; set; }
		public DrawerManager DrawerManager { get; set; }
		public ControlEventObserver controlEventObserver { get; set; }
		public DocumentContext documentContext { get; set; }
		public BitmapCache bitmapCache { get; set; }
		public IconCache iconCache { get; set; }
		public ScreenContext screenContext { get; set; }

		public CyrozoContext() {
			controlEventObserver = new ControlEventObserver();
		}
	}
}
