/*
 * Pairs an ODE body and sphere geom with a Direct3D sphere mesh of the same radius, built with 12
 * slices and 12 stacks. No mass is set here. Position reads and writes the body, while Transform
 * and Draw take the pose of the geom attached to that body.
 */
using ScreenLib;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using DebugLib;

namespace Dynamics
{
	public class Sphere
	{
		private Ode.SphereGeom sphereGeom;
		private Ode.Body body;
		private Mesh  sphereMesh;
		
		private	Solver solverRef = null;
		private ScreenManager screenRef = null;

		public Sphere(ScreenManager screen, Solver solver, float radius)
		{
			body = new Ode.Body(solver.WorldObject);
			sphereGeom = new Ode.SphereGeom(solver.WorldSpace, radius);
			body.Geoms.Add(sphereGeom);

			solverRef = solver;

			GraphicsStream gs;
			sphereMesh = Mesh.Sphere(screen.device, radius, 12, 12, out gs);
			screenRef = screen;
		}

		public xVector3 Position
		{
			get { return (xVector3)body.Position; }
			set { body.Position = (Ode.Vector3)value; }
		}

		public Matrix Transform
		{
			get 
			{
				return DxHelpers.GetTransform(sphereGeom);
			}
		}

		public void Draw()
		{
			screenRef.SetDefaultTextureState();
			screenRef.SetTexture(0, null);
			// Push and Pop keep the loaded matrix from affecting anything drawn after this sphere.
			screenRef.Push();
			screenRef.LoadMatrix(DxHelpers.GetTransform(sphereGeom));
			sphereMesh.DrawSubset(0);
			screenRef.Pop();

		}
	}
}
