/*
 * Loads a binary S4D model file and draws it with Direct3D, skinning each vertex to a single bone.
 * The S4DMesh constructor reads the stream strictly in sequence: header, then every mesh block,
 * then materials with their texture names, then bones. Each block becomes an S4DMeshGroup that
 * builds its own vertex and index buffers, bounding sphere and bind-pose collision triangles.
 * Drawing starts at the root bone, which refreshes every bone's cached matrix for animFrame;
 * UpdateAnimation reads those matrices, so it gives current results only after that refresh.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

namespace ScreenLib
{
	/// <summary>
	/// Mesh vertex structure for the S4D Meshes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct S4DMeshVertex
	{
		public Vector3 v;
		public Vector3 normal;
		public float tu, tv;
		/// <summary>
		/// Sequential layout and the field order (position, normal, one texture coordinate pair)
		/// must match this format so the vertex buffers read each vertex correctly.
		/// </summary>
		public static readonly VertexFormats Format = (VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1);
		public S4DMeshVertex(Vector3 _v, Vector3 _n, float _tu, float _tv) {
			v = _v;
			normal = _n;
			tu = _tu;
			tv = _tv;
		}
		/// <summary>
		/// Keeps position, normal and texture coordinates; the bone index is dropped.
		/// </summary>
		public S4DMeshVertex(SkinnedVertex sv) {
			v = sv.v;
			normal = sv.n;
			tu = sv.tu;
			tv = sv.tv;
		}
	};

	/// <summary>
	///  Material class
	/// </summary>
	public class S4DMaterial
	{
		public Microsoft.DirectX.Direct3D.Material material;
		public ScreenTexture texture = null;

		public S4DMaterial(ScreenManager s, string meshpath, string texturename, string alphatexture, S4DFileTypes.cf_material m)
		{
			// The texture is looked up beside the mesh file, e.g. "models\\ship.s4d" with
			// "hull.bmp" gives "models\\hull.bmp"; with no backslash the index is -1, the path is
			// empty and the name is used as given.
			int index = meshpath.LastIndexOf("\\");
			string path = meshpath.Substring(0, index+1);
			string texname = path + texturename;

			try {
				texture = s.TM.ReserveSpace(texname);
			}
			catch {
				texture = null;
			}

			material.Ambient = m.ambient_rgba.GetColor();
			material.Diffuse = m.diffuse_rgba.GetColor();
			material.Emissive = m.emissive_rgba.GetColor();
			material.Specular = m.specular_rgba.GetColor();

		}

		public void SetRenderStates(ScreenManager screen)
		{
			screen.device.Material = material;
			// Stage 0 is cleared when there is no texture so the previous material's texture is
			// not drawn on this one.
			if (texture != null)
				screen.device.SetTexture(0, texture.DXT);
			else
				screen.device.SetTexture(0, null);
		}
	}

	/// <summary>
	/// S4DMesh class.  Allows for loading and drawing of S4D meshes.
	/// </summary>
	public class S4DMesh  
	{
		public S4DMeshGroup[] meshGroup;
		public S4DMaterial[] materialList;
		public string fileName;
		public Mesh sphereMesh;

		public Bone RootBone;
		public ArrayList BoneList = new ArrayList();
		public int animFrame = 0;


		public S4DMesh(ScreenManager screen, string filename)
		{
			// The stream is closed in the finally block even when the ID check or a read throws.
			FileStream stream = File.OpenRead(filename);
			try {
				S4DFileTypes.cf_header_t header = (S4DFileTypes.cf_header_t)FileLib.FileSerializer.ReadStruct(stream, typeof(S4DFileTypes.cf_header_t));
			
				//check ID string here
				if (header.ID != 0x31443453)
					throw new FileLoadException("Bad file type ID", filename);

				meshGroup = new S4DMeshGroup[header.MeshCount];
				materialList = new S4DMaterial[header.MaterialCount];

				//read in meshes
				for (int i=0; i < header.MeshCount; i++) {
					S4DFileTypes.cf_mesh meshHeader = (S4DFileTypes.cf_mesh)FileLib.FileSerializer.ReadStruct(stream, typeof(S4DFileTypes.cf_mesh));
					// The counts in each mesh header decide how many records are read, so a wrong
					// count misaligns every later block.
					object[] vertexIn = FileLib.FileSerializer.ReadStruct(stream, typeof(S4DFileTypes.cf_vertex), meshHeader.nVertices);
					object[] normalIn = FileLib.FileSerializer.ReadStruct(stream, typeof(S4DFileTypes.cf_normal), meshHeader.nNormals);
					object[] triangles = FileLib.FileSerializer.ReadStruct(stream, typeof(S4DFileTypes.cf_triangle), meshHeader.nTriangles);

					meshGroup[i] = new S4DMeshGroup(screen, vertexIn, normalIn, triangles);
					meshGroup[i].materialIndex = meshHeader.material;
				}

				//read in material information
				for (int i=0; i < header.MaterialCount; i++) {
					S4DFileTypes.cf_material mat = (S4DFileTypes.cf_material)FileLib.FileSerializer.ReadStruct(stream, typeof(S4DFileTypes.cf_material));
					
					// Both texture names are fixed 256-byte fields; the whole field is consumed,
					// and characters stop at the first zero byte, each byte widened to a char.
					byte[] strByte = new byte[256];
				
					//read in texname
					stream.Read(strByte, 0, 256);
					string texname = "";
					for (int j=0; j < 256; j++) {
						if (strByte[j] == 0) break;
						texname += (char)(strByte[j]);
					}

					//Read in alpha texture
					stream.Read(strByte, 0, 256);
					string alphatexname = "";
					for (int j=0; j<256; j++) {
						if (strByte[j] == 0) break;
						alphatexname += (char)(strByte[j]);
					}
					materialList[i] = new S4DMaterial(screen, filename, texname, alphatexname, mat);
				}

				//Read in bones
				for (int i=0; i<header.BoneCount; i++)
					BoneList.Add(new Bone(stream));

				// A bone with an empty parent name becomes the root; if several qualify, the last
				// one in file order wins. Every bone gets the full list to link its hierarchy.
				foreach(Bone b in BoneList) {
					if (b.ParentName == "")
						RootBone = b;
					b.SetupHiearchyData(BoneList);
				}
			
			} finally {
				stream.Close();
			}
			// Radius-5 sphere handed to the bone drawing in Draw.
			sphereMesh = Mesh.Sphere(screen.device, 5, 12, 12);
		}

		/// <summary>
		/// Check to see if the mesh is visible.  This only checks the top level bounding sphere of the mesh.
		/// </summary>
		/// <param name="transform"></param>
		/// <param name="f"></param>
		/// <returns></returns>
		public bool Visible(Matrix transform, MathLib.Frustrum f)
		{
			// True as soon as any group's sphere passes; false for a mesh with no groups.
			foreach (S4DMeshGroup mg in meshGroup)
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
			foreach (S4DMeshGroup mg in meshGroup)
				if (mg.AccurateVisibleCheck(transform, f))
					return true;
			return false;
		}

		public void Draw(ScreenManager screen)
		{
			Draw(screen, false);
		}

		public void Draw(ScreenManager screen, bool showBoundingSphere)
		{
			// Identity is passed as the parent matrix so the root starts from model space and the
			// bone caches reflect animFrame before drawing.
			RootBone.UpdateMatrixCache(Matrix.Identity, animFrame);
			RootBone.Draw(screen, sphereMesh);
		}
	}

	public class S4DMeshGroup
	{
		public ScreenVertexBuffer VB;
		public ScreenVertexBuffer DynamicVB;
		public ScreenIndexBuffer IB;
		public int materialIndex;
		public string Name;

		public SkinnedVertex[] baseVertices;
		public S4DMeshVertex[] workBuffer;

		public S4DTriangle[] collisionTriangles;
		private Mesh boundMesh;
		public Vector3 center;
		public float radius;

		/// <summary>
		/// Like S3DMeshGroup's: baseVertices keep the bind pose with each vertex's bone, VB holds
		/// that pose and DynamicVB, of the same size, takes the animated copy in workBuffer.
		/// </summary>
		public S4DMeshGroup(ScreenManager screen, object[] vertices, object[] normals, object[] triangles)
		{
			baseVertices = new SkinnedVertex[vertices.Length];
			workBuffer = new S4DMeshVertex[vertices.Length];
			MathLib.BoundingBox box = new MathLib.BoundingBox();
			for (int i=0; i < baseVertices.Length; i++) {
				S4DFileTypes.cf_vertex cv = (S4DFileTypes.cf_vertex)vertices[i];
				baseVertices[i].v = new Vector3(cv.x, cv.y, cv.z);
				baseVertices[i].tu = cv.u;
				baseVertices[i].tv = cv.v;
				baseVertices[i].boneIndex = cv.bone;
				// Vertices past the end of the normal list keep a zero normal.
				if (i < normals.Length) {
					S4DFileTypes.cf_normal cn = (S4DFileTypes.cf_normal)normals[i];
					baseVertices[i].n = new Vector3(cn.x, cn.y, cn.z);
				}
				// The box is seeded from the first vertex so it does not also include the origin.
				if (i == 0) {
					box.min = baseVertices[i].v;
					box.max = baseVertices[i].v;
				}
				box.Extend(baseVertices[i].v);
				workBuffer[i] = baseVertices[i];
			}

			// Radius is the farthest vertex from the box center, e.g. (0,0,0), (2,0,0), (0,4,0)
			// give center (1,2,0) and radius sqrt(5), about 2.24.
			center = box.GetCenter();
			radius = 0;
			for (int i=0; i < baseVertices.Length; i++) {
				float r = (baseVertices[i].v - center).Length();
				if (r > radius)
					radius = r;
			}

			int[] indices = new int[triangles.Length * 3];
			collisionTriangles = new S4DTriangle[triangles.Length];
			for (int i=0; i < triangles.Length; i++) {
				S4DFileTypes.cf_triangle t = (S4DFileTypes.cf_triangle)triangles[i];
				indices[i*3] = t.v0;
				indices[i*3+1] = t.v1;
				indices[i*3+2] = t.v2;
				// Collision triangles hold bind-pose positions and are not moved by
				// UpdateAnimation.
				collisionTriangles[i] = new S4DTriangle(baseVertices[t.v0].v, baseVertices[t.v1].v, baseVertices[t.v2].v);
			}

			// The static buffer lives in the managed pool; the dynamic, write-only one in the
			// default pool is rewritten on each animation update.
			VB = new ScreenVertexBuffer(typeof(S4DMeshVertex), workBuffer.Length, screen, Usage.None, S4DMeshVertex.Format, Pool.Managed);
			VB.Fill(workBuffer);
			DynamicVB = new ScreenVertexBuffer(typeof(S4DMeshVertex), workBuffer.Length, screen, Usage.Dynamic | Usage.WriteOnly, S4DMeshVertex.Format, Pool.Default);
			DynamicVB.Fill(workBuffer);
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
			// Only the center is transformed; the radius is used as is.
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
			
			// The cheap sphere test gates the triangle loop, which stops at the first triangle
			// inside the frustum.
			if (f.SphereInFrustrum(x, radius)) {
				//perform low bandwidth check on model
				foreach (S4DTriangle t in collisionTriangles) {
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

		public void UpdateAnimation(S4DMesh mesh)
		{
			for (int i = 0; i < baseVertices.Length; ++i) {
				// Each frame starts again from the bind pose, so bone transforms do not build up
				// across calls.
				workBuffer[i] = baseVertices[i];
			
				// boneIndex is a position in BoneList, that is, the order bones were read from the
				// file.
				Bone b = (Bone)mesh.BoneList[baseVertices[i].boneIndex];
				workBuffer[i].v.TransformCoordinate(b.cachedMatrix);
				// TransformNormal leaves out translation, so normals are only rotated and scaled.
				workBuffer[i].normal.TransformNormal(b.cachedMatrix);
			}

			// The whole dynamic buffer is locked and overwritten with every vertex.
			System.Array o = DynamicVB.VB.Lock(0, LockFlags.None);
			workBuffer.CopyTo(o, 0);
			DynamicVB.VB.Unlock();
		}

		public void DrawSkinned(ScreenManager screen)
		{
			// Draws the dynamic buffer, so it shows the result of the latest UpdateAnimation.
			screen.device.SetStreamSource(0, DynamicVB.VB, 0);	
			screen.device.Indices = IB.IB;
			screen.device.VertexFormat = S4DMeshVertex.Format;
			// Primitive count is the index count over three, e.g. 36 indices draw 12 triangles.
			screen.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, VB.Size, 0, IB.Size / 3);
		}

		public void Draw(ScreenManager screen)
		{
			screen.device.SetStreamSource(0, VB.VB, 0);	
			screen.device.Indices = IB.IB;
			screen.device.VertexFormat = S4DMeshVertex.Format;
			screen.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, VB.Size, 0, IB.Size / 3);
		}

		public void DrawBoundingSphere(ScreenManager screen)
		{
			screen.Push();
			// The sphere was built at the origin, so it is moved to the group's center inside a
			// pushed matrix.
			screen.MultiplyMatrix(Matrix.Translation(center));
			
			screen.device.SetTexture(0, null);
			screen.device.RenderState.FillMode = FillMode.WireFrame;
			boundMesh.DrawSubset(0);
			// Fill mode goes back to solid, but texture stage 0 stays cleared.
			screen.device.RenderState.FillMode = FillMode.Solid;
			screen.Pop();
		}
		
	}

	public struct S4DTriangle
	{
		public Vector3 v0;
		public Vector3 v1;
		public Vector3 v2;

		public S4DTriangle(Vector3 x0, Vector3 x1, Vector3 x2)
		{
			v0 = x0;
			v1 = x1;
			v2 = x2;
		}
	}
}
