/*
 * Stores key-to-command bindings as a flat list of meta key, key and command name records behind a
 * singleton created on first use. Callers add to KeyBindList directly and look up with FindBind.
 * FindBind scans in insertion order and returns the first exact match, so a later duplicate of the
 * same key pair never wins.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRADANIX.Library;

namespace BRADANIX.Core
{
    /// <summary>
    /// キーバインド
    /// </summary>
    class KeyBind
    {
        /// <summary>
        /// Compared for exact equality, so a combined modifier value must match in full.
        /// </summary>
        internal Keys metakey;                   // ＃：メタキー
        internal Keys keycode;                   // ＃：主キー
        internal String command;                 // ＃：コマンド

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="metakey">メタキー</param>
        /// <param name="keycode">主キー</param>
        /// <param name="command">コマンド</param>
        internal KeyBind(Keys metakey, Keys keycode, String command)
        {
            this.metakey = metakey;
            this.keycode = keycode;
            this.command = command;
        }
    }
    /// <summary>
    /// キーバインドマネージャ
    /// </summary>
    class KeyBindManager
    {
        private static KeyBindManager instance;
        internal static KeyBindManager Instance
        {
            get
            {
                // Created on first access, so every caller reaches the same manager and list.
                if (instance == null) { instance = new KeyBindManager(); }
                return instance;
            }
        }

        /// <summary>
        /// 探す
        /// </summary>
        /// <param name="metakey">メタキー</param>
        /// <param name="keycode">主キー</param>
        /// <returns></returns>
        internal KeyBind FindBind(Keys metakey, Keys keycode)
        {
            foreach (KeyBind bind in KeyBindList)
            {
                // Both values must be equal: a bind stored with Keys.None matches only a lookup
                // passing Keys.None, not one made with Control held.
                if (bind.metakey == metakey && bind.keycode == keycode)
                {
                    return bind;
                }
            }
            // Null means no binding for this pair; callers must check before reading command.
            return null;
        }


        /// <summary>
        /// ＃；キーバインドリスト
        /// </summary>
        internal IList<KeyBind> KeyBindList = new List<KeyBind>();


    }
}
