/*
 * Wires one selector context into two addon elements: its event handler receives input, and the
 * box drawer reads the same fields, so the rectangle the handlers update is the one painted.
 */
using System.Drawing.Design;

using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard {
	public class SelectorAddonFactory : AddonFactory {
		public SelectorAddonFactory() { Name = "Selector"; }

		public override Addon Create(CyrozoContext cyrozoContext) {
			SelectorAddonContext addonContext = new SelectorAddonContext(cyrozoContext);

			Addon addon = new Addon();
			addon.Elements.Add(
				new AddonElement("ControlEventHandler",AddonElement.TypeIdCode.ControlEventHandler,addonContext.ControlEventHandler)
			);
			addon.Elements.Add(
				new AddonElement("Selector",AddonElement.TypeIdCode.Drawer,new NodeOfBoxSelect(addonContext))
			);

			return addon;
		}
	}
}
