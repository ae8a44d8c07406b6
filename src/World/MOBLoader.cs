using System.Runtime.InteropServices;

namespace World
{
	/// <summary>
	/// Records of a MOB object file: after the "M4DO" signature, the type and object counts and
	/// the 128-byte type names, one FileEntObject per placed object.
	/// </summary>
	public class MOBLoader
	{
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct FileEntObject
		{
			/// <summary>
			/// Index into the file's type names.
			/// </summary>
			public int Type;
			/// <summary>
			/// Fractions of the map width and height; y = 0 is the far edge.
			/// </summary>
			public float x;
			public float y;
			/// <summary>
			/// Degrees.
			/// </summary>
			public float yaw;
		}
	}
}
