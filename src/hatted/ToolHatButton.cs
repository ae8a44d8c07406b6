/*
 * Draws a flat button entirely in OnPaint: a 3D border, sunken while Pushed, then an optional
 * 16-pixel icon and the caption centred vertically. Each setter invalidates so the change
 * repaints; nothing here changes Pushed on a click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ToolHat
{
	/// <summary>
	/// A flat button of the ToolHat strip: its icon, then its caption. Pushed draws it sunken.
	/// </summary>
	public class ToolHatButton : System.Windows.Forms.UserControl
	{
		private string caption = "";
		private Icon myIcon;
		private bool pushed;

		public ToolHatButton()
		{
			// Double buffering with AllPaintingInWmPaint and UserPaint paints in one pass without
			// flicker, and ResizeRedraw repaints on resize because the layout depends on the size.
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value; Invalidate(); }
		}

		public Icon MyIcon
		{
			get { return myIcon; }
			set { myIcon = value; Invalidate(); }
		}

		public bool Pushed
		{
			get { return pushed; }
			set { pushed = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle r = ClientRectangle;
			ControlPaint.DrawBorder3D(e.Graphics, r, pushed ? Border3DStyle.SunkenOuter : Border3DStyle.RaisedInner);
			int x = 4;
			if (myIcon != null)
			{
				e.Graphics.DrawIcon(myIcon, new Rectangle(x, (r.Height - 16) / 2, 16, 16));
				// The caption then starts at x 24 (4 margin, 16 icon, 4 gap) instead of 4.
				x += 20;
			}
			using (Brush b = new SolidBrush(ForeColor))
			{
				StringFormat f = new StringFormat();
				f.LineAlignment = StringAlignment.Center;
				e.Graphics.DrawString(caption, Font, b, new RectangleF(x, 0, r.Width - x, r.Height), f);
			}
		}
	}
}
