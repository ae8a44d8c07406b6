using System.Runtime.InteropServices;
using S3DFileTypes;



namespace S4DFileTypes
{
   // An .s4d file is laid out like an .s3d file (see S3DFileTypes), with BoneCount in the header
   // and a bone index in each vertex; after the materials come BoneCount bones, each a cf_bone,
   // two 256-byte zero-padded names (bone, parent; an empty parent marks the root) and
   // nKeys cf_bone_position_key.

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_header_t
   {
      public int ID; // 0x31443453, "S4D1"
      public int MeshCount;
      public int MaterialCount;
      public int BoneCount;
   }

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_mesh
   {
      public int nVertices;
      public int nNormals;
      public int nTriangles;
      public int material;
   }

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_vertex
   {
      public float x;
      public float y;
      public float z;
      public float u;
      public float v;
      public int bone; // index into the file's bones
   }

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_normal
   {
      public float x;
      public float y;
      public float z;
   }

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

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_bone
   {
      public float x;
      public float y;
      public float z;
      public float Yaw;
      public float Pitch;
      public float Roll;
      public int nKeys;
   }

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_bone_position_key
   {
      public float x;
      public float y;
      public float z;
      public float Yaw;
      public float Pitch;
      public float Roll;
      public float Time;
   }
}
