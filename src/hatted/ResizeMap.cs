using System;
using System.Windows.Forms;

using World;

namespace hatted
{
	/// <summary>
	/// Asks for the map's new width and height (grid points), starting from the present ones, and
	/// resizes the world on OK; the heights already there stay where they are.
	/// </summary>
	public class ResizeMap : System.Windows.Forms.Form
	{
		private System.Windows.Forms.NumericUpDown mapWidth;
		private System.Windows.Forms.NumericUpDown mapHeight;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private WorldManager worldManager;

		public ResizeMap(WorldManager worldManager)
		{
			this.worldManager = worldManager;
			InitializeComponent();
			mapWidth.Value = worldManager.Width;
			mapHeight.Value = worldManager.Height;
		}

		private void InitializeComponent()
		{
			this.mapWidth = new System.Windows.Forms.NumericUpDown();
			this.mapHeight = new System.Windows.Forms.NumericUpDown();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			DialogLayout.Row(this, "Width:", this.mapWidth, 0);
			this.mapWidth.Name = "mapWidth";
			this.mapWidth.Minimum = 2;
			this.mapWidth.Maximum = 4096;
			DialogLayout.Row(this, "Height:", this.mapHeight, 1);
			this.mapHeight.Name = "mapHeight";
			this.mapHeight.Minimum = 2;
			this.mapHeight.Maximum = 4096;
			DialogLayout.Buttons(this, this.btnOK, this.btnCancel, 2);
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.Name = "ResizeMap";
			this.Text = "Expand Map";
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			worldManager.Resize((int)mapWidth.Value, (int)mapHeight.Value);
		}
	}
}
