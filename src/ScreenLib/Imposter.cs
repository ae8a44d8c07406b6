/*
 * Builds an impostor for a mesh. It renders the mesh from evenly spaced yaw angles into one
 * texture per view, copies those views into a square atlas, and later draws a single textured quad
 * in place of the mesh. Each draw path picks a view the same way, from the camera-to-object
 * direction and the object's yaw, then turns the quad about Y to face that direction. Draw and
 * DrawOptimized draw at once, from a view texture or an atlas cell. WriteVertices instead queues
 * world-space quads that DrawCached sends in one call and then clears. A device reset rebuilds all
 * textures.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using MathLib;




namespace ScreenLib
{
   public class Imposter {
      /// <summary>
      /// Cells per side of the atlas grid, set in GenerateTextures and read by every atlas UV
      /// calculation.
      /// </summary>
      int optDim;
      /// <summary>
      /// Atlas width and height in pixels, optDim * texSize.
      /// </summary>
      int optSize;

      int texSize;
      /// <summary>
      /// Yaw step in degrees between baked views; it must divide 360 evenly.
      /// </summary>
      float angleIncrement;
      S3DMesh sourceMesh;
      ScreenManager screenRef;

      /// <summary>
      /// Height of the source mesh's bounding box. It is the ortho view size when baking and the
      /// quad's width and height in the world.
      /// </summary>
      float worldHeight;
      public float Height {get{return worldHeight;}}
      ScreenTexture [] textureList = null;
      ScreenTexture optimizedTexture = null;


      ScreenVertexBuffer VB = null;
      /// <summary>
      /// Vertices queued since the last DrawCached; it rises by six per quad and is reset to zero
      /// on flush.
      /// </summary>
      int nVertices = 0;
      /// <summary>
      /// Batch capacity: 3000 vertices is 500 quads of six vertices each.
      /// </summary>
      int maxVertices = 3000;
      ImposterVertex [] vertexBuffer = null;


      /// <summary>
      /// Minimum Y of the mesh box, added to the quad's height only in WriteVertices.
      /// </summary>
      float offsetY = 0;

      /// <summary>
      /// The angle arrives here as whole degrees; GenerateTextures throws if it does not divide
      /// 360.
      /// </summary>
      public Imposter(ScreenManager _screen, S3DMesh _sourceMesh, int _angleIncrement, int _texSize)
      {
         sourceMesh = _sourceMesh;
         texSize = _texSize;
         angleIncrement = _angleIncrement;
         screenRef = _screen;
         Init();
      }

      public Imposter(ScreenManager _screen, S3DMesh _sourceMesh)
      {
         sourceMesh = _sourceMesh;
         texSize = 128;
         // 22.5 degrees gives 16 views; with 128-pixel views the atlas becomes a 4 by 4 grid, 512
         // pixels square.
         angleIncrement = 22.5F;
         screenRef = _screen;
         Init();
      }


      protected void Init()
      {
         // With this handler a device reset rebuilds every view and the atlas.
         screenRef.device.DeviceReset += new EventHandler(RestoreDeviceObjects);

         vertexBuffer = new ImposterVertex[maxVertices];
         vertexBuffer.Initialize();
         // Dynamic, write-only buffer sized to the full batch; DrawCached refills it from
         // vertexBuffer on every flush.
         VB = new ScreenVertexBuffer(typeof( ImposterVertex ), maxVertices, 
            screenRef, Usage.WriteOnly | Usage.Dynamic, ImposterVertex.Format, Pool.Default);

         GenerateTextures();
      }

      protected void GenerateTextures()
      {
         //set up a whole bunch of textures
         //based on the source mesh.
         screenRef.IM.SetLighting();

         // Checked before any texture is made. For example, 22.5 passes with 360 / 22.5 = 16
         // views, while 7 fails because 360 % 7 = 3.
         if((360 % angleIncrement)!= 0)
         {
            throw new ImposterAngleException();
         }

         int nTextures = (int)(360/angleIncrement);
         textureList = new ScreenTexture[nTextures];

         int i;
         for(i = 0; i < nTextures; i++)
         {
            textureList[i] = 
               new ScreenTexture(screenRef, texSize, texSize, Format.A8R8G8B8, true);
         }

         // worldHeight and offsetY are taken again from the mesh box on every rebuild.
         float meshHeight = sourceMesh.Box.max.Y - sourceMesh.Box.min.Y;
         worldHeight = meshHeight;      
         offsetY = sourceMesh.Box.min.Y;
         // A square orthographic view as wide and tall as the mesh, so all views share one scale
         // and the quad can be square; depth runs from 1 to 1000.
         Matrix ortho = Matrix.OrthoLH(meshHeight, meshHeight, 1, 1000);

         // The projection is pushed here and popped after the loop, so the caller's projection is
         // back once baking ends.
         screenRef.PushProjection();
         screenRef.LoadProjectionMatrix(ortho);

         StateBlock sb = new StateBlock(screenRef.device, StateBlockType.All);

         float yawV = 0;
         for(i = 0; i < nTextures; i++)
         {
            screenRef.SaveRenderTarget();
            screenRef.LoadRenderTarget(textureList[i], null);
            // Clearing to alpha 0 leaves the background transparent, and the alpha test at draw
            // time then drops it.
            screenRef.device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.FromArgb(0,0,0,0), 1.0F, 0);

            screenRef.SetDefaultTextureState();

            
            
            screenRef.device.BeginScene();
               screenRef.device.RenderState.AlphaBlendEnable = false;
               screenRef.device.RenderState.AlphaTestEnable = true;

               float scale = 1F/meshHeight;
               Matrix s = Matrix.Scaling(scale*texSize, scale*texSize, scale*texSize );
               // Moves the box center to Y = 0, centering the mesh vertically in the view, and 500
               // units ahead, inside the 1 to 1000 depth range.
               Matrix t = Matrix.Translation(0, -sourceMesh.Box.GetCenter().Y, 500);
               Matrix ry = Matrix.RotationYawPitchRoll(Etc.DegreeToRadian(yawV), 0, 0);

               screenRef.Push();
                  // Rotation comes before translation, so the mesh turns about its own Y axis;
                  // view k shows the mesh turned by k * angleIncrement degrees.
                  screenRef.LoadMatrix(ry * t);
                  sourceMesh.Draw();
               screenRef.Pop();
            screenRef.device.EndScene();

            // Each view swaps its render target in and restores the previous one before the next
            // view or the atlas pass.
            screenRef.RestoreRenderTarget();
            yawV += angleIncrement;
         
         }

         screenRef.PopProjection();
         sb.Dispose();

         //ok, now backlog all our textures onto a big square thing
         // The smallest square grid that holds every view; cells past the last view stay empty.
         optDim = (int)Math.Ceiling(Math.Sqrt(textureList.Length));
         // Example: 16 views give optDim 4 and, at 128 pixels each, a 512-pixel atlas; 10 views
         // also give optDim 4, filling ten of its sixteen cells.
         optSize = optDim*texSize;
         optimizedTexture = 
            new ScreenTexture(screenRef, optSize, optSize, Format.A8R8G8B8, true);

         screenRef.SaveRenderTarget();
         screenRef.LoadRenderTarget(optimizedTexture, null);
         // Depth testing is off while the views are copied into the atlas and is turned back on
         // after the copy.
         screenRef.device.RenderState.ZBufferEnable = false;
         // Clearing to 0 gives every pixel alpha 0, so empty cells are transparent.
         screenRef.device.Clear(ClearFlags.Target, 0, 1.0F, 0);

         int j;
         for(i = 0; i < optDim; i++)
         {
            for(j = 0; j < optDim; j++)
            {
               // Views fill the grid row by row: with optDim 4, view 6 lands in column 2, row 1,
               // at pixel (256, 128) for 128-pixel views.
               if (j + i*optDim < textureList.Length)
                  screenRef.DrawSprite(j*texSize, i*texSize, textureList[j + i*optDim]);
            }
         }
         screenRef.device.RenderState.ZBufferEnable = true;
         screenRef.RestoreRenderTarget();

      }

      public void WriteVertices()
      {
      }



      public void RestoreDeviceObjects(object sender, EventArgs e)
      {
         Microsoft.DirectX.Direct3D.Device dev = (Microsoft.DirectX.Direct3D.Device )sender;
         // Rebuilds every view and the atlas, replacing both texture references.
         GenerateTextures();
      }



      /// <summary>
      /// Vertices were already moved to world space in WriteVertices, so the identity matrix is
      /// loaded for the whole batch.
      /// </summary>
      public void DrawCached()
      {
         screenRef.Push();
            screenRef.LoadIdentity();

            screenRef.device.SetTexture(0, optimizedTexture.DXT);
            // Copies all maxVertices entries, though only the first nVertices are drawn.
            VB.Fill(vertexBuffer);

            // With culling off the quad shows from both sides, whatever its winding.
            screenRef.device.RenderState.CullMode = Cull.None;
            screenRef.device.SetStreamSource(0, VB.VB, 0);

            screenRef.device.RenderState.AlphaBlendEnable = false;
            // Pixels with alpha under 32 are dropped, cutting away the cleared background of each
            // view.
            screenRef.device.RenderState.ReferenceAlpha = 32;
            screenRef.device.RenderState.AlphaFunction = Compare.GreaterEqual;
            screenRef.device.RenderState.AlphaTestEnable = true;

            screenRef.device.VertexFormat = ImposterVertex.Format;
            screenRef.device.DrawPrimitives(PrimitiveType.TriangleList, 0, nVertices/3);

            // Restores counter-clockwise culling, the mode S3DMesh draws with.
            screenRef.device.RenderState.CullMode = Cull.CounterClockwise;

            // Resetting the count makes the next WriteVertices start at the start of the array.
            nVertices = 0;
            screenRef.device.SetTexture(0, null);
         screenRef.Pop();
      }




      /// <summary>
      /// Queues one quad without drawing. When fewer than six slots remain it flushes first, so the
      /// six writes below stay inside the array.
      /// </summary>
      public void WriteVertices(Camera3D camera, Vector3 location, float yaw)
      {
         if( (maxVertices - nVertices) < 6)
         {
            DrawCached();
         }

         Vector3 toObject = location - camera.Position;
         toObject.Normalize();
         float angleDegrees = Etc.CheckAngle(toObject.X, toObject.Z);
         
         // posAngle turns the quad toward the camera. Subtracting the object's yaw gives the view
         // angle relative to the mesh's own facing, wrapped into [0, 360).
         float posAngle = -angleDegrees + 90;
         float negangle = posAngle - Etc.RadianToDegree(yaw);

         while(negangle >= 360) negangle -= 360;
         while(negangle < 0) negangle += 360;

         // Reverses direction and adds half a step, so each view covers half an increment on
         // either side. With 16 views of 22.5: negangle 0 gives ti 371.25 and i 16, wrapped to 0;
         // negangle 22.5 gives ti 348.75 and i 15; negangle 359 gives ti 12.25 and i 0.
         float ti = 360 - (negangle - (angleIncrement*0.5F));
         // ti stays above zero and at most 360 plus half a step, so i runs from 0 to the view
         // count; one subtraction in the loop below is enough.
         int i = (int)((ti / 360.0F) * (textureList.Length));

         while(i >= textureList.Length) i -= (textureList.Length);
         
         screenRef.device.SetTexture(0, optimizedTexture.DXT);

         // The unit quad is scaled to worldHeight on X and Y, matching the square ortho view the
         // image was baked with.
         Matrix scale = Matrix.Scaling(worldHeight, worldHeight, 1);
         Matrix rotation = Matrix.RotationYawPitchRoll( Etc.DegreeToRadian(posAngle), 0, 0) ;
         // offsetY is added only here; Draw and DrawOptimized put the quad center at location.Y.
         Matrix translation = Matrix.Translation(location.X, location.Y+offsetY, location.Z);

         // Scale, then turn about Y, then move: with row vectors the left matrix applies first.
         Matrix finalMatrix = scale * rotation * translation ;

         // Corners are top-left, top-right, bottom-left and bottom-right of a unit square centered
         // on the origin.
         ImposterVertex [] pVerts = new ImposterVertex[4];

         pVerts[0].v.X = -0.5F;
         pVerts[0].v.Y = 0.5F;
         pVerts[0].v.Z = 0;

         pVerts[1].v.X = 0.5F;
         pVerts[1].v.Y = 0.5F;
         pVerts[1].v.Z = 0;
   
         pVerts[2].v.X = -0.5F;
         pVerts[2].v.Y = -0.5F;
         pVerts[2].v.Z = 0;

         pVerts[3].v.X = 0.5F;
         pVerts[3].v.Y = -0.5F;
         pVerts[3].v.Z = 0;

         // View i sits in column i % optDim and row i / optDim of the grid.
         float topX = ((float)(i % optDim)) / (float)optDim;
         float topY = ((float)(i / optDim)) / (float)optDim;

         // A cell spans 1/optDim in texture space. For example, i = 5 with optDim 4 is column 1,
         // row 1, so the UVs run from 0.25 to 0.5 on both axes.
         pVerts[0].tu = topX;
         pVerts[0].tv = topY;

         pVerts[1].tu = topX + 1.0F/optDim;
         pVerts[1].tv = topY;

         pVerts[2].tu = topX;
         pVerts[2].tv = topY + 1.0F/optDim;

         pVerts[3].tu = topX + 1.0F/optDim;
         pVerts[3].tv = topY + 1.0F/optDim;

         ImposterVertex[] pTverts = new ImposterVertex[4];

         for(int ii = 0; ii < 4; ii++)
         {
            pTverts[ii] = pVerts[ii];
            // Only the position is transformed on the CPU; UVs are copied unchanged.
            pTverts[ii].v = Vector3.TransformCoordinate(pVerts[ii].v, finalMatrix);
         }

         // The four corners become a triangle list of 0,1,2 and 2,1,3, so quads from separate
         // calls need no connecting vertices.
         vertexBuffer[nVertices] = pTverts[0];
         vertexBuffer[nVertices+1] = pTverts[1];
         vertexBuffer[nVertices+2] = pTverts[2];
         vertexBuffer[nVertices+3] = pTverts[2];
         vertexBuffer[nVertices+4] = pTverts[1];
         vertexBuffer[nVertices+5] = pTverts[3];

         nVertices += 6;
      }





      /// <summary>
      /// Draws one quad at once from the atlas cell. The view choice matches WriteVertices, but the
      /// matrix is loaded on the device rather than applied to the vertices.
      /// </summary>
      public void DrawOptimized(Camera3D camera, Vector3 location, float yaw)
      {
         Vector3 toObject = location - camera.Position;
         toObject.Normalize();
         float angleDegrees = Etc.CheckAngle(toObject.X, toObject.Z);
         
         float posAngle = -angleDegrees + 90;
         float negangle = posAngle - Etc.RadianToDegree(yaw);

         while(negangle >= 360) negangle -= 360;
         while(negangle < 0) negangle += 360;

         float ti = 360 - (negangle - (angleIncrement*0.5F));
         int i = (int)((ti / 360.0F) * (textureList.Length));

         while(i >= textureList.Length) i -= (textureList.Length);
         
         screenRef.device.SetTexture(0, optimizedTexture.DXT);

         Matrix scale = Matrix.Scaling(worldHeight, worldHeight, 1);
         Matrix rotation = Matrix.RotationYawPitchRoll( Etc.DegreeToRadian(posAngle), 0, 0) ;
         Matrix translation = Matrix.Translation(location.X, location.Y, location.Z);

         Matrix finalMatrix = scale * rotation * translation ;

         ImposterVertex [] pVerts = new ImposterVertex[4];

         pVerts[0].v.X = -0.5F;
         pVerts[0].v.Y = 0.5F;
         pVerts[0].v.Z = 0;

         pVerts[1].v.X = 0.5F;
         pVerts[1].v.Y = 0.5F;
         pVerts[1].v.Z = 0;
   
         pVerts[2].v.X = -0.5F;
         pVerts[2].v.Y = -0.5F;
         pVerts[2].v.Z = 0;

         pVerts[3].v.X = 0.5F;
         pVerts[3].v.Y = -0.5F;
         pVerts[3].v.Z = 0;

         float topX = ((float)(i % optDim)) / (float)optDim;
         float topY = ((float)(i / optDim)) / (float)optDim;

         pVerts[0].tu = topX;
         pVerts[0].tv = topY;

         pVerts[1].tu = topX + 1.0F/optDim;
         pVerts[1].tv = topY;

         pVerts[2].tu = topX;
         pVerts[2].tv = topY + 1.0F/optDim;

         pVerts[3].tu = topX + 1.0F/optDim;
         pVerts[3].tv = topY + 1.0F/optDim;

         screenRef.Push();

            screenRef.LoadMatrix(finalMatrix);
            screenRef.device.RenderState.CullMode = Cull.None;
            screenRef.device.RenderState.Lighting = false;
            screenRef.device.RenderState.AlphaBlendEnable = true;
            screenRef.device.RenderState.AlphaTestEnable = true;
   
            screenRef.device.VertexFormat = ImposterVertex.Format;
            // In strip order the four corners form two triangles.
            screenRef.device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, pVerts);

         screenRef.Pop();


      }





      /// <summary>
      /// Uses the same view choice and placement as DrawOptimized but binds that view's own
      /// texture, so the UVs cover the full 0 to 1 range.
      /// </summary>
      public void Draw(Camera3D camera, Vector3 location, float yaw)
      {
         Vector3 toObject = location - camera.Position;
         toObject.Normalize();
         float angleDegrees = Etc.CheckAngle(toObject.X, toObject.Z);
         
         float posAngle = -angleDegrees + 90;
         float negangle = posAngle - Etc.RadianToDegree(yaw);

         while(negangle >= 360) negangle -= 360;
         while(negangle < 0) negangle += 360;

         float ti = 360 - (negangle - (angleIncrement*0.5F));
         int i = (int)((ti / 360.0F) * (textureList.Length));

         while(i >= textureList.Length) i -= (textureList.Length);
         
         screenRef.device.SetTexture(0, textureList[i].DXT);

         Matrix scale = Matrix.Scaling(worldHeight, worldHeight, 1);
         Matrix rotation = Matrix.RotationYawPitchRoll( Etc.DegreeToRadian(posAngle), 0, 0) ;
         Matrix translation = Matrix.Translation(location.X, location.Y, location.Z);

         Matrix finalMatrix = scale * rotation * translation ;

         ImposterVertex [] pVerts = new ImposterVertex[4];

         pVerts[0].v.X = -0.5F;
         pVerts[0].v.Y = 0.5F;
         pVerts[0].v.Z = 0;
         pVerts[0].tu = 0.0F;
         pVerts[0].tv = 0.0F;

         pVerts[1].v.X = 0.5F;
         pVerts[1].v.Y = 0.5F;
         pVerts[1].v.Z = 0;
         pVerts[1].tu = 1.0F;
         pVerts[1].tv = 0.0F;
   
         pVerts[2].v.X = -0.5F;
         pVerts[2].v.Y = -0.5F;
         pVerts[2].v.Z = 0;
         pVerts[2].tu = 0.0F;
         pVerts[2].tv = 1.0F;

         pVerts[3].v.X = 0.5F;
         pVerts[3].v.Y = -0.5F;
         pVerts[3].v.Z = 0;
         pVerts[3].tu = 1.0F;
         pVerts[3].tv = 1.0F;

         screenRef.Push();

            screenRef.LoadMatrix(finalMatrix);
            screenRef.device.RenderState.CullMode = Cull.None;
            screenRef.device.RenderState.Lighting = false;
            screenRef.device.RenderState.AlphaBlendEnable = true;
            screenRef.device.RenderState.AlphaTestEnable = true;
            screenRef.device.RenderState.ReferenceAlpha = 32;

            screenRef.device.VertexFormat = ImposterVertex.Format;
            screenRef.device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, pVerts);

         screenRef.Pop();
      }

      /// <summary>
      /// Draws the whole atlas as a sprite at the screen's top-left corner, showing every baked
      /// view at once.
      /// </summary>
      public void DrawSample(ScreenManager screenRef)
      {
         screenRef.DrawSprite(0, 0, optimizedTexture);
      }
   }
}
