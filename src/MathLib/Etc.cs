/*
 * Static helpers for converting between degrees and radians, getting angles from a normal or an
 * (x, y) pair, and finding a point's signed distance from a plane.
 */
using System;
using MathLib;
using DebugLib;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MathLib
{
	public class Etc
	{
		public static float DegreeToRadian(float degree)
		{
			return degree * (float)(System.Math.PI / 180);
		}
		
		public static float RadianToDegree(float radian) 
		{
			return radian * (float)(180 / System.Math.PI);
		}

		public static void OrientToNormal(Vector3 normal, out float pitch, out float roll) 
		{
			roll = ((float) System.Math.Atan2( normal.Y, normal.X ));
			pitch = ((float) System.Math.Atan2( normal.Y, normal.Z ));
		}

		public static float CheckAngle(float x, float y)
		{
			if(x >= 0) 
			{	
				// When x >= 0, Atan2 gives -90..90 degrees, which is returned unchanged.
				return RadianToDegree((float)System.Math.Atan2(y,x));
			} else {
				// When x < 0, adding 360 shifts the result: (-1, -1) gives 225, and (-1, 0) gives
				// 540.
				return 360f + RadianToDegree((float)System.Math.Atan2(y,x));
			}
		}

		//returns the distance from a plane to a point
		public static float PlaneDistanceToPoint(Plane p, Vector3 Point) 
		{
			// The result is positive on the side the normal faces, and it equals the true distance
			// only for a unit normal.
			return Point.X * p.A + Point.Y * p.B + Point.Z * p.C + p.D;
		}		
	}
}
