/*
 * Hosts the application in a borderless, maximized form and, on load, reparents it into the
 * desktop's SHELLDLL_DefView window when one is found. The constructor sizes the form to span all
 * monitors and starts CyrozoMain with the command-line arguments; closing asks for confirmation
 * and then stops it. Win32 functions are imported to enumerate windows by class name, change a
 * window's parent and post messages. ShowNativeDesktopContextMenu forwards a point to the icon
 * list window found during load.
 */
using System.Runtime.InteropServices;
using System.Text;
using System;
using System.Windows.Forms;
using System.Drawing;
using BRADANIX.Core.ApplicationMain;

namespace BRADANIX {
    public class MainForm : Form {
        private System.ComponentModel.IContainer components;//コンポーネントデザイナー用変数
        /// <summary>
        /// Message number posted to the icon list window by ShowNativeDesktopContextMenu.
        /// </summary>
        readonly private UInt16 WM_CONTEXTMENU = 123;
        /// <summary>
        /// Each handle is filled during Form1_Load and stays IntPtr.Zero if no matching window is
        /// found. hwndParent receives the form, hwndBackground is the top-level window holding it,
        /// and hwndList gets posted messages.
        /// </summary>
        private IntPtr hwndParent = IntPtr.Zero;
        private IntPtr hwndBackground = IntPtr.Zero;
        private IntPtr hwndList = IntPtr.Zero;
        private CyrozoMain cyrozoMain;

        #region WIN32関数
        /// <summary> 指定されたクラス名とウィンドウ名に一致するウィンドウを取得する</summary>
        /// <param name="lpClassName">クラス名（nullの場合は検索しない）</param>
        /// <param name="lpWindowName">ウィンドウ名（nullの場合は検索しない）</param>
        /// <returns></returns>
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary> 指定された条件と一致する子ウィンドウを探す</summary>
        /// <param name="hwndParent">ウィンドウハンドル <see cref="IntPtr"/></param>
        /// <param name="hwndChildAfter">この子ウィンドウの次から検索する <see cref="IntPtr"/></param>
        /// <param name="lpClassName">クラス名（nullの場合は検索しない）</param>
        /// <param name="lpWindowName">ウィンドウ名（nullの場合は検索しない）</param>
        /// <returns></returns>
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpClassName, String lpWindowName);

        /// <summary> 指定されたウィンドウにメッセージを投函</summary>
        /// <param name="hwnd">投函先ウィンドウ  <see cref="IntPtr"/></param>
        /// <param name="msg">投函メッセージ</param>
        /// <param name="wParam">WPARAMに渡される値</param>
        /// <param name="lParam">LPARAMに渡される値</param>
        /// <returns></returns>
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern Int32 PostMessage(IntPtr hwnd, Int32 msg, Int32 wParam, Int32 lParam);

        /// <summary> トップレベルウィンドウを列挙する</summary>
        /// <remarks>lpEnumFuncで指定したコールバック関数が各ウィンドウについて呼ばれる。戻り値で停止できる</remarks>
        /// <param name="lpEnumFunc">コールバック <see cref="EnumWindowsDelegate"/></param>
        /// <param name="lParam">コールバックに渡される値</param>
        /// <returns></returns>
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern int EnumWindows(EnumWindowsDelegate lpEnumFunc, int lParam);

        /// <summary> 子ウィンドウを列挙する</summary>
        /// <remarks><see cref="EnumWindows"/>と同じ仕組み</remarks>
        /// <param name="hwndParent">親ウィンドウ <see cref="IntPtr"/></param>
        /// <param name="lpEnumFunc">コールバック <see cref="EnumWindowsDelegate"/></param>
        /// <param name="lParam">コールバックに渡される値</param>
        /// <returns></returns>
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern int EnumChildWindows(IntPtr hwndParent, EnumWindowsDelegate lpEnumFunc, int lParam);

        /// <summary> <c>hWndChild</c>の親ウィンドウを<c>hWndNewParent</c>のウィンドウにする</summary>
        /// <param name="hWndChild">子ウィンドウ <see cref="IntPtr"/></param>
        /// <param name="hWndNewParent">親ウィンドウ <see cref="IntPtr"/></param>
        /// <returns></returns>
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern uint SetWindowLong(IntPtr hWnd, uint nindex, uint newLong);

        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern uint GetWindowLong(IntPtr hWnd, uint nindex);

        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder s, int nMaxCount);


        /// <summary>
        /// Shape of the callback for both enumerations; returning nonzero keeps enumeration going.
        /// </summary>
        private delegate int EnumWindowsDelegate(IntPtr hWnd, int lParam);
        #endregion

        // 掃除メソッド
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // 初期化メソッド
        private void InitializeComponent()
        {
            SuspendLayout();
            AllowDrop = true;
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Black;
            BackgroundImageLayout = ImageLayout.None;
            ClientSize = new Size(742, 416);
            ControlBox = false;
            ForeColor = SystemColors.ControlText;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MainForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "MainForm";
            WindowState = FormWindowState.Maximized;
            Load += Form1_Load;
            FormClosed += Form1_FormClosed;
            FormClosing += Form1_FormClosing;
            ResumeLayout(false);
        }

        // コンストラクタ
        public MainForm()
        {
            InitializeComponent();

            // The form is placed at (0, 0) with the width and height of the union of all monitors.
            Rectangle rect = GetTotalBound();

            this.Left = 0;
            this.Top = 0;
            this.Width = rect.Width;
            this.Height = rect.Height;

            // CyrozoMain receives the raw command-line arguments and this form.
            cyrozoMain = new CyrozoMain(Environment.GetCommandLineArgs());
            cyrozoMain.Start(this);
        }
        /// <summary> 横幅とかは別のとこでやる</summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // The Opaque style keeps WinForms from painting the background, leaving all drawing to
            // the form's paint code.
            SetStyle(ControlStyles.Opaque, true);

            // Every callback returns 1, so enumeration never stops early and a later match
            // overwrites an earlier one.
            EnumWindows(delegate (IntPtr hWnd, int lParam)
            {
                // ウィンドウのクラス名を取得する
                var lpClassName = new StringBuilder(4132);
                GetClassName(hWnd, lpClassName, lpClassName.Capacity);

                // Only children of top-level WorkerW or Progman windows are searched for the
                // desktop view.
                if (lpClassName.ToString() == "WorkerW" || lpClassName.ToString() == "Progman")
                {
                    EnumChildWindows(hWnd, delegate (IntPtr hWnd2, int lParam2)
                    {
                        // ウィンドウのクラス名を取得する
                        var lpClassName2 = new StringBuilder(4132);
                        GetClassName(hWnd2, lpClassName2, lpClassName2.Capacity);
                        if (lpClassName2.ToString() == "SHELLDLL_DefView")
                        {
                            // The form is later parented to this SHELLDLL_DefView child, not to
                            // the top-level window.
                            hwndBackground = hWnd;

                            hwndParent = hWnd2;

                            EnumChildWindows(hWnd2, delegate (IntPtr hWnd3, int lParam3)
                            {
                                // ウィンドウのクラス名を取得する
                                var lpClassName3 = new StringBuilder(4132);
                                GetClassName(hWnd3, lpClassName3, lpClassName3.Capacity);

                                // This list window under the view is where
                                // ShowNativeDesktopContextMenu posts.
                                if (lpClassName3.ToString() == "SysListView32")
                                {
                                    hwndList = hWnd3;
                                }

                                return 1;
                            }, 0);
                        }

                        return 1;
                    }, 0);
                }

                return 1;
            }, 0);

            // Without a found view, the form stays a normal top-level window.
            if (!hwndParent.Equals(System.IntPtr.Zero))
            {
                SetParent(this.Handle, hwndParent);
            }
        }

        // 終了時
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs only after a confirmed close, since a cancelled close raises no FormClosed.
            cyrozoMain.Stop();
        }


        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult result = MessageBox.Show(
                this,
                "アプリケーションを終了します。",
                "cyrozo",
                MessageBoxButtons.OKCancel);

            // キャンセルボタンがクリックされた場合
            if (result == DialogResult.Cancel)
            {
                // フォームを閉じるのをキャンセルする
                e.Cancel = true;
            }
        }

        public void ShowNativeDesktopContextMenu(int x, int y)
        {
            // Packs the point into one lParam, x in the low 16 bits and y shifted into the high
            // bits, and posts it without waiting for it to be handled. Example: x 100, y 50 give
            // 50 * 65536 + 100 = 3276900.
            PostMessage(hwndList, WM_CONTEXTMENU, 0, y << 16 | x);
        }


        /// <summary>
        /// The extremes start at 0, so the result always contains the origin. Example: one
        /// 1920x1080 monitor at (1920, 0) gives (0, 0, 3840, 1080).
        /// </summary>
        public Rectangle GetTotalBound()
        {
            //全モニター中で最大かつ最低の位置を探す為の変数
            int iLeft = 0;
            int iRight = 0;
            int iTop = 0;
            int iBottom = 0;

            foreach (var screen in Screen.AllScreens)
            {
                //各モニタの座標取得
                int iScreenLeft = screen.Bounds.X;
                int iScreenTop = screen.Bounds.Y;
                // Right and bottom are exclusive edges, position plus size.
                int iScreenRight = screen.Bounds.X + screen.Bounds.Width;
                int iScreenBottom = screen.Bounds.Y + screen.Bounds.Height;
                if (iScreenLeft < iLeft)
                {
                    iLeft = iScreenLeft;
                }

                if (iScreenTop < iTop)
                {
                    iTop = iScreenTop;
                }

                if (iRight < iScreenRight)
                {
                    iRight = iScreenRight;
                }

                if (iBottom < iScreenBottom)
                {
                    iBottom = iScreenBottom;
                }
            }

            Rectangle ret = new Rectangle(iLeft, iTop, iRight - iLeft, iBottom - iTop);

            return ret;
        }
    }
}
