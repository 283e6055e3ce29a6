/*
 * Holds the text the message drawer shows; a null message hides it.
 */
using System.Drawing.Design;

using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard {
	internal class MessageWidgetAddonContext {
		internal string Message;
	}
}
