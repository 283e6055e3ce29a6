/*
 * Implements the editor's user commands, each taking a CyrozoContext. Commands that create content
 * build a DocumentElement at the pointer's document position and call document.Add, and
 * DocumentEditorAddonContext then turns it into a node. Selection commands scan ObjectList,
 * parsing "select" with int.Parse, so a non-numeric value throws. Camera commands go through
 * cameraController and the CameraManager singleton. Command_ShowPopup fills the popup menus and
 * stores its context in popupCyrozoContext, which the two menu click handlers read later, so they
 * depend on it having run first. Document_Upload saves the document and then sends it and each
 * cached image through UploadFile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using BRADANIX.Core;

using BRADANIX.Library;


namespace BRADANIX.ApplicationMain.Addons.Standard
{
    /// <summary>
    /// Editor commands invoked with the shared CyrozoContext; most act on elements whose "select"
    /// property parses to a value above zero.
    /// </summary>
    public class SystemCommands
    {
        // <summary>

		// ファイルのアップロードを行います

		// </summary>

		// <param name="filename">ファイル名</param>

		public  bool UploadFile(string filename)

		{

            // The full path is kept for opening the file, while filename is cut down to the bare
            // name for the query string and the part header.
            string sendFilename = filename;
            // Example: "d:\img\a.png" is read from that path but announced as "a.png".
            filename = Path.GetFileName(filename);

			// パラメータ

			string strURL = "http://upload.example/cgi/cyrozo_uploader.php?filename=" + Uri.EscapeDataString(filename);

			// 境界線文字 (ファイルデータの境界)

			string boundary = System.Environment.TickCount.ToString();

			// UTF-8 encodes the part headers, so a non-ASCII file name takes several bytes per
			// character. Byte counts, not string lengths, therefore feed ContentLength.
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");

			// Any failure, including a missing file or an HTTP error status thrown by GetResponse,
			// is logged and returns false; the streams and the response are closed either way.
			FileStream fileStream = null;
			System.IO.Stream stream = null;
			System.Net.HttpWebResponse response = null;
			try
			{

				// リクエストの作成

				System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(strURL);

				// The boundary is the tick count as decimal text, so it contains only digits.
				req.Method = "POST";

				// The boundary declared in this header must match the one written around the file
				// bytes below.
				req.ContentType = "multipart/form-data; boundary=" + boundary;

				// 各種データを生成

				string partText = "";

				// The part header opens with "--" and the boundary, and the empty line added last
				// separates the headers from the raw file bytes.
				partText = "--" + boundary + "\r\n";

				partText += "Content-Disposition: form-data; name=\"file\"; filename=\"" + filename + "\"\r\n";

				partText += "Content-Type: application/octet-stream\r\n";

				partText += "Content-Transfer-Encoding: binary\r\n";

				partText += "\r\n";

				// Both byte arrays are built before the file is opened, because ContentLength
				// needs their lengths up front.
				byte[] headerBytes = enc.GetBytes(partText);

				// The trailer begins with CRLF so the boundary starts on its own line right after
				// the last file byte.
				partText = "\r\n--" + boundary + "\r\n";

				// Together with headerBytes and the file's length, this is everything counted in
				// ContentLength.
				byte[] trailerBytes = enc.GetBytes(partText);

				// ファイル

				fileStream = new FileStream(sendFilename, FileMode.Open, FileAccess.Read);

				// コンテンツ長を指定

				req.ContentLength = headerBytes.Length + trailerBytes.Length + fileStream.Length;

				// データを出力

				stream = req.GetRequestStream();

				// Writes go in the order header, file, trailer, and their total must equal
				// ContentLength. Example: a 120-byte header, a 5000-byte file and a 20-byte
				// trailer give 5140.
				stream.Write(headerBytes, 0, headerBytes.Length);

				// The file is streamed in 4096-byte chunks, so it is never held in memory whole.
				byte[] buf = new byte[4096];

				int size = 0; // 送信サイズ

				int writelen = 0; // 書き込んだサイズ

				while (true)

				{

					// Read may return fewer bytes than asked, so only size bytes are written. A
					// return of 0 means end of file.
					size = fileStream.Read(buf, 0, buf.Length);

					if (size == 0) break;

					// 合計書き込み済みサイズ更新

					writelen += size;

					// ファイルの書き込み

					stream.Write(buf, 0, size);

				}

				// Closing here and again in finally is harmless, since Close may be called more
				// than once.
				fileStream.Close();

				stream.Write(trailerBytes, 0, trailerBytes.Length);

				// Closing the request stream completes the body before GetResponse sends the
				// request and waits for a reply.
				stream.Close();

				// 送信

				response = (System.Net.HttpWebResponse)req.GetResponse();

				// 受信

				System.IO.Stream resStream = response.GetResponseStream();

				// The reply is decoded with the same UTF-8 encoding and read to its end before the
				// reader is closed.
				System.IO.StreamReader sr = new System.IO.StreamReader(resStream, enc);

				string result = sr.ReadToEnd();

				sr.Close();

			}
			catch (Exception e)
			{
				Log.Write(e);
				return false;
			}
			finally
			{
				// Each resource is closed only if it was created, so a failure at any step closes
				// exactly what was opened.
				if (fileStream != null) fileStream.Close();
				if (stream != null) stream.Close();
				if (response != null) response.Close();
			}

			// Reached only when the whole exchange completed without an exception.
			return true;

		}

        public void Command_Clipboard_PasteImage(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // GetImage returns null when the clipboard holds no image, and then the command does
            // nothing.
            Image image = Clipboard.GetImage();
            if (image != null)
            {
                string imagepath = cyrozoContext.CurrentConfiguration.ImagePath;
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(imagepath);
                // The pointer position is converted to document coordinates through the current
                // camera, so the picture lands where the mouse is in the current view.
                int x = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentX(cyrozoContext.documentContext.MousePosition.X);
                int y = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentY(cyrozoContext.documentContext.MousePosition.Y);

                // The path is plain concatenation, not Path.Combine, so ImagePath has to end with
                // a directory separator for the file to go inside that folder.
                string filepath = imagepath + cyrozoContext.documentContext.document.IdentityName("clipboard") + ".png";
                try
                {
                    // Draws the clipboard image into a new Bitmap that is saved as PNG and then
                    // disposed. The clipboard image itself is disposed in finally whether or not
                    // the save worked.
                    using (Bitmap bitmap = new Bitmap(image))
                    bitmap.Save(filepath, System.Drawing.Imaging.ImageFormat.Png);
                }
                catch (Exception e)
                {
                    Log.Write(e);
                    // On a failed save no element is added.
                    return;
                }
                finally
                {
                    image.Dispose();
                }
                
                // The saved file is loaded back through bitmapCache so the element's w and h come
                // from the stored image.
                Bitmap bitmap2 = cyrozoContext.bitmapCache.Load(filepath);
                DocumentElement el = new DocumentElement();
                el.Name = cyrozoContext.documentContext.document.IdentityName("Picture");
                el.ClassName = "Picture";
                el["x"] = x.ToString();
                el["y"] = y.ToString();
                el["w"] = bitmap2.Width.ToString();
                el["h"] = bitmap2.Height.ToString();
                el["Picture"] = filepath;
                // The element's class is "Picture", which DocumentEditorAddonContext handles on
                // OnAfterAdd by creating a NodePicture.
                cyrozoContext.documentContext.document.Add(el);
            }



        }
        public void Command_Selected_Remove(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // Targets are collected first and removed in a second loop, because changing a
            // collection while a foreach runs over it typically throws.
            List<BRADANIX.Core.DocumentElement> removelist = new List<BRADANIX.Core.DocumentElement>();
            
            foreach (BRADANIX.Core.DocumentElement element in cyrozoContext.documentContext.document.ObjectList)
            {
                if (int.Parse(element.GetProperty("select","0")) > 0)
                {
                    removelist.Add(element);
                }
            }

            foreach (BRADANIX.Core.DocumentElement element in removelist)
            {
                // Each removal raises the document's removal handling, which in
                // DocumentEditorAddonContext also drops the element's node.
                cyrozoContext.documentContext.document.Remove(element);
            }
        }
        public void Command_Selected_Rename(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // Only a single selected "Shortcut" element qualifies. A second selected shortcut
            // makes the command return without renaming, and so does having none.
            BRADANIX.Core.DocumentElement selection = null;
            foreach (BRADANIX.Core.DocumentElement element in cyrozoContext.documentContext.document.ObjectList)
            {
                if (element.ClassName =="Shortcut" && int.Parse(element.GetProperty("select", "0")) > 0)
                {
                    if (selection != null)
                    {
                        return;
                    }
                    selection = element;
                }
            }

            if (selection == null)
            {
                return;
            }

            // The stored path is split so the dialog can offer just the name without its
            // extension.
            string shortcut = selection.GetProperty("Shortcut");
            string ext = System.IO.Path.GetExtension(shortcut);
            string filename = System.IO.Path.GetFileNameWithoutExtension(shortcut);
            string path = System.IO.Path.GetDirectoryName(shortcut);
            // The dialog is prefilled with the current name. An empty answer cancels the rename.
            string text = TextInputDialog.Show("テキストを入力する。",filename);
            if (text == "")
            {
                return;
            }

            // Only the name is replaced, while the folder and the extension stay. Example:
            // "d:\docs\memo.txt" renamed to "note" becomes "d:\docs\note.txt".
            string shortcut2 = Path.Combine(path, text) + ext;

            System.IO.FileAttributes attr;
            try
            {
                // The attributes decide whether to move a directory or a file. GetAttributes
                // throws if the path no longer exists, and the error is then logged.
                attr = System.IO.File.GetAttributes(shortcut);
                if ((attr & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                {
                    Directory.Move(shortcut, shortcut2);
                }
                else
                {
                    File.Move(shortcut, shortcut2);
                }
                // The property is updated only after the move has succeeded, so a failed move
                // leaves the element pointing at the old path.
                selection["Shortcut"] = shortcut2;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return;
            }
        }

        public void Command_Clipboard_Paste(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            try
            {
                // Reads Unicode text. A clipboard without text yields null and nothing is added.
                string text = (string)Clipboard.GetData(DataFormats.UnicodeText);
                if (text != null)
                {
                    SizeF size;
                    // The text is measured with a 24-point font on the active control's Graphics,
                    // and both the font and the Graphics are disposed right after.
                    using (System.Drawing.Font font = new System.Drawing.Font("MS Pゴシック", 24))
                    using (Graphics graphics = cyrozoContext.screenContext.activeControl.CreateGraphics())
                    size = graphics.MeasureString(text, font);
                    int x = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentX(cyrozoContext.documentContext.MousePosition.X);
                    int y = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentY(cyrozoContext.documentContext.MousePosition.Y);
                    DocumentElement el = new DocumentElement();
                    el.Name = cyrozoContext.documentContext.document.IdentityName("Text");
                    el.ClassName = "Text";
                    el["x"] = x.ToString();
                    el["y"] = y.ToString();
                    // The size is truncated to whole units. Example: a measured 130.6 × 37.2 gives
                    // w=130 and h=37.
                    el["w"] = ((int)size.Width).ToString();
                    el["h"] = ((int)size.Height).ToString();
                    el["Text"] = text;
                    // The element's class is "Text", so DocumentEditorAddonContext creates a
                    // NodeText for it.
                    cyrozoContext.documentContext.document.Add(el);
                }
            }
            catch (Exception e) {
                
                Log.Write(e);
                return;
            }
        }
        public void Command_Clipboard_Copy(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            try
            {
                // Selected Text elements are joined in ObjectList order, each followed by a blank
                // line.
                string text = "";
                foreach (BRADANIX.Core.DocumentElement element in cyrozoContext.documentContext.document.ObjectList)
                {
                    if (element.ClassName == "Text" && int.Parse(element.GetProperty("select", "0")) > 0)
                    {
                        text += element.GetProperty("Text");
                        text += "\n\n";
                    }
                }
                // With no selected Text element the string stays empty and the clipboard is left
                // untouched; Clipboard.SetText throws on an empty string.
                if (text != null && text != "")
                {
                    Clipboard.SetText(text);
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
                return;
            }
        }

        public void Command_Text_Add(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // An empty answer cancels the command, and no element is created.
            string text = TextInputDialog.Show("テキストを入力する。");
            if (text == "")
            {
                return;
            }
            // The new text is placed at the pointer's document position, and its size is measured
            // as in Command_Clipboard_Paste.
            int x = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentX(cyrozoContext.documentContext.MousePosition.X);
            int y = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentY(cyrozoContext.documentContext.MousePosition.Y);
            
            SizeF size;
            using (System.Drawing.Font font = new System.Drawing.Font("MS Pゴシック", 24))
            using (Graphics graphics = cyrozoContext.screenContext.activeControl.CreateGraphics())
            size = graphics.MeasureString(text, font);
            DocumentElement el = new DocumentElement();
            el.Name = cyrozoContext.documentContext.document.IdentityName("Text");
            el.ClassName = "Text";
            el["x"] = x.ToString();
            el["y"] = y.ToString();
            el["w"] = ((int)size.Width).ToString();
            el["h"] = ((int)size.Height).ToString();
            el["Text"] = text;
            cyrozoContext.documentContext.document.Add(el);
        }

        public void Command_Text_Edit(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // Requires exactly one selected element of any class. A second selected element makes
            // the command return at once, and so does none.
            BRADANIX.Core.DocumentElement selection = null;
            foreach (BRADANIX.Core.DocumentElement element in cyrozoContext.documentContext.document.ObjectList)
            {
                int s = int.Parse(element.GetProperty("select", "0"));
                if (s > 0)
                {
                    if (selection != null)
                    {
                        return;
                    }
                    selection = element;
                }
            }

            if (selection == null)
            {
                return;
            }

            // A lone selection that is not Text is ignored.
            if (selection.ClassName != "Text")
            {
                return;
            }

            string text = TextInputDialog.Show("テキストを入力する。",selection.GetProperty("Text",""));
            if (text == "")
            {
                // Clearing the text deletes the element rather than leaving an empty one.
                cyrozoContext.documentContext.document.Remove(selection);
                return;
            }


            SizeF size;
            using (System.Drawing.Font font = new System.Drawing.Font("MS Pゴシック", 24))
            using (Graphics graphics = cyrozoContext.screenContext.activeControl.CreateGraphics())
            size = graphics.MeasureString(text, font);
            // The size is measured again so w and h follow the edited text.
            selection.PropertyList["w"] = ((int)size.Width).ToString();
            selection.PropertyList["h"] = ((int)size.Height).ToString();
            selection.PropertyList["Text"] = text;
        }


        /// <summary>
        /// 左に整列
        /// </summary>
        public void Command_Selected_Left(BRADANIX.Core.CyrozoContext cyrozoContext)
        {

            // Works in two passes: the smallest x among selected elements is found first and then
            // written to each of them. A selected element without x reads as int.MaxValue and
            // never lowers the minimum. Example: selected x values 30 and 10 both become 10. With
            // nothing selected, the second pass changes nothing.
            int minX = int.MaxValue;
            foreach (BRADANIX.Core.DocumentElement element in 
                cyrozoContext.documentContext.document.ObjectList) {
                
                int x = int.Parse(element.GetProperty("x", int.MaxValue.ToString()));
                int select = int.Parse(element.GetProperty("select", "0"));
                if (select > 0)
                {
                    if (x < minX)
                    {
                        minX = x;
                    }
                }
            }
            foreach (DocumentElement element in cyrozoContext.documentContext.document.ObjectList)
            {
                int select = int.Parse(element.GetProperty("select", "0"));
                if (select > 0)
                {
                    element["x"] = minX.ToString();
                }
            }
        }

        /// <summary>
        /// 右に整列
        /// </summary>
        public void Command_Selected_Right(BRADANIX.Core.CyrozoContext cyrozoContext)
        {

            // Aligns right edges: maxX is the largest x+w among selected elements, and each one
            // gets x = maxX − w. Example: (x=10, w=50) and (x=40, w=30) give maxX=70, so x becomes
            // 20 and 40.
            int maxX = int.MinValue;
            foreach (BRADANIX.Core.DocumentElement element in 
                cyrozoContext.documentContext.document.ObjectList) {
                
                int x = int.Parse(element.GetProperty("x", int.MinValue.ToString()));
                int w = int.Parse(element.GetProperty("w", 0.ToString()));
                int select = int.Parse(element.GetProperty("select", "0"));
                if (select > 0 && x + w > maxX)
                {
                    maxX = x + w;
                }
            }

            foreach (DocumentElement element in cyrozoContext.documentContext.document.ObjectList)
            {
                int w = int.Parse(element.GetProperty("w", 0.ToString()));
                int select = int.Parse(element.GetProperty("select", "0"));
                if (select > 0)
                {
                    element["x"] = (maxX - w).ToString();
                }
            }
        }

        /// <summary>
        /// 上に整列
        /// </summary>
        public void Command_Selected_Top(BRADANIX.Core.CyrozoContext cyrozoContext)
        {

            // Same two-pass scheme as Command_Selected_Left, applied to y, so all selected
            // elements take the smallest selected y.
            int minY = int.MaxValue;
            foreach (BRADANIX.Core.DocumentElement element in 
                cyrozoContext.documentContext.document.ObjectList) {
                
                int y = int.Parse(element.GetProperty("y", int.MaxValue.ToString()));
                int select = int.Parse(element.GetProperty("select", "0"));
                if (select > 0)
                {
                    if (y < minY)
                    {
                        minY = y;
                    }
                }
            }
            foreach (DocumentElement element in cyrozoContext.documentContext.document.ObjectList)
            {
                int select = int.Parse(element.GetProperty("select", "0"));
                if (select > 0)
                {
                    element["y"] = minY.ToString();
                }
            }
        }
        /// <summary>
        /// 下に整列
        /// </summary>
        public void Command_Selected_Bottom(BRADANIX.Core.CyrozoContext cyrozoContext)
        {

            // Aligns bottom edges: maxY is the largest y+h among selected elements, and each one
            // gets y = maxY − h. Example: (y=0, h=40) and (y=20, h=10) give maxY=40, so y becomes
            // 0 and 30.
            int maxY = int.MinValue;
            foreach (BRADANIX.Core.DocumentElement element in 
                cyrozoContext.documentContext.document.ObjectList) {
                
                int y = int.Parse(element.GetProperty("y", int.MinValue.ToString()));
                int h = int.Parse(element.GetProperty("h", 0.ToString()));
                int select = int.Parse(element.GetProperty("select", "0"));
                if (select > 0 && y + h > maxY)
                {
                    maxY = y + h;
                }
            }

            foreach (DocumentElement element in cyrozoContext.documentContext.document.ObjectList)
            {
                int h = int.Parse(element.GetProperty("h", 0.ToString()));
                int select = int.Parse(element.GetProperty("select", "0"));
                if (select > 0)
                {
                    element["y"] = (maxY - h).ToString();
                }
            }
        }
        /// <summary>
        /// 選択ズーム
        /// </summary>
        public void Command_Selected_Zoom(BRADANIX.Core.CyrozoContext cyrozoContext)
        {

            // Computes the bounding box of all selected elements, with x+w and y+h as the far
            // edges, and records in hit whether anything is selected.
            bool hit = false;
            int minX = int.MaxValue;
            int minY = int.MaxValue;
            int maxX = int.MinValue;
            int maxY = int.MinValue;
            foreach (BRADANIX.Core.DocumentElement element in 
                cyrozoContext.documentContext.document.ObjectList) {
                
                int x = int.Parse(element.GetProperty("x", int.MaxValue.ToString()));
                int y = int.Parse(element.GetProperty("y", int.MaxValue.ToString()));
                int w = int.Parse(element.GetProperty("w", 0.ToString()));
                int h = int.Parse(element.GetProperty("h", 0.ToString()));
                int select = int.Parse(element.GetProperty("select", "0"));
                if (select > 0)
                {
                    hit = true;
                    if (x < minX)
                    {
                        minX = x;
                    }
                    if (y < minY)
                    {
                        minY = y;
                    }
                    if (x + w > maxX)
                    {
                        maxX = x + w;
                    }
                    if (y + h > maxY)
                    {
                        maxY = y + h;
                    }
                }

            }
            
            if (hit)
            {
                // The box size in document units. Example: a box of 400 × 200 on an 800 × 600
                // screen gives scaleX 2 and scaleY 3.
                float width = maxX - minX;
                float height = maxY - minY;
                float scaleX = cyrozoContext.screenContext.Width / width;
                float scaleY = cyrozoContext.screenContext.Height / height;
                // The smaller ratio is used so the whole box fits on both axes, 2 in the example.
                // A zero-size box, with a positive screen size, divides by float zero, and the
                // resulting infinity is capped by the ScaleMax clamp.
                float selectionScale = scaleX < scaleY ? scaleX : scaleY;

                if (selectionScale < cyrozoContext.CurrentConfiguration.ScaleMin())
                {
                    selectionScale = cyrozoContext.CurrentConfiguration.ScaleMin();
                }

                if (selectionScale > cyrozoContext.CurrentConfiguration.ScaleMax())
                {
                    selectionScale = cyrozoContext.CurrentConfiguration.ScaleMax();
                }

                // The camera center is moved to the middle of the screen, matching ScreenX and
                // ScreenY of the target camera below.
                cyrozoContext.cameraController.ChangeCenter(cyrozoContext.screenContext.Width / 2, cyrozoContext.screenContext.Height / 2);

                Camera2D camera = new Camera2D();
                // The target view is centered on the middle of the box.
                camera.ViewX = width / 2 + minX;
                camera.ViewY = height / 2 + minY;
                // The 0.95 factor leaves a margin around the box. In the example, 2 becomes 1.9,
                // if that lies within the clamp range.
                camera.ViewScale = selectionScale * 0.95f;
                camera.ScreenX = cyrozoContext.screenContext.Width / 2;
                camera.ScreenY = cyrozoContext.screenContext.Height / 2;
                // The camera is built only as an animation target and is never registered with
                // CameraManager.
                cyrozoContext.cameraController.ExecAnimation(0.3f, camera);
            }
            else
            {
                // With nothing selected, the view zooms out to a fixed scale of 0.1 around the
                // current view center.
                cyrozoContext.cameraController.ChangeCenter(cyrozoContext.screenContext.Width / 2, cyrozoContext.screenContext.Height / 2);

                Camera2D camera2 = new Camera2D();
                camera2.ViewX = cyrozoContext.CurrentCamera2D.ViewX;
                camera2.ViewY = cyrozoContext.CurrentCamera2D.ViewY;
                camera2.ViewScale = 0.1f;
                camera2.ScreenX = cyrozoContext.screenContext.Width / 2; 
                camera2.ScreenY = cyrozoContext.screenContext.Height / 2;
                cyrozoContext.cameraController.ExecAnimation(0.3f, camera2);

            }

        }

        public void Command_Camera_AddHere(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // A current camera already known to CameraManager means this view is already saved, so
            // nothing is added.
            Camera2D camera = CameraManager.Instance.Find(cyrozoContext.CurrentCamera2D);

            if (camera != null)
            {
                return;
            }

            string name = cyrozoContext.documentContext.document.IdentityName("Camera");
            // The dialog suggests a name from IdentityName, and whatever it returns becomes the
            // element name.
            string text = TextInputDialog.Show("カメラ名を入力する。", name);

            // The new element is built from the current camera's element.
            DocumentElement element = new DocumentElement(cyrozoContext.CurrentCamera2D.Element);
            element.Name = text;
            // Records the document coordinates of the screen's top-left corner (0,0) and
            // bottom-right corner (Width, Height), which is the visible rectangle.
            element["DocumentX0"] = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentX(0).ToString();
            element["DocumentY0"] = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentY(0).ToString();
            element["DocumentX1"] = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentX(cyrozoContext.screenContext.Width).ToString();
            element["DocumentY1"] = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentY(cyrozoContext.screenContext.Height).ToString();

            // If the element's class name is "Camera2D", CreateNodeFromElement registers a new
            // Camera2D for it along with its node.
            cyrozoContext.documentContext.document.Add(element);

        }
        public void Command_Camera_RemoveHere(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // The temporary Camera2D only serves as a lookup key for Find. The camera that is
            // found supplies the element removed from the document.
            DocumentElement element = new DocumentElement(cyrozoContext.CurrentCamera2D.Element);
            Camera2D c = new Camera2D();
            c.Element = element;
            Camera2D camera = CameraManager.Instance.Find(c);
            if (camera != null)
            {
                // The element is removed from the document before the camera leaves the manager,
                // and document removal also drops the matching NodeCamera.
                cyrozoContext.documentContext.document.Remove(camera.Element);
                CameraManager.Instance.Remove(camera);
            }

        }
        
        public void Command_Camera_Next(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // Next moves CameraManager's target relative to the current camera. The view animates
            // only when a target exists.
            CameraManager.Instance.Next(cyrozoContext.CurrentCamera2D);
            if (CameraManager.Instance.TargetCamera2D != null)
            {
                cyrozoContext.cameraController.ExecAnimation(1.0f, CameraManager.Instance.TargetCamera2D);
            }
        }
        public void Command_Camera_Prev(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // Mirrors Command_Camera_Next, using Prev.
            CameraManager.Instance.Prev(cyrozoContext.CurrentCamera2D);
            if (CameraManager.Instance.TargetCamera2D != null)
            {
                cyrozoContext.cameraController.ExecAnimation(1.0f, CameraManager.Instance.TargetCamera2D);
            }
        }
        public void Command_Camera_ZoomIn(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            if (cyrozoContext.CurrentCamera2D != null)
            {
                // A larger ViewScale is zoom in, so the pitch is added; the result is clamped to
                // ScaleMin..ScaleMax.
                float value = cyrozoContext.CurrentCamera2D.ViewScale + cyrozoContext.CurrentConfiguration.ScalePitch();
                if (value < cyrozoContext.CurrentConfiguration.ScaleMin())
                {
                    value = cyrozoContext.CurrentConfiguration.ScaleMin();
                }
                if (value > cyrozoContext.CurrentConfiguration.ScaleMax())
                {
                    value = cyrozoContext.CurrentConfiguration.ScaleMax();
                }

                // The center is moved to the pointer before the new scale is written.
                cyrozoContext.cameraController.ChangeCenter(
                    cyrozoContext.documentContext.MousePosition.X,
                    cyrozoContext.documentContext.MousePosition.Y);

                cyrozoContext.CurrentCamera2D.ViewScale = value;
                
            }
        }
        public void Command_Camera_ZoomOut(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            if (cyrozoContext.CurrentCamera2D != null)
            {
                // Zoom out subtracts the pitch from ViewScale, with the same clamping.
                float value = cyrozoContext.CurrentCamera2D.ViewScale - cyrozoContext.CurrentConfiguration.ScalePitch();
                if (value < cyrozoContext.CurrentConfiguration.ScaleMin())
                {
                    value = cyrozoContext.CurrentConfiguration.ScaleMin();
                }
                if (value > cyrozoContext.CurrentConfiguration.ScaleMax())
                {
                    value = cyrozoContext.CurrentConfiguration.ScaleMax();
                }

                // As in zoom in, the center moves to the pointer before the scale is set.
                cyrozoContext.cameraController.ChangeCenter(
                    cyrozoContext.documentContext.MousePosition.X,
                    cyrozoContext.documentContext.MousePosition.Y);

                cyrozoContext.CurrentCamera2D.ViewScale = value;
            }
        }
        private void cms_Opening(object sender, CancelEventArgs e)
        {
            // Lets a context menu opening proceed by clearing Cancel.
            e.Cancel = false;
        }

        /// <summary>
        /// Context of the last Command_ShowPopup call. newMenuItem_Click and commandMenuItem_Click
        /// use it, so they rely on the popup having been shown first.
        /// </summary>
        BRADANIX.Core.CyrozoContext popupCyrozoContext;
        public void Command_ShowPopup(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            popupCyrozoContext = cyrozoContext;
            // Both menus are cleared and rebuilt on every call, so their items follow the current
            // folder contents and command list.
            popupCyrozoContext.DrawerManager.control.NewMenu.DropDownItems.Clear();
            if (Directory.Exists("c:\\new"))
            {
                string[] dirs = Directory.GetDirectories("c:\\new");
                foreach (string dir in dirs)
                {
                    // A folder item's Name is its full path, which the click handler reads back.
                    ToolStripMenuItem tsi = new ToolStripMenuItem(Path.GetFileName(dir), null, new EventHandler(newMenuItem_Click), dir);
                    popupCyrozoContext.DrawerManager.control.NewMenu.DropDownItems.Add(tsi);
                }

                // GetFiles returns full paths here, so a file item's Text is its full path and its
                // Name is empty.
                string[] files = Directory.GetFiles("c:\\new");
                foreach (string file in files)
                {
                    ToolStripMenuItem tsi = new ToolStripMenuItem(file, null, new EventHandler(newMenuItem_Click), "");
                    popupCyrozoContext.DrawerManager.control.NewMenu.DropDownItems.Add(tsi);
                }
            }
            popupCyrozoContext.DrawerManager.control.CommandMenu.DropDownItems.Clear();
            foreach (KeyValuePair<string, BRADANIX.Core.Command> pair in BRADANIX.Core.CommandManager.Instance.CommandMap)
            {
                // The item Name holds the command Description; commandMenuItem_Click looks the
                // command up by the item text, its Name.
                ToolStripMenuItem tsi = new ToolStripMenuItem(pair.Value.Name, null, new EventHandler(commandMenuItem_Click), pair.Value.Description);
                popupCyrozoContext.DrawerManager.control.CommandMenu.DropDownItems.Add(tsi);
            }
            // The popup opens at the pointer coordinates.
            popupCyrozoContext.DrawerManager.control.PopupMenuStrip.Show(cyrozoContext.documentContext.MousePosition.X, cyrozoContext.documentContext.MousePosition.Y);

        }

        private void newMenuItem_Click(object sender, EventArgs e)
        {
            // A folder item keeps its full path in Name, a file item in Text.
            ToolStripItem item = (ToolStripItem)sender;
            // Example: a folder item named "c:\new\tmpl" gives that path, and a file item gives
            // its Text, such as "c:\new\a.txt".
            string dir = item.Name != "" ? item.Name : item.Text;


            foreach (BRADANIX.Core.DocumentElement element in popupCyrozoContext.documentContext.document.ObjectList)
            {
                int s = int.Parse(element.GetProperty("select", "0"));
                if (s > 0 && element.ClassName == "FolderViewer")
                {
                    try
                    {
                        // The target is the FolderViewer's Shortcut folder plus the source's own
                        // name. Example: Shortcut "d:\work" with "c:\new\a.txt" gives
                        // "d:\work\a.txt".
                        string to = element.PropertyList["Shortcut"] + "\\" + Path.GetFileName(dir);
                        // Copies the file or folder into the folder of every selected FolderViewer;
                        // copying a file that already exists fails, and the error is logged per folder.
                        if (Directory.Exists(dir)) CopyFolder(dir, to);
                        else File.Copy(dir, to);
                    }
                    catch (Exception e2)
                    {
                        Log.Write(e2);
                    }
                }
            }
        }
        /// <summary>
        /// Recursively recreates from inside to. Files are copied without overwrite, so an existing
        /// file throws and leaves a partial copy, which the caller logs.
        /// </summary>
        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from)) CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
        private void commandMenuItem_Click(object sender, EventArgs e)
        {
            // For a ToolStripItem, ToString returns its Text, which is the command Name set in
            // Command_ShowPopup.
            string name = sender.ToString();

            // Commands are looked up by the item text; an unknown key, or a mode command with no
            // implementation, does nothing.
            if (CommandManager.Instance.CommandMap.ContainsKey(name) && CommandManager.Instance.CommandMap[name].Execute != null)
            {
                // The command name is shown as a message and logged before the command runs.
                MessageWidgetFactory.Instance.Message = CommandManager.Instance.CommandMap[name].Name;

                Log.Write(CommandManager.Instance.CommandMap[name].Name);
                CommandManager.Instance.CommandMap[name].Execute(popupCyrozoContext);
                // The screen is refreshed after the command so its changes become visible.
                popupCyrozoContext.screenContext.Refresh();
            }
        }
        
        public void Document_Save(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // Writes the whole document to the configured DocumentFile.
            cyrozoContext.documentContext.document.Serialize(cyrozoContext.CurrentConfiguration.DocumentFile);
        }
        
        public void Document_Upload(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // Saves first, so the uploaded file reflects the current document.
            cyrozoContext.documentContext.document.Serialize(cyrozoContext.CurrentConfiguration.DocumentFile);

            UploadFile(cyrozoContext.CurrentConfiguration.DocumentFile);

            // Each cached bitmap key has its "$(DocumentImagePath)" placeholder replaced by
            // ImagePath to get a local path. Every upload runs even after a failure, because
            // UploadFile logs the error and returns false.
            foreach (KeyValuePair<string, Bitmap> kv in cyrozoContext.bitmapCache.bitmapMap)
            {
                string key = kv.Key;
                string s = key.Replace("$(DocumentImagePath)", cyrozoContext.CurrentConfiguration.ImagePath);
                UploadFile(s);
            }
        }
        public void Command_Camera_Home(BRADANIX.Core.CyrozoContext cyrozoContext)
        {
            // The first registered camera is the home view; with no cameras the view stays.
            if (CameraManager.Instance._cameraList.Count > 0)
            {
                cyrozoContext.cameraController.ExecAnimation(1.0f,
                    CameraManager.Instance._cameraList[0]);
            }
        }
        
    }
}
