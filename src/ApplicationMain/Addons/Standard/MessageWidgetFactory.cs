/*
 * Builds the message addon: each Create makes a fresh context, publishes it through the static
 * Instance so other code can set Message, and hands the same context to a message drawer.
 */
using System.Drawing.Design;

using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard {
	public class MessageWidgetFactory : AddonFactory {
		private static MessageWidgetAddonContext instance;
		internal static MessageWidgetAddonContext Instance { get { return instance; } }
		
		public MessageWidgetFactory() { Name = "MessageWidget"; }

		public override Addon Create(CyrozoContext cyrozoContext) {
			MessageWidgetAddonContext addonContext = new MessageWidgetAddonContext();
			// Only the most recently created context stays reachable through Instance.
			instance = addonContext;

			Addon addon = new Addon();
			addon.Elements.Add(
				new AddonElement("Message",AddonElement.TypeIdCode.Drawer,new NodeOfMessage(addonContext))
			);

			return addon;
		}
	}
}
