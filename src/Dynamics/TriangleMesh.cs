/*
 * Turns a vertex list and a triangle index list into an ODE trimesh geom in the solver's space.
 * The geom has no body, so it stays where Position puts it, and Solver's collide callback still
 * makes contacts between it and bodies.
 */
using Microsoft.DirectX;
using Ode;
using ScreenLib;
using DebugLib;
using System.Collections;

namespace Dynamics
{
	public class TriangleMesh
	{
		TriMeshGeom geom = null;
		public TriangleMesh(Solver solver, S3DMesh mesh)
		{
			Init(solver, mesh.GetRawVertices(), mesh.GetRawIndices());
		}
		public TriangleMesh(Solver solver, ArrayList vertices, ArrayList indices)
		{
			Init(solver, vertices, indices);
		}
		private void Init(Solver solver, ArrayList vertices, ArrayList indices)
		{
			Ode.Vector3[] verts = new Ode.Vector3[vertices.Count];
			for (int i = 0; i< verts.Length; i++)
			{
				// Each entry must be a DirectX Vector3, and it is converted to ODE's vector
				// through xVector3.
				verts[i] = (Ode.Vector3)new xVector3((Microsoft.DirectX.Vector3)vertices[i]);
			}
			short[] inds = new short[indices.Count];
			for (int i = 0; i< inds.Length; i++)
			{
				inds[i] = (short)indices[i];
			}

	
			Ode.TriMeshData data = new Ode.TriMeshData();
			data.Build(verts, inds);
			geom = new TriMeshGeom(solver.WorldSpace, data);

		}
		public xVector3 Position
		{
			get { return (xVector3)geom.Position; }
			set { geom.Position =  (Ode.Vector3)value; }
		}
	}
}
