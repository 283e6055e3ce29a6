using System.Drawing;
using System.Windows.Forms;

namespace BRADANIX.Library {
	/// <summary>
	/// Modal dialog that asks for one line of text.
	/// </summary>
	public static class TextInputDialog {
		/// <summary>
		/// Shows the prompt over a text box holding initialText. OK (Enter) returns the box's text;
		/// Cancel (Esc) returns "".
		/// </summary>
		public static string Show(string prompt, string initialText = "") {
			// Disposing the form disposes the controls it holds.
			using (var form = new Form()) {
				var label = new Label { Text = prompt, Location = new Point(8, 8), AutoSize = true };
				var textBox = new TextBox { Text = initialText, Location = new Point(8, 32), Width = 384 };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(236, 64) };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(316, 64) };
				form.Text = "cyrozo";
				form.ClientSize = new Size(400, 96);
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterScreen;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.Controls.AddRange(new Control[] { label, textBox, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				return form.ShowDialog() == DialogResult.OK ? textBox.Text : "";
			}
		}
	}
}
