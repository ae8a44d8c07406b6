using System.Windows.Forms;

namespace DebugLib
{
	/// <summary>
	/// The console window: GameConsole writes to it and reads typed lines from it.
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
		}

		public void Clear()
		{
			console.Clear();
		}

		public void Write(string text)
		{
			console.Write(text);
		}

		public void WriteLine(string text)
		{
			console.WriteLine(text);
		}

		public string ReadInput()
		{
			return console.ReadInput();
		}
	}
}
