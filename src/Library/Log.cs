/*
 * Sends log text to the OnWrite handler when one is attached, otherwise shows it in a message box
 * titled cyrozo.
 */
using System;
using System.Windows.Forms;

namespace BRADANIX.Library {
	public class Log {
		public delegate void LogEvent(string text);
		public static LogEvent OnWrite;

		public static void Write(string text) {
			if (OnWrite != null) {
				OnWrite(text);
			} else {
				MessageBox.Show(text, "cyrozo");
			}
		}

		public static void Write(Exception exception) {
			// An exception is logged through ToString, which includes its type, message and stack
			// trace.
			Write(exception.ToString());
		}
	}
}
