/*
 * Keeps the ten most recent written strings in order, dropping the oldest when an eleventh
 * arrives; NodeOfMessageConsole writes log text into it and paints its list.
 */
using System;
using System.Collections.Generic;


namespace BRADANIX.ApplicationMain.Addons.Standard
{
    /// <summary>
    /// 文字列記録処理
    /// </summary>
    class MessageConsoleAddonContext
    {
        /// <summary>
        /// Write
        /// </summary>
        /// <param name="text">文字列</param>
        public void Write(String text)
        {
            /// -----------------
            ///＃文字列の記憶 
            /// -----------------
            MessageList.Add(text);
            // After the add the list can hold eleven; removing index 0 brings it back to ten, so
            // the eleventh write drops the first string.
            if (MessageList.Count > 10)
            {
                MessageList.RemoveAt(0);
            }
        }

        /// -----------------
        /// フィールド
        /// -----------------
        /// ＃文字列リスト
        internal List<String> MessageList = new List<String>();

    }
}
