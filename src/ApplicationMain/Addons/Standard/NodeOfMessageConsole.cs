/*
 * Paints the message store as a column of gray text from the top-left of the drawing surface. The
 * constructor hooks the log's write event so each logged string is added to the store. Draw then
 * walks the store oldest first, stacking one line under the next.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using BRADANIX.Core;
using BRADANIX.Library;

namespace BRADANIX.ApplicationMain.Addons.Standard
{
    class NodeOfMessageConsole : Drawer
    {
        ///----------------------
        /// フィールド
        ///----------------------
        [XmlIgnore]
        MessageConsoleAddonContext hostcontrol; // ＃；ホストコントロール

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="host">ホストコントロール</param>
        public NodeOfMessageConsole(MessageConsoleAddonContext host) : base()
        {
            hostcontrol = host;
           // From here on every string raised through Log.OnWrite goes to the store's Write, which
           // keeps only the last ten.
           Log.OnWrite += (String text) => { hostcontrol.Write(text);  };
        }

        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="drawerContext">ドロワーコンテキスト</param>
        public override void Draw(DrawerContext drawerContext)
        {
            // Running y offset of the next line, starting at the top edge.
            float h = 0;
            /// ----------------------
            ///＃フォント設定
            /// ----------------------
            Font font = new Font("MS ゴシック", 8);
            SizeF size;

            /// ----------------------
            /// ＃描画
            /// ----------------------
            foreach (String text in hostcontrol.MessageList)
            {
                size = drawerContext.graphics.MeasureString(text, font);
                drawerContext.graphics.DrawString(text, font, Brushes.Gray, 0, h);
                // Each line moves down by its measured height plus a 4-pixel gap; for a 11-pixel
                // line, the second string is drawn at y=15.
                h += (size.Height + 4);
            }
            // The font is created anew on each Draw call and released here once all lines are
            // painted.
            font.Dispose();

        }
    }
}
