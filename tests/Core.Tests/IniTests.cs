/*
 * Writes an ini file with a comment, a decoy section holding the same key, and a padded key, then
 * reads it through INI. Section and key names match without regard to case, spaces around keys and
 * values are trimmed, and missing keys or sections give "[null]", 0 or 0f.
 */
using System.IO;
using FileLib;
using Xunit;

public class IniTests
{
	[Fact]
	public void ReadsValuesThroughTheKernel32Replacement()
	{
		string dir = Path.Combine(Path.GetTempPath(), "initest");
		Directory.CreateDirectory(dir);
		string file = Path.Combine(dir, "type.ini");
		File.WriteAllText(file, "; comment\n[other]\ntype=wrong\n[Properties]\n Type = tree \ncount=42\nscale=1.5\n");
		// The same file named with a backslash separator, as a Windows path would be, must still
		// be found.
		string winPath = dir + "\\type.ini";
		Assert.Equal("tree", INI.ReadString(winPath, "properties", "TYPE"));
		Assert.Equal("[null]", INI.ReadString(file, "properties", "missing"));
		Assert.Equal(42, INI.ReadInt(file, "properties", "count"));
		Assert.Equal(0, INI.ReadInt(file, "properties", "missing"));
		Assert.Equal(1.5f, INI.ReadFloat(file, "properties", "scale"));
		Assert.Equal(0f, INI.ReadFloat(file, "nosection", "scale"));
	}
}
