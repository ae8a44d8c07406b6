// Example host for the engine's library jobs the editor never reaches: ODE physics (Dynamics and
// World.Dynamics), the Newton stand-in, an animated S4D mesh, an XMesh and a RenderTarget copied
// into a managed texture. It writes its own input files into a temp folder and prints what it got.
// The Direct3D stand-in needs a window: run it under xvfb-run.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using FileLib;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using ScreenLib;

class Example
{
	static string dir;

	static void Main()
	{
		dir = Path.Combine(Path.GetTempPath(), "hatted-example");
		Directory.CreateDirectory(dir);
		Form form = new Form();
		form.ClientSize = new System.Drawing.Size(320, 240);
		ScreenManager screen = new ScreenManager(form);
		screen.BeginScene();

		// Physics (ODE): a box and a sphere fall onto a floor built from an S3D mesh.
		string floorFile = WriteS3D("floor.s3d");
		S3DMesh floorMesh = screen.MM.FromS3DMeshFile(floorFile);
		Dynamics.Solver solver = new Dynamics.Solver();
		new Dynamics.TriangleMesh(solver, floorMesh);
		Dynamics.Box box = new Dynamics.Box(solver, 1, 1, 1, screen);
		box.SetLocation(0, 6, 0);
		Dynamics.Sphere sphere = new Dynamics.Sphere(screen, solver, 0.5f);
		sphere.Position = new xVector3(new Vector3(3, 10, 2));
		for (int i = 0; i < 300; i++)
		{
			solver.Step(0.02f);
		}
		box.Draw(screen);
		sphere.Draw();
		Matrix boxAt = Dynamics.DxHelpers.GetTransform((Ode.Geom)typeof(Dynamics.Box).GetField("geom", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
		Console.WriteLine("Dynamics.Solver: box (dropped from y=6) rests at {0:F2} {1:F2} {2:F2}", boxAt.M41, boxAt.M42, boxAt.M43);
		Console.WriteLine("Dynamics.Solver: sphere (dropped from y=10) rests at {0:F2} {1:F2} {2:F2}", sphere.Position.X, sphere.Position.Y, sphere.Position.Z);

		// The same with World.Dynamics.Solver, whose users add ODE bodies and geoms themselves.
		World.Dynamics.Solver worldSolver = new World.Dynamics.Solver();
		new Ode.BoxGeom(worldSolver.WorldSpace, 20, 1, 20).Position = new Ode.Vector3(0, -0.5, 0);
		Ode.Body body = new Ode.Body(worldSolver.WorldObject);
		Ode.SphereGeom ball = new Ode.SphereGeom(worldSolver.WorldSpace, 0.5);
		body.Geoms.Add(ball);
		body.Position = new Ode.Vector3(0, 4, 0);
		for (int i = 0; i < 300; i++)
		{
			worldSolver.Step(0.02f);
		}
		Console.WriteLine("World.Dynamics.Solver: sphere (dropped from y=4) rests at y={0:F2}", World.Dynamics.DxHelpers.GetTransform(ball).M42);

		// Newton (stand-in): a tree collision built from the floor mesh.
		Dynamics.NewtonSolver newton = new Dynamics.NewtonSolver();
		Dynamics.NewtonTriangleMesh tree = new Dynamics.NewtonTriangleMesh(newton, floorMesh);
		newton.Step(0.02f);
		int treeHandle = (int)typeof(Dynamics.NewtonTriangleMesh).GetField("treeCollision", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tree);
		Console.WriteLine("NewtonTriangleMesh: {0} faces from {1} mesh indices", NewtonWrapper.Newton.TreeCollisionFaces(treeHandle).Count, floorMesh.GetRawIndices().Count);

		// S4D: a two-bone mesh animated through its key frames and drawn; Draw sets the bones'
		// matrices for the frame, and UpdateAnimation moves the vertices by them.
		S4DMesh skinned = new S4DMesh(screen, WriteS4D("arm.s4d"));
		Bone arm = (Bone)skinned.RootBone.BoneList[0];
		for (int frame = 0; frame < 3; frame++)
		{
			skinned.animFrame = frame;
			skinned.Draw(screen);
			foreach (S4DMeshGroup g in skinned.meshGroup)
			{
				g.UpdateAnimation(skinned);
				g.DrawSkinned(screen);
			}
			S4DMeshVertex v = ((S4DMeshVertex[])skinned.meshGroup[0].DynamicVB.VB.Lock(0, LockFlags.None))[2];
			skinned.meshGroup[0].DynamicVB.VB.Unlock();
			Console.WriteLine("S4DMesh frame {0}: bone '{1}' at {2:F2} {3:F2} {4:F2}, its vertex drawn at {5:F2} {6:F2} {7:F2}", frame, arm.Name,
				arm.cachedMatrix.M41, arm.cachedMatrix.M42, arm.cachedMatrix.M43, v.v.X, v.v.Y, v.v.Z);
		}

		// XMesh.
		string xFile = Path.Combine(dir, "tri.x");
		File.WriteAllText(xFile, "xof 0303txt 0032\nMesh {\n 3;\n 0.0;0.0;0.0;,\n 1.0;0.0;0.0;,\n 0.0;0.0;1.0;;\n 1;\n 3;0,1,2;;\n}\n");
		new XMesh(screen, xFile);
		Console.WriteLine("XMesh: loaded " + xFile);

		// RenderTarget: each row of a 4x4 target holds its row number; copied straight, then mirrored.
		RenderTarget target = new RenderTarget(screen, 4, 4, Format.A8R8G8B8);
		uint[,] pixels = (uint[,])target.RenderSurface.LockRectangle(typeof(uint), LockFlags.None, new int[] { 4, 4 });
		for (int y = 0; y < 4; y++)
		{
			for (int x = 0; x < 4; x++)
			{
				pixels[y, x] = (uint)y;
			}
		}
		target.RenderSurface.UnlockRectangle();
		ScreenTexture copy = target.MakeManagedTexture();
		Console.WriteLine("RenderTarget: managed texture rows " + Rows(copy));
		target.WriteManagedTexture(copy, true);
		Console.WriteLine("RenderTarget: mirrored rows " + Rows(copy));

		screen.EndScene();
		screen.Present();
	}

	static string Rows(ScreenTexture t)
	{
		uint[,] p = (uint[,])t.DXT.LockRectangle(typeof(uint), 0, LockFlags.None, new int[] { 4, 4 });
		string s = p[0, 0] + " " + p[1, 0] + " " + p[2, 0] + " " + p[3, 0];
		t.DXT.UnlockRectangle(0);
		return s;
	}

	static void Name(FileStream f, string name)
	{
		byte[] b = new byte[256];
		Encoding.ASCII.GetBytes(name, 0, name.Length, b, 0);
		f.Write(b, 0, 256);
	}

	// A 20 x 20 floor at y = 0 of two triangles, facing up.
	static string WriteS3D(string name)
	{
		string file = Path.Combine(dir, name);
		float[] xz = new float[] { -10, -10, 10, -10, 10, 10, -10, 10 };
		using (FileStream f = File.Create(file))
		{
			FileSerializer.WriteObject(f, new S3DFileTypes.cf_header_t { ID = 0x31443353, MeshCount = 1, MaterialCount = 0 });
			FileSerializer.WriteObject(f, new S3DFileTypes.cf_mesh { nVertices = 4, nNormals = 4, nTriangles = 2, material = -1 });
			for (int i = 0; i < 4; i++)
				FileSerializer.WriteObject(f, new S3DFileTypes.cf_vertex { x = xz[i * 2], z = xz[i * 2 + 1] });
			for (int i = 0; i < 4; i++)
				FileSerializer.WriteObject(f, new S3DFileTypes.cf_normal { y = 1 });
			FileSerializer.WriteObject(f, new S3DFileTypes.cf_triangle { v0 = 0, v1 = 2, v2 = 1 });
			FileSerializer.WriteObject(f, new S3DFileTypes.cf_triangle { v0 = 0, v1 = 3, v2 = 2 });
		}
		return file;
	}

	// One triangle on two bones: "root" at the origin, still, and "arm" one unit up, whose three
	// key frames move it along x (a child gets the frame clamped to its parent's key count). Each
	// vertex stands in its bone's space: the third one at the arm bone itself.
	static string WriteS4D(string name)
	{
		string file = Path.Combine(dir, name);
		using (FileStream f = File.Create(file))
		{
			FileSerializer.WriteObject(f, new S4DFileTypes.cf_header_t { ID = 0x31443453, MeshCount = 1, MaterialCount = 0, BoneCount = 2 });
			FileSerializer.WriteObject(f, new S4DFileTypes.cf_mesh { nVertices = 3, nNormals = 3, nTriangles = 1, material = -1 });
			FileSerializer.WriteObject(f, new S4DFileTypes.cf_vertex { x = 0, bone = 0 });
			FileSerializer.WriteObject(f, new S4DFileTypes.cf_vertex { x = 1, bone = 0 });
			FileSerializer.WriteObject(f, new S4DFileTypes.cf_vertex { bone = 1 });
			for (int i = 0; i < 3; i++)
				FileSerializer.WriteObject(f, new S4DFileTypes.cf_normal { z = -1 });
			FileSerializer.WriteObject(f, new S4DFileTypes.cf_triangle { v0 = 0, v1 = 2, v2 = 1 });

			FileSerializer.WriteObject(f, new S4DFileTypes.cf_bone { nKeys = 3 });
			Name(f, "root");
			Name(f, "");
			for (int k = 0; k < 3; k++)
				FileSerializer.WriteObject(f, new S4DFileTypes.cf_bone_position_key { Time = k });
			FileSerializer.WriteObject(f, new S4DFileTypes.cf_bone { y = 1, nKeys = 3 });
			Name(f, "arm");
			Name(f, "root");
			for (int k = 0; k < 3; k++)
				FileSerializer.WriteObject(f, new S4DFileTypes.cf_bone_position_key { x = k * 0.5f, Time = k });
		}
		return file;
	}
}
