namespace DebugLib
{
	/// <summary>
	/// A console that GameConsole writes to and reads typed input from.
	/// </summary>
	public interface IConsole
	{
		void Clear();
		void Write(string text);
		void WriteLine(string text);
		string ReadInput();
	}
}
