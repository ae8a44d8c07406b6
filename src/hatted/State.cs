using System;

namespace SHilScriptCSharp
{
	/// <summary>
	/// The script state of an open project. The editor makes a fresh one for every new or opened
	/// project and runs no scripts yet, so it holds nothing.
	/// </summary>
	public class State
	{
	}
}
