/*
 * Keeps every written string in a static buffer and forwards it to an optional IConsole; assigning
 * a console clears it and replays the buffer, so a console attached late still shows earlier text.
 */
using System;

namespace DebugLib
{
	public class GameConsole
	{
		static IConsole console = null;
		static String textbuffer = "";
		static string dummystring = "";
		public static IConsole GConsole
		{
			get { return console; }
			set 
			{
				lock (dummystring)
				{
					console = value;
					if (console != null)
					{
						console.Clear();
						console.Write(textbuffer);
					}
				}
			}
		}

		static public void Write(string text)
		{
			lock(dummystring)
			{
				textbuffer += text;
				if(console!=null)
					console.Write(text);
			}
		}
		static public void WriteLine(string text)
		{
			lock(dummystring)
			{
				// Write takes the same lock again, and C# locks are re-entrant, so this nested
				// lock does not block.
				Write(text + "\n");
			}
		}
		static public string ReadInput()
		{
			lock(dummystring)
			{
				return (console!=null)?console.ReadInput():"";
			}
		}

	}
}
