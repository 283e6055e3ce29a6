/*
 * Supplies the message console addon under the name "MessageConsole". Each Create builds a fresh
 * message store and publishes it through the static Instance property. It then wraps that store in
 * a drawer element, so the one store both receives log text and is painted.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using BRADANIX.Core;
using BRADANIX.Library;

namespace BRADANIX.ApplicationMain.Addons.Standard
{
    /// <summary>
    /// ファクトリー
    /// </summary>
    public class MessageConsoleFactory : AddonFactory
    {
        /// <summary>
        /// Holds only the store from the latest Create call; it is null until Create runs and is
        /// replaced by every later call.
        /// </summary>
        private static MessageConsoleAddonContext instance;
        internal static MessageConsoleAddonContext Instance { get { return instance; } }

        /// <summary>
        /// 初期化
        /// </summary>
        public MessageConsoleFactory()
            : base()
        {
            // The same string CyrozoMain passes to AddonManager.Instance.Create to build this
            // addon.
            this.Name = "MessageConsole";
        }

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="cyrozoContext"></param>
        /// <returns></returns>
        public override Addon Create(CyrozoContext cyrozoContext)
        {
            MessageConsoleAddonContext messageConsoleAddonContext = new MessageConsoleAddonContext();
            // The static property and the drawer share this one store, so text written through
            // either is what the drawer paints.
            instance = messageConsoleAddonContext;
            return new Addon()
            {
                Elements =
                {
                    new AddonElement("MessageConsole", AddonElement.TypeIdCode.Drawer, new NodeOfMessageConsole(messageConsoleAddonContext))
                    
                }
            };
        }
    }
}
