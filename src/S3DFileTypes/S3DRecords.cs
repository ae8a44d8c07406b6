using System.Runtime.InteropServices;



namespace S3DFileTypes
{
   // An .s3d file is these records in order: one cf_header_t; per mesh a cf_mesh followed by
   // nVertices cf_vertex, nNormals cf_normal and nTriangles cf_triangle; then per material a
   // cf_material followed by two 256-byte zero-padded names (texture, alpha texture).
   // All little endian, 32-bit ints and floats, no padding.

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_header_t
   {
      public int ID; // 0x31443353, "S3D1"
      public int MeshCount;
      public int MaterialCount;
   }

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_mesh
   {
      public int nVertices;
      public int nNormals;
      public int nTriangles;
      public int material; // index into the materials, -1 for none
   }

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_vertex
   {
      public float x;
      public float y;
      public float z;
      public float u;
      public float v;
   }

   // Normal i belongs to vertex i.
   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_normal
   {
      public float x;
      public float y;
      public float z;
   }

   // Indices into the mesh's own vertices.
   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_triangle
   {
      public int v0;
      public int v1;
      public int v2;
   }

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_material
   {
      public cf_color ambient_rgba;
      public cf_color diffuse_rgba;
      public cf_color emissive_rgba;
      public cf_color specular_rgba;
   }
}
