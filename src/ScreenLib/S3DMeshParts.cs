/*
 * Support types for loaded meshes: the vertex layout the buffers are drawn with, a material that
 * pairs file colors with a texture found beside the mesh file, and a plain triangle kept for
 * visibility and ray tests.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;




namespace ScreenLib
{
   public struct S3DMeshVertex
   {
      public Vector3 v; // Vertex.
      public Vector3 normal;
      public float tu, tv; // Tex Co-ords.

      /// <summary>
      /// The flags must match the field order above: position, normal, then one texture coordinate
      /// pair.
      /// </summary>
      public static readonly VertexFormats Format = (VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1);
   }


   public class S3DMaterial {
      public Material material;
      public ScreenTexture texture = null;
      public S3DMaterial(ScreenManager s, string meshpath, string texturename, string alphatexture, S3DFileTypes.cf_material m)
      { 
         // The texture name is looked up in the mesh file's folder: mesh path models\tree.s3d with
         // bark.bmp gives models\bark.bmp. If the path has no backslash, the name is used as
         // given.
         int lastInd = meshpath.LastIndexOf("\\");
         string sub = meshpath.Substring(0, lastInd + 1);
         string tString = sub + texturename;

         try 
         {
            // Any load failure leaves texture null, and SetTexture then unbinds stage 0.
            texture = s.TM.ReserveSpace(tString);
         }
         catch
         {
            texture = null;
         }

         material.Ambient = m.ambient_rgba.GetColor();
         material.Diffuse = m.diffuse_rgba.GetColor();;
         material.Emissive = m.emissive_rgba.GetColor();;
         material.Specular = m.specular_rgba.GetColor();;
      }

      public void SetRenderStates(ScreenManager screen)
      {
         screen.device.Material = material;
         SetTexture(screen);
      }

      public void SetTexture(ScreenManager screen)
      {
         if(texture != null)
         {
            screen.device.SetTexture(0, texture.DXT);
         }
         else
         {
            screen.device.SetTexture(0, null);
         }
      }
   }




   public struct S3DTriangle
   {
      public Vector3 v0;
      public Vector3 v1;
      public Vector3 v2;

      public S3DTriangle(Vector3 x0, Vector3 x1, Vector3 x2)
      {
         v0 = x0;
         v1 = x1;
         v2 = x2;
      }
   }

}
