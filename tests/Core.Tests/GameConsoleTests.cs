/*
 * Checks that text written to the static GameConsole before any console is attached is replayed
 * when one is assigned. The attached console is cleared first, so its stale text is gone, and
 * ReadInput comes from the attached console.
 */
using DebugLib;
using Xunit;

public class GameConsoleTests
{
	class Recorder : IConsole
	{
		public string Text = "";
		public void Clear() { Text = ""; }
		public void Write(string text) { Text += text; }
		public void WriteLine(string text) { Text += text + "\n"; }
		public string ReadInput() { return "typed"; }
	}

	[Fact]
	public void ConsoleAttachedLaterIsReplayedTheWholeHistory()
	{
		GameConsole.WriteLine("first");
		var console = new Recorder { Text = "stale" };
		GameConsole.GConsole = console;
		GameConsole.Write("second");
		Assert.EndsWith("first\nsecond", console.Text);
		Assert.DoesNotContain("stale", console.Text);
		Assert.Equal("typed", GameConsole.ReadInput());
		// GConsole is shared static state, so it is detached to keep later tests from writing into
		// this recorder.
		GameConsole.GConsole = null;
	}
}
