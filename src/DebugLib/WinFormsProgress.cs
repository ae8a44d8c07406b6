/*
 * Shows progress on a WinForms progress bar and label. It keeps the last percentage and message it
 * was given and makes each control repaint as soon as a value is set.
 */
using System.Windows.Forms;

namespace DebugLib
{
	public class WinFormsProgress : IProgressIndicator
	{
		private float percentage = 0.0f;
		private string textMessage = "";

		private ProgressBar progress = null;
		private Label textLabel = null;

		public WinFormsProgress(ProgressBar p, Label l) 
		{
			progress = p;
			textLabel = l;
		}
		#region IProgressIndicator Members

		public float Percentage 
		{
			get 
			{
				return percentage;
			}
			set 
			{
				try 
				{
					// The fraction is scaled by 100, so 0.37 becomes bar value 37. If the bar
					// throws for a value outside its range, the exception is swallowed, but the
					// value is still stored below.
					progress.Value = (int)(value * 100);
					progress.Update();	
				} 
				catch
				{
				}
				percentage = value;
			}
		}

		public string TextMessage
		{
			get
			{
				return textMessage;
			}
			set 
			{
				textMessage = value;
				textLabel.Text = textMessage;
				textLabel.Update();
			}
		}

		public void Reset() 
		{
			TextMessage = "";
			Percentage = 0.0f;
		}

		public void Reset(string message) 
		{
			TextMessage = message;
			Percentage = 0.0f;
		}
		#endregion
	}
}
