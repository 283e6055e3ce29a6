/*
 * Static hit-testing and selection helpers over the document's element list. They read each
 * element's x, y, w and h properties as integers and store selection in the select property as "1"
 * or "0". Elements whose geometry cannot be parsed are logged and skipped.
 */
using System;

using BRADANIX.Core;
using BRADANIX.Library;

namespace BRADANIX.ApplicationMain.Addons.Standard {
	public class SelectorAddonUtility {
		public static void UnselectAll(DocumentContext documentContext) {
			foreach(DocumentElement documentElement in documentContext.document.ObjectList) {
				if(documentElement!=null) {
					documentElement.PropertyList["select"] = 0.ToString();
				}
			}
		}

		public static DocumentElement FindSingle(DocumentContext documentContext,int sx,int sy) {
			// Walks from the end of the list, so where elements overlap, the one added last wins.
			// Edges are inclusive: x=10 and w=20 hit sx from 10 through 30.
			for(int index=(documentContext.document.ObjectList.Count-1);index>=0;index--) {
				DocumentElement documentElement = documentContext.document.ObjectList[index];
				try {
					int x = int.Parse(documentElement.GetProperty("x"));
					int y = int.Parse(documentElement.GetProperty("y"));
					int w = int.Parse(documentElement.GetProperty("w"));
					int h = int.Parse(documentElement.GetProperty("h"));
					if(x<=sx && sx<=(x+w) && y<=sy && sy<=(y+h)) {
						return documentElement;
					}
				} catch(Exception exception) {
					Log.Write(exception);
				}
			}
			return null;
		}

		public static int BoxSelect(DocumentContext documentContext,int x0,int y0,int x1,int y1) {
			if(x0>x1) { int tmp=x0; x0=x1; x1=tmp; }
			if(y0>y1) { int tmp=y0; y0=y1; y1=tmp; }

			int count = 0;
			// An element that fails to parse keeps its old flag. The return value counts only the
			// elements marked selected in this pass.
			foreach(DocumentElement documentElement in documentContext.document.ObjectList) {
				try {
					int x = int.Parse(documentElement.GetProperty("x"));
					int y = int.Parse(documentElement.GetProperty("y"));
					int w = int.Parse(documentElement.GetProperty("w"));
					int h = int.Parse(documentElement.GetProperty("h"));
					// This is an overlap test, not containment, so touching the edge counts. A box
					// from 0 to 10 and an element at x=10 with w=5 select it, because 10<10 is
					// false.
					if(x1<x || (x+w)<x0 || y1<y || (y+h)<y0) {
						documentElement.PropertyList["select"] = "0";
					} else {
						documentElement.PropertyList["select"] = "1";
						count++;
					}
				} catch(Exception exception) {
					Log.Write(exception);
				}
			}
			return count;
		}
	}
}
