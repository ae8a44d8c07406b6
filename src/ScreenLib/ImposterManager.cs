/*
 * Keeps one imposter per mesh and draws all batched imposters together. On a miss, GetImposter
 * sets a fixed light and builds a new Imposter, which bakes its views at once. DrawAll sets alpha
 * blending and an alpha test at 32, turns lighting off and calls DrawCached on each stored
 * imposter. Quads queued with WriteVertices during the frame are drawn there in one call per mesh,
 * and lighting is turned back on afterward.
 */
using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;




namespace ScreenLib
{

   public class ImposterManager  {
      public Hashtable hash;
      ScreenManager screen;

      Color lightColor;
      Vector3 lightDirection;

      public ImposterManager(ScreenManager s)
      {
         screen = s;
         hash = new Hashtable();
      }

      //resources are managed to ensure a unique imposter is made for each unique source mesh
      // there will still be a lot of repeated data here for suddenly generated imposters - hopefully not an issue
      // using mesh directly, so lod can be synchronized
      public Imposter GetImposter(S3DMesh m)
      {
         // A Hashtable indexer returns null for a missing key, so a miss takes the build branch.
         // Keys are mesh references, so two S3DMesh objects loaded from one file would get
         // separate imposters.
         Imposter imposter = (Imposter)hash[m];
         
         if(imposter == null)
         {
            // The light must be set before the constructor, since it renders the mesh into
            // textures right away.
            SetLighting();
            Imposter i = new Imposter(screen, m);
            hash.Add(m, i);
            return i;
         }
         return imposter;
      }

      public void SetLighting()
      {
         screen.device.Lights[0].Enabled = true;
         screen.device.Lights[0].Diffuse = Color.White;
         screen.device.Lights[0].Type = LightType.Directional;
         // A straight-down white light, full white ambient and a white material are the fixed
         // lighting every baked view gets.
         screen.device.Lights[0].Direction = new Vector3(0, -1, 0);
         screen.device.Lights[0].Update();

         screen.device.RenderState.Ambient = Color.FromArgb(255, 255, 255);

         Material material = new Material();
         material.Ambient = Color.FromArgb(255, 255, 255);
         material.Diffuse = Color.White;
         screen.device.Material = material;
         screen.device.RenderState.Lighting = true;
      }




      public void DrawAll(ScreenManager screen)
      {
         screen.device.RenderState.AlphaBlendEnable = true;
         screen.device.RenderState.AlphaBlendOperation = BlendOperation.Add;
         screen.device.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
         screen.device.RenderState.AlphaDestinationBlend = Blend.InvSourceAlpha;
         screen.device.RenderState.SourceBlend = Blend.SourceAlpha;
         screen.device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
         screen.device.RenderState.BlendOperation = BlendOperation.Add;
         screen.device.RenderState.AlphaBlendEnable = true;

         screen.device.RenderState.AlphaTestEnable = true;
         screen.device.RenderState.ReferenceAlpha = 32; 

         screen.device.RenderState.AlphaBlendOperation = BlendOperation.Add;
         screen.device.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
         screen.device.RenderState.AlphaDestinationBlend = Blend.InvSourceAlpha;
            
         screen.device.RenderState.SourceBlend =  Blend.SourceAlpha;
         screen.device.RenderState.DestinationBlend =  Blend.InvSourceAlpha;
         screen.device.RenderState.BlendOperation = BlendOperation.Add;
         // Lighting is off for the flush because the quads show views that were already lit when
         // baked.
         screen.device.RenderState.Lighting = false;

         foreach(Imposter i in hash.Values)
         {
            i.DrawCached();
         }

         screen.device.RenderState.Lighting = true;

      }
   }
}
