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
        

        /// <summary>
        /// Nodes are drawn in NodeList order, so later-added elements paint over earlier ones.
        /// </summary>
        public override void Draw(BRADANIX.Core.DrawerContext drawerContext)
        {
            foreach (NodeDrawer nd in addonContext.NodeList)
            {
                nd.Draw(drawerContext);
            }
        }
    }
}
