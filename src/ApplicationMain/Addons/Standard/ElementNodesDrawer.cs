/*
 * Draws the document's nodes by walking the NodeList kept by the shared
 * DocumentEditorAddonContext, in list order, passing each node the same DrawerContext.
 */
using BRADANIX.Core;
namespace BRADANIX.ApplicationMain.Addons.Standard
{
    public class ElementNodesDrawer : Drawer
    {
        private DocumentEditorAddonContext addonContext;
        public ElementNodesDrawer(DocumentEditorAddonContext addonContext_)
        {
            addonContext = addonContext_;
        }
        

        public override void Draw(BRADANIX.Core.DrawerContext drawerContext)
        {
            foreach (NodeDrawer node in addonContext.NodeList)
            {
                node.Draw(drawerContext);
            }
        }
    }
}
