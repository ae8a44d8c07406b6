/*
 * An axis-aligned box, kept as its min and max corners, that grows to cover points or other boxes
 * and can report its midpoint.
 */
using MathLib;
using Microsoft.DirectX;
using System.Windows.Forms;

namespace MathLib
{
	public class BoundingBox
	{
		/// <summary>
		/// Both corners start at the zero vector, so Extend and AddBox keep the origin inside the
		/// box unless callers first set min and max themselves.
		/// </summary>
		public Vector3 min, max;
		
		// expands the box so that the specified point is contained in the box.
		public void Extend(Vector3 point) 
		{

			if (point.X < min.X) 
				min.X = point.X;
			if (point.Y < min.Y) 
				min.Y = point.Y;
			if (point.Z < min.Z) 
				min.Z = point.Z;
			
			if (point.X > max.X) 
				max.X = point.X;
			if (point.Y > max.Y) 
				max.Y = point.Y;
			if (point.Z > max.Z) 
				max.Z = point.Z;
		}
		public Vector3 GetCenter() 
		{
			// For example, min (0,0,0) and max (4,2,6) give the center (2,1,3).
			Vector3 m = min + (max - min) * 0.5f;

			return m;
		}

		public void AddBox(BoundingBox b) 
		{
			if (b.min.X < min.X) 
				min.X = b.min.X;
			if (b.min.Y < min.Y) 
				min.Y = b.min.Y;
			if (b.min.Z < min.Z) 
				min.Z = b.min.Z;

			if (b.max.X > max.X) 
				max.X = b.max.X;
			if (b.max.Y > max.Y) 
				max.Y = b.max.Y;
			if (b.max.Z > max.Z) 
				max.Z = b.max.Z;
		}
	}
}
