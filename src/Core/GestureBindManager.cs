/*
 * Keeps the list of gesture-to-command bindings behind a lazily created single instance; FindBind
 * scans it in order and returns the first bind whose gesture string matches exactly, or null.
 */
namespace BRADANIX.Core
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    class GestureBind
    {
        internal string gesture;
        internal string command;

        internal GestureBind(string gesture, string command)
        {
            this.gesture = gesture;
            this.command = command;
        }
    }

    class GestureBindManager
    {
        static GestureBindManager instance;
        internal static GestureBindManager Instance
        {
            get
            {
                if (instance == null) instance = new GestureBindManager();
                return instance;
            }
        }

        internal GestureBind FindBind(string gesture)
        {
            foreach (GestureBind bind in GestureBindList)
            {
                if (bind.gesture == gesture) return bind;
            }
            return null;
        }

        /// <summary>
        /// Entries are appended directly; duplicates are allowed, and only the earliest one is
        /// found.
        /// </summary>
        internal IList<GestureBind> GestureBindList = new List<GestureBind>();
    }
}
