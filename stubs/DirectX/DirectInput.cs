// Stand-in for Managed DirectX 1.1 DirectInput (Microsoft.DirectX.DirectInput): the keyboard and
// mouse devices the editor's InputManager reads. There is no input device behind it; it watches
// the Windows Forms messages of the window given to SetCooperativeLevel (and of every control in
// it) and reports that window's real state: keys held, mouse buttons held, and mouse X/Y as the
// movement since the last read.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
	/// <summary>
	/// Keyboard keys, numbered by their DirectInput scan codes (DIK_*).
	/// </summary>
	public enum Key
	{
		Tab = 15,
		W = 17,
		LeftControl = 29,
		A = 30,
		S = 31,
		D = 32,
		LeftShift = 42,
		UpArrow = 200,
		DownArrow = 208,
		Delete = 211
	}

	public sealed class SystemGuid
	{
		public static readonly Guid Keyboard = new Guid("6f1d2b61-d5a0-11cf-bfc7-444553540000");
		public static readonly Guid Mouse = new Guid("6f1d2b60-d5a0-11cf-bfc7-444553540000");
	}

	[Flags]
	public enum CooperativeLevelFlags
	{
		NonExclusive = 2,
		Foreground = 4
	}

	public enum DeviceDataFormat
	{
		Keyboard,
		Mouse
	}

	public class InputException : DirectXException
	{
	}

	/// <summary>
	/// Thrown when a device is read before Acquire.
	/// </summary>
	public class NotAcquiredException : InputException
	{
	}

	public class KeyboardState
	{
		private Hashtable held;

		internal KeyboardState(Hashtable keys)
		{
			held = (Hashtable)keys.Clone();
		}

		public bool this[Key key]
		{
			get { return held.ContainsKey(key); }
		}
	}

	public struct MouseState
	{
		private int x, y;
		private byte[] buttons;

		internal MouseState(int dx, int dy, byte[] b)
		{
			x = dx;
			y = dy;
			buttons = (byte[])b.Clone();
		}

		public int X { get { return x; } }
		public int Y { get { return y; } }

		/// <summary>
		/// Eight buttons (left, right, middle, ...); 0x80 while held, 0 otherwise.
		/// </summary>
		public byte[] GetMouseButtons()
		{
			return (buttons != null) ? (byte[])buttons.Clone() : new byte[8];
		}
	}

	public class Device : IMessageFilter
	{
		const int WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_RBUTTONDOWN = 0x204,
			WM_RBUTTONUP = 0x205, WM_MBUTTONDOWN = 0x207, WM_MBUTTONUP = 0x208, WM_KEYDOWN = 0x100, WM_KEYUP = 0x101,
			WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;

		private Guid kind;
		private Control window;
		private bool acquired;
		private Hashtable keys = new Hashtable();
		private byte[] buttons = new byte[8];
		private Point last, pressedAt;
		private bool seen;
		private int dx, dy;

		public Device(Guid deviceGuid)
		{
			kind = deviceGuid;
		}

		public void SetCooperativeLevel(Control owner, CooperativeLevelFlags flags)
		{
			if (window == null)
				Application.AddMessageFilter(this);
			window = owner;
			// Keys and buttons let go while the window is in the background are not seen, so
			// the state starts afresh when the window loses the focus.
			if (owner.FindForm() != null)
				owner.FindForm().Deactivate += new EventHandler(WindowDeactivate);
		}

		public void SetDataFormat(DeviceDataFormat format)
		{
		}

		public void Acquire()
		{
			acquired = true;
		}

		public KeyboardState GetCurrentKeyboardState()
		{
			if (!acquired)
				throw new NotAcquiredException();
			return new KeyboardState(keys);
		}

		public MouseState CurrentMouseState
		{
			get
			{
				if (!acquired)
					throw new NotAcquiredException();
				MouseState s = new MouseState(dx, dy, buttons);
				dx = dy = 0;
				return s;
			}
		}

		private void WindowDeactivate(object sender, EventArgs e)
		{
			keys.Clear();
			buttons = new byte[8];
		}

		/// <summary>
		/// Sees every message before it is dispatched and keeps those of the window's controls.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
			Control c = Control.FromChildHandle(m.HWnd);
			Control top = c;
			while (top != null && top != window)
				top = top.Parent;
			if (top == null)
				return false;

			if (kind == SystemGuid.Keyboard)
			{
				object k = ToKey((Keys)(m.WParam.ToInt64() & 0xFFFF));
				if (k != null && (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN))
					keys[k] = true;
				if (k != null && (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP))
					keys.Remove(k);
				return false;
			}

			long lp = m.LParam.ToInt64();
			Point p = c.PointToScreen(new Point((short)(lp & 0xFFFF), (short)((lp >> 16) & 0xFFFF)));
			switch (m.Msg)
			{
				case WM_LBUTTONDOWN: buttons[0] = 0x80; pressedAt = p; break;
				case WM_RBUTTONDOWN: buttons[1] = 0x80; pressedAt = p; break;
				case WM_MBUTTONDOWN: buttons[2] = 0x80; pressedAt = p; break;
				case WM_LBUTTONUP: buttons[0] = 0; break;
				case WM_RBUTTONUP: buttons[1] = 0; break;
				case WM_MBUTTONUP: buttons[2] = 0; break;
				case WM_MOUSEMOVE:
					// A program that keeps the cursor in place while a button is held (the editor
					// does while turning the camera) sets Cursor.Position back to the point of the
					// press, and Mono posts that jump as a move. DirectInput counts only the
					// device's own movement, so a move back onto the press point is not counted.
					bool recentred = (buttons[0] | buttons[1] | buttons[2]) != 0 && p == pressedAt;
					if (seen && !recentred)
					{
						dx += p.X - last.X;
						dy += p.Y - last.Y;
					}
					last = p;
					seen = true;
					break;
			}
			return false;
		}

		private static object ToKey(Keys k)
		{
			switch (k)
			{
				case Keys.Tab: return Key.Tab;
				case Keys.W: return Key.W;
				case Keys.A: return Key.A;
				case Keys.S: return Key.S;
				case Keys.D: return Key.D;
				case Keys.ControlKey:
				case Keys.LControlKey: return Key.LeftControl;
				case Keys.ShiftKey:
				case Keys.LShiftKey: return Key.LeftShift;
				case Keys.Up: return Key.UpArrow;
				case Keys.Down: return Key.DownArrow;
				case Keys.Delete: return Key.Delete;
			}
			return null;
		}
	}
}
