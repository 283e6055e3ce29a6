/*
 * A WinForms canvas for the document. Paint hands a DrawerContext to the drawer manager, and mouse
 * and key input go first to key bindings and then to the context's event observer. A 16 ms timer
 * steps the camera animation, and drag and drop turns files, folders, image links and text into
 * document elements. The cyrozoContext property must be set before Load and before any input,
 * since those handlers use it without a check; only Paint tolerates null. Each new element is
 * added to the document, and the control is refreshed so it shows at once.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Net;
using BRADANIX.Library;
using BRADANIX.ApplicationMain.Addons.Standard;

namespace BRADANIX.Core
{
	/// <summary>
	/// ノードグラフコントロール
	/// </summary>
	public class NodeGraphControl : UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer screenRefreshTimer;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem newNToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem commandCToolStripMenuItem;

		/// <summary>
		/// Set from outside; the control reaches everything through it.
		/// </summary>
		public CyrozoContext cyrozoContext { get; set; }

		internal int MouseX { get; set; }
		internal int MouseY { get; set; }

		public System.Windows.Forms.ContextMenuStrip PopupMenuStrip {
			get { return contextMenuStrip; }
		}

		public System.Windows.Forms.ToolStripMenuItem NewMenu {
			get { return newNToolStripMenuItem; }
		}

		public System.Windows.Forms.ToolStripMenuItem CommandMenu {
			get { return commandCToolStripMenuItem; }
		}

		public NodeGraphControl()
		{
			// UserPaint with AllPaintingInWmPaint, plus DoubleBuffered from InitializeComponent,
			// draws the background and the nodes in one buffered Paint pass.
			InitializeComponent();

			//常時リフレッシュ
			SetStyle(
				ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint,
				true
			);
		}

		//ロード時の初期化
		private void NodeGraphControl_Load(object sender, EventArgs e)
		{
			//バックイメージ設定

			//絶対
			string file = cyrozoContext.CurrentConfiguration.DocumentPath + "background.jpg";

					//ビットマップキャッシュ経由でロード
					var bitmapCache = new BitmapCache();
					// A fresh cache is made here instead of using the context's shared
					// bitmapCache, so the background image is not kept there.
					var backgroundBitmap = bitmapCache.Load(file);

					//ロード出来たなら
					//ファイル名ではなくビットマップから設定する
					if (null != backgroundBitmap) {
						// When no bitmap comes back, the SlateGray BackColor stays.
						this.BackgroundImage = backgroundBitmap;
						this.BackgroundImageLayout = ImageLayout.Stretch;
					}
            

			//再描画用タイマー開始
			screenRefreshTimer.Enabled = true;
		}

		//描画処理
		void NodeGraphControl_Paint(object sender, PaintEventArgs e)
		{
			// Paint can fire before the context is assigned.
			if (cyrozoContext == null) { return; }

			// Built per paint because e.Graphics is valid only during this event.
			var drawerContext = new DrawerContext();
			drawerContext.graphics = e.Graphics;
			drawerContext.configuration = cyrozoContext.CurrentConfiguration;

			//ドキュメントへの対応
			drawerContext.camera2D = cyrozoContext.CurrentCamera2D;

			//描画処理を委譲
			cyrozoContext.DrawerManager.Draw(drawerContext);
		}
		private void NodeGraphControl_MouseMove(object sender, MouseEventArgs e)
		{
			cyrozoContext.documentContext.MousePosition.X = e.X;
			cyrozoContext.documentContext.MousePosition.Y = e.Y;
			// The position is stored before the observer runs, so its handlers read the new point.
			cyrozoContext.controlEventObserver._onMouseMove.Invoke(cyrozoContext);
		}

		private void NodeGraphControl_MouseClick(object sender, MouseEventArgs e)
		{
			//クリックイベント
			var keycode = GetKeycode(e);
			cyrozoContext.controlEventObserver._onClick.Invoke(cyrozoContext, keycode);
		}

		private void NodeGraphControl_DoubleClick(object sender, EventArgs e)
		{
			//ダブルクリック
			cyrozoContext.controlEventObserver._onDoubleClick.Invoke(cyrozoContext);
		}

		/// <summary>
		/// Unlike KeyDown, a bound command does not stop the observer; both run on every press.
		/// </summary>
		private void NodeGraphControl_MouseDown(object sender, MouseEventArgs e)
		{
			//キー
            var keycode = GetKeycode(e);

			//キーアサインの実行
			ExecuteKeyBindCommand(keycode);
			
            // Mouse buttons reach the same key-down observer as keyboard keys, as Keys values.
            cyrozoContext.controlEventObserver._onKeyDown.Invoke(cyrozoContext, keycode);
		}

		private void NodeGraphControl_MouseUp(object sender, MouseEventArgs e)
		{
			//キー
            var keycode = GetKeycode(e);
            cyrozoContext.controlEventObserver._onKeyUp.Invoke(cyrozoContext, keycode);
		}

		private void NodeGraphControl_MouseEnter(object sender, EventArgs e)
		{
			//コントロールにフォーカスを当てる
			Focus();
		}

		private void NodeGraphControl_MouseWheel(object sender, MouseEventArgs e)
		{
			//スクロール前後
			if( 0 < e.Delta){ ExecuteKeyBindCommand( System.Windows.Forms.Keys.Prior ); return;}
			ExecuteKeyBindCommand( System.Windows.Forms.Keys.Next );
		}

        /// <summary>
        /// One button wins in the order XButton1, XButton2, Left, Right, Middle, e.g. Left and
        /// Right together give LButton; no button gives Keys.None.
        /// </summary>
        private Keys GetKeycode(MouseEventArgs e)
        {
			var keycode = Keys.None;
            if ((e.Button & MouseButtons.XButton1) == MouseButtons.XButton1) { keycode = Keys.XButton1; }
            else if((e.Button & MouseButtons.XButton2) == MouseButtons.XButton2){keycode = Keys.XButton2;}
            else if((e.Button & MouseButtons.Left) == MouseButtons.Left){keycode = Keys.LButton;}
            else if((e.Button & MouseButtons.Right) == MouseButtons.Right){keycode = Keys.RButton;}
            else if((e.Button & MouseButtons.Middle) == MouseButtons.Middle){keycode = Keys.MButton;}
			return keycode;
        }

		/// <summary>
		/// 再描画用タイマー
		/// </summary>
		private void screenRefreshTimer_Tick(object sender, EventArgs e)
		{
			//カメラアニメーションの更新
			cyrozoContext.cameraController.UpdateCamera( 0.1F );

			//回っていたら、更新
			if(cyrozoContext.cameraController.IsAnimating() == true)
			{
				// Repaints only while the camera animates; at other times repaints come from the
				// Refresh calls after commands and drops.
				Invalidate();
			}
		}

		private void NodeGraphControl_DragEnter (object sender, DragEventArgs e)
		{
		    // Every drag is accepted whatever its data; DragDrop sorts out the formats.
		    e.Effect = DragDropEffects.All;
		}

		/// <summary>
		/// The drop point is the event's screen position, taken into the control and converted to
		/// document coordinates; no MouseMove fires while something is dragged over the control.
		/// </summary>
		private void NodeGraphControl_DragDrop(object sender, DragEventArgs e)
		{
			//ここにドロップされた
			var dropPoint = PointToClient( new Point( e.X, e.Y ) );
			// Converted with the current camera, so the drop lands where it appears under the
			// cursor.
			int x = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentX( dropPoint.X );
			int y = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentY( dropPoint.Y );

			if( e.Data.GetDataPresent(DataFormats.FileDrop) )
			{
				//この位置にフォルダが存在したならば
				//ここにドロップしたってことよね
				//フォルダを検索して
				var targetElement = SelectorAddonUtility.FindSingle(cyrozoContext.documentContext, x, y);
				// A hit on an element that is not a Shortcut does nothing, because the creation
				// branch runs only when nothing is hit.
				if( null != targetElement)
				{
					//shortcutクラスなら
					if( targetElement.ClassName == "Shortcut"){
						//フォルダならば
						var applicationPath = targetElement["Shortcut"];
						// A shortcut path that no longer exists is logged and the drop ends.
						System.IO.FileAttributes attr;
						try {
							attr = File.GetAttributes(@"" + applicationPath);
						} catch(Exception exception) {
							Log.Write(exception);
							return;
						}
						// For a folder, each dropped path is moved in under its own name; a
						// failing item, such as one whose name already exists there, is logged and
						// the rest go on.
						if ((attr & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
						{
							//フォルダならファイル移動

							//ここに移動したことにしたい
							//ドロップされたオブジェクトを受容して（お引
							foreach (var i in (string[])e.Data.GetData(DataFormats.FileDrop))
							{
								try{
									File.Move(i, System.IO.Path.Combine(applicationPath, System.IO.Path.GetFileName(i)));
								}catch(Exception exception){
									Log.Write(exception);
								}
							}
						}
						else
						{
							//ファイルならば

							//起動
							//指定ファイル群

							string arguments = "";
							//ドロップされたオブジェクトを受容して（お引
							foreach (var i in (string[])e.Data.GetData(DataFormats.FileDrop))
							{
								// Paths are quoted and space-separated, e.g. a.txt and b c.txt
								// give "a.txt" "b c.txt", and are passed as arguments to the
								// shortcut's program.
								if(arguments != "") { arguments += " "; }
								arguments += "\"" + i + "\"";
							}
							Process.Start(applicationPath,arguments);
						}

						// Returns after either action, so no element is created.
						return;
					}
				}
				else
				{
					//新規作成する。

					//既定のオープンビルダーを作成
					//ドロップされたオブジェクトを受容して（お引
					foreach (var i in (string[])e.Data.GetData(DataFormats.FileDrop))
					{
						//絵？
						var ext = System.IO.Path.GetExtension(i);
						ext = ext.ToLower();
						// Lowercased so ".PNG" matches; only these four extensions become Picture
						// elements, and everything else becomes a shortcut or a folder viewer.
						if( ext == ".bmp" || ext == ".jpg" || ext == ".png" || ext == ".gif" )
						{
							//絵なら派生クラスにまかせる
							var element = new DocumentElement();
							element.Name = cyrozoContext.documentContext.document.IdentityName("Picture");
							element.ClassName = "Picture";
											Bitmap pic = cyrozoContext.bitmapCache.Load(i);
							// A picture that cannot be read is skipped; its error is logged.
							if( null == pic ) { continue; }
							element["x"] = x.ToString();
							element["y"] = y.ToString();
											element["w"] = pic.Width.ToString();
											element["h"] = pic.Height.ToString();
							element["Picture"] = i;
							cyrozoContext.documentContext.document.Add(element);
										
							// Later drops stack downward with an 8 px gap, e.g. two 50 px images
							// dropped at y 100 land at 100 and 158.
							y += pic.Height + 8; //次
						} else{
							//ファイル名からなんか作る

							//アイコン？
							var attr = File.GetAttributes(i);
							// Folders become FolderViewer elements, though their names are built
							// from "Shortcut".
							if ((attr & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
							{
								//フォルダ
								var element = new DocumentElement();
								element.Name = cyrozoContext.documentContext.document.IdentityName("Shortcut");
								element.ClassName = "FolderViewer"; //!フォルダのみ特別扱い・・・を予定してたが
							    element["x"] = x.ToString();
							    element["y"] = y.ToString();
								element["w"] = (256).ToString();
								// 256 by 32 is the starting size for both kinds of non-picture
								// element.
								element["h"] = (32).ToString();
							    element["Shortcut"] = i;
							    cyrozoContext.documentContext.document.Add(element);

								// 40 is the 32 px height plus an 8 px gap.
								y += 40; //次
							}
							else
							{
								//フォルダ以外
								var element = new DocumentElement();
								element.Name = cyrozoContext.documentContext.document.IdentityName("Shortcut");
								element.ClassName = "Shortcut";
							    element["x"] = x.ToString();
							    element["y"] = y.ToString();
								element["w"] = (256).ToString();
								element["h"] = (32).ToString();
							    element["Shortcut"] = i;
							    cyrozoContext.documentContext.document.Add(element);

								y += 40; //次
							}
						}
					}

					//画面更新
					Refresh();

					return;
				}
			}

			//Unicodeテキストフォーマットをドロップ
			else if( e.Data.GetDataPresent(DataFormats.UnicodeText) )
			{
				// Any UnicodeText drop that is not an image link becomes a Text element.
				var text = (string)e.Data.GetData(DataFormats.UnicodeText); //自信ないけどUTF16なのかUTF8なのか
				if(null != text){
					//とりあえず新規作成に回そうか・・・

					//#とりあえずURLなら呼び出して画像か判定して保存する。

					var isImage = false;
					var extension = "";

					//工夫？
					//拡張子判定して、
					//HTTPで始まるならそれ相応の振る舞い
					//それ以外は何もしない。
					//ファイル名が文字列全体である場合に限る
					if (4 < text.Length)
					{
						// GetExtension can throw on characters that are invalid in a path; the
						// error is logged and the text stays text.
						try {
							extension = System.IO.Path.GetExtension(text);
							extension = extension.ToLower();
							// The prefix test is case-sensitive, so only a lowercase "http"
							// qualifies; the extension must also be one of the four image types.
							if (text.Substring(0,4) == "http")
							{
								if( extension == ".bmp" || extension == ".jpg" || extension == ".png" || extension == ".gif" )
								{
									isImage = true;
								}
							}
						}catch(Exception e_){
							Log.Write(e_);
						}
					}

					//#### もしイメージならイメージを保存して、画像として展開して
					if(isImage)
					{
						//パスを用意して？
						var imagePath = cyrozoContext.CurrentConfiguration.ImagePath;

						// Does nothing when the folder already exists.
						Directory.CreateDirectory(imagePath);

						//ダウンロードパス
						var downloadFilename = "$(DocumentImagePath)" + cyrozoContext.documentContext.document.IdentityName("clipboard") + extension;
						// The element and the cache get the path with the $(DocumentImagePath)
						// token; only the file write uses the real folder, joined by plain string
						// replacement with no separator added.
						var saveFilename = downloadFilename.Replace("$(DocumentImagePath)", cyrozoContext.CurrentConfiguration.ImagePath);
						
						// The download is decoded as a Bitmap and written again; any failure in
						// fetching, decoding or saving is logged, and the drop ends with no
						// element.
						try {
							//リソースに与えられたURLから取得する
							using (var wc = new WebClient())
				            using (var stream = wc.OpenRead(text))
				            using (var bitmap = new Bitmap(stream))
							bitmap.Save(saveFilename);
						//続行できねー
						}catch(Exception e_){
							Log.Write(e_);
							return;
						}

						var element = new DocumentElement();
						element.Name = cyrozoContext.documentContext.document.IdentityName("Picture");
						element.ClassName = "Picture";
										Bitmap pic = cyrozoContext.bitmapCache.Load(downloadFilename);
						element["x"] = x.ToString();
						element["y"] = y.ToString();
										element["w"] = pic.Width.ToString();
										element["h"] = pic.Height.ToString();
						element["Picture"] = downloadFilename;
						cyrozoContext.documentContext.document.Add(element);
					}
					else
					{
						// Measured with the same 24-point font the Text node draws with, so w and
						// h fit the drawn text.
						SizeF size;
						using (var font = new Font("MS Pゴシック", 24)) //雑にCreateGraphicsする
						using (var graphics = this.CreateGraphics())
						size = graphics.MeasureString(text, font);

						//#### テキスト一つ、作成してドロップ位置へ
						var element = new DocumentElement();
						element.Name = cyrozoContext.documentContext.document.IdentityName("Text");
						element.ClassName = "Text";
						element["x"] = x.ToString();
						element["y"] = y.ToString();
										// The sizes are truncated to whole pixels.
										element["w"] = ((int)size.Width).ToString();
										element["h"] = ((int)size.Height).ToString();
						element["Text"] = text;
						cyrozoContext.documentContext.document.Add(element);
					}

					//リフレッシュ
					Refresh();
					return;
				}
			}
		}

		private bool ExecuteKeyBindCommand(System.Windows.Forms.Keys e)
		{
			// Only bindings with no modifier key match here.
			var keyBind = KeyBindManager.Instance.FindBind(System.Windows.Forms.Keys.None, e);
			if(null != keyBind)
			{
				//コマンド実行
				if(true == CommandManager.Instance.CommandMap.ContainsKey(keyBind.command))
				{

					//コマンド取得
					var command = CommandManager.Instance.CommandMap[keyBind.command];
					// A missing command or Execute returns false, so KeyDown passes the key on to
					// the observer.
					if(null != command){
						if(command.Execute != null){
							//（もしかするとめっちゃ長いスパンでこれが続くようなコードになる可能性もある）
							//表面にコマンドの名前を表示させるようにしたい
							MessageWidgetFactory.Instance.Message = command.Name;
							Log.Write(command.Name);
							
							command.Execute(cyrozoContext);

							//リフレッシュ
							Refresh();
							// True makes KeyDown skip the observer for this key.
							return true;
						}
					}
				}
			}
			return false;
		}

		private void NodeGraphControl_KeyDown(object sender, KeyEventArgs e)
		{
			//キーアサインの実行
			if(ExecuteKeyBindCommand(e.KeyCode)) { return; }

			//キー入力
		    cyrozoContext.controlEventObserver._onKeyDown.Invoke(cyrozoContext, e.KeyCode);
		}

		private void NodeGraphControl_KeyUp(object sender, KeyEventArgs e)
		{
			//キー入力
		    cyrozoContext.controlEventObserver._onKeyUp.Invoke(cyrozoContext, e.KeyCode);
		}

		protected override void Dispose(bool disposing)
		{
			// Disposing the container also disposes the timer and the context menu it owns.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the 16 ms timer, which stays disabled until Load turns it on, and the context
		/// menu with its two items, and wires every event handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.screenRefreshTimer = new System.Windows.Forms.Timer(this.components);
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.newNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.commandCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// screenRefreshTimer
			// 
			this.screenRefreshTimer.Interval = 16;
			this.screenRefreshTimer.Tick += new System.EventHandler(this.screenRefreshTimer_Tick);
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.newNToolStripMenuItem,
				this.commandCToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(155, 70);
			// 
			// newNToolStripMenuItem
			// 
			this.newNToolStripMenuItem.Name = "newNToolStripMenuItem";
			this.newNToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
			this.newNToolStripMenuItem.Text = "New(&N)";
			// 
			// commandCToolStripMenuItem
			// 
			this.commandCToolStripMenuItem.Name = "commandCToolStripMenuItem";
			this.commandCToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
			this.commandCToolStripMenuItem.Text = "Command(&C)";
			// 
			// NodeGraphControl
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.SlateGray;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.DoubleBuffered = true;
			this.Name = "NodeGraphControl";
			this.Size = new System.Drawing.Size(589, 268);
			this.Load += new System.EventHandler(this.NodeGraphControl_Load);
			this.DoubleClick += new System.EventHandler(this.NodeGraphControl_DoubleClick);
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.NodeGraphControl_MouseWheel);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.NodeGraphControl_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.NodeGraphControl_MouseMove);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.NodeGraphControl_DragDrop);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.NodeGraphControl_KeyUp);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.NodeGraphControl_MouseClick);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.NodeGraphControl_MouseDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.NodeGraphControl_MouseUp);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.NodeGraphControl_DragEnter);
			this.MouseEnter += new System.EventHandler(this.NodeGraphControl_MouseEnter);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NodeGraphControl_KeyDown);
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

	}
}
