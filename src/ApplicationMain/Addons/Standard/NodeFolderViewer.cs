/*
 * Shows a folder's files as rows under a title bar and launches the file under a click. Setup
 * loads the folder icon and name, builds the file list and starts a FileSystemWatcher. Every
 * watcher event rereads the list, asks the drawer manager to refresh and resets the element
 * height. Draw, DrawFrame and Execute share one layout, a 32 px title band then 24 px per file, so
 * the painted rows and the click hit test line up.
 */
using System;
using System.IO;
using System.Drawing;
using BRADANIX.Core;
using BRADANIX.Library;
using System.Diagnostics; //コマンド実行のため

namespace BRADANIX.ApplicationMain.Addons.Standard
{
	public class NodeFolderViewer : NodeDrawer
	{
		private Bitmap appIconBmp;
		private Font font;
		private Pen pen;
		private string extension;
		private string fileName;

		/// <summary>
		/// Full paths of the folder's files, without its subfolders; replaced whole on each
		/// refresh.
		/// </summary>
		private string[] filelist;

		private CyrozoContext hostCyrozoContext;
		private FileSystemWatcher watcher;

		public NodeFolderViewer()
		{
		}

		~NodeFolderViewer()
		{
			Desktop_WatchStop();
		}

		public override void Setup(CyrozoContext cyrozoContext, DocumentElement documentElement)
		{
			base.Setup(cyrozoContext, documentElement);

			hostCyrozoContext = cyrozoContext;

			//1# ロード
			var folder = Element.PropertyList["Shortcut"];
			appIconBmp = cyrozoContext.iconCache.Load(folder);

			fileName = System.IO.Path.GetFileName(@"" + folder);
			extension = System.IO.Path.GetExtension(@"" + folder);
			// Lowercased so ".ICO" compares equal to ".ico" in Draw.
			extension = extension.ToLower();

			//だるいのでここでフォントロードしちゃう
			font = new Font("MS Pゴシック", 12);
			pen = new Pen(Color.White, 2);

			//グラフを構築したら
			RefreshFilelist();

			// RefreshFilelist runs before the watcher starts, so the list exists before any event
			// arrives.
			Desktop_WatchStart();
		}

		/// <summary>
		/// The height follows the file count, e.g. 3 files give 32 + 3 * 24 = 104.
		/// </summary>
		private void RefreshFilelist()
		{
			//ファイル一覧
			filelist = Directory.GetFiles(Element.PropertyList["Shortcut"]);

			//Refresh
			hostCyrozoContext.DrawerManager.Refresh();

			//Frame調整
			Element["h"] = (32 + filelist.Length * 24).ToString();
		}

		public override void Draw(DrawerContext drawerContext)
		{
			var g = drawerContext.graphics;
			var x = int.Parse( Element.GetProperty("x") );
			var y = int.Parse( Element.GetProperty("y") );
			var w = int.Parse( Element.GetProperty("w") );
			var h = int.Parse( Element.GetProperty("h") );
			var select = int.Parse( Element.GetProperty("select","0") );

			//テキストサイズ
			float iconWidth = 0;
			// An ".ico" name is neither measured nor drawn; it keeps a zero size.
			var fileNameSize = extension == ".ico" ? new SizeF(0,0) : g.MeasureString(fileName, font);

			//描画
			if (appIconBmp != null)
			{
				iconWidth = appIconBmp.Width;
				g.DrawImage(appIconBmp, x, y);
			}

			//フレーム描画
			DrawFrame(g, new Rectangle(x, y, w, h));

			//文字列
			//拡張子を除く
			if(extension != ".ico")
			{
				// Label starts at the 32 px title bar start in DrawFrame, past the icon.
				g.DrawString(fileName, font, Brushes.White, new RectangleF(x + 32, y, fileNameSize.Width, fileNameSize.Height));
			}

			//ファイル一覧表示
			{
				// Row i's text sits at y + 32 + i * 24, matching the band DrawFrame fills for it,
				// shifted right by the icon width.
				for(int i=0;i<filelist.Length;i++)
				{
					var displayName = Path.GetFileName(filelist[i]);
					g.DrawString(displayName, font, Brushes.White, x + iconWidth, y + i * 24 + 32);
				}
			}
		}

		//フレーム描画
		void DrawFrame(Graphics g, Rectangle rect)
		{
			//ブラシなんかをとりあえず3つつくっている
			SolidBrush    brushIconBack = new SolidBrush(Color.FromArgb(220, 64,  64,  96)); //タイトルバー"アプリアイコンの"下にあるやつ
			SolidBrush  brushTitle = new SolidBrush(Color.FromArgb(220, 16, 16, 16)); // rgb(16,16,16) #タイトルバー部
			SolidBrush    brushRow = new SolidBrush(Color.FromArgb(196, 32,  32,  32)); // rgb(32,32,32) #タイトルバー下にある一個ずつのやつ

			//アプリアイコンのしたの、タイトルバーの下部
			g.FillRectangle(brushIconBack, rect.Left, rect.Top, 31, 31);

			//タイトルバー
			g.FillRectangle(brushTitle,rect.Left+32,rect.Top, rect.Width - 32, 31);

			//ファイルリスト
			for(int i=0; i<filelist.Length; i++)
			{
				g.FillRectangle(brushRow,rect.Left, rect.Top + 32 + i * 24, rect.Width, 24);
			}

			//下限
			g.FillRectangle(brushTitle,rect.Left, rect.Top + 32 + filelist.Length * 24, rect.Width, 8); //ボーダー一緒だeroh

			// The brushes are created and disposed on every frame.
			brushIconBack.Dispose();
			brushTitle.Dispose();
			brushRow.Dispose();
		}

		//フォルダ監視
		private void Desktop_WatchStart()
		{
			// The guard keeps a single watcher if Setup runs again.
			if (watcher != null) { return; }

			watcher = new FileSystemWatcher();
			watcher.Path = Element.PropertyList["Shortcut"];
			
			//NotifyFilter
			watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;

			// An empty filter watches every file in the folder.
			watcher.Filter = "";

			// Events are raised on the control's UI thread, where Draw reads the file list.
			watcher.SynchronizingObject = hostCyrozoContext.DrawerManager.control;

			// Changed, Created and Deleted share one handler; Renamed needs its own because its
			// delegate takes RenamedEventArgs.
			watcher.Changed += new System.IO.FileSystemEventHandler(watcher_Changed);
			watcher.Created += new System.IO.FileSystemEventHandler(watcher_Changed);
			watcher.Deleted += new System.IO.FileSystemEventHandler(watcher_Changed);
			watcher.Renamed += new System.IO.RenamedEventHandler(watcher_Renamed);

			watcher.EnableRaisingEvents = true;
		}
		private void Desktop_WatchStop()
		{
			if(watcher == null) { return; }

			// Events are turned off before Dispose, and the field is cleared so a later start
			// builds a new watcher.
			watcher.EnableRaisingEvents = false;
			watcher.Dispose();
			watcher = null;
		}

		/// <summary>
		/// Watcher events arrive on the UI thread through the watcher's SynchronizingObject.
		/// </summary>
		private void watcher_Changed(object source, FileSystemEventArgs e)
		{
			//ファイル一覧
			RefreshFilelist();
		}

		private void watcher_Renamed(object source, RenamedEventArgs e)
		{
			RefreshFilelist();
		}

		//////////////////////////////////////////////////////////////

		public void Execute(int clickY)
		{
			// clickY is a document Y coordinate; the row index is (clickY - 32 - y) / 24, e.g. y = 100
			// and clickY = 180 give row 2.
			var y = int.Parse( Element.GetProperty("y") );

			try{
				//スタートが32pxだから32は除いた
				var executeIndex = (int)Math.Floor((clickY - 32 - y) / 24.0);

				string appFilename = filelist[executeIndex];
				Process.Start(appFilename);
			}catch(Exception e_){
				// An index out of range and a failed launch both end here and are logged.
				Log.Write(e_);
			}
		}
	}
}
