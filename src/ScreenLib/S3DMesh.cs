using System.IO;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ScreenLib
{
	//Mesh objects, clean objects.
	public class S3DMesh
	{
		public ArrayList meshGroup;
		public S3DMaterial[] materialList;
		public string fileName;
		public ScreenManager screen;

		protected Vector3 center;
		protected float radius;
		public Vector3 Center {
			get { return center; }
		}
		
		public float BoundingRadius {
			get { return radius; }
		}

		protected MathLib.BoundingBox box = new MathLib.BoundingBox();
		public MathLib.BoundingBox Box {
			get { return box; }
		}

		/// <summary>
		/// Parses the file in one forward pass, so the order is fixed: header, then each mesh
		/// record, then each material record. Bounds, center and radius are built as the meshes are
		/// read.
		/// </summary>
		public S3DMesh(ScreenManager screenRef, string filename)
		{
			screen = screenRef;

			// The stream is closed whether the parse succeeds or throws.
			FileStream stream = File.OpenRead(filename);
			try {
				S3DFileTypes.cf_header_t header = (S3DFileTypes.cf_header_t)FileLib.FileSerializer.ReadStruct(stream, typeof(S3DFileTypes.cf_header_t));
			
				//check ID string here
				if (header.ID != 0x31443353)
					throw new FileLoadException("Bad file type ID", filename);

				meshGroup = new ArrayList();
				// Sized from the header count, so a mesh's materialIndex must lie in
				// 0..MaterialCount-1 or be -1.
				materialList = new S3DMaterial[header.MaterialCount];

				//read in meshes
				for (int i=0; i < header.MeshCount; i++) {
					S3DFileTypes.cf_mesh meshHeader = (S3DFileTypes.cf_mesh)FileLib.FileSerializer.ReadStruct(stream, typeof(S3DFileTypes.cf_mesh));
					// Each mesh record is a header followed by vertex, normal and triangle arrays
					// whose counts it gives. All three must be read, even for a mesh that gets
					// skipped, so the stream stays aligned with the next record.
					object[] vertexIn = FileLib.FileSerializer.ReadStruct(stream, typeof(S3DFileTypes.cf_vertex), meshHeader.nVertices);
					object[] normalIn = FileLib.FileSerializer.ReadStruct(stream, typeof(S3DFileTypes.cf_normal), meshHeader.nNormals);
					object[] triangles = FileLib.FileSerializer.ReadStruct(stream, typeof(S3DFileTypes.cf_triangle), meshHeader.nTriangles);

					// A mesh with no vertices is dropped. It then adds nothing to the box or the
					// center sum, and the center is divided by the count of meshes kept.
					if (vertexIn.Length > 0) {
						S3DMeshGroup newmesh = new S3DMeshGroup(screen, vertexIn, normalIn, triangles);
						newmesh.materialIndex = meshHeader.material;

						//Calculate box
						box.AddBox(newmesh.box);

						//Calculate center
						center += newmesh.center;

						// Indexes in meshGroup can be fewer than the file's mesh count because empty
						// meshes are skipped, so they do not line up with file order.
						meshGroup.Add(newmesh);
					}
				}

				//divide out center, smooth out radius calculations
				if (meshGroup.Count > 0)
					center *= 1.0f / meshGroup.Count;

				//read in material information
				for (int i=0; i < header.MaterialCount; i++) {
					S3DFileTypes.cf_material mat = (S3DFileTypes.cf_material)FileLib.FileSerializer.ReadStruct(stream, typeof(S3DFileTypes.cf_material));
					
					// Each material has two fixed 256-byte name fields. Each name ends at the first
					// zero byte, and each byte maps straight to one char.
					byte[] strByte = new byte[256];
				
					//read in texname
					stream.Read(strByte, 0, 256);
					string texname = "";
					for (int j=0; j < 256; j++) {
						if (strByte[j] == 0) break;
						texname += (char)(strByte[j]);
					}

					stream.Read(strByte, 0, 256);
					string alphatexname = "";
					for (int j=0; j<256; j++) {
						if (strByte[j] == 0) break;
						alphatexname += (char)(strByte[j]);
					}
					materialList[i] = new S3DMaterial(screen, filename, texname, alphatexname, mat);
				}
			} finally {
				stream.Close();
			}

			// Radius is the largest distance from the overall center to a group's center, plus
			// that group's own radius. So the sphere encloses every group sphere. Example: a group
			// center 3 units away with radius 2 gives 5.
			Vector3 pt = new Vector3();
			radius = 0;
			for (int i=0; i < meshGroup.Count; i++) {
				pt = ((S3DMeshGroup)meshGroup[i]).center - center;
				float r = pt.Length() + ((S3DMeshGroup)meshGroup[i]).radius;
				if (r > radius)
					radius = r;
			}
		}

		/// <summary>
		/// Check to see if the mesh is visible.  This only checks the top level bounding sphere of the mesh.
		/// </summary>
		/// <param name="transform"></param>
		/// <param name="f"></param>
		/// <returns></returns>
		public bool Visible(Matrix transform, MathLib.Frustrum f)
		{
			foreach (S3DMeshGroup mg in meshGroup)
				if (mg.Visible(transform, f))
					return true;
			return false;
		}

		/// <summary>
		/// Check to see if the mesh is visible.  This check goes down to the triangle level to check for actual visibility.
		/// </summary>
		/// <param name="transform"></param>
		/// <param name="f"></param>
		/// <returns></returns>
		public bool AccurateVisibleCheck(Matrix transform, MathLib.Frustrum f)
		{
			foreach (S3DMeshGroup mg in meshGroup)
				if (mg.AccurateVisibleCheck(transform, f))
					return true;
			return false;
		}

		/// <summary>
		/// Perform a photon collision on the mesh.  It passes the direction and origin from the parent transformation and returns
		/// if it intersected the mesh.
		/// </summary>
		/// <param name="m"></param>
		/// <param name="origin"></param>
		/// <param name="direction"></param>
		/// <returns></returns>
		public bool PhotonCollision(Matrix m, Vector3 origin, Vector3 direction)
		{
			// Instead of moving every triangle, the ray is moved into model space. The end point
			// origin+direction is transformed along with the origin, so the direction picks up
			// scale and rotation correctly. A bare direction vector would also be shifted by the
			// translation.
			m.Invert();
			Vector3 b = origin + direction;
			origin.TransformCoordinate(m);
			b.TransformCoordinate(m);

			foreach(S3DMeshGroup mg in meshGroup)
				if (mg.PhotonCollision(origin, b-origin))
					return true;
			return false;
		}

		public ArrayList GetRawVertices()
		{
			ArrayList output = new ArrayList();
			foreach (S3DMeshGroup mg in meshGroup)
				output.AddRange(mg.GetRawVertexData());
			return output;
		}

		/// <summary>
		/// Each group's indices start at 0, so they are offset by the vertex count of all earlier
		/// groups. This matches the order that GetRawVertices concatenates in. Example: groups of
		/// 10 and 8 vertices put the second group's index 0 at 10. Results are cast to short, so
		/// totals above 32767 wrap.
		/// </summary>
		public ArrayList GetRawIndices()
		{
			ArrayList output = new ArrayList();
			int offset = 0;

			foreach (S3DMeshGroup mg in meshGroup) {
				short[] si = mg.GetRawIndexData();
				for (int i=0; i< si.Length; i++)
					output.Add((short)(si[i] + offset));
				offset += mg.VB.Size;
			}
			return output;
		}
		
		public void Draw() {
			Draw(false, true);
		}

		public void Draw(bool showBoundingSphere) {
			Draw(showBoundingSphere, true);
		}

		/// <summary>
		/// With allowStateChanges false, sampler, texture-stage and render states are left as the
		/// caller set them, and materials only bind their texture.
		/// </summary>
		public void Draw(bool showBoundingSphere, bool allowStateChanges) {
			if (allowStateChanges) {
				screen.device.SamplerState[0].MagFilter = TextureFilter.Linear;
				screen.device.SamplerState[0].MinFilter = TextureFilter.Linear;
				screen.device.SamplerState[0].MipFilter = TextureFilter.Linear;
				screen.device.TextureState[0].ColorOperation = TextureOperation.Modulate;
				screen.device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
				screen.device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
				screen.device.TextureState[0].AlphaOperation = TextureOperation.Modulate;
				screen.device.TextureState[0].AlphaArgument1 = TextureArgument.TextureColor;
				screen.device.TextureState[0].AlphaArgument2 = TextureArgument.Diffuse;
				screen.device.TextureState[1].ColorOperation = TextureOperation.Disable;
				screen.device.TextureState[1].AlphaOperation = TextureOperation.Disable;
				// Alpha test with reference 64 discards mostly transparent texels without
				// blending, so draw order does not matter.
				screen.device.RenderState.CullMode = Cull.CounterClockwise;
				screen.device.RenderState.AlphaBlendEnable = false;
				screen.device.RenderState.AlphaTestEnable = true;
				screen.device.RenderState.ReferenceAlpha = 64;
			}

			//draw segmented meshes
			for (int i=0; i < meshGroup.Count; i++) {
				// A model with no materials draws with whatever material and texture are already
				// bound.
				if (materialList.Length > 0) {
					int g = ((S3DMeshGroup)meshGroup[i]).materialIndex;

					//A -1 value indicates no material
					if (g != -1) {
						if (allowStateChanges)
							materialList[g].SetRenderStates(screen);
						else
							materialList[g].SetTexture(screen);
					}
				}

				// Only the device material turns blue here; the sphere geometry itself is not
				// drawn by this loop.
				if (showBoundingSphere) {
					Material m = new Material();
					m.Ambient = System.Drawing.Color.FromArgb(0, 0, 255);
					m.Diffuse = System.Drawing.Color.Blue;
					screen.device.Material = m;
				}

				((S3DMeshGroup)meshGroup[i]).Draw(screen);
			}
		}
	}

	public class S3DMeshGroup
	{
		public ScreenVertexBuffer VB;
		public ScreenIndexBuffer IB;
		public int materialIndex;
		public S3DTriangle[] collisionTriangles;

		private Mesh boundMesh;
		public Vector3 center;
		public float radius;
		public MathLib.BoundingBox box;

		/// <summary>
		/// Builds the buffers from the file records: normal i goes with vertex i, triangles index
		/// the group's own vertices. center is the middle of the box, radius the farthest vertex
		/// from it.
		/// </summary>
		public S3DMeshGroup(ScreenManager screen, object[] vertices, object[] normals, object[] triangles)
		{
			S3DMeshVertex[] v = new S3DMeshVertex[vertices.Length];
			box = new MathLib.BoundingBox();
			for (int i=0; i < v.Length; i++) {
				S3DFileTypes.cf_vertex cv = (S3DFileTypes.cf_vertex)vertices[i];
				v[i].v = new Vector3(cv.x, cv.y, cv.z);
				v[i].tu = cv.u;
				v[i].tv = cv.v;
				if (i < normals.Length) {
					S3DFileTypes.cf_normal cn = (S3DFileTypes.cf_normal)normals[i];
					v[i].normal = new Vector3(cn.x, cn.y, cn.z);
				}
				if (i == 0) {
					box.min = v[i].v;
					box.max = v[i].v;
				}
				box.Extend(v[i].v);
			}

			center = box.GetCenter();
			radius = 0;
			for (int i=0; i < v.Length; i++) {
				float r = (v[i].v - center).Length();
				if (r > radius)
					radius = r;
			}

			int[] indices = new int[triangles.Length * 3];
			collisionTriangles = new S3DTriangle[triangles.Length];
			for (int i=0; i < triangles.Length; i++) {
				S3DFileTypes.cf_triangle t = (S3DFileTypes.cf_triangle)triangles[i];
				indices[i*3] = t.v0;
				indices[i*3+1] = t.v1;
				indices[i*3+2] = t.v2;
				collisionTriangles[i] = new S3DTriangle(v[t.v0].v, v[t.v1].v, v[t.v2].v);
			}

			VB = new ScreenVertexBuffer(typeof(S3DMeshVertex), v.Length, screen, Usage.None, S3DMeshVertex.Format, Pool.Managed);
			VB.Fill(v);
			IB = new ScreenIndexBuffer(screen, indices.Length, true);
			IB.Fill(indices);

			boundMesh = Mesh.Sphere(screen.device, radius, 12, 12);
		}

		/// <summary>
		/// Test to see if the mesh is visible.  This only checks top level
		/// </summary>
		/// <param name="transform"></param>
		/// <param name="f"></param>
		/// <returns></returns>
		public bool Visible(Matrix transform, MathLib.Frustrum f)
		{
			Vector3 x = center;
			x.TransformCoordinate(transform);

			if (f.SphereInFrustrum(x, radius))
				return true;
			return false;
		}

		/// <summary>
		/// Check to see if the mesh is visible.  This goes down to the triangle level to check if it is visible.
		/// </summary>
		/// <param name="transform"></param>
		/// <param name="f"></param>
		/// <returns></returns>
		public bool AccurateVisibleCheck(Matrix transform, MathLib.Frustrum f)
		{
			Vector3 x = center;
			x.TransformCoordinate(transform);
			
			// The sphere test runs first, so the costlier per-triangle test only happens for
			// groups that might be in view.
			if (f.SphereInFrustrum(x, radius)) {
				//perform low bandwidth check on model
				foreach (S3DTriangle t in collisionTriangles) {
					Vector3[] tri = new Vector3[3] {t.v0, t.v1, t.v2};
					tri[0].TransformCoordinate(transform);
					tri[1].TransformCoordinate(transform);
					tri[2].TransformCoordinate(transform);

					if (f.TriangleInFrustrum(tri))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Test to see if the mesh group will collide with a photon(vector just represented as origin and possible endpoint).
		/// </summary>
		/// <param name="origin"></param>
		/// <param name="direction"></param>
		/// <returns></returns>
		public bool PhotonCollision(Vector3 origin, Vector3 direction)
		{
			Microsoft.DirectX.Direct3D.IntersectInformation info = new IntersectInformation();

			foreach (S3DTriangle t in collisionTriangles) {
				if (Geometry.IntersectTri(t.v0, t.v1, t.v2, origin, direction, out info))
					return true;
			}

			return false;
		}

		public Vector3[] GetRawVertexData()
		{
			// Locking the buffer gives its contents as an array, and it must be unlocked before
			// the buffer is used again.
			S3DMeshVertex[] v = (S3DMeshVertex[])VB.VB.Lock(0, LockFlags.None);
			Vector3[] output = new Vector3[v.Length];
			for (int i=0; i<v.Length; i++)
				output[i] = v[i].v;
			VB.VB.Unlock();
			return output;
		}

		public short[] GetRawIndexData()
		{
			// The index buffer holds ints, which are narrowed to short; values above 32767 wrap.
			int[] si = (int[])IB.IB.Lock(0, LockFlags.None);
			short[] output = new short[si.Length];
			for (int i=0; i < si.Length; i++)
				output[i] = (short)si[i];
			IB.IB.Unlock();
			return output;
		}

		/// <summary>
		/// Draw the mesh.  The value screenRef is used to determine the drawing method.
		/// </summary>
		/// <param name="screenRef">Reference to the render device.</param>
		public void Draw(ScreenManager screen)
		{
			// A group built without a vertex buffer is skipped silently.
			if (VB == null) return;

			screen.device.SetStreamSource(0, VB.VB, 0);
			screen.device.Indices = IB.IB;
			screen.device.VertexFormat = S3DMeshVertex.Format;
			// Primitive count is indices divided by 3, since a triangle list uses three indices
			// per triangle.
			screen.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, VB.Size, 0, IB.Size / 3);
		}

		public void DrawBoundingSphere(ScreenManager screen)
		{
			screen.Push();
			screen.MultiplyMatrix(Matrix.Translation(center));
			
			screen.device.SetTexture(0, null);
			screen.device.RenderState.FillMode = FillMode.WireFrame;
			boundMesh.DrawSubset(0);
			screen.device.RenderState.FillMode = FillMode.Solid;
			screen.Pop();

		}
		
	}
}
