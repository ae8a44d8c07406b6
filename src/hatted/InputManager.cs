using System;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;

namespace hatted
{
	/// <summary>
	/// Immediate keyboard and mouse input for a window through DirectInput, read once a frame.
	/// </summary>
	public class InputManager
	{
		private Device keyboard;
		private Device mouse;

		public InputManager(Control window)
		{
			keyboard = new Device(SystemGuid.Keyboard);
			keyboard.SetCooperativeLevel(window, CooperativeLevelFlags.Foreground | CooperativeLevelFlags.NonExclusive);
			keyboard.SetDataFormat(DeviceDataFormat.Keyboard);

			mouse = new Device(SystemGuid.Mouse);
			mouse.SetCooperativeLevel(window, CooperativeLevelFlags.Foreground | CooperativeLevelFlags.NonExclusive);
			mouse.SetDataFormat(DeviceDataFormat.Mouse);
		}

		public void Acquire()
		{
			keyboard.Acquire();
			mouse.Acquire();
		}

		/// <summary>
		/// Null while the keyboard is not acquired, so the frame's input is skipped; the device is
		/// acquired again for the next frame.
		/// </summary>
		public KeyboardState ReadKeyboardInput()
		{
			try
			{
				return keyboard.GetCurrentKeyboardState();
			}
			catch (InputException)
			{
				Reacquire(keyboard);
				return null;
			}
		}

		/// <summary>
		/// X and Y are the movement since the last read; no buttons and no movement while the
		/// mouse is not acquired.
		/// </summary>
		public MouseState ReadMouseState()
		{
			try
			{
				return mouse.CurrentMouseState;
			}
			catch (InputException)
			{
				Reacquire(mouse);
				return new MouseState();
			}
		}

		/// <summary>
		/// A device is lost or left unacquired while another window is in the foreground, and
		/// acquiring fails until this one is again.
		/// </summary>
		private void Reacquire(Device device)
		{
			try
			{
				device.Acquire();
			}
			catch (InputException)
			{
			}
		}
	}
}
