/*
 * Writes small mesh files to temp files for the tests, using FileSerializer.WriteObject to lay
 * records down in the order a loader reads them: header, then the records for each mesh, then
 * materials or bones. S3D writes each Part's vertices, upward normals and triangles, then the
 * material records. S4D writes one skinned Part, then bones with their names and key frames. Name
 * packs strings into fixed 256-byte fields. Screen makes the ScreenManager the tests load these
 * files into.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using FileLib;
using ScreenLib;

// Writes small .s3d/.s4d files in the record layout of S3DFileTypes/S4DFileTypes.
static class MeshFiles
{
	/// <summary>
	/// One mesh group. The vertex count is xyz.Length / 3, with any extra floats dropped; tris must
	/// hold a multiple of three indices into this part's own vertices.
	/// </summary>
	public class Part
	{
		public float[] xyz;      // x,y,z per vertex
		public int[] tris;       // three vertex indices per triangle
		/// <summary>
		/// Written as the group's material index; S4D always writes -1 and ignores this field.
		/// </summary>
		public int material = -1;
		/// <summary>
		/// Needs one entry per vertex. Only S4D reads it.
		/// </summary>
		public int[] bones;      // .s4d: bone index of each vertex
	}

	/// <summary>
	/// parent holds another bone's name. Every key needs at least four values.
	/// </summary>
	public class BoneRec
	{
		public string name, parent;
		public float x, y, z, yaw;
		public float[][] keys;   // x,y,z,yaw per key frame
	}

	/// <summary>
	/// Each call builds a new manager over a bare 320x240 control, so tests share no device state.
	/// </summary>
	public static ScreenManager Screen()
	{
		Control view = new Control();
		view.ClientSize = new System.Drawing.Size(320, 240);
		return new ScreenManager(view);
	}

	/// <summary>
	/// Returns the temp file's path; nothing deletes it. The id goes into the header unchanged, so
	/// a test can pass an id the loader rejects.
	/// </summary>
	public static string S3D(int id, int materials, params Part[] parts)
	{
		string file = Path.GetTempFileName();
		using (FileStream f = new FileStream(file, FileMode.Create))
		{
			// The counts here must match the records that follow, or the reader falls out of step.
			FileSerializer.WriteObject(f, new S3DFileTypes.cf_header_t { ID = id, MeshCount = parts.Length, MaterialCount = materials });
			foreach (Part p in parts)
			{
				int n = p.xyz.Length / 3;
				FileSerializer.WriteObject(f, new S3DFileTypes.cf_mesh { nVertices = n, nNormals = n, nTriangles = p.tris.Length / 3, material = p.material });
				for (int i = 0; i < n; i++)
					FileSerializer.WriteObject(f, new S3DFileTypes.cf_vertex { x = p.xyz[i * 3], y = p.xyz[i * 3 + 1], z = p.xyz[i * 3 + 2] });
				for (int i = 0; i < n; i++)
					FileSerializer.WriteObject(f, new S3DFileTypes.cf_normal { y = 1 });
				for (int i = 0; i < p.tris.Length; i += 3)
					FileSerializer.WriteObject(f, new S3DFileTypes.cf_triangle { v0 = p.tris[i], v1 = p.tris[i + 1], v2 = p.tris[i + 2] });
			}
			// Material records come after all meshes, one per count in the header.
			for (int i = 0; i < materials; i++)
			{
				S3DFileTypes.cf_material m = new S3DFileTypes.cf_material();
				// Red at full alpha; the tests compare it with Color.Red.
				m.diffuse_rgba = new S3DFileTypes.cf_color { r = 1, a = 1 };
				FileSerializer.WriteObject(f, m);
				// Each material carries two 256-byte names. The first names a texture file that is
				// never created, so loading leaves the texture null.
				Name(f, "missing.bmp");
				Name(f, "");
			}
		}
		return file;
	}

	/// <summary>
	/// Bones are written in argument order, which is the order BoneList shows them in after
	/// loading.
	/// </summary>
	public static string S4D(Part part, params BoneRec[] bones)
	{
		string file = Path.GetTempFileName();
		using (FileStream f = new FileStream(file, FileMode.Create))
		{
			FileSerializer.WriteObject(f, new S4DFileTypes.cf_header_t { ID = 0x31443453, MeshCount = 1, MaterialCount = 0, BoneCount = bones.Length });
			int n = part.xyz.Length / 3;
			FileSerializer.WriteObject(f, new S4DFileTypes.cf_mesh { nVertices = n, nNormals = n, nTriangles = part.tris.Length / 3, material = -1 });
			for (int i = 0; i < n; i++)
				FileSerializer.WriteObject(f, new S4DFileTypes.cf_vertex { x = part.xyz[i * 3], y = part.xyz[i * 3 + 1], z = part.xyz[i * 3 + 2], bone = part.bones[i] });
			for (int i = 0; i < n; i++)
				FileSerializer.WriteObject(f, new S4DFileTypes.cf_normal { y = 1 });
			for (int i = 0; i < part.tris.Length; i += 3)
				FileSerializer.WriteObject(f, new S4DFileTypes.cf_triangle { v0 = part.tris[i], v1 = part.tris[i + 1], v2 = part.tris[i + 2] });
			foreach (BoneRec b in bones)
			{
				// Each bone record is followed by its name, its parent's name and then exactly
				// nKeys key records.
				FileSerializer.WriteObject(f, new S4DFileTypes.cf_bone { x = b.x, y = b.y, z = b.z, Yaw = b.yaw, nKeys = b.keys.Length });
				Name(f, b.name);
				Name(f, b.parent);
				foreach (float[] k in b.keys)
					FileSerializer.WriteObject(f, new S4DFileTypes.cf_bone_position_key { x = k[0], y = k[1], z = k[2], Yaw = k[3] });
			}
		}
		return file;
	}

	/// <summary>
	/// Copies ASCII bytes into a zero-filled 256-byte buffer and always writes all 256 bytes.
	/// GetBytes throws on names longer than 256 characters.
	/// </summary>
	static void Name(FileStream f, string s)
	{
		byte[] b = new byte[256];
		Encoding.ASCII.GetBytes(s, 0, s.Length, b, 0);
		f.Write(b, 0, 256);
	}
}
