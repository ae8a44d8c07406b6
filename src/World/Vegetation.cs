/*
 * Draws a vegetation entity either as its full mesh or as an imposter, which PostInit obtains from
 * the screen manager's IM.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
namespace World
{
	/// <summary>
	/// Summary description for Vegetation.
	/// </summary>
	public class Vegetation : Entity
	{
		private ScreenLib.Imposter imp=null;
		public Vegetation()
		{
		}

		
		
		protected override bool PostInit()
		{
			if (mesh != null)
				imp = screenRef.IM.GetImposter(mesh);
			return true;
		}


		public override void Draw(ScreenLib.Camera3D cam)
		{
			if (mesh == null)
				return;
		
			Vector3 d = location - cam.Position;
			float dist = d.Length();
			float usenear = 10.0f*(mesh.Box.max.Y-mesh.Box.min.Y);
			// The full mesh is used when the camera is nearer than ten times the mesh's height,
			// when the entity is tilted on X or Z by more than 0.001, or when there is no
			// imposter. A mesh 2 units tall switches to the imposter beyond 20 units.
			if (dist < usenear || Math.Abs(Rotation.X) >0.001 || Math.Abs(Rotation.Z) > 0.001 || imp == null)
			{
				
				Quaternion q = Quaternion.RotationYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
				Matrix m = Matrix.Identity;
				m.RotateQuaternion(q);
				screenRef.Push();
				
				screenRef.LoadMatrix(Matrix.Multiply(m,Matrix.Translation(location)));
				if (mesh != null)
				{
					if (!Selected)
						mesh.Draw(false);
					else
						mesh.Draw(true);
				}
				screenRef.Pop();
			}
			else
			{
				Vector3 lq = location;
				// The imposter is centred half its height above location and turned by yaw only.
				lq.Y += imp.Height/2;
				imp.WriteVertices(cam, lq, rotation.Y);
			}
		
		}
	}
}
