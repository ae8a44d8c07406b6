/*
 * xUnit tests that drive WorldManager, Scene, the terrain layers and the entity importers. All of
 * them share one ScreenManager and one temp folder of fixtures, both built in the static
 * constructor. Picking and selection take pixel coordinates. A test therefore draws through View
 * or Down first to set the camera that the pixel-to-world mapping uses. The expected numbers come
 * from the 0.385 units per pixel given in the class comment.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.DirectX;
using MathLib;
using ScreenLib;
using World;
using Xunit;

/// <summary>
/// WorldManager and Scene as the editor calls them, on a ScreenManager over a 400x300 form. A
/// view 100 units above (64, 0, 64) looking straight down puts that point at the screen centre
/// and about 0.385 units under each pixel.
/// </summary>
public class WorldTests
{
	/// <summary>
	/// One device serves every test in the class.
	/// </summary>
	static readonly ScreenManager screen;
	/// <summary>
	/// The process id in the folder name keeps parallel runs apart.
	/// </summary>
	static readonly string dir = Path.Combine(Path.GetTempPath(), "worldtests" + System.Diagnostics.Process.GetCurrentProcess().Id);
	/// <summary>
	/// rock and veg are relative type paths from TypeFile; grass is an absolute image path.
	/// </summary>
	static readonly string rock, veg, grass;

	static WorldTests()
	{
		Form form = new Form();
		form.ClientSize = new Size(400, 300);
		screen = new ScreenManager(form);
		screen.SetFov((float)(Math.PI / 3));
		// The save test runs from this subfolder and expects the project one level up, beside it
		// in dir.
		Directory.CreateDirectory(Path.Combine(dir, "editor"));
		WriteMesh(Path.Combine(dir, "rock.s3d"));
		rock = TypeFile("rock", "rock");
		veg = TypeFile("tree", "vegetation");
		grass = Path.Combine(dir, "grass.bmp");
		new Bitmap(8, 8).Save(grass, System.Drawing.Imaging.ImageFormat.Bmp);
	}

	/// <summary>
	/// Writes an .ini type; returns its path relative to the startup folder, as EntityType takes it.
	/// </summary>
	static string TypeFile(string name, string type)
	{
		string file = Path.Combine(dir, name + ".ini");
		// A minimal type file: the type name, plus the absolute path of the pyramid mesh for its
		// graphics.
		File.WriteAllText(file, "[properties]\ntype=" + type + "\n[graphics]\nobject=" + Path.Combine(dir, "rock.s3d") + "\n");
		return new Uri(Application.StartupPath + "/").MakeRelativeUri(new Uri(file)).ToString();
	}

	/// <summary>
	/// A pyramid 2 units wide and 2 high standing on its origin.
	/// </summary>
	static void WriteMesh(string path)
	{
		using (FileStream f = File.Create(path))
		{
			S3DFileTypes.cf_header_t h = new S3DFileTypes.cf_header_t();
			h.ID = 0x31443353; h.MeshCount = 1;
			FileLib.FileSerializer.WriteObject(f, h);
			S3DFileTypes.cf_mesh m = new S3DFileTypes.cf_mesh();
			m.nVertices = 4; m.nNormals = 4; m.nTriangles = 4; m.material = -1;
			FileLib.FileSerializer.WriteObject(f, m);
			// A base triangle at y 0 and an apex at (0,2,0). The four triangles below cover the
			// base and the three sides.
			float[] p = { -1, 0, -1, 1, 0, -1, 0, 0, 1, 0, 2, 0 };
			for (int i = 0; i < 4; i++)
			{
				S3DFileTypes.cf_vertex v = new S3DFileTypes.cf_vertex();
				v.x = p[i * 3]; v.y = p[i * 3 + 1]; v.z = p[i * 3 + 2];
				FileLib.FileSerializer.WriteObject(f, v);
			}
			for (int i = 0; i < 4; i++)
			{
				S3DFileTypes.cf_normal n = new S3DFileTypes.cf_normal(); n.y = 1;
				FileLib.FileSerializer.WriteObject(f, n);
			}
			int[] t = { 0, 1, 2, 0, 1, 3, 1, 2, 3, 2, 0, 3 };
			for (int i = 0; i < 4; i++)
			{
				S3DFileTypes.cf_triangle tr = new S3DFileTypes.cf_triangle();
				tr.v0 = t[i * 3]; tr.v1 = t[i * 3 + 1]; tr.v2 = t[i * 3 + 2];
				FileLib.FileSerializer.WriteObject(f, tr);
			}
		}
	}

	static WorldManager Flat()
	{
		// 33 x 33 points spaced 4 apart make a 128 x 128 flat map. Grid point (16,16) is at
		// (64,64), right under the Down camera.
		return new WorldManager(screen, null, 33, 33, 4);
	}

	/// <summary>
	/// Sets the view as the editor's frame does, by drawing the world from the camera.
	/// </summary>
	static Camera3D View(WorldManager wm, float x, float y, float z, float pitch)
	{
		Camera3D cam = new Camera3D();
		cam.Position = new Vector3(x, y, z);
		cam.Pitch = pitch;
		// A pitch of PI/2 looks straight down, while 0 looks level.
		wm.DrawUnderwater(cam);
		wm.DrawAll(cam);
		return cam;
	}

	static Camera3D Down(WorldManager wm)
	{
		return View(wm, 64, 100, 64, (float)(Math.PI / 2));
	}

	static float H(WorldManager wm, int x, int y)
	{
		Vector3 n;
		// Reads the height at grid point (x, y) by converting it to world units; the normal is
		// dropped.
		return wm.GetTerrainHeight(x * wm.Spacing, y * wm.Spacing, out n);
	}

	static Frustrum Rect(Camera3D cam, int x1, int y1, int x2, int y2)
	{
		// Builds the picking volume from a pixel rectangle, given by its corners.
		return new Frustrum(screen.device, cam.Position, x1, y1, x2, y2);
	}

	static TerrainLayer Layer(WorldManager wm, string name, TexGen rule)
	{
		// A 16 x 16 alpha map over the whole terrain, textured with the grass image.
		return new TerrainLayer(screen, wm, name, 16, 16, screen.TM.ReserveSpace(grass), rule, false, null, 0);
	}

	[Fact]
	public void SavedProjectOpensWithTheSameWorld()
	{
		// 17 x 9 points spaced 8 make a 128 x 64 map, and the camera sits over its middle at
		// (64,32), grid point (8,4).
		WorldManager wm = new WorldManager(screen, null, 17, 9, 8);
		View(wm, 64, 100, 32, (float)(Math.PI / 2));
		wm.RaiseTerrain(200, 150, 20, 6);
		wm.WaterHeight = 2.5f;
		wm.AddLayer(Layer(wm, "grass", TexGen.User));
		wm.AddLayer(Layer(wm, "cliff", TexGen.Slope));
		wm.Paint(200, 150, 3, 1, 0);
		wm.Atmos.FogStart = 42;
		wm.Atmos.FogColor = Color.FromArgb(255, 10, 20, 30);
		EntityTypeList types = new EntityTypeList();
		wm.Scene.AddEnt(types.GetEntityType(rock), new Vector3(40, 0, 24), new Vector3(0, 1.5f, 0));
		// The working directory is restored in finally so a failure doesn't move the other tests.
		string cwd = Environment.CurrentDirectory;
		Environment.CurrentDirectory = Path.Combine(dir, "editor");
		try
		{
			wm.SaveProject("mod", "proj");
			Assert.True(File.Exists(Path.Combine(dir, "mod", "proj", "terrain.xml")));
			// Reopened with a fresh type list, so the entity type must come back from the saved
			// path alone.
			WorldManager back = new WorldManager(screen, null, "mod", "proj", new EntityTypeList());
			Assert.Equal(17, back.Width);
			Assert.Equal(9, back.Height);
			Assert.Equal(8, back.Spacing);
			Assert.Equal(2.5f, back.WaterHeight);
			for (int y = 0; y < 9; y++)
				for (int x = 0; x < 17; x++)
					Assert.Equal(H(wm, x, y), H(back, x, y));
			Assert.True(H(back, 8, 4) > 5);
			Assert.Equal(TexGen.Slope, back.GetLayer("cliff").TexGenMode);
			Assert.Equal(wm.GetLayer("grass").AlphaMap, back.GetLayer("grass").AlphaMap);
			Assert.Equal(42, back.Atmos.FogStart);
			Assert.Equal(Color.FromArgb(255, 10, 20, 30), back.Atmos.FogColor);
			Assert.Equal(wm.Atmos.skyBox.NorthImage, back.Atmos.skyBox.NorthImage);
			Entity e = (Entity)Assert.Single(back.Scene.Entities);
			Assert.Equal("rock", e.Type.Type);
			Assert.Equal(((Entity)wm.Scene.Entities[0]).Location, e.Location);
			Assert.Equal(1.5f, e.Rotation.Y);
		}
		finally
		{
			Environment.CurrentDirectory = cwd;
		}
	}

	[Fact]
	public void RaiseLiftsAroundTheHitOnlyAndCarveLowers()
	{
		WorldManager wm = Flat();
		Down(wm);
		// The screen centre hits (64,64), grid point (16,16). Points 8 units away rise only
		// partway and points 12 units away stay at 0, so the brush reaches between those
		// distances.
		wm.RaiseTerrain(200, 150, 10, 5);
		wm.RefreshDeviceBuffers();
		Assert.Equal(5, H(wm, 16, 16), 3);
		Assert.InRange(H(wm, 18, 16), 0.5f, 4.5f);
		Assert.Equal(0, H(wm, 19, 16));
		Assert.Equal(0, H(wm, 16, 13));
		Vector3 n;
		// At x 70 the ground falls towards +x, so the normal leans that way.
		wm.GetTerrainHeight(70, 64, out n);
		Assert.True(n.X > 0.1f && n.Y > 0);
		// The map edge at x 128 is untouched flat ground, so the normal points straight up.
		Assert.Equal(1, wm.GetSmoothedNormal(128, 64, 8).Y, 4);
		// Sampled right on a grid vertex, where the two crossed edges meet at that vertex.
		Assert.Equal(new Vector3(0, 1, 0), new HeightMap(12, 12).GetSmoothedNormal(7 * 0.7f, 11 * 0.7f, 0.7f));
		// Carving with the same brush takes the centre back down to 0.
		wm.CarveTerrain(200, 150, 10, 5);
		Assert.Equal(0, H(wm, 16, 16), 3);
	}

	[Fact]
	public void FlattenAndSmoothMoveHeightsTowardsTheirTarget()
	{
		WorldManager wm = Flat();
		Down(wm);
		wm.RaiseTerrain(200, 150, 10, 5);
		// A rate of 0.5 moves 5 halfway towards the target 2, giving 3.5.
		wm.Flatten(200, 150, 10, 0.5f, 2);
		Assert.Equal(3.5f, H(wm, 16, 16), 3);
		// A rate of 100 lands exactly on the target rather than past it.
		wm.Flatten(200, 150, 10, 100, 2);
		Assert.Equal(2, H(wm, 16, 16), 3);
		Assert.Equal(2, H(wm, 17, 16), 3);
		Assert.Equal(0, H(wm, 19, 16));
		// Smoothing pulls point 18, between the raised 2 and the untouched 0, to a value between
		// them.
		wm.SmoothTerrain(200, 150, 10, 1, false);
		Assert.InRange(H(wm, 18, 16), 0.3f, 1.9f);
	}

	[Fact]
	public void RayHitsTheFlatWorldWhereItPointsAndMissesAboveTheHorizon()
	{
		WorldManager wm = Flat();
		Vector3 hit;
		// From height 50, tilted 45 degrees, the centre ray meets the ground 50 units ahead, about
		// 70.7 units along the ray.
		View(wm, 64, 50, 0, (float)(Math.PI / 4));
		Assert.True(wm.IntersectTerrain(200, 150, 3000, out hit));
		Assert.Equal(64, hit.X, 2);
		Assert.Equal(0, hit.Y, 3);
		Assert.Equal(50, hit.Z, 1);
		// A 60-unit ray stops short of that 70.7-unit distance.
		Assert.False(wm.IntersectTerrain(200, 150, 60, out hit));
		View(wm, 64, 50, 0, 0);
		// Looking level, pixel row 10 lies above the horizon.
		Assert.False(wm.IntersectTerrain(200, 10, 3000, out hit));
		View(wm, 64, 50, 0, -0.5f);
		// A negative pitch tilts the view upwards, away from the ground.
		Assert.False(wm.IntersectTerrain(200, 150, 3000, out hit));
	}

	[Fact]
	public void RectangleSelectsVerticesThatRaiseSelectionMoves()
	{
		WorldManager wm = Flat();
		Camera3D cam = Down(wm);
		// A 100-pixel square around the centre covers about 38 units, which takes in grid points
		// 12 to 20 but not 11.
		wm.SelectVertices(Rect(cam, 150, 100, 250, 200));
		wm.RaiseSelection(3);
		Assert.Equal(3, H(wm, 16, 16));
		Assert.Equal(3, H(wm, 12, 20));
		Assert.Equal(0, H(wm, 11, 16));
		Assert.Equal(0, H(wm, 0, 0));
		// The small rectangle removes only the centre point. The corner rectangle adds points near
		// (0,30), since the top of the screen faces +z.
		wm.DeleteSelectVertices(Rect(cam, 190, 140, 210, 160));
		wm.AddSelectVertices(Rect(cam, 25, 0, 45, 20));
		wm.RaiseSelection(1);
		Assert.Equal(3, H(wm, 16, 16));
		Assert.Equal(4, H(wm, 12, 20));
		Assert.Equal(1, H(wm, 0, 30));
		// SelectVertices replaces the whole selection, so (12,20) stays at 4.
		wm.SelectVertices(Rect(cam, 25, 0, 45, 20));
		wm.RaiseSelection(1);
		Assert.Equal(4, H(wm, 12, 20));
		Assert.Equal(2, H(wm, 0, 30));
	}

	[Fact]
	public void PaintingChangesUserLayersOnly()
	{
		WorldManager wm = Flat();
		Down(wm);
		TerrainLayer user = Layer(wm, "user", TexGen.User), slope = Layer(wm, "slope", TexGen.Slope);
		wm.AddLayer(user);
		wm.AddLayer(slope);
		// A Slope layer starts fully transparent on flat ground.
		Assert.All(slope.AlphaMap, c => Assert.Equal(0, c.A));
		// Only the User layer at index 0 takes paint: painting index 1 (the Slope layer) or -1
		// changes nothing. Texel (7,7) lies under the brush at the map centre.
		wm.Paint(200, 150, 3, 1, 0);
		wm.Paint(200, 150, 3, 1, 1);
		wm.Paint(200, 150, 3, 1, -1);
		Assert.Equal(32, user.AlphaMap[7 + 7 * 16].A);
		Assert.Equal(0, user.AlphaMap[0].A);
		Assert.All(slope.AlphaMap, c => Assert.Equal(0, c.A));
		// Generating the surface map gives a User layer back the alpha it was painted with.
		int[] painted = user.AlphaMap.Select(c => (int)c.A).ToArray();
		wm.GenerateSurfaceMap();
		Assert.Equal(painted, user.AlphaMap.Select(c => (int)c.A));
		// Painting with a value of 0 clears what the value 1 painted.
		wm.Paint(200, 150, 3, 0, 0);
		Assert.Equal(0, user.AlphaMap[7 + 7 * 16].A);
		// Written over a longer file, the raw alpha file holds only this layer's bytes.
		string raw = Path.Combine(dir, "alpha.raw");
		File.WriteAllBytes(raw, new byte[1000]);
		user.WriteData(raw);
		// WriteData truncates the file, leaving one byte per texel.
		Assert.Equal(16 * 16, new FileInfo(raw).Length);
	}

	[Fact]
	public void GeneratedLayersSampleTheWholeOfANonSquareMap()
	{
		// 17 x 65 points, height rising along Z from 0 to 50 (the far edge, the image's top row).
		WorldManager wm = new WorldManager(screen, null, 17, 65, 1);
		string file = Path.Combine(dir, "ramp.bmp");
		using (Bitmap b = new Bitmap(1, 2))
		{
			// The top row is the far edge at height 50 and the bottom row is black.
			b.SetPixel(0, 0, Color.FromArgb(50, 50, 50));
			b.SetPixel(0, 1, Color.Black);
			b.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
		}
		wm.ImportHeightmap(file);
		TerrainLayer shore = Layer(wm, "shore", TexGen.WaterHeight);
		// Texel row 15 stands at Z = 15 * 65 / 16, height 47.6: alpha (1 - (47.6 / 50)^3) * 255.
		Assert.Equal(35, shore.AlphaMap[15 * 16].A);
	}

	[Fact]
	public void MobImportPlacesObjectsAtScaledPositions()
	{
		WorldManager wm = Flat();
		string file = Path.Combine(dir, "objects.mob");
		using (BinaryWriter w = new BinaryWriter(File.Create(file)))
		{
			// One type name and two object records follow, as the expected entity counts show.
			w.Write(Encoding.ASCII.GetBytes("M4DO"));
			w.Write(1);
			w.Write(2);
			byte[] name = new byte[128];
			Encoding.ASCII.GetBytes(rock).CopyTo(name, 0);
			w.Write(name);
			w.Write(0); w.Write(0.25f); w.Write(0.75f); w.Write(90f);
			w.Write(0); w.Write(0.5f); w.Write(0f); w.Write(0f);
		}
		EntityTypeList types = new EntityTypeList();
		types.ImportMOB(file, wm, screen);
		Assert.Equal(2, wm.Scene.Entities.Count);
		Entity e = (Entity)wm.Scene.Entities[0];
		// The expected positions fit x = 0.25 × 132 and z = (1 − 0.75) × 132, with 132 = 33 × 4;
		// the stored 90 comes back as PI/2 radians.
		Assert.Equal(new Vector3(33, 0, 33), e.Location);
		Assert.Equal((float)(Math.PI / 2), e.Rotation.Y, 4);
		Assert.Equal(new Vector3(66, 0, 132), ((Entity)wm.Scene.Entities[1]).Location);
		// Imported again, the file's types are the ones already listed.
		types.ImportMOB(file, wm, screen);
		Assert.Equal(4, wm.Scene.Entities.Count);
		Assert.Same(e.Type, ((Entity)wm.Scene.Entities[2]).Type);
	}

	[Fact]
	public void Mb2ImportAddsEveryEntityElement()
	{
		WorldManager wm = Flat();
		string file = Path.Combine(dir, "objects.mb2");
		string ent = "<entity><type>rock</type><typepath>" + rock + "</typepath><scriptname>s</scriptname>"
			+ "<location x=\"{0}\" y=\"2\" z=\"7\" heightoffset=\"1\"/><rotation x=\"0\" y=\"0.5\" z=\"0\"/></entity>";
		// One entity sits directly in the list and one inside a group; both must load.
		File.WriteAllText(file, "<list>" + string.Format(ent, 3) + "<group>" + string.Format(ent, 9) + "</group></list>");
		EntityTypeList types = new EntityTypeList();
		wm.LoadObjects(file, types);
		Assert.Equal(2, wm.Scene.Entities.Count);
		Entity e = (Entity)wm.Scene.Entities[1];
		Assert.Equal(new Vector3(9, 2, 7), e.Location);
		Assert.Equal(1, e.HeightOffset);
		// The typepath resolves through the type list, so the instance is shared.
		Assert.Same(types.GetEntityType(rock), e.Type);
		Assert.IsType<StaticObject>(e);
	}

	[Fact]
	public void HeightmapImportResamplesGreyLevelsWithTheTopRowFar()
	{
		WorldManager wm = new WorldManager(screen, null, 5, 5, 4);
		string file = Path.Combine(dir, "hm.bmp");
		using (Bitmap b = new Bitmap(2, 2))
		{
			b.SetPixel(0, 0, Color.White);
			b.SetPixel(1, 0, Color.Black);
			b.SetPixel(0, 1, Color.Black);
			b.SetPixel(1, 1, Color.FromArgb(30, 60, 90));
			b.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
		}
		wm.ImportHeightmap(file);
		// The image's top row maps to the far row, y 4, so white lands at (0,4) and the
		// bottom-left black at (0,0).
		Assert.Equal(255 * WorldManager.HeightmapScale, H(wm, 0, 4));
		Assert.Equal(0, H(wm, 0, 0));
		Assert.Equal(60 * WorldManager.HeightmapScale, H(wm, 4, 0));
		// The middle point falls between all four pixels and averages their grey levels 255, 0, 0
		// and 60.
		Assert.Equal((255 + 60) / 4f * WorldManager.HeightmapScale, H(wm, 2, 2), 3);
	}

	[Fact]
	public void ResizeKeepsHeightsAtTheirGridPoints()
	{
		WorldManager wm = Flat();
		Down(wm);
		wm.RaiseTerrain(200, 150, 10, 5);
		// Existing grid points keep their heights, and points added past the old edge start at 0.
		wm.Resize(40, 20);
		Assert.Equal(40, wm.Width);
		Assert.Equal(20, wm.Height);
		Assert.Equal(5, H(wm, 16, 16), 3);
		Assert.Equal(0, H(wm, 39, 19));
		// Redraws with the resized terrain before shrinking it again.
		Down(wm);
		wm.Resize(17, 17);
		Assert.Equal(5, H(wm, 16, 16), 3);
	}

	[Fact]
	public void SceneSelectsMovesRaisesRotatesAndDeletes()
	{
		WorldManager wm = Flat();
		Camera3D cam = Down(wm);
		wm.RaiseTerrain(200, 150, 12, 4);
		EntityTypeList types = new EntityTypeList();
		EntityType t = types.GetEntityType(rock);
		Entity a = wm.Scene.AddEnt(t, new Vector3(64, 0, 64));
		Entity b = wm.Scene.AddEnt(t, new Vector3(10, 0, 10));
		// AddEnt puts the entity on the ground, which the brush has raised to 4 at the centre.
		Assert.Equal(4, a.Location.Y, 3);
		wm.Scene.SelectEnt(Rect(cam, 180, 130, 220, 170));
		Assert.True(a.Selected);
		Assert.False(b.Selected);
		wm.Scene.RaiseLowerSelectedEnts(2);
		Assert.Equal(6, a.Location.Y, 3);
		// 52 pixels above the centre is about 20 units towards +z. The entity keeps its 2 units
		// above the ground, which is flat there.
		wm.Scene.MoveSelectedEnts(200, 150 - 52);
		Assert.Equal(64, a.Location.X, 1);
		Assert.Equal(84, a.Location.Z, 0);
		Assert.Equal(2, a.Location.Y, 2);
		// The first argument adds to Rotation.Y and the second sets X: 0.5 + 0.5 gives Y = 1.
		wm.Scene.RotateSelectedEnts(0.5f, 0.25f, 0);
		wm.Scene.RotateSelectedEnts(0.5f, 0, 0);
		Assert.Equal(new Vector3(0.25f, 1, 0), a.Rotation);
		wm.Scene.DeleteSelectedEnts();
		Assert.Same(b, Assert.Single(wm.Scene.Entities));
		// Scatter adds five entities, each placed inside the map and on the terrain surface.
		wm.Scene.Scatter(types.GetEntityType(veg), 5);
		Assert.Equal(6, wm.Scene.Entities.Count);
		foreach (Entity e in wm.Scene.Entities)
		{
			Assert.InRange(e.Location.X, 0, 128);
			Assert.InRange(e.Location.Z, 0, 128);
			Vector3 n;
			Assert.Equal(e.Location.Y, wm.GetTerrainHeight(e.Location.X, e.Location.Z, out n), 3);
		}
		Assert.IsType<Vegetation>(wm.Scene.Entities[1]);
		// Vegetation registers an imposter for its mesh with the shared screen's manager.
		Assert.True(screen.IM.hash.ContainsKey(((Entity)wm.Scene.Entities[1]).EntMesh));
		wm.Scene.DeleteEntsOfType(types.GetEntityType(veg));
		Assert.Same(b, Assert.Single(wm.Scene.Entities));
		// Vegetation without a mesh draws nothing.
		Entity bush = EntFactory.MakeEnt(screen, types.GetEntityType(veg));
		bush.EntMesh = null;
		bush.Draw(cam);
	}

	[Fact]
	public void LayersMoveUpAndDownAndSyncToTheList()
	{
		WorldManager wm = Flat();
		foreach (string n in new string[] { "a", "b", "c" })
			wm.AddLayer(Layer(wm, n, TexGen.WaterHeight));
		ListBox list = new ListBox();
		// Moving up goes towards index 0. c rises above b; a stays, being on top already; moving a
		// down then puts it after c.
		wm.MoveLayerUp("c");
		wm.MoveLayerUp("a");
		wm.MoveLayerDown("a");
		wm.SyncLayerList(list);
		Assert.Equal(new object[] { "c", "a", "b" }, list.Items.Cast<object>().ToArray());
		// b is already last, so nothing moves; removing a leaves c and b.
		wm.MoveLayerDown("b");
		wm.RemoveLayer("a");
		Assert.Null(wm.GetLayer("a"));
		wm.SyncLayerList(list);
		Assert.Equal(new object[] { "c", "b" }, list.Items.Cast<object>().ToArray());
	}
}
