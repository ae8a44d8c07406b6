/*
 * Vertex record of two vectors, two floats and an integer bone index, which converts implicitly to
 * S4DMeshVertex wherever one is expected.
 */
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ScreenLib
{
	public struct SkinnedVertex
	{
		//original example structure
		public Vector3 v;
		public Vector3 n;
		public float tu;
		public float tv;
		
		public int boneIndex;

		/// <summary>
		/// Each conversion builds a new S4DMeshVertex from the whole SkinnedVertex.
		/// </summary>
		public static implicit operator S4DMeshVertex(SkinnedVertex sv)
		{
			S4DMeshVertex smv = new S4DMeshVertex(sv);
			return smv;
		}
	}
}
