/*
 * A WinForms user control that acts as a text console. Output is appended to a read-only rich text
 * box. Typed input is captured once a newline appears in the input box and is held until ReadInput
 * takes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DebugLib;

namespace hatted
{
	public class WinFormsConsole : System.Windows.Forms.UserControl, DebugLib.IConsole
	{
		private System.Windows.Forms.RichTextBox consoleBox;
		private System.Windows.Forms.TextBox inputBox;

		private string currentInput = "";

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public WinFormsConsole()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.consoleBox = new System.Windows.Forms.RichTextBox();
			this.inputBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// consoleBox
			// 
			this.consoleBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.consoleBox.BackColor = System.Drawing.SystemColors.Control;
			this.consoleBox.Font = new System.Drawing.Font("Lucida Console", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.consoleBox.HideSelection = false;
			this.consoleBox.Name = "consoleBox";
			this.consoleBox.ReadOnly = true;
			this.consoleBox.Size = new System.Drawing.Size(376, 304);
			this.consoleBox.TabIndex = 4;
			this.consoleBox.Text = "";
			// 
			// inputBox
			// 
			this.inputBox.AcceptsReturn = true;
			this.inputBox.AcceptsTab = true;
			this.inputBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.inputBox.BackColor = System.Drawing.SystemColors.Window;
			this.inputBox.Location = new System.Drawing.Point(0, 320);
			this.inputBox.Multiline = true;
			this.inputBox.Name = "inputBox";
			this.inputBox.Size = new System.Drawing.Size(376, 20);
			this.inputBox.TabIndex = 3;
			this.inputBox.TabStop = false;
			this.inputBox.Text = "";
			this.inputBox.TextChanged += new System.EventHandler(this.inputBox_TextChanged);
			// 
			// WinFormsConsole
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.consoleBox,
																		  this.inputBox});
			this.Name = "WinFormsConsole";
			this.Size = new System.Drawing.Size(376, 340);
			this.ResumeLayout(false);

		}
		#endregion

		public void Clear()
		{
			consoleBox.Text = "";
		}

		public void Write(string line) 
		{
			consoleBox.AppendText(line);
		}

		public void WriteLine(string line)
		{
			// This appends a bare "\n", not "\r\n".
			Write((line + "\n"));
		}

		public string ReadInput() 
		{
			// Returns the last captured line and then empties it, so a second call before new
			// input arrives returns an empty string.
			string r = currentInput;
			currentInput = "";
			return r;
		}

		private void inputBox_TextChanged(object sender, System.EventArgs e) 
		{
			lock(this) 
			{
				// This runs on every text change. Because the box accepts Return, pressing Enter
				// inserts "\r\n" and triggers capture.
				int index = inputBox.Text.IndexOf('\n');
				if (index != -1) 
				{
					// The raw text, newline included, is echoed into the output box before it is
					// cleaned.
					Write(inputBox.Text);
					currentInput = inputBox.Text;
					currentInput = currentInput.Replace("\r\n","");
					currentInput = currentInput.Trim();
					// Clearing the box raises TextChanged again, but the empty text has no
					// newline, so nothing is captured twice.
					inputBox.Text = "";
				}
			}
		}
	}
}
