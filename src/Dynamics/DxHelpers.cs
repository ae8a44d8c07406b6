/*
 * Converts matrices, quaternions and vectors between ODE and Managed DirectX types by copying
 * components, narrowing to float on the way to DirectX. GetTransform builds a render transform
 * from a geom's pose. Only the 3x3 rotation part passes between the two matrix types, so
 * GetTransform adds the translation separately.
 */
using Microsoft.DirectX;
using Ode;

namespace Dynamics
{
	public class DxHelpers
	{
		/// <summary>
		/// Copies only the 3x3 rotation; row and column four are zero but for M44, which is 1, so
		/// the result is a rotation with no translation.
		/// </summary>
		static public Microsoft.DirectX.Matrix Ode2DxMatrix(Ode.Matrix3 m)
		{
			Microsoft.DirectX.Matrix retMat = new Microsoft.DirectX.Matrix();

			retMat.M11 = (float)m.m11; 
			retMat.M12 = (float)m.m12; 
			retMat.M13 = (float)m.m13; 
			retMat.M14 = 0.0f; 
 
			retMat.M21 = (float)m.m21; 
			retMat.M22 = (float)m.m22; 
			retMat.M23 = (float)m.m23; 
			retMat.M24 = 0.0f;        
 
			retMat.M31 = (float)m.m31;	
			retMat.M32 = (float)m.m32;	
			retMat.M33 = (float)m.m33;	
			retMat.M34 = 0.0f;        

			retMat.M41 = 0.0f;        
			retMat.M42 = 0.0f;
			retMat.M43 = 0.0f;
			retMat.M44 = 1.0f;


			return retMat;
		}

		/// <summary>
		/// Reads only the upper-left 3x3 of the DirectX matrix, so any translation in row four is
		/// dropped.
		/// </summary>
		static public Ode.Matrix3 Dx2OdeMatrix3(Microsoft.DirectX.Matrix dxM)
		{
			Ode.Matrix3 retMat = new Ode.Matrix3();
			retMat.m11 = dxM.M11;
			retMat.m21 = dxM.M21;						
			retMat.m31 = dxM.M31;							

			retMat.m12 = dxM.M12;							
			retMat.m22 = dxM.M22;							
			retMat.m32 = dxM.M32;							
												
												
			retMat.m13 = dxM.M13;							
			retMat.m23 = dxM.M23;							
			retMat.m33 = dxM.M33;							

			return retMat;
		}

		static public Microsoft.DirectX.Quaternion Ode2DxQuaternion(Ode.Quaternion odeQ)
		{
			
			// Components map by name, and the DirectX constructor takes them in the order x, y, z,
			// w.
			Microsoft.DirectX.Quaternion retQ =  new Microsoft.DirectX.Quaternion((float)odeQ.X, (float)odeQ.Y, (float)odeQ.Z, (float)odeQ.W);
			return retQ;
		}

		static public Ode.Quaternion Dx2OdeQuaternion(Microsoft.DirectX.Quaternion dxQ)
		{
			Ode.Quaternion retQ = new Ode.Quaternion();
			retQ.W = dxQ.W;
			retQ.X = dxQ.X;
			retQ.Y = dxQ.Y;
			retQ.Z = dxQ.Z;
			return retQ;
		}

		static public Microsoft.DirectX.Vector3 Ode2DxVector3(Ode.Vector3 odeV)
		{
			return new Microsoft.DirectX.Vector3((float)odeV.X, (float)odeV.Y,(float)odeV.Z);
		}
		static public Ode.Vector3 Dx2OdeVector3(Microsoft.DirectX.Vector3 dxV)
		{
			return new Ode.Vector3(dxV.X, dxV.Y, dxV.Z);
		}


		public static Microsoft.DirectX.Matrix GetTransform(Geom geom)
		{
			Microsoft.DirectX.Vector3 position = Ode2DxVector3(geom.Position);
			Microsoft.DirectX.Quaternion rotation = Ode2DxQuaternion(geom.Rotation.ToQuaternion() );
			// With DirectX row vectors, rotation times translation turns a point about the origin
			// first and then moves it; for a geom at (1,2,3), the result's M41, M42 and M43 are 1,
			// 2 and 3 beside the rotation.
			return Microsoft.DirectX.Matrix.RotationQuaternion(rotation) * Microsoft.DirectX.Matrix.Translation( position );
		}
	}
}
