/*
 * Wires up the application around one graph control. The constructor loads settings, lets the
 * second command-line argument override the document file, and derives the document and image
 * folders from that file. Start must then be called with the host form: it creates the control,
 * registers commands and key and gesture bindings, builds the shared context, creates the addons
 * in a set order, loads the document and aims the camera at the first saved camera. Stop saves the
 * document back to the same file. Commands and bindings go into process-wide singletons and are
 * linked by command name strings, so names used in InitKeyBind have to match those registered in
 * InitCommands.
 */
using System;
using System.Windows.Forms;
using BRADANIX.ApplicationMain.Addons.Standard;
using System.IO;

namespace BRADANIX.Core.ApplicationMain
{
    public class CyrozoMain
    {
        ///--------------------------------------------------------
        /// フィールド
        ///--------------------------------------------------------
        private CyrozoMain _Instance;                                        // インスタンス
        /// <summary>
        /// Created in Start, not in the constructor, so it is null until Start runs.
        /// </summary>
        NodeGraphControl nodeGraphControl1;
        SystemCommands systemCommands;
        /// <summary>
        /// Also set only in Start; DocumentLoad and DocumentSave both reach the document through
        /// it, so Stop needs Start to have run first.
        /// </summary>
        CyrozoContext cyrozoContext;
        /// <summary>
        /// Kept for the PopupMenu.Show command, which casts it to MainForm each time it is invoked.
        /// </summary>
        Form hostForm;

        /// <summary>
        /// Instance returns _Instance, which the constructor sets to this instance.
        /// </summary>
        public CyrozoMain Instance { get { return _Instance; } }       // インスタンス

        /// <summary>
        /// 設定情報
        /// </summary>
        public Configuration configuration { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public CyrozoMain(string[] initArgs)
        {
            _Instance = this;
            ///--------------------------------------------------------
            /// 設定
            ///--------------------------------------------------------
            configuration = new Configuration();
            // Load supplies DocumentFile, which is used below whenever fewer than two arguments
            // are given.
            configuration.Load();

            ///--------------------------------------------------------
            /// コマンドラインから設定を上書きする。
            ///--------------------------------------------------------
            String DocumentFilePath = (initArgs.Length >= 2) ? initArgs[1] : configuration.DocumentFile;
            // DocumentPath has no trailing separator, so the two paths below add one; for a
            // default file under AppData\cyrozo, ImagePath ends in "cyrozo\Images\".
            String DocumentPath = Path.GetDirectoryName(Path.GetFullPath(DocumentFilePath));

            // The document file is initArgs[1] when two or more arguments arrive (index 0 is never
            // read), else the configured file; Load and Save both use this one path.
            configuration.DocumentFile = DocumentFilePath; // ドキュメントファイル
            // A relative argument such as docs\a.xml is first resolved by GetFullPath against the
            // current directory, so the stored folder is always absolute.
            configuration.DocumentPath = DocumentPath + Path.DirectorySeparatorChar; // ドキュメントのパス
            configuration.ImagePath = Path.Combine(DocumentPath, "Images") + Path.DirectorySeparatorChar;  // 画像のパス
        }

        /// <summary>
        /// メソッド
        /// </summary>
        public void Start(Form hostForm)
        {
            // Stored before InitCommands runs, because the PopupMenu.Show command registered there
            // uses this form.
            this.hostForm = hostForm;
            ///--------------------------------------------------------
            /// インスタンス作成
            ///--------------------------------------------------------
            nodeGraphControl1 = new NodeGraphControl();
            this.nodeGraphControl1.AllowDrop = true;
            // With all four anchors set and a location of 0,0, the control keeps its edge
            // distances and so resizes with the form.
            nodeGraphControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            nodeGraphControl1.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            nodeGraphControl1.BackgroundImageLayout = ImageLayout.Zoom;
            nodeGraphControl1.Location = new System.Drawing.Point(0, 0);
            nodeGraphControl1.Name = "nodeGraphControl1";
            // The initial size equals the form's client area; the camera centre and screen context
            // below read Width and Height from this size.
            nodeGraphControl1.Size = hostForm.ClientSize;
            nodeGraphControl1.TabIndex = 0;
            hostForm.Controls.Add(nodeGraphControl1);

            ///--------------------------------------------------------
            /// コマンドの初期化
            ///--------------------------------------------------------
            InitCommands();
            // Key and gesture binds refer to commands by name, so the commands are registered
            // first.
            InitKeyBind();
            ///--------------------------------------------------------
            /// 情報空間の制御オブジェクトの作成
            ///--------------------------------------------------------
            DocumentContext        documentContext = new DocumentContext();
            Document documentMemory = new Document();
            // This Document object is the one DocumentLoad fills and DocumentSave writes out.
            documentContext.document = documentMemory;

            DocumentElement cameraElement = new DocumentElement { Name = "CurrentCamera2D", ClassName = "Camera2D" };
            // The camera starts unscaled at the origin, with its screen anchor at the control's
            // centre; for an 800x600 control ScreenX=400 and ScreenY=300, and integer division
            // makes an 801-wide control give 400 as well.
            Camera2D camera2D = new Camera2D() { Element = cameraElement, ViewScale = 1.0f, ViewX = 0f, ViewY = 0f, ScreenX = nodeGraphControl1.Width / 2, ScreenY = nodeGraphControl1.Height / 2 };

            ///--------------------------------------------------------
            /// 描画の制御オブジェクトの作成
            ///--------------------------------------------------------
            DrawerManager drawerManager = new DrawerManager();
            // Drawing goes onto the graph control; InitAddons adds setup drawers to this manager's
            // Root list.
            drawerManager.control = nodeGraphControl1;


            ///--------------------------------------------------------
            /// カメラのコントローラーの作成
            ///--------------------------------------------------------
            CameraController cameraController = new CameraController();
            // The controller and cyrozoContext.CurrentCamera2D share this same Camera2D object, so
            // a move made through either is seen through both.
            cameraController.camera2D = camera2D;

            ///--------------------------------------------------------
            /// コントロールのイベント監視オブジェクトの作成
            ///--------------------------------------------------------
            ControlEventObserver controlEventObserver = new ControlEventObserver();

            ///--------------------------------------------------------
            /// ビットマップキャッシュを作成
            ///--------------------------------------------------------
            BitmapCache bitmapCache = new BitmapCache();
            // Bitmaps are looked up under the Images folder that the constructor derived from the
            // document's location.
            bitmapCache.ImagePath = configuration.ImagePath;
            ///--------------------------------------------------------
            /// 画面のコンテキスト
            ///--------------------------------------------------------
            ScreenContext screenContext = new ScreenContext();
            // Width and Height are copied once at Start; nothing in this class updates them when
            // the control resizes.
            screenContext.Width = nodeGraphControl1.Width;
            screenContext.Height = nodeGraphControl1.Height;
            screenContext.activeControl = nodeGraphControl1;

            /// ----------------------------------
            /// Cyrozoコンテキスト
            /// ----------------------------------
            cyrozoContext = new CyrozoContext();
            // The log and every other context member are set before InitAddons, so addons created
            // there find a complete context.
            cyrozoContext.Log = new BRADANIX.Library.Log();
            cyrozoContext.CurrentConfiguration = configuration;
            cyrozoContext.documentContext = documentContext;
            cyrozoContext.cameraController = cameraController;
            cyrozoContext.CurrentCamera2D = camera2D;
            // The same singleton InitCommands filled earlier, so addons can look up the commands
            // registered there.
            cyrozoContext.CommandManager = CommandManager.Instance;
            cyrozoContext.controlEventObserver = controlEventObserver;
            cyrozoContext.DrawerManager = drawerManager;
            cyrozoContext.bitmapCache = bitmapCache;
            cyrozoContext.iconCache = new IconCache();        
            cyrozoContext.screenContext = screenContext;

            ///--------------------------------------------------------
            /// アドオンの初期化
            ///--------------------------------------------------------
            InitAddons(cyrozoContext);

            ///-----------------------------------------------------
            /// ドキュメントの取得
            ///-----------------------------------------------------
            DocumentLoad();

            ///-----------------------------------------------------
            /// カメラの設定
            ///-----------------------------------------------------
            if (CameraManager.Instance._cameraList.Count > 0)
            {
                // Runs only after DocumentLoad; with an empty camera list the camera keeps the
                // origin and scale 1.0 set above.
                cameraController.SetCameraPosition(CameraManager.Instance._cameraList[0]);
            }

            // The context is handed to the control last, once addons, document and camera are all
            // in place.
            nodeGraphControl1.cyrozoContext = cyrozoContext;

        }


        /// <summary>
        /// 終了
        /// </summary>
        public void Stop() // ＃：Stop
        {
            // Writes to configuration.DocumentFile, the same path DocumentLoad read from.
            DocumentSave();
        }

        private void DocumentLoad()
        {
            String path = configuration.DocumentPath;
            // CreateDirectory does nothing when the folder already exists; here it makes sure the
            // document's folder is present before the file is read.
            Directory.CreateDirectory(path);

            String filename = configuration.DocumentFile;
            cyrozoContext.documentContext.document.Deserialize(filename);
        }

        private void DocumentSave()
        {
            cyrozoContext.documentContext.document.Serialize(configuration.DocumentFile);
        }
        /// <summary>
        /// コマンドの初期化
        /// </summary>
        private void InitCommands()
        {
            // Created first because each command below binds a delegate to one of its methods.
            this.systemCommands = new SystemCommands();
            CommandManager.Instance.Add(new Command("Document.Save", "Document", "ドキュメントを保存します。", new Command.CommandImplements(systemCommands.Document_Save)));
            CommandManager.Instance.Add(new Command("Document.Upload", "Document", "ドキュメントをアップロードします。", new Command.CommandImplements(systemCommands.Document_Upload)));
            CommandManager.Instance.Add(new Command("Camera2D.Prev", "Camera2D", "前のカメラ位置へ移動します。", new Command.CommandImplements(systemCommands.Command_Camera_Prev)));
            CommandManager.Instance.Add(new Command("Camera2D.Next", "Camera2D", "次のカメラ位置へ移動します。", new Command.CommandImplements(systemCommands.Command_Camera_Next)));
            CommandManager.Instance.Add(new Command("Camera2D.AddHere", "Camera2D", "今のカメラ位置をブックマーク保存します。", new Command.CommandImplements(systemCommands.Command_Camera_AddHere)));
            CommandManager.Instance.Add(new Command("Camera2D.RemoveHere", "Camera2D", "今のカメラ位置をブックマークから削除します。", new Command.CommandImplements(systemCommands.Command_Camera_RemoveHere)));
            CommandManager.Instance.Add(new Command("Camera2D.ZoomIn", "Camera2D", "今のカメラ位置で拡大します。", new Command.CommandImplements(systemCommands.Command_Camera_ZoomIn)));
            CommandManager.Instance.Add(new Command("Camera2D.ZoomOut", "Camera2D", "今のカメラ位置で縮小します。", new Command.CommandImplements(systemCommands.Command_Camera_ZoomOut)));
            CommandManager.Instance.Add(new Command("Camera2D.Home", "Camera2D", "カメラをホーム位置にします。", new Command.CommandImplements(systemCommands.Command_Camera_Home)));
            CommandManager.Instance.Add(new Command("Text.Add", "Text", "テキストを追加します。", new Command.CommandImplements(systemCommands.Command_Text_Add)));
            CommandManager.Instance.Add(new Command("Text.Edit", "Text", "テキストを編集します。", new Command.CommandImplements(systemCommands.Command_Text_Edit)));    
            CommandManager.Instance.Add(new Command("Clipboard.PasteImage", "Clipboard", "クリップボードの画像を貼り付けます。", new Command.CommandImplements(systemCommands.Command_Clipboard_PasteImage)));
            CommandManager.Instance.Add(new Command("Clipboard.Copy", "Clipboard", "選択中のテキストをクリップボードへコピーします。", new Command.CommandImplements(systemCommands.Command_Clipboard_Copy)));
            CommandManager.Instance.Add(new Command("Clipboard.Paste", "Clipboard", "クリップボードのテキストを貼り付けます。", new Command.CommandImplements(systemCommands.Command_Clipboard_Paste)));
            CommandManager.Instance.Add(new Command("Selected.Rename", "Selected", "選択中のショートカットをリネームします。", new Command.CommandImplements(systemCommands.Command_Selected_Rename)));
            CommandManager.Instance.Add(new Command("Selected.Remove", "Selected", "選択中のオブジェクトを削除します。", new Command.CommandImplements(systemCommands.Command_Selected_Remove)));
            CommandManager.Instance.Add(new Command("Selected.Left", "Selected", "選択中のオブジェクトを左寄せします。", new Command.CommandImplements(systemCommands.Command_Selected_Left)));
            CommandManager.Instance.Add(new Command("Selected.Right", "Selected", "選択中のオブジェクトを右寄せします。", new Command.CommandImplements(systemCommands.Command_Selected_Right)));
            CommandManager.Instance.Add(new Command("Selected.Top", "Selected", "選択中のオブジェクトを上寄せします。", new Command.CommandImplements(systemCommands.Command_Selected_Top)));
            CommandManager.Instance.Add(new Command("Selected.Bottom", "Selected", "選択中のオブジェクトを下寄せします。", new Command.CommandImplements(systemCommands.Command_Selected_Bottom)));
            CommandManager.Instance.Add(new Command("Selected.TargetZoom", "Selected", "選択中のオブジェクトを拡大表示します。", new Command.CommandImplements(systemCommands.Command_Selected_Zoom)));
            // ShowPopup and PopupMenu.Show share a description but are separate commands: this one
            // calls systemCommands, the next one the form's own menu.
            CommandManager.Instance.Add(new Command("ShowPopup", "Selected", "Windowsデスクトップの右クリックメニューを表示します。", new Command.CommandImplements(systemCommands.Command_ShowPopup)));
            // Unlike the others this command is a lambda: it uses hostForm, set in Start before
            // InitCommands, and reads the mouse position from the document context when invoked.
            CommandManager.Instance.Add(new Command("PopupMenu.Show", "PopupMenu", "Windowsデスクトップの右クリックメニューを表示します。", context => ((MainForm)hostForm).ShowNativeDesktopContextMenu(context.documentContext.MousePosition.X, context.documentContext.MousePosition.Y)));
            // These three View commands are registered with a null implementation delegate; their
            // names are still bound below to MButton, LButton and ControlKey.
            CommandManager.Instance.Add(new Command("View.Scroll", "View", "カメラを移動します。", null));
            CommandManager.Instance.Add(new Command("View.BoxSelect", "View", "オブジェクトを範囲選択します。", null));
            CommandManager.Instance.Add(new Command("View.Zoom", "View", "画面を拡大縮小します。", null));
        }
        /// <summary>
        /// キーバインドの初期化
        /// </summary>
        private void InitKeyBind()
        {
            // Every key bind here uses Keys.None as meta key, so FindBind matches them only when
            // called with Keys.None; mouse buttons and keys share this one list.
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.Home, "Camera2D.Home"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.Z, "Camera2D.Prev"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.X, "Camera2D.Next"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.A, "Camera2D.AddHere"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.B, "Camera2D.RemoveHere"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.E, "Text.Add"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.P, "Clipboard.PasteImage"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.C, "Clipboard.Copy"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.V, "Clipboard.Paste"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.F2, "Selected.Rename"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.D, "Selected.Remove"));
            // XButton1 and XButton2 repeat the Z and X camera commands on the mouse side buttons.
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.XButton1, "Camera2D.Prev"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.XButton2, "Camera2D.Next"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.LButton, "View.BoxSelect"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.MButton, "View.Scroll"));
            // ControlKey is bound as a main key, not as a meta key.
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.ControlKey, "View.Zoom"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.RButton, "View.Gesture"));
            // Keys.Next and Keys.Prior are Page Down and Page Up, so those keys zoom out and in.
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.Next, "Camera2D.ZoomOut"));
            KeyBindManager.Instance.KeyBindList.Add(new KeyBind(Keys.None, Keys.Prior, "Camera2D.ZoomIn"));

            // A gesture with no strokes, an empty stroke string (a right click), shows the desktop's
            // own context menu.
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("", "PopupMenu.Show"));
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("2", "Camera2D.Next"));
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("4", "Camera2D.Prev"));
            // Reversed strings map to opposite commands: "24" and "42" to Left and Right, "31" and
            // "13" to Top and Bottom.
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("24", "Selected.Left"));
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("42", "Selected.Right"));
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("31", "Selected.Top"));
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("13", "Selected.Bottom"));
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("1234", "Selected.TargetZoom"));
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("24321", "Document.Save")); 
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("3131", "Document.Upload"));
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("212", "ShowPopup"));   // 右クリックメニュー
            GestureBindManager.Instance.GestureBindList.Add(new GestureBind("21432", "Text.Edit"));        

        }
        private void InitAddons(CyrozoContext cyrozoContext)
        {
            /// ---------------------------------
            /// アドオンファクトリーを登録する。
            /// ---------------------------------
            AddonManager.Instance.Add(new DocumentEditorAddonFactory());
            // All seven factories are registered before any Create below, so each name passed to
            // Create already has a factory.
            AddonManager.Instance.Add(new CameraTranslateAddonFactory());
            AddonManager.Instance.Add(new CameraZoomAddonFactory());
            AddonManager.Instance.Add(new SelectorAddonFactory());
            AddonManager.Instance.Add(new GestureAddonFactory());
            AddonManager.Instance.Add(new MessageConsoleFactory());
            AddonManager.Instance.Add(new MessageWidgetFactory());

            /// ---------------------------------
            /// 画面座標を投げるアドオン
            /// ---------------------------------
            cyrozoContext.DrawerManager.Root.DrawerList.Add(new DrawerSetupCameraScreen());
            // MessageConsole is created right after the first screen-camera setup drawer; its
            // Create also sets MessageConsoleFactory.Instance.
            AddonManager.Instance.Create(cyrozoContext, "MessageConsole");

            /// ---------------------------------
            /// 記録空間の座標を投げるアドオン
            /// ---------------------------------
            cyrozoContext.DrawerManager.Root.DrawerList.Add(new DrawerSetupCamera2d());
            // DocumentEditor and Selector come right after the 2D-camera setup drawer, the group
            // the heading places in document space.
            AddonManager.Instance.Create(cyrozoContext, "DocumentEditor");
            AddonManager.Instance.Create(cyrozoContext, "Selector");

            /// ---------------------------------
            /// 画面座標を投げるアドオン
            /// ---------------------------------
            cyrozoContext.DrawerManager.Root.DrawerList.Add(new DrawerSetupCameraScreen());
            // A second DrawerSetupCameraScreen is added just before this, returning to screen
            // coordinates for Gesture and the addons created after it.
            AddonManager.Instance.Create(cyrozoContext, "Gesture");

            AddonManager.Instance.Create(cyrozoContext, "MessageWidget");

            AddonManager.Instance.Create(cyrozoContext, "CameraTranslate");
            // The two camera addons are created last, after every setup drawer has been added.
            AddonManager.Instance.Create(cyrozoContext, "CameraZoom");


        }

    }
}
