using System;
using System.Windows.Forms;

namespace DebugLib
{
	/// <summary>
	/// The console window: GameConsole writes to it and reads typed lines from it. It runs on its
	/// own thread, so writes from other threads are queued to that thread, in order.
	/// </summary>
	public class ConsoleForm : System.Windows.Forms.Form, IConsole
	{
		private hatted.WinFormsConsole console;

		public ConsoleForm()
		{
			console = new hatted.WinFormsConsole();
			console.Dock = DockStyle.Fill;
			Controls.Add(console);
			ClientSize = console.Size;
			Text = "Console";
			// The handle is made now, on the console's thread, so other threads can queue to it.
			CreateHandle();
		}

		public void Clear()
		{
			if (InvokeRequired) { BeginInvoke(new MethodInvoker(Clear)); return; }
			console.Clear();
		}

		public void Write(string text)
		{
			if (InvokeRequired) { BeginInvoke(new WriteHandler(Write), new object[] { text }); return; }
			console.Write(text);
		}

		public void WriteLine(string text)
		{
			Write(text + "\n");
		}

		public string ReadInput()
		{
			return console.ReadInput();
		}

		private delegate void WriteHandler(string text);
	}
}
