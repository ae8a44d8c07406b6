/*
 * Asks for a mod, defaulting to "base", and an empty project name; modName and projectName return
 * the text exactly as typed once the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace hatted
{
	/// <summary>
	/// Asks which saved project to open: its mod and its name.
	/// </summary>
	public class OpenProject : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox modBox;
		private System.Windows.Forms.TextBox projectBox;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public OpenProject()
		{
			InitializeComponent();
		}

		public string modName
		{
			get { return modBox.Text; }
		}

		public string projectName
		{
			get { return projectBox.Text; }
		}

		private void InitializeComponent()
		{
			this.modBox = new System.Windows.Forms.TextBox();
			this.projectBox = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			DialogLayout.Row(this, "Mod name:", this.modBox, 0);
			this.modBox.Name = "modBox";
			this.modBox.Text = "base";
			DialogLayout.Row(this, "Project name:", this.projectBox, 1);
			this.projectBox.Name = "projectBox";
			DialogLayout.Buttons(this, this.btnOK, this.btnCancel, 2);
			this.Name = "OpenProject";
			this.Text = "Open Project";
		}
	}
}
