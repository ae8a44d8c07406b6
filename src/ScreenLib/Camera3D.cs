/*
 * A camera that holds a position, yaw/pitch/roll angles and a zoom. It produces a view matrix by
 * building the camera's world transform and inverting it.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using DebugLib;

namespace ScreenLib
{
	public class Camera3D
	{
		#region Fields

		public Vector3 Position;
		public Quaternion Rotation;
		public float Yaw;
		public float Pitch;
		public float Roll;
		public float Zoom;

		#endregion

		#region Methods

		public Matrix GetCameraMatrix()
		{
			Matrix T1, T2, T3, ret;

			T1 = new Matrix();
			T2 = new Matrix();
			T3 = new Matrix();
			ret = new Matrix();

			// This rebuilds Rotation from the three angles on every call, replacing any quaternion
			// that was assigned directly.
			Rotation.RotateYawPitchRoll(Yaw, Pitch, Roll);

			T1.Translate(0, 0, -Zoom);

			T2.Translate(Position.X, Position.Y, Position.Z);
			T3.RotateQuaternion(Rotation);

			// Rotation is applied first, then translation. Inverting the result maps world points
			// into camera space.
			ret = T3 * T2;
			ret.Invert();

			return ret;
		}

		public Matrix GetCameraRotationMatrix()
		{
			Rotation.RotateYawPitchRoll(Yaw, Pitch, Roll);
			Matrix T = Matrix.Identity;
			T.RotateQuaternion(Rotation);
			T.Invert();
			return T;
		}


		#endregion
		
		#region Camera Modifications		
		private enum CameraMod
		{
			LockZoom
		};
		#endregion
	}
}
