using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using BRADANIX.Library;

namespace BRADANIX.Core
{
	/// <summary>
	/// アイコンキャッシュ
	/// </summary>
	public class IconCache
	{
		private IDictionary<string, Bitmap> bitmapMap;

		//	シェル情報取得のため
		private class Win32
		{
			public const uint SHGFI_ICON = 0x000000100;		// アイコン・リソースの取得
			public const uint SHGFI_LARGEICON = 0x000000000;	// 大きいアイコン
			public const uint SHGFI_SMALLICON = 0x000000001;	// 小さいアイコン

			[DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
			public static extern IntPtr SHGetFileInfo(
				string pszPath,
				uint dwFileAttributes,
				ref SHFILEINFO psfi,
				uint cbSizeFileInfo,
				uint uFlags
			);

			[DllImport("user32.dll", EntryPoint = "DestroyIcon")]
			public static extern bool DestroyIcon(IntPtr hIcon);
		}

		public struct SHFILEINFO
		{
			public IntPtr hIcon;
			public IntPtr iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		};


		public IconCache()
		{
			bitmapMap = new Dictionary<string, Bitmap>();
		}

		/// <summary>
		/// Returns the cached bitmap per path; folders are never loaded and return null. A failed
		/// load caches null so the shell is not asked again.
		/// </summary>
		public Bitmap Load(string bitmapFilename)
		{
			//デフォルト
			Bitmap bitmap = null;

			//もし保有しているならば
			if(bitmapMap.Keys.Contains(bitmapFilename) == true)
			{
				//そのまま返す
				bitmap = bitmapMap[bitmapFilename];
			}
			//保有していないかつ、フォルダ以外なら処理する
			else if(Directory.Exists(bitmapFilename) == false)
			{
				//なければアイコンをロードする
				try
				{
					//アイコンからビットマップ作成
					Icon icon = LoadIcon(bitmapFilename);
					bitmap = icon.ToBitmap();
					Win32.DestroyIcon(icon.Handle);

					//マップ更新
					bitmapMap[bitmapFilename] = bitmap;
				}
				catch (Exception e)
				{
					//なんも作成できないのでぬるで登録する
					Log.Write(e);
					bitmap = null;
					bitmapMap[bitmapFilename] = bitmap;
				}
			}

			//戻り値
			return bitmap;
		}

		private Icon LoadIcon(string filename)
		{
			SHFILEINFO shinfo = new SHFILEINFO();
			Win32.SHGetFileInfo(filename, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), Win32.SHGFI_ICON | Win32.SHGFI_LARGEICON);
			// The icon wraps the shell handle without owning it, so Load destroys the handle; with
			// no icon found hIcon is zero and FromHandle throws, which Load catches.
			return Icon.FromHandle(shinfo.hIcon);
		}
	}
}
