/*
 * Base for named addon builders; Create returns null unless a subclass overrides it.
 */
namespace BRADANIX.Core {
	public class AddonFactory {
		public string Name { get; set; }
		public virtual Addon Create(CyrozoContext cyrozoContext) { return null; }
	}
}
