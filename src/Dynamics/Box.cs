/*
 * Ties an ODE body and box geom to an optional Direct3D box mesh for drawing. Both constructors
 * register the geom in the solver's space. Only the constructor given a ScreenManager also sets a
 * mass, starts the body at (1,1,1) and builds the mesh, so Draw renders nothing for boxes made by
 * the other one.
 */
using Ode;
using ScreenLib;
using DebugLib;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Dynamics
{
	public class Box
	{
		private Ode.Body body;
		private Ode.Geom geom;
		private Ode.Mass mass;
		private Solver solverRef;
		Mesh baseMesh = null;
		public Box(Dynamics.Solver s, float width, float height, float depth)

		{
			body = new Ode.Body(s.WorldObject);
			geom = new BoxGeom(s.WorldSpace, width, height, depth);
			body.Geoms.Add(geom);

			solverRef = s;
		}


		public Box(Dynamics.Solver s, float width, float height, float depth, ScreenManager screen)
		{
			body = new Ode.Body(s.WorldObject);
			geom = new BoxGeom(s.WorldSpace, width, height, depth);
			body.Geoms.Add(geom);
			body.Enabled = true;
			body.Position = new Ode.Vector3(1,1,1);
			mass = new Mass();
			mass.SetBox(1, width, height, depth);
			// SetBox uses density 1, and Adjust(1) then rescales the mass to a total of 1 whatever
			// the box's size.
			mass.Adjust(1);
			body.SetMass(mass);
			GraphicsStream gs;
			baseMesh = Mesh.Box(screen.device, width, height, depth, out gs);

			solverRef = s;
		}

		public void SetLocation(float x, float y, float z)
		{
			body.Position = new Ode.Vector3(x,y,z);
		}
		public void AddForce(float x, float y, float z)
		{
			body.AddForce(new Ode.Vector3(x,y,z));
		}

		public void Draw(ScreenManager screen)
		{
			screen.SetDefaultTextureState();
			screen.device.SetTexture(0, null);
			screen.Push();
			// The geom's world transform is loaded between Push and Pop, so it applies only to
			// this mesh.
			screen.LoadMatrix(DxHelpers.GetTransform(geom));
			if (baseMesh != null)
			{
				baseMesh.DrawSubset(0);
			}
			screen.Pop();

		}
	}
}
