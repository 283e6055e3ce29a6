/*
 * Implements the selection tool. Pressing the key bound to View.BoxSelect either grabs the element
 * under the cursor for moving or starts a rubber-band box. Mouse moves then drag the selected
 * elements or stretch the box, and the release settles the selection. A double-click opens a
 * shortcut or a folder entry. Every point is converted from screen to document coordinates through
 * the current camera, and the public corner fields and box flag are read by the drawer that paints
 * the box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing.Design;

using BRADANIX.Core;
using BRADANIX.Library;

namespace BRADANIX.ApplicationMain.Addons.Standard {
	public class SelectorAddonContext {
		/// <summary>
		/// True while selected elements follow the cursor; set on a press over an element, cleared
		/// on release or after a double-click opens something.
		/// </summary>
		private bool _movemode_enable;

		public bool _boxselect_enable;
		/// <summary>
		/// _x0,_y0 is the press point and _x1,_y1 the latest cursor point, both in document
		/// coordinates and in any order until normalized.
		/// </summary>
		public int _x0;
		public int _y0;
		public int _x1;
		public int _y1;

		public CyrozoControlEventHandler ControlEventHandler = new CyrozoControlEventHandler();

		public SelectorAddonContext(CyrozoContext cyrozoContext) {
			_boxselect_enable = false;
			_movemode_enable = false;
			// The press and release handlers listen to key events and act only when the key code,
			// looked up with Keys.None, maps to View.BoxSelect.
			ControlEventHandler._onMouseMove += new CyrozoControlEventHandler.ControlHandler(ToolOfBoxSelect_MouseMove);
			ControlEventHandler._onKeyDown += new CyrozoControlEventHandler.ControlKeyHandler(ToolOfBoxSelect_MouseDown);
			ControlEventHandler._onKeyUp += new CyrozoControlEventHandler.ControlKeyHandler(ToolOfBoxSelect_MouseUp);
			ControlEventHandler._onDoubleClick += new CyrozoControlEventHandler.ControlHandler(ToolOfBoxSelect_DoubleClick);
		}

		private void ToolOfBoxSelect_MouseMove(CyrozoContext cyrozoContext) {
			if(!_boxselect_enable && !_movemode_enable) {
				return;
			}

			// Comparing with the previous cursor point means an unchanged position causes no move
			// and no redraw.
			int x0 = _x1;
			int y0 = _y1;
			int x1 = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentX(cyrozoContext.documentContext.MousePosition.X);
			int y1 = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentY(cyrozoContext.documentContext.MousePosition.Y);

			if(x1!=x0 || y1!=y0) {
				if(_movemode_enable) {
					foreach(DocumentElement element in cyrozoContext.documentContext.document.ObjectList) {
						int selected = int.Parse(element.GetProperty("select","0"));
						if(selected == 0) {
							continue;
						}

						int elementX = int.Parse(element.PropertyList["x"]);
						int elementY = int.Parse(element.PropertyList["y"]);
						
						// This reduces to x1 - _x1, the step since the last move rather than since
						// the press, so repeated moves add up. Example: _x1=40 and cursor 46 give
						// dx=6.
						int dx = x1-_x0 - (_x1-_x0);
						int dy = y1-_y0 - (_y1-_y0);
						elementX += dx;
						elementY += dy;

						element.PropertyList["x"] = elementX.ToString();
						element.PropertyList["y"] = elementY.ToString();
					}
				}
				// Must come after the loop, because dx above reads the old _x1.
				_x1 = x1;
				_y1 = y1;
				cyrozoContext.screenContext.Refresh();
			}
		}

		private void ToolOfBoxSelect_DoubleClick(CyrozoContext cyrozoContext) {
			int x = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentX(cyrozoContext.documentContext.MousePosition.X);
			int y = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentY(cyrozoContext.documentContext.MousePosition.Y);

			// Both corners collapse to the click point so that a later move starts from here.
			_x0 = _x1 = x;
			_y0 = _y1 = y;

			DocumentElement documentElement = SelectorAddonUtility.FindSingle(cyrozoContext.documentContext,x,y);
			if(documentElement != null) {
				// The Shortcut property goes straight to Process.Start; a failure is logged rather
				// than thrown.
				if(documentElement.ClassName=="Shortcut") {
					string path = documentElement.PropertyList["Shortcut"];
					try {
						Process.Start(path);
					} catch(Exception exception) {
						Log.Write(exception);
					}
					_movemode_enable = false;
				} else if(documentElement.ClassName=="FolderViewer") {
					try {
						int top = int.Parse(documentElement.GetProperty("y"));
						string path = documentElement.PropertyList["Shortcut"];
						string[] files = Directory.GetFiles(path);
						// Rows are 24 units tall below a 32-unit header. Example: top=100 and
						// y=170 give (170-100-32)/24 = 1, the second file.
						int fileIndex = (y-top-32)/(24);
						string filename;
						// A click in the header opens the folder itself. An index past the end of
						// the file list throws and is logged by the catch.
						if(y-top<32) {
							filename = path;
						} else {
							filename = files[fileIndex];
						}
						Process.Start(filename);
					} catch(Exception exception) {
						Log.Write(exception);
					}
					_movemode_enable = false;
				}
			}

			cyrozoContext.screenContext.Refresh();
		}

		private void ToolOfBoxSelect_MouseDown(CyrozoContext cyrozoContext,System.Windows.Forms.Keys keycode) {
			KeyBind keyBind = KeyBindManager.Instance.FindBind(System.Windows.Forms.Keys.None,keycode);
			if(keyBind == null) {
				return;
			}

			if(keyBind.command == "View.BoxSelect") {
				int x = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentX(cyrozoContext.documentContext.MousePosition.X);
				int y = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentY(cyrozoContext.documentContext.MousePosition.Y);

				_x0 = _x1 = x;
				_y0 = _y1 = y;

				DocumentElement documentElement = SelectorAddonUtility.FindSingle(cyrozoContext.documentContext,x,y);
				if(documentElement != null) { 
					_movemode_enable = true;
					// Only an unselected element gets marked, so pressing on a member of an
					// existing selection keeps the whole group and drags it together.
					if(int.Parse(documentElement.GetProperty("select","0"))==0) {
						cyrozoContext.screenContext.Refresh();
						documentElement.PropertyList["select"] = 1.ToString();
					}
				} else {
					// With no element under the cursor, the press starts a rubber-band box
					// instead.
					_boxselect_enable = true;
				}
				cyrozoContext.screenContext.Refresh();
			}
		}

		private void ToolOfBoxSelect_MouseUp(CyrozoContext cyrozoContext,System.Windows.Forms.Keys keycode) {
			KeyBind keyBind = KeyBindManager.Instance.FindBind(System.Windows.Forms.Keys.None,keycode);
			if(keyBind == null) {
				return;
			}
			if(keyBind.command == "View.BoxSelect") {

				if(_movemode_enable) {
					if(_x0>_x1) { int tmp = _x0; _x0 = _x1; _x1 = tmp; }
					if(_y0>_y1) { int tmp = _y0; _y0 = _y1; _y1 = tmp; }
					// Equal corners mean the cursor ended where it was pressed, so this was a
					// plain click. The selection collapses to the single element under the cursor,
					// or to nothing.
					if(_x0 == _x1 && _y0 == _y1) {
						int x = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentX(cyrozoContext.documentContext.MousePosition.X);
						int y = cyrozoContext.CurrentCamera2D.ConvertScreenToDocumentY(cyrozoContext.documentContext.MousePosition.Y);

						_x0 = _x1 = x;
						_y0 = _y1 = y;

						SelectorAddonUtility.UnselectAll(cyrozoContext.documentContext);
						DocumentElement documentElement = SelectorAddonUtility.FindSingle(cyrozoContext.documentContext,_x0,_y0);
						if(documentElement != null) {
							documentElement.PropertyList["select"] = 1.ToString();
						}

						cyrozoContext.screenContext.Refresh();
					}
				}

				if(_boxselect_enable) {
					_boxselect_enable = false;
					if(_x0>_x1) { int tmp = _x0; _x0 = _x1; _x1 = tmp; }
					if(_y0>_y1) { int tmp = _y0; _y0 = _y1; _y1 = tmp; }
					// BoxSelect rewrites the flag of each parseable element, so the box replaces
					// any earlier selection.
					SelectorAddonUtility.BoxSelect(cyrozoContext.documentContext,_x0,_y0,_x1,_y1);

					cyrozoContext.screenContext.Refresh();
				}
				if(_movemode_enable) {
					_movemode_enable = false;
				}
			}
		}
	}
}
