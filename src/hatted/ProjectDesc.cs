using System;

namespace hatted
{
	/// <summary>
	/// Names a project (its folder ..\ModName\ProjectName\ beside the editor's) and, for a new
	/// one, the size of its map.
	/// </summary>
	public class ProjectDesc
	{
		public string ModName;
		public string ProjectName;
		public int Width;
		public int Height;
		public float Spacing;

		public ProjectDesc(string modName, string projectName)
		{
			ModName = modName;
			ProjectName = projectName;
		}
	}
}
