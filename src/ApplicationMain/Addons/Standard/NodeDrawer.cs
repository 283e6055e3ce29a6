/*
 * Keeps a list of display nodes in step with the document. DocumentEditorAddonContext subscribes
 * to the document's OnAfterAdd and OnBeforeRemove events in its constructor. Each added element
 * goes through CreateNodeFromElement, which picks a NodeDrawer subclass by ClassName and calls
 * Setup. On removal, the node holding that same element reference is dropped. Elements of class
 * "Camera2D" are also registered with CameraManager as a Camera2D. ElementNodesDrawer reads
 * NodeList to draw, so the list order is the drawing order.
 */
using System;
using System.Collections.Generic;
using BRADANIX.Library;
using System.Windows.Forms;
using BRADANIX.Core;


namespace BRADANIX.ApplicationMain.Addons.Standard
{
    public class DocumentEditorAddonContext
    {
        /// <summary>
        /// Kept so each node's Setup receives the same context the addon was created with.
        /// </summary>
        private CyrozoContext cyrozoContext;
        /// <summary>
        /// Public and mutable; ElementNodesDrawer enumerates it on every Draw, and the event
        /// handlers here append to it and remove from it.
        /// </summary>
        public
        IList<NodeDrawer> NodeList = new List<NodeDrawer>();
        
        
        public DocumentEditorAddonContext(CyrozoContext cyrozoContext_)
        {
            cyrozoContext = cyrozoContext_;
            
            // Only elements added after construction get nodes through this handler; elements
            // already in the document need CreateNodeFromElement called directly.
            cyrozoContext.documentContext.document.OnAfterAdd += new Document.DocumentHandler(document_OnAfterAdd);
            // Hooked before removal, so the node can still be matched against the element while it
            // is still in the document.
            cyrozoContext.documentContext.document.OnBeforeRemove += new Document.DocumentHandler(document_OnBeforeRemove);
        }

        private void document_OnAfterAdd(Document sender, DocumentElement element, int index)
        {
            CreateNodeFromElement(element);
        }

        private void document_OnBeforeRemove(Document sender, DocumentElement element, int index)
        {
            // Matches by reference, not by name, and stops at the first hit. An element with no
            // node, such as one of an unlisted class, leaves the list unchanged.
            NodeDrawer hit = null;
            foreach (NodeDrawer node in NodeList)
            {
                if (node.Element == element)
                {
                    hit = node;
                    break;
                }
            }
            if (hit != null)
            {
                // Removal happens after the loop ends, so the list is not changed while it is
                // being enumerated.
                NodeList.Remove(hit);
            }
        }

        /// <summary>
        /// DocumentElementから表示用のノードを生成
        /// </summary>
        /// <param name="element"></param>
        public void CreateNodeFromElement(DocumentElement element)
        {
            try
            {
                // Class names not listed create no node, and any exception while setting up a node
                // is logged so the add still completes.
                switch (element.ClassName)
                {
                    // Camera elements get two objects: a Camera2D wrapping the element, registered
                    // with CameraManager for camera navigation, and a NodeCamera added to the list
                    // for drawing.
                    case "Camera2D":
                        Camera2D camera = new Camera2D();
                        camera.Element = element;
                        CameraManager.Instance.Add(camera);
                        NodeCamera nodeCamera = new NodeCamera();
                        nodeCamera.Setup(cyrozoContext, element);
                        NodeList.Add(nodeCamera);
                        break;
                    case "Picture":
                        NodePicture nodePicture = new NodePicture();
                        nodePicture.Setup(cyrozoContext, element);
                        NodeList.Add(nodePicture);
                        break;
                    case "Shortcut":
                        NodeShortcut nodeShortcut = new NodeShortcut();
                        nodeShortcut.Setup(cyrozoContext, element);
                        NodeList.Add(nodeShortcut);
                        break;
                    case "FolderViewer":
                        NodeFolderViewer nodeFolderViewer = new NodeFolderViewer();
                        nodeFolderViewer.Setup(cyrozoContext, element);
                        NodeList.Add(nodeFolderViewer);
                        break;
                    case "Text":
                        NodeText nodeText = new NodeText();
                        nodeText.Setup(cyrozoContext, element);
                        NodeList.Add(nodeText);
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
            }
        }

    }


    /// <summary>
    /// Base node that only records its element and draws nothing. The classes created in
    /// CreateNodeFromElement derive from it and override Setup and Draw.
    /// </summary>
    public class NodeDrawer
    {
        public DocumentElement Element { get; set; }

        /// <summary>
        /// Subclasses that override Setup still need Element set, because the OnBeforeRemove
        /// handler finds nodes through it.
        /// </summary>
        public virtual void Setup(CyrozoContext cyrozoContext, DocumentElement documentElement)
        {
                Element = documentElement;
        }

        /// <summary>
        /// Empty by default, so a node that does not override Draw is listed but invisible.
        /// </summary>
        public virtual void Draw(DrawerContext context)
        {

        }
    }
}
