using System;
using System.Windows.Forms;

namespace testControl
{
	/// <summary>
	/// The 3D view: a plain control the device draws into. A click gives it the focus, and the
	/// editor takes keyboard and mouse input only while it has it.
	/// </summary>
	public class EventBox : System.Windows.Forms.UserControl
	{
		public EventBox()
		{
			SetStyle(ControlStyles.Selectable, true);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			base.OnMouseDown(e);
		}

		/// <summary>
		/// The arrow keys move selected vertices, so they stay with the view instead of moving
		/// the focus to the next control.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}
	}
}
