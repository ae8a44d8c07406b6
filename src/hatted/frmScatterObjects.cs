using System;
using System.Windows.Forms;

namespace hatted
{
	/// <summary>
	/// Asks how many objects of the selected type to scatter over the terrain.
	/// </summary>
	public class frmScatterObjects : System.Windows.Forms.Form
	{
		private System.Windows.Forms.NumericUpDown amountBox;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmScatterObjects()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The amount entered, or 0 when the dialog was cancelled.
		/// </summary>
		public int amount
		{
			get { return (DialogResult == DialogResult.OK) ? (int)amountBox.Value : 0; }
		}

		private void InitializeComponent()
		{
			this.amountBox = new System.Windows.Forms.NumericUpDown();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			DialogLayout.Row(this, "Amount:", this.amountBox, 0);
			this.amountBox.Name = "amountBox";
			this.amountBox.Maximum = 100000;
			this.amountBox.Value = 100;
			DialogLayout.Buttons(this, this.btnOK, this.btnCancel, 1);
			this.Name = "frmScatterObjects";
			this.Text = "Scatter Objects";
		}
	}
}
