/*
 * Builds small physics scenes and checks where the bodies come to rest after fixed 0.02 s steps.
 * Box heights are read from the transform built from the box's private geom, which is the height
 * Draw would use. Other tests cover the World solver's gravity and resting height on a box geom,
 * and check that Newton's tree collision gets one face per S3D triangle, with each mesh group's
 * indices offset past earlier groups. The mesh files come from temp files written field by field
 * with FileSerializer.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FileLib;
using Microsoft.DirectX;
using NewtonWrapper;
using ScreenLib;
using Xunit;

public class DynamicsTests
{
	// A 20 x 20 floor at y = 0, two triangles facing up.
	static ArrayList FloorVertices()
	{
		return new ArrayList(new object[] { new Vector3(-10, 0, -10), new Vector3(10, 0, -10), new Vector3(10, 0, 10), new Vector3(-10, 0, 10) });
	}

	static ArrayList FloorIndices()
	{
		return new ArrayList(new object[] { (short)0, (short)2, (short)1, (short)0, (short)3, (short)2 });
	}

	static object Field(object o, string name)
	{
		// Reads a private instance field by name. A wrong name makes GetField return null, so the
		// call throws instead of returning a default.
		return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	// The height Box.Draw would draw the box at.
	static float DrawnY(Dynamics.Box box)
	{
		// M42 is the Y of the translation row in a DirectX matrix.
		return Dynamics.DxHelpers.GetTransform((Ode.Geom)Field(box, "geom")).M42;
	}

	/// <summary>
	/// Each step advances 0.02 s, so 10 steps are 0.2 s and 250 steps are 5 s.
	/// </summary>
	static void Steps(Dynamics.Solver s, int n)
	{
		for (int i = 0; i < n; i++)
			s.Step(0.02f);
	}

	[Theory]
	[InlineData(0f)]
	[InlineData(2f)]
	public void BoxFallsOntoTriangleMeshAndStopsAboveIt(float floorHeight)
	{
		Dynamics.Solver s = new Dynamics.Solver();
		Dynamics.TriangleMesh floor = new Dynamics.TriangleMesh(s, FloorVertices(), FloorIndices());
		// Only the raised case moves the mesh, so the zero case checks the mesh where it was
		// built.
		if (floorHeight != 0)
		{
			floor.Position = new xVector3(new Vector3(0, floorHeight, 0));
			Assert.Equal(floorHeight, floor.Position.Y);
		}
		Dynamics.Box box = new Dynamics.Box(s, 1, 1, 1);
		box.SetLocation(0, 6, 0);

		Steps(s, 10);
		Assert.True(DrawnY(box) < 6);
		Steps(s, 250);
		float rest = DrawnY(box);
		// A 1-unit cube resting on the floor has its centre half a unit up. For floorHeight 2 that
		// is 2.5, and the range 2.4 to 2.55 allows a little sinking.
		Assert.InRange(rest, floorHeight + 0.4f, floorHeight + 0.55f);
		Steps(s, 50);
		// Fifty more steps (one second) must move it less than 0.02, which shows it has settled
		// and is not sinking through.
		Assert.InRange(DrawnY(box), rest - 0.02f, rest + 0.02f);
	}

	static ScreenManager Screen()
	{
		Form form = new Form();
		form.ClientSize = new System.Drawing.Size(64, 64);
		return new ScreenManager(form);
	}

	// Two bodies: the sphere must come to rest on the box's top, not fall through it.
	[Fact]
	public void SphereComesToRestOnTheBox()
	{
		Dynamics.Solver s = new Dynamics.Solver();
		new Dynamics.TriangleMesh(s, FloorVertices(), FloorIndices());
		Dynamics.Box box = new Dynamics.Box(s, 1, 1, 1, Screen());
		box.SetLocation(0, 0.5f, 0);
		Dynamics.Sphere sphere = new Dynamics.Sphere(Screen(), s, 0.5f);
		sphere.Position = new xVector3(new Vector3(0, 4, 0));

		Steps(s, 300);
		// The box top is at 0.5 + 0.5 = 1.0, and the sphere's radius of 0.5 puts its centre at
		// 1.5.
		Assert.InRange(sphere.Position.Y, 1.4f, 1.55f);
		Assert.InRange(DrawnY(box), 0.4f, 0.55f);
	}

	[Fact]
	public void WorldSolverStepsASphereOntoTheGround()
	{
		World.Dynamics.Solver s = new World.Dynamics.Solver();
		Assert.Equal(-30f, s.Gravity.Y);
		// A 1-unit-thick slab centred at y = -0.5 has its top at 0, so a ball of radius 0.5
		// resting on it has its centre near 0.5.
		new Ode.BoxGeom(s.WorldSpace, 20, 1, 20).Position = new Ode.Vector3(0, -0.5, 0);
		Ode.Body body = new Ode.Body(s.WorldObject);
		Ode.SphereGeom ball = new Ode.SphereGeom(s.WorldSpace, 0.5);
		body.Geoms.Add(ball);
		body.Position = new Ode.Vector3(0, 4, 0);

		for (int i = 0; i < 300; i++)
			s.Step(0.02f);
		Assert.InRange(World.Dynamics.DxHelpers.GetTransform(ball).M42, 0.4f, 0.55f);
	}

	// An .s3d file of one mesh group per triangle list, without materials.
	static string S3D(params Vector3[][] groups)
	{
		string file = Path.GetTempFileName();
		using (FileStream f = new FileStream(file, FileMode.Create))
		{
			FileSerializer.WriteObject(f, new S3DFileTypes.cf_header_t { ID = 0x31443353, MeshCount = groups.Length });
			foreach (Vector3[] g in groups)
			{
				// Each group writes its vertices, then one normal per vertex, then one triangle
				// per three vertices. Triangle indices count from zero within the group.
				FileSerializer.WriteObject(f, new S3DFileTypes.cf_mesh { nVertices = g.Length, nNormals = g.Length, nTriangles = g.Length / 3, material = -1 });
				foreach (Vector3 v in g)
					FileSerializer.WriteObject(f, new S3DFileTypes.cf_vertex { x = v.X, y = v.Y, z = v.Z });
				foreach (Vector3 v in g)
					FileSerializer.WriteObject(f, new S3DFileTypes.cf_normal { y = 1 });
				// The second and third indices are swapped, so vertices i, i+1, i+2 become the
				// triangle i, i+2, i+1.
				for (int i = 0; i < g.Length; i += 3)
					FileSerializer.WriteObject(f, new S3DFileTypes.cf_triangle { v0 = i, v1 = i + 2, v2 = i + 1 });
			}
		}
		return file;
	}

	[Fact]
	public void NewtonTriangleMeshGetsOneFacePerMeshTriangle()
	{
		ScreenManager screen = Screen();
		Vector3 a = new Vector3(0, 0, 0), b = new Vector3(1, 0, 0), c = new Vector3(0, 0, 1);
		Vector3 d = new Vector3(5, 1, 5), e = new Vector3(6, 1, 5), g = new Vector3(5, 1, 6);
		// The first group's six vertices make two triangles and the second group's three make one,
		// so three faces are expected.
		S3DMesh mesh = new S3DMesh(screen, S3D(new Vector3[] { a, b, c, b, c, a }, new Vector3[] { d, e, g }));

		Dynamics.NewtonSolver solver = new Dynamics.NewtonSolver();
		Dynamics.NewtonTriangleMesh tree = new Dynamics.NewtonTriangleMesh(solver, mesh);
		solver.Step(0.02f);

		// Each face is expected as nine floats. For the third face, indices 0, 2, 1 of the second
		// group pick d, g, e, which gives 5,1,5 then 5,1,6 then 6,1,5.
		ArrayList faces = Newton.TreeCollisionFaces((int)Field(tree, "treeCollision"));
		Assert.Equal(3, faces.Count);
		// The second group's indices are offset past the first group's six vertices.
		Assert.Equal(new float[] { 5, 1, 5, 5, 1, 6, 6, 1, 5 }, (float[])faces[2]);
	}
}
