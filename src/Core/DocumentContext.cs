/*
 * Holds the open document and the mouse position handlers read.
 */
using System.Drawing;
namespace BRADANIX.Core
{
    public class DocumentContext
    {
        internal Document document;

        internal Point MousePosition;
    }
}
