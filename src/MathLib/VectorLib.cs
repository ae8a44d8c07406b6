/*
 * Returns whichever of a or b lies closer to point. Ties return b.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MathLib
{
	public class VectorLib
	{

		static public Vector3 Nearest(Vector3 point, Vector3 a, Vector3 b)
		{
			Vector3 ta = a - point;
			Vector3 tb = b - point;

			if(ta.LengthSq() < tb.LengthSq()) 
			{
				return a;
			}

			return b;
		}
	}
}
