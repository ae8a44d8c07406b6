/*
 * Collects a mod name, a project name and a flat map size in DialogLayout rows. Desc builds a new
 * ProjectDesc from the current control values on every read, so it is meant to be read once the
 * dialog has closed with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace hatted
{
	/// <summary>
	/// Asks for a new project: its mod and name, and the size of its flat map (grid points and the
	/// distance between them).
	/// </summary>
	public class NewProjectForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox modName;
		private System.Windows.Forms.TextBox projectName;
		private System.Windows.Forms.NumericUpDown mapWidth;
		private System.Windows.Forms.NumericUpDown mapHeight;
		private System.Windows.Forms.NumericUpDown spacing;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public NewProjectForm()
		{
			InitializeComponent();
		}

		public ProjectDesc Desc
		{
			get
			{
				ProjectDesc desc = new ProjectDesc(modName.Text, projectName.Text);
				desc.Width = (int)mapWidth.Value;
				desc.Height = (int)mapHeight.Value;
				// The decimal from the control is narrowed to a float.
				desc.Spacing = (float)spacing.Value;
				return desc;
			}
		}

		private void InitializeComponent()
		{
			this.modName = new System.Windows.Forms.TextBox();
			this.projectName = new System.Windows.Forms.TextBox();
			this.mapWidth = new System.Windows.Forms.NumericUpDown();
			this.mapHeight = new System.Windows.Forms.NumericUpDown();
			this.spacing = new System.Windows.Forms.NumericUpDown();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			DialogLayout.Row(this, "Mod name:", this.modName, 0);
			this.modName.Name = "modName";
			this.modName.Text = "base";
			DialogLayout.Row(this, "Project name:", this.projectName, 1);
			this.projectName.Name = "projectName";
			this.projectName.Text = "newmap";
			DialogLayout.Row(this, "Width:", this.mapWidth, 2);
			this.mapWidth.Name = "mapWidth";
			this.mapWidth.Minimum = 2;
			this.mapWidth.Maximum = 4096;
			this.mapWidth.Value = 256;
			DialogLayout.Row(this, "Height:", this.mapHeight, 3);
			this.mapHeight.Name = "mapHeight";
			this.mapHeight.Minimum = 2;
			this.mapHeight.Maximum = 4096;
			this.mapHeight.Value = 256;
			DialogLayout.Row(this, "Spacing:", this.spacing, 4);
			this.spacing.Name = "spacing";
			this.spacing.Minimum = 1;
			this.spacing.Maximum = 1000;
			this.spacing.Value = 8;
			DialogLayout.Buttons(this, this.btnOK, this.btnCancel, 5);
			this.Name = "NewProjectForm";
			this.Text = "New Project";
		}
	}
}
