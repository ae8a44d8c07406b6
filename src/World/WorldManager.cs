using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using DebugLib;
using MathLib;
using ScreenLib;

namespace World
{
	/// <summary>
	/// A world: the height grid with its texture layers and light map, the water, the atmosphere
	/// and the scene of entities. Grid point (x, y) stands at (x*Spacing, height, y*Spacing).
	/// A project is saved in ..\mod\project\ (terrain.xml, heights.raw, layers.bin, objects.mb2).
	/// </summary>
	public class WorldManager
	{
		/// <summary>
		/// World units of height per grey level of an imported height map (black 0, white 255).
		/// </summary>
		public const float HeightmapScale = 1.0f;

		private ScreenManager screen;
		private IProgressIndicator progress;
		private int width;
		private int height;
		private float spacing;
		private float waterHeight = 0.0f;
		private FillMode drawMode = FillMode.Solid;
		private HeightMap heightMap;
		private bool[] selected;
		private ArrayList layers = new ArrayList();
		private Atmosphere atmos;
		private Scene scene;
		private World.Dynamics.Solver solver;
		private TerrainBuffers terrain = new TerrainBuffers();
		private ScreenTexture shadowMap = null;
		private ScreenTexture reflection = null;

		#region properties
		public int Width
		{
			get { return width; }
		}
		public int Height
		{
			get { return height; }
		}
		public float Spacing
		{
			get { return spacing; }
		}
		public float WaterHeight
		{
			get { return waterHeight; }
			set { waterHeight = value; }
		}
		public FillMode DrawMode
		{
			get { return drawMode; }
			set { drawMode = value; }
		}
		public Atmosphere Atmos
		{
			get { return atmos; }
		}
		public Scene Scene
		{
			get { return scene; }
		}
		#endregion

		/// <summary>
		/// A new flat world of w by h grid points, spacing units apart.
		/// </summary>
		public WorldManager(ScreenManager screenRef, IProgressIndicator progressRef, int w, int h, float s)
		{
			screen = screenRef;
			progress = progressRef;
			width = w;
			height = h;
			spacing = s;
			heightMap = new HeightMap(w, h);
			atmos = new Atmosphere(screen);
			Init();
			GameConsole.WriteLine("New world " + w + " x " + h + ", spacing " + s);
		}

		/// <summary>
		/// Opens the project SaveProject wrote to ..\modName\projectName\.
		/// </summary>
		public WorldManager(ScreenManager screenRef, IProgressIndicator progressRef, string modName, string projectName, EntityTypeList typeList)
		{
			screen = screenRef;
			progress = progressRef;
			string folder = ProjectFolder(modName, projectName);
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(folder, "terrain.xml"));
			XmlElement root = doc.DocumentElement;
			width = XmlConvert.ToInt32(root["Width"].InnerText);
			height = XmlConvert.ToInt32(root["Height"].InnerText);
			spacing = XmlConvert.ToSingle(root["Spacing"].InnerText);
			waterHeight = XmlConvert.ToSingle(root["WaterHeight"].InnerText);

			heightMap = new HeightMap(width, height);
			SetProgress("Opening heights", 0);
			BinaryReader br = new BinaryReader(File.OpenRead(Path.Combine(folder, "heights.raw")));
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
					heightMap.SetHeight(x, y, br.ReadSingle());
				SetProgress(null, (float)y / height);
			}
			br.Close();
			heightMap.CalculateNormals(0, 0, width - 1, height - 1, spacing);
			atmos = new Atmosphere(screen, root["Atmosphere"]);
			Init();

			FileStream fs = File.OpenRead(Path.Combine(folder, "layers.bin"));
			BinaryFormatter bin = new BinaryFormatter();
			foreach (XmlNode n in root["Layers"].ChildNodes)
				layers.Add(new TerrainLayer(screen, this, (TerrainLayerDesc)bin.Deserialize(fs), progress));
			fs.Close();

			LoadObjects(Path.Combine(folder, "objects.mb2"), typeList);
			if (progress != null)
				progress.Reset();
			GameConsole.WriteLine("Opened project " + projectName + " of " + modName + " from " + folder);
		}

		private void Init()
		{
			selected = new bool[width * height];
			scene = new Scene(screen, this);
			solver = new World.Dynamics.Solver();
			RefreshDeviceBuffers();
		}

		private static string ProjectFolder(string modName, string projectName)
		{
			return Path.Combine(Path.Combine("..", modName), projectName);
		}

		private void SetProgress(string message, float fraction)
		{
			if (progress == null)
				return;
			if (message != null)
				progress.Reset(message);
			progress.Percentage = fraction;
		}

		#region save and load
		/// <summary>
		/// Writes the project to ..\modName\projectName\: terrain.xml (size, spacing, water height,
		/// layer list, atmosphere), heights.raw (width*height floats, row-major), layers.bin (the
		/// layers' TerrainLayerDesc records in list order) and objects.mb2 (the entities).
		/// </summary>
		public void SaveProject(string modName, string projectName)
		{
			string folder = ProjectFolder(modName, projectName);
			Directory.CreateDirectory(folder);

			XmlTextWriter tw = new XmlTextWriter(Path.Combine(folder, "terrain.xml"), Encoding.UTF8);
			tw.Formatting = Formatting.Indented;
			tw.WriteStartDocument();
			tw.WriteStartElement("", "Terrain", "");
			tw.WriteElementString("Width", XmlConvert.ToString(width));
			tw.WriteElementString("Height", XmlConvert.ToString(height));
			tw.WriteElementString("Spacing", XmlConvert.ToString(spacing));
			tw.WriteElementString("WaterHeight", XmlConvert.ToString(waterHeight));
			tw.WriteStartElement("", "Layers", "");
			foreach (TerrainLayer l in layers)
				l.WriteToXml(tw);
			tw.WriteEndElement();
			atmos.Save(tw);
			tw.WriteEndElement();
			tw.WriteEndDocument();
			tw.Close();

			SetProgress("Saving heights", 0);
			BinaryWriter bw = new BinaryWriter(File.Create(Path.Combine(folder, "heights.raw")));
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
					bw.Write(heightMap.GetHeight(x, y));
				SetProgress(null, (float)y / height);
			}
			bw.Close();

			SetProgress("Saving layers", 0);
			FileStream fs = File.Create(Path.Combine(folder, "layers.bin"));
			BinaryFormatter bin = new BinaryFormatter();
			for (int i = 0; i < layers.Count; i++)
			{
				((TerrainLayer)layers[i]).WriteFile(fs, bin);
				SetProgress(null, (float)i / layers.Count);
			}
			fs.Close();

			SetProgress("Saving objects", 0);
			tw = new XmlTextWriter(Path.Combine(folder, "objects.mb2"), Encoding.UTF8);
			tw.Formatting = Formatting.Indented;
			tw.WriteStartDocument();
			tw.WriteStartElement("", "entities", "");
			foreach (Entity e in scene.Entities)
				e.WriteToXMLFile(tw);
			tw.WriteEndElement();
			tw.WriteEndDocument();
			tw.Close();
			if (progress != null)
				progress.Reset();
			GameConsole.WriteLine("Saved project " + projectName + " of " + modName + " to " + folder);
		}

		/// <summary>
		/// Adds every entity element of the XML file to the scene, where the file puts it.
		/// </summary>
		public void LoadObjects(string filename, EntityTypeList typeList)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(filename);
			XmlNodeList list = doc.GetElementsByTagName("entity");
			SetProgress("Loading objects", 0);
			for (int i = 0; i < list.Count; i++)
			{
				scene.Entities.Add(EntFactory.MakeEnt(screen, list[i], typeList));
				SetProgress(null, (float)i / list.Count);
			}
			if (progress != null)
				progress.Reset();
			GameConsole.WriteLine("Loaded " + list.Count + " objects from " + filename);
		}

		/// <summary>
		/// Heights from the grey levels of an image (HeightmapScale units a level), resampled
		/// bilinearly to the grid. The image is a map seen from above: its top row is the far
		/// edge (largest Z).
		/// </summary>
		public void ImportHeightmap(string filename)
		{
			Bitmap bmp = new Bitmap(filename);
			float[,] grey = new float[bmp.Width, bmp.Height];
			for (int j = 0; j < bmp.Height; j++)
			{
				for (int i = 0; i < bmp.Width; i++)
				{
					Color c = bmp.GetPixel(i, j);
					grey[i, j] = (c.R + c.G + c.B) / 3.0f;
				}
			}
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					float bx = (float)x * (bmp.Width - 1) / Math.Max(width - 1, 1);
					float by = (float)(height - 1 - y) * (bmp.Height - 1) / Math.Max(height - 1, 1);
					int i = Math.Min((int)bx, Math.Max(bmp.Width - 2, 0));
					int j = Math.Min((int)by, Math.Max(bmp.Height - 2, 0));
					int i1 = Math.Min(i + 1, bmp.Width - 1), j1 = Math.Min(j + 1, bmp.Height - 1);
					float fx = bx - i, fy = by - j;
					float g = (grey[i, j] * (1 - fx) + grey[i1, j] * fx) * (1 - fy)
						+ (grey[i, j1] * (1 - fx) + grey[i1, j1] * fx) * fy;
					heightMap.SetHeight(x, y, g * HeightmapScale);
				}
			}
			bmp.Dispose();
			heightMap.CalculateNormals(0, 0, width - 1, height - 1, spacing);
			RefreshDeviceBuffers();
			GameConsole.WriteLine("Imported height map " + filename);
		}

		/// <summary>
		/// Changes the grid to w by h points; heights keep their grid points, new points are flat
		/// at 0.
		/// </summary>
		public void Resize(int w, int h)
		{
			HeightMap resized = new HeightMap(w, h);
			for (int y = 0; y < Math.Min(h, height); y++)
			{
				for (int x = 0; x < Math.Min(w, width); x++)
					resized.SetHeight(x, y, heightMap.GetHeight(x, y));
			}
			heightMap = resized;
			width = w;
			height = h;
			heightMap.CalculateNormals(0, 0, width - 1, height - 1, spacing);
			selected = new bool[width * height];
			terrain.VB = null;
			terrain.IB = null;
			RefreshDeviceBuffers();
		}
		#endregion

		#region terrain queries
		/// <summary>
		/// Casts the ray through the screen point (from the device's viewport, projection and view)
		/// and returns where it first meets the terrain within maxDistance.
		/// </summary>
		public bool IntersectTerrain(float screenX, float screenY, float maxDistance, out Vector3 hit)
		{
			hit = new Vector3(0, 0, 0);
			Device dev = screen.device;
			Vector3 near = new Vector3(screenX, screenY, 0.0f);
			near.Unproject(dev.Viewport, dev.Transform.Projection, dev.Transform.View, Matrix.Identity);
			Vector3 far = new Vector3(screenX, screenY, 1.0f);
			far.Unproject(dev.Viewport, dev.Transform.Projection, dev.Transform.View, Matrix.Identity);
			Vector3 dir = far - near;
			dir.Normalize();

			// March in half-cell steps until the ray is below the ground over the map, then halve
			// the last step down to the surface.
			float step = spacing * 0.5f;
			float last = 0;
			for (float t = 0; t < maxDistance + step; t += step)
			{
				if (t > maxDistance)
					t = maxDistance;
				Vector3 p = near + dir * t;
				if (OnMap(p) && p.Y <= GroundAt(p))
				{
					float a = last, b = t;
					for (int i = 0; i < 24; i++)
					{
						float m = (a + b) * 0.5f;
						Vector3 q = near + dir * m;
						if (q.Y <= GroundAt(q))
							b = m;
						else
							a = m;
					}
					hit = near + dir * b;
					hit.Y = GroundAt(hit);
					return true;
				}
				last = t;
				if (t == maxDistance)
					break;
			}
			return false;
		}

		private bool OnMap(Vector3 p)
		{
			return p.X >= 0 && p.Z >= 0 && p.X <= (width - 1) * spacing && p.Z <= (height - 1) * spacing;
		}

		private float GroundAt(Vector3 p)
		{
			Vector3 pos;
			return heightMap.GetHeightAtPosition(p.X, p.Z, spacing, out pos);
		}

		/// <summary>
		/// The height of the terrain at a world position and the normal of the triangle there.
		/// </summary>
		public float GetTerrainHeight(float x, float z, out Vector3 normal)
		{
			Vector3 pos;
			float h = heightMap.GetHeightAtPosition(x, z, spacing, out pos);
			Vector3[] tri = heightMap.GetTriangleAtPosition(x, z, spacing);
			normal = Vector3.Cross(tri[2] - tri[0], tri[1] - tri[0]);
			normal.Normalize();
			return h;
		}

		/// <summary>
		/// The interpolated vertex normal at the position averaged with those r units away in X
		/// and Z, all clamped to the map.
		/// </summary>
		public Vector3 GetSmoothedNormal(float x, float z, float r)
		{
			float[] ox = new float[5] { 0, r, -r, 0, 0 };
			float[] oz = new float[5] { 0, 0, 0, r, -r };
			Vector3 sum = new Vector3(0, 0, 0);
			for (int i = 0; i < 5; i++)
			{
				float sx = Math.Min(Math.Max(x + ox[i], 0), (width - 1) * spacing);
				float sz = Math.Min(Math.Max(z + oz[i], 0), (height - 1) * spacing);
				sum += heightMap.GetSmoothedNormal(sx, sz, spacing);
			}
			sum.Normalize();
			return sum;
		}
		#endregion

		#region brushes
		public void RaiseTerrain(float screenX, float screenY, float radius, float amount)
		{
			Vector3 hit;
			if (!IntersectTerrain(screenX, screenY, atmos.ViewDistance, out hit))
				return;
			heightMap.Raise(hit.X / spacing, hit.Z / spacing, amount, radius / spacing);
			UpdateNormals(hit, radius);
		}

		public void CarveTerrain(float screenX, float screenY, float radius, float amount)
		{
			RaiseTerrain(screenX, screenY, radius, -amount);
		}

		/// <summary>
		/// Moves the heights within the radius towards the mean of their neighbours, by the amount
		/// (a fraction, at most 1) falling off towards the edge; with selectedOnly, only selected
		/// vertices move.
		/// </summary>
		public void SmoothTerrain(float screenX, float screenY, float radius, float amount, bool selectedOnly)
		{
			Brush(screenX, screenY, radius, amount, false, 0, selectedOnly);
		}

		/// <summary>
		/// Moves the heights within the radius towards the level, like SmoothTerrain.
		/// </summary>
		public void Flatten(float screenX, float screenY, float radius, float amount, float level)
		{
			Brush(screenX, screenY, radius, amount, true, level, false);
		}

		private void Brush(float screenX, float screenY, float radius, float amount, bool flatten, float level, bool selectedOnly)
		{
			Vector3 hit;
			if (!IntersectTerrain(screenX, screenY, atmos.ViewDistance, out hit))
				return;
			HeightMap source = new HeightMap(heightMap);
			float cx = hit.X / spacing, cy = hit.Z / spacing, r = radius / spacing;
			for (int y = Math.Max((int)Math.Ceiling(cy - r), 0); y <= Math.Min((int)Math.Floor(cy + r), height - 1); y++)
			{
				for (int x = Math.Max((int)Math.Ceiling(cx - r), 0); x <= Math.Min((int)Math.Floor(cx + r), width - 1); x++)
				{
					float dist = (x - cx) * (x - cx) + (y - cy) * (y - cy);
					if (dist >= r * r || (selectedOnly && !selected[x + y * width]))
						continue;
					float target = level;
					if (!flatten)
					{
						float sum = 0;
						int n = 0;
						for (int j = Math.Max(y - 1, 0); j <= Math.Min(y + 1, height - 1); j++)
						{
							for (int i = Math.Max(x - 1, 0); i <= Math.Min(x + 1, width - 1); i++)
							{
								sum += source.GetHeight(i, j);
								n++;
							}
						}
						target = sum / n;
					}
					float k = Math.Min(amount * (1 - dist / (r * r)), 1.0f);
					float h = source.GetHeight(x, y);
					heightMap.SetHeight(x, y, h + (target - h) * k);
				}
			}
			UpdateNormals(hit, radius);
		}

		private void UpdateNormals(Vector3 centre, float radius)
		{
			int x0 = (int)((centre.X - radius) / spacing) - 1, y0 = (int)((centre.Z - radius) / spacing) - 1;
			int x1 = (int)((centre.X + radius) / spacing) + 2, y1 = (int)((centre.Z + radius) / spacing) + 2;
			heightMap.CalculateNormals(x0, y0, x1, y1, spacing);
		}
		#endregion

		#region vertex selection
		/// <summary>
		/// Selects the grid points inside the frustum; the rest are unselected.
		/// </summary>
		public void SelectVertices(Frustrum f)
		{
			for (int i = 0; i < selected.Length; i++)
				selected[i] = false;
			AddSelectVertices(f);
		}

		public void AddSelectVertices(Frustrum f)
		{
			MarkVertices(f, true);
		}

		public void DeleteSelectVertices(Frustrum f)
		{
			MarkVertices(f, false);
		}

		private void MarkVertices(Frustrum f, bool select)
		{
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					if (f.PointInFrustrum(new Vector3(x * spacing, heightMap.GetHeight(x, y), y * spacing)))
						selected[x + y * width] = select;
				}
			}
			UpdatePointList();
		}

		public void RaiseSelection(float amount)
		{
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					if (selected[x + y * width])
						heightMap.SetHeight(x, y, heightMap.GetHeight(x, y) + amount);
				}
			}
			heightMap.CalculateNormals(0, 0, width - 1, height - 1, spacing);
		}

		private void UpdatePointList()
		{
			ArrayList points = new ArrayList();
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					if (!selected[x + y * width])
						continue;
					PointVertex p = new PointVertex();
					p.v = new Vector3(x * spacing, heightMap.GetHeight(x, y), y * spacing);
					p.color = Color.Red.ToArgb();
					points.Add(p);
				}
			}
			terrain.pointList = (PointVertex[])points.ToArray(typeof(PointVertex));
		}
		#endregion

		#region layers
		public void AddLayer(TerrainLayer layer)
		{
			layers.Add(layer);
		}

		public void RemoveLayer(string name)
		{
			TerrainLayer l = GetLayer(name);
			if (l != null)
				layers.Remove(l);
		}

		public TerrainLayer GetLayer(string name)
		{
			foreach (TerrainLayer l in layers)
			{
				if (l.Name == name)
					return l;
			}
			return null;
		}

		/// <summary>
		/// Moves the layer one place towards the start of the list, which is drawn first.
		/// </summary>
		public void MoveLayerUp(string name)
		{
			int i = layers.IndexOf(GetLayer(name));
			if (i > 0)
			{
				object l = layers[i];
				layers[i] = layers[i - 1];
				layers[i - 1] = l;
			}
		}

		public void MoveLayerDown(string name)
		{
			int i = layers.IndexOf(GetLayer(name));
			if (i >= 0 && i < layers.Count - 1)
			{
				object l = layers[i];
				layers[i] = layers[i + 1];
				layers[i + 1] = l;
			}
		}

		/// <summary>
		/// Fills the list box with the layer names in layer order.
		/// </summary>
		public void SyncLayerList(ListBox list)
		{
			list.Items.Clear();
			foreach (TerrainLayer l in layers)
				list.Items.Add(l.Name);
		}

		/// <summary>
		/// Paints the layer at layerIndex (none when negative) at the terrain under the screen
		/// point.
		/// </summary>
		public void Paint(float screenX, float screenY, int radius, int material, int layerIndex)
		{
			if (layerIndex < 0)
				return;
			((TerrainLayer)layers[layerIndex]).Paint(screenX, screenY, radius, material);
		}

		public void GenerateSurfaceMap()
		{
			foreach (TerrainLayer l in layers)
				l.GenerateDeviceTexture(progress);
			GameConsole.WriteLine("Generated the surface map");
		}

		/// <summary>
		/// Builds the light map, one texel a grid point: the terrain normal against the direction
		/// of the scene's light 0.
		/// </summary>
		public void GenerateShadowMap()
		{
			Vector3 light = screen.device.Lights[0].Direction;
			light.Normalize();
			shadowMap = new ScreenTexture(screen, width, height, Format.A8R8G8B8, false);
			uint[,] d = (uint[,])shadowMap.DXT.LockRectangle(typeof(uint), 0, LockFlags.None, new int[2] { height, width });
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					float b = -Vector3.Dot(heightMap.GetNormal(x, y), light);
					int c = (int)(Math.Min(Math.Max(b, 0), 1) * 255);
					d[y, x] = (uint)Color.FromArgb(255, c, c, c).ToArgb();
				}
			}
			shadowMap.DXT.UnlockRectangle(0);
			shadowMap.DXT.GenerateMipSubLevels();
			GameConsole.WriteLine("Generated the light map");
		}
		#endregion

		#region simulation and drawing
		/// <summary>
		/// Advances the world's physics by the last frame time (capped at 0.1 s).
		/// </summary>
		public void Update(HPTimer timer)
		{
			float t = (float)timer.SafeFrameTime;
			if (t > 0)
				solver.Step(t);
		}

		/// <summary>
		/// Rebuilds the terrain vertex buffer (and the index buffer when the size changed) from
		/// the heights and normals.
		/// </summary>
		public void RefreshDeviceBuffers()
		{
			if (terrain.IB == null)
			{
				int[] indices = new int[(width - 1) * (height - 1) * 6];
				int n = 0;
				for (int y = 0; y < height - 1; y++)
				{
					for (int x = 0; x < width - 1; x++)
					{
						int a = x + y * width;
						// Clockwise seen from above, split as HeightMap.GetTriangleAtPosition.
						indices[n++] = a; indices[n++] = a + width; indices[n++] = a + 1;
						indices[n++] = a + width + 1; indices[n++] = a + 1; indices[n++] = a + width;
					}
				}
				terrain.IB = new ScreenIndexBuffer(screen, indices.Length, true);
				terrain.IB.Fill(indices);
			}
			TerrainVertex[] v = new TerrainVertex[width * height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = x + y * width;
					Vector3 nrm = heightMap.GetNormal(x, y);
					v[i].X = x * spacing;
					v[i].Y = heightMap.GetHeight(x, y);
					v[i].Z = y * spacing;
					v[i].NX = nrm.X;
					v[i].NY = nrm.Y;
					v[i].NZ = nrm.Z;
					// Layer textures repeat every cell; alpha masks and the light map span the map.
					v[i].Tu = x;
					v[i].Tv = y;
					v[i].Tu2 = (float)x / width;
					v[i].Tv2 = (float)y / height;
					v[i].Tu3 = (x + 0.5f) / width;
					v[i].Tv3 = (y + 0.5f) / height;
				}
			}
			if (terrain.VB == null)
				terrain.VB = new ScreenVertexBuffer(typeof(TerrainVertex), v.Length, screen, Usage.None, TerrainVertex.Format, Pool.Managed);
			terrain.VB.Fill(v);
			UpdatePointList();
		}

		/// <summary>
		/// Draws the terrain mirrored in the water plane into the reflection texture the water is
		/// drawn with.
		/// </summary>
		public void DrawUnderwater(Camera3D cam)
		{
			if (reflection == null)
				reflection = new ScreenTexture(screen, 256, 256, Format.X8R8G8B8, true);
			Matrix mirror = Matrix.Identity;
			mirror.M22 = -1;
			mirror.M42 = 2 * waterHeight;
			screen.SaveRenderTarget();
			screen.LoadRenderTarget(reflection);
			screen.device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, atmos.FogColor, 1.0f, 0);
			screen.device.BeginScene();
			screen.LoadViewMatrix(Matrix.Multiply(mirror, cam.GetCameraMatrix()));
			// The mirror turns the winding round.
			screen.device.RenderState.CullMode = Cull.Clockwise;
			DrawTerrain();
			screen.device.RenderState.CullMode = Cull.CounterClockwise;
			screen.device.EndScene();
			screen.RestoreRenderTarget();
		}

		/// <summary>
		/// Draws the sky, the terrain in DrawMode with its layers and light map, the water, the
		/// selected vertices and the visible entities, seen from the camera.
		/// </summary>
		public void DrawAll(Camera3D cam)
		{
			screen.LoadViewMatrix(cam.GetCameraMatrix());
			screen.UpdateFrustrum(cam.Position);
			atmos.DrawSky(cam);
			DrawTerrain();
			DrawWater();
			if (terrain.pointList.Length > 0)
			{
				screen.Push();
				screen.LoadIdentity();
				screen.SetTexture(0, null);
				screen.device.RenderState.Lighting = false;
				screen.device.VertexFormat = PointVertex.Format;
				screen.device.DrawUserPrimitives(PrimitiveType.PointList, terrain.pointList.Length, terrain.pointList);
				screen.device.RenderState.Lighting = true;
				screen.Pop();
			}
			scene.Draw(cam);
		}

		private void DrawTerrain()
		{
			Device dev = screen.device;
			int vertices = width * height;
			int triangles = (width - 1) * (height - 1) * 2;
			screen.Push();
			screen.LoadIdentity();
			dev.RenderState.FillMode = drawMode;
			dev.VertexFormat = TerrainVertex.Format;
			dev.SetStreamSource(0, terrain.VB.VB, 0);
			dev.Indices = terrain.IB.IB;
			if (layers.Count == 0)
			{
				screen.SetTexture(0, null);
				screen.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices, 0, triangles);
			}
			// Each layer's texture (coordinates 0) shows where its alpha mask (coordinates 1) lets
			// it; the first layer is opaque, the rest blend over it.
			for (int i = 0; i < layers.Count; i++)
			{
				TerrainLayer l = (TerrainLayer)layers[i];
				screen.SetTexture(0, l.LayerTexture);
				screen.SetTexture(1, l.AlphaMask);
				dev.TextureState[0].TextureCoordinateIndex = 0;
				dev.TextureState[0].ColorOperation = TextureOperation.Modulate;
				dev.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
				dev.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
				dev.TextureState[1].TextureCoordinateIndex = 1;
				dev.TextureState[1].ColorOperation = TextureOperation.SelectArg1;
				dev.TextureState[1].ColorArgument1 = TextureArgument.Current;
				dev.TextureState[1].AlphaOperation = TextureOperation.SelectArg1;
				dev.TextureState[1].AlphaArgument1 = TextureArgument.TextureColor;
				dev.RenderState.AlphaBlendEnable = i > 0;
				dev.RenderState.SourceBlend = Blend.SourceAlpha;
				dev.RenderState.DestinationBlend = Blend.InvSourceAlpha;
				screen.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices, 0, triangles);
			}
			screen.SetTexture(1, null);
			dev.TextureState[1].ColorOperation = TextureOperation.Disable;
			dev.TextureState[1].AlphaOperation = TextureOperation.Disable;
			dev.TextureState[1].TextureCoordinateIndex = 1;
			// The light map (coordinates 2) multiplies what is drawn.
			if (shadowMap != null)
			{
				screen.SetTexture(0, shadowMap);
				dev.TextureState[0].TextureCoordinateIndex = 2;
				dev.TextureState[0].ColorOperation = TextureOperation.SelectArg1;
				dev.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
				dev.RenderState.AlphaBlendEnable = true;
				dev.RenderState.SourceBlend = Blend.Zero;
				dev.RenderState.DestinationBlend = Blend.SourceColor;
				screen.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices, 0, triangles);
			}
			dev.TextureState[0].TextureCoordinateIndex = 0;
			dev.RenderState.AlphaBlendEnable = false;
			dev.RenderState.FillMode = FillMode.Solid;
			screen.SetTexture(0, null);
			screen.Pop();
		}

		private void DrawWater()
		{
			float sx = (width - 1) * spacing, sz = (height - 1) * spacing;
			WaterVertex[] w = new WaterVertex[4];
			w[0].v = new Vector3(0, waterHeight, sz);
			w[1].v = new Vector3(sx, waterHeight, sz);
			w[2].v = new Vector3(0, waterHeight, 0);
			w[3].v = new Vector3(sx, waterHeight, 0);
			for (int i = 0; i < 4; i++)
			{
				w[i].color = Color.FromArgb(128, 64, 96, 160).ToArgb();
				w[i].tu = i % 2;
				w[i].tv = i / 2;
			}
			Device dev = screen.device;
			screen.Push();
			screen.LoadIdentity();
			screen.SetTexture(0, reflection);
			screen.SetDefaultTextureState();
			dev.RenderState.AlphaBlendEnable = true;
			dev.RenderState.SourceBlend = Blend.SourceAlpha;
			dev.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			dev.VertexFormat = WaterVertex.Format;
			dev.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, w);
			dev.RenderState.AlphaBlendEnable = false;
			screen.SetTexture(0, null);
			screen.Pop();
		}
		#endregion
	}
}
