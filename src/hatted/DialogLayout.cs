/*
 * Places controls on a fixed grid of 28-pixel rows shared by the editor's dialogs. Row adds a
 * caption and its field, and Buttons, called last with the next free row, adds OK and Cancel and
 * sizes and styles the form around them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace hatted
{
	/// <summary>
	/// Lays out the editor's small dialogs: a label and a field a row, then OK and Cancel.
	/// </summary>
	internal class DialogLayout
	{
		public static void Row(Form form, string caption, Control field, int row)
		{
			Label label = new Label();
			label.Text = caption;
			// The label sits 2 pixels below its field's top so their text lines up; for row 3 the
			// label is at y 96 and the field at y 94.
			label.Location = new Point(8, 12 + row * 28);
			label.Size = new Size(96, 20);
			field.Location = new Point(108, 10 + row * 28);
			field.Size = new Size(180, 21);
			// Tab order follows the rows, so each field needs its own row number.
			field.TabIndex = row;
			form.Controls.Add(label);
			form.Controls.Add(field);
		}

		public static void Buttons(Form form, Button ok, Button cancel, int row)
		{
			ok.Text = "OK";
			ok.Name = "btnOK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(132, 14 + row * 28);
			ok.TabIndex = row;
			cancel.Text = "Cancel";
			cancel.Name = "btnCancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new Point(213, 14 + row * 28);
			cancel.TabIndex = row + 1;
			form.Controls.Add(ok);
			form.Controls.Add(cancel);
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			// Leaves room below the buttons: with row 7 the buttons sit at y 210 and the client
			// area is 242 high.
			form.ClientSize = new Size(296, 46 + row * 28);
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
			form.Font = new System.Drawing.Font("Tahoma", 8.25F);
		}
	}
}
