/*
 * Collects the settings for a new terrain layer and, on OK, builds a TerrainLayer from them, with
 * its textures reserved through the screen's TM. DialogLayout.Row puts each field on its own row,
 * AddBrowseButton adds a browse button beside each texture box, and DialogLayout.Buttons adds OK
 * and Cancel. OK's DialogResult is then reset to None, so btnOK_Click decides whether the dialog
 * closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ScreenLib;
using World;

namespace hatted
{
	/// <summary>
	/// Asks for a new terrain layer: its name, texture, how its alpha map is made, the size of
	/// that map, and whether it grows grass (texture and height). Result is the new layer, or null
	/// when cancelled.
	/// </summary>
	public class AddLayerForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox layerName;
		private System.Windows.Forms.TextBox textureFile;
		private System.Windows.Forms.ComboBox texGenRule;
		private System.Windows.Forms.NumericUpDown layerSize;
		private System.Windows.Forms.CheckBox showGrass;
		private System.Windows.Forms.TextBox grassTextureFile;
		private System.Windows.Forms.NumericUpDown grassHeight;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private ScreenManager screen;
		private WorldManager worldManager;
		private TerrainLayer result;

		public AddLayerForm(ScreenManager screen, WorldManager worldManager)
		{
			this.screen = screen;
			this.worldManager = worldManager;
			InitializeComponent();
		}

		public TerrainLayer Result
		{
			get { return result; }
		}

		private void InitializeComponent()
		{
			this.layerName = new System.Windows.Forms.TextBox();
			this.textureFile = new System.Windows.Forms.TextBox();
			this.texGenRule = new System.Windows.Forms.ComboBox();
			this.layerSize = new System.Windows.Forms.NumericUpDown();
			this.showGrass = new System.Windows.Forms.CheckBox();
			this.grassTextureFile = new System.Windows.Forms.TextBox();
			this.grassHeight = new System.Windows.Forms.NumericUpDown();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			DialogLayout.Row(this, "Name:", this.layerName, 0);
			this.layerName.Name = "layerName";
			this.layerName.Text = "Layer";
			DialogLayout.Row(this, "Texture:", this.textureFile, 1);
			this.textureFile.Name = "textureFile";
			AddBrowseButton(this.textureFile);
			DialogLayout.Row(this, "Rule:", this.texGenRule, 2);
			this.texGenRule.Name = "texGenRule";
			this.texGenRule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.texGenRule.Items.AddRange(new object[] { TexGen.User, TexGen.Slope, TexGen.WaterHeight });
			this.texGenRule.SelectedIndex = 0;
			DialogLayout.Row(this, "Size:", this.layerSize, 3);
			this.layerSize.Name = "layerSize";
			this.layerSize.Minimum = 1;
			this.layerSize.Maximum = 4096;
			this.layerSize.Value = 256;
			DialogLayout.Row(this, "Grass:", this.showGrass, 4);
			this.showGrass.Name = "showGrass";
			DialogLayout.Row(this, "Grass texture:", this.grassTextureFile, 5);
			this.grassTextureFile.Name = "grassTextureFile";
			AddBrowseButton(this.grassTextureFile);
			DialogLayout.Row(this, "Grass height:", this.grassHeight, 6);
			this.grassHeight.Name = "grassHeight";
			this.grassHeight.Maximum = 1000;
			this.grassHeight.Value = 10;
			DialogLayout.Buttons(this, this.btnOK, this.btnCancel, 7);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.Name = "AddLayerForm";
			this.Text = "Add Layer";
		}

		/// <summary>
		/// A "..." button after a file box that fills it from a file dialog.
		/// </summary>
		private void AddBrowseButton(TextBox box)
		{
			// Must run after DialogLayout.Row has placed the box: the 180-pixel box at x 108
			// shrinks to end at 258, and the 26-pixel button fills 262 to 288.
			box.Width -= 30;
			Button browse = new Button();
			browse.Text = "...";
			// The Tag carries the target box, so both browse buttons share one handler.
			browse.Tag = box;
			browse.Location = new Point(box.Right + 4, box.Top);
			browse.Size = new Size(26, 21);
			browse.Click += new System.EventHandler(this.BrowseTexture);
			Controls.Add(browse);
		}

		private void BrowseTexture(object sender, System.EventArgs e)
		{
			// OpenFileDialog can move the process's current directory to the chosen folder, so it
			// is put back afterwards for any paths resolved relative to it.
			string curDir = Directory.GetCurrentDirectory();
			OpenFileDialog fileDlg = new OpenFileDialog();
			fileDlg.CheckFileExists = true;
			fileDlg.Filter = "Images (*.bmp;*.jpg;*.png;*.dds;*.tga)|*.bmp;*.jpg;*.png;*.dds;*.tga|All files (*.*)|*.*";
			if (fileDlg.ShowDialog(this) == DialogResult.OK)
				((TextBox)((Button)sender).Tag).Text = fileDlg.FileName;
			Directory.SetCurrentDirectory(curDir);
		}

		/// <summary>
		/// Builds the layer; a texture that cannot be loaded keeps the dialog open.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			ScreenTexture texture = screen.TM.ReserveSpace(textureFile.Text);
			if (texture == null)
			{
				MessageBox.Show(this, "Cannot load texture " + textureFile.Text, Text);
				return;
			}
			ScreenTexture grassTexture = null;
			if (showGrass.Checked)
				grassTexture = screen.TM.ReserveSpace(grassTextureFile.Text);
			// One value gives both sides, so the alpha map is always square, e.g. 256 by 256.
			int size = (int)layerSize.Value;
			result = new TerrainLayer(screen, worldManager, layerName.Text, size, size, texture,
				(TexGen)texGenRule.SelectedItem, showGrass.Checked, grassTexture, (float)grassHeight.Value);
			DialogResult = DialogResult.OK;
		}
	}
}
