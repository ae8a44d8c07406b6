/*
 * Loads a mesh from a file onto the screen's device, passing zero mesh flags.
 */
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace ScreenLib
{
	public class XMesh
	{
		Mesh mesh;
		
		public XMesh(ScreenManager screen, string filename)
		{
			mesh = Mesh.FromFile(filename, 0, screen.device);
		}
	}
}
