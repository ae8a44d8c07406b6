using System;
using System.Windows.Forms;

namespace DebugLib
{
	/// <summary>
	/// The console window: GameConsole writes to it and reads typed lines from it. It runs on its
	/// own thread, so writes from other threads are queued to that thread, in order.
	/// It shows only the last lines that fit in its box (GameConsole keeps the whole history):
	/// under Mono, a text box that scrolls on one UI thread can wait forever for an X event that
	/// the other UI thread has taken, which stops the editor.
	/// </summary>
	public class ConsoleForm : System.Windows.Forms.Form, IConsole
	{
		private hatted.WinFormsConsole console;
		private string shown = "";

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
			shown = "";
			console.Clear();
		}

		public void Write(string text)
		{
			if (InvokeRequired) { BeginInvoke(new WriteHandler(Write), new object[] { text }); return; }
			Control box = console.Controls[0];
			int rows = box.ClientSize.Height / box.Font.Height - 2;
			int columns = Math.Max(box.ClientSize.Width * 2 / box.Font.Height - 4, 1);
			string[] lines = (shown + text).Split('\n');
			int first = lines.Length, used = 0;
			while (first > 0 && used + lines[first - 1].Length / columns + 1 <= rows)
				used += lines[--first].Length / columns + 1;
			shown = String.Join("\n", lines, first, lines.Length - first);
			console.Clear();
			console.Write(shown);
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
