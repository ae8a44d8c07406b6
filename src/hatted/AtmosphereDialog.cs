/*
 * Binds two property grids directly to an Atmosphere and to its skyBox, so each edit goes straight
 * into those objects, with no cancel or undo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using World;

namespace hatted
{
	/// <summary>
	/// Edits a world's Atmosphere in place: fog start, end and colour, view distance and the
	/// draw-sky flag, then the six sky box faces (texture files). Each change is applied at once.
	/// </summary>
	public class AtmosphereDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PropertyGrid atmosphereProperties;
		private System.Windows.Forms.PropertyGrid skyProperties;
		private System.Windows.Forms.Button btnClose;

		public AtmosphereDialog(Atmosphere atmosphere)
		{
			InitializeComponent();
			atmosphereProperties.SelectedObject = atmosphere;
			skyProperties.SelectedObject = atmosphere.skyBox;
		}

		private void InitializeComponent()
		{
			this.atmosphereProperties = new System.Windows.Forms.PropertyGrid();
			this.skyProperties = new System.Windows.Forms.PropertyGrid();
			this.btnClose = new System.Windows.Forms.Button();
			// 
			// atmosphereProperties
			// 
			this.atmosphereProperties.HelpVisible = false;
			this.atmosphereProperties.ToolbarVisible = false;
			this.atmosphereProperties.Location = new System.Drawing.Point(8, 8);
			this.atmosphereProperties.Name = "atmosphereProperties";
			this.atmosphereProperties.Size = new System.Drawing.Size(320, 120);
			this.atmosphereProperties.TabIndex = 0;
			// 
			// skyProperties
			// 
			this.skyProperties.HelpVisible = false;
			this.skyProperties.ToolbarVisible = false;
			this.skyProperties.Location = new System.Drawing.Point(8, 136);
			this.skyProperties.Name = "skyProperties";
			this.skyProperties.Size = new System.Drawing.Size(320, 136);
			this.skyProperties.TabIndex = 1;
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(252, 280);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// AtmosphereDialog
			// 
			this.AcceptButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(336, 312);
			this.Controls.Add(this.atmosphereProperties);
			this.Controls.Add(this.skyProperties);
			this.Controls.Add(this.btnClose);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AtmosphereDialog";
			this.ShowInTaskbar = false;
			this.Text = "Atmosphere";
		}

		/// <summary>
		/// Close ends the dialog whether it is shown modal or modeless; the button's DialogResult
		/// alone would end only a modal one.
		/// </summary>
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
