/*
 * Registers an addon factory under the name "DocumentEditor". Each Create call builds a new
 * DocumentEditorAddonContext bound to the given CyrozoContext. It then returns an Addon exposing
 * one Drawer element, an ElementNodesDrawer that shares that same context.
 */
using BRADANIX.Core;

namespace BRADANIX.ApplicationMain.Addons.Standard
{
    public class DocumentEditorAddonFactory : AddonFactory
    {

        
        public DocumentEditorAddonFactory()
        {
            Name = "DocumentEditor";
        }
        public override BRADANIX.Core.Addon Create(CyrozoContext cyrozoContext)
        {
            // Each Create makes a fresh context, which subscribes to the document's add and remove
            // events again in its constructor.
            DocumentEditorAddonContext context = new DocumentEditorAddonContext(cyrozoContext);


            Addon addon = new Addon()
            {
                Elements =
                {
                    new AddonElement(
                        "ElementNodesDrawer" /*プラグインで提供する機能の名称*/, 
                        AddonElement.TypeIdCode.Drawer,
                        new ElementNodesDrawer(context)),  //提供する機能の実体。
                    
                }
            };
            return addon;
        }
    }
}
