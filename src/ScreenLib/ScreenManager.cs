using System;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Collections;

namespace ScreenLib
{
	///only responsible for rendering 2D graphics and working with textures.
	public class ScreenManager
	{
		// manager class
		protected Device d3ddevice = null;
		private Control form = null; //given to constructor
		protected EffectPool effectPool = null;
		
		public Device device //read only
		{
			get { return d3ddevice; }
		}
		public Font debugFont = null;
		public System.Drawing.Font winFont = null;
		public bool deviceLost = false;
		
		private float nearClip = 1f;
		private float farClip = 1000f;
		private float FOV = (float)Math.PI/3;
		
		public float FieldOfVision{get{return FOV;}}
		public float NearClip{get{return nearClip;}}
		public float FarClip{get{return farClip;}}
		
		public int Width{get{return device.Viewport.Width;}}
		public int Height{get{return device.Viewport.Height;}}

		public TextureManager TM = null;
		public MeshManager MM = null;
		public ImposterManager IM = null;
		public RenderToSurface rs = null;
		public MathLib.Frustrum frustrum = null;
		
		public EffectPool FXPool{get{return effectPool;}}

		public ScreenManager(Control win)
		{
			form = win;

			try
			{
				// The back buffer takes the client size of win, and Width, Height and the aspect
				// ratio in RestorePerspective are read from the resulting viewport.
				windowedParams.Windowed = true;
				windowedParams.DeviceWindow = win;
				windowedParams.PresentationInterval = PresentInterval.Immediate;
				windowedParams.SwapEffect = Microsoft.DirectX.Direct3D.SwapEffect.Discard;
				windowedParams.EnableAutoDepthStencil = true;
				windowedParams.BackBufferFormat = Format.X8R8G8B8;
				windowedParams.AutoDepthStencilFormat = DepthFormat.D24S8;
				
				// Adapter 0 with hardware vertex processing; if the card cannot do this, the
				// DirectXException is rethrown and no ScreenManager is built.
				d3ddevice = new Device(	0, 
					                   	DeviceType.Hardware,
					                   	win,
					                   	CreateFlags.HardwareVertexProcessing,
					                   	new PresentParameters[]{windowedParams});
				currentParams = windowedParams;
			}
			catch(DirectXException dxe)
			{
				throw dxe;//throw a new eception to terminate me;
			}
			
			// These handlers only flip deviceLost; textures that must be rebuilt hook the same
			// events themselves in ScreenTexture.
			device.DeviceLost += new EventHandler(this.InvalidateDeviceObjects);
			device.DeviceReset += new EventHandler(this.RestoreDeviceObjects);

			TM = new TextureManager(this);
			MM = new MeshManager(this);
			IM = new ImposterManager(this);
			effectPool = new EffectPool();
			worldStack.LoadIdentity();
			viewStack.LoadIdentity();
			projectionStack.LoadIdentity();
			
			// One state block is captured at start-up so that a later PopState has something to
			// restore to.
			PushState();//save at least one state

			// Built from the client rectangle at construction time, so it does not follow later
			// window resizes.
			frustrum = new MathLib.Frustrum(d3ddevice,new Vector3(0,0,0),0.0f,0.0f, win.ClientRectangle.Width,win.ClientRectangle.Height);
		}
		
		public void InvalidateDeviceObjects(object sender, EventArgs e)
		{
			//we lost the device, including all the textures
			deviceLost = true;
		}
		
		public void RestoreDeviceObjects(object sender, EventArgs e)
		{
			deviceLost = false;
			// Runs after a reset so that textures and buffers released by the lost device are
			// collected before drawing resumes.
			GC.Collect();
		}

		///Set the Field of vision. 
		///In Radians. 
		///Default = PI/3 radians or 60 degrees
		public void SetFov(float fov)
		{
			FOV = fov;
			RestorePerspective();
		}
		/// <summary>
		/// All three values feed PerspectiveFovLH; nearclip must be greater than zero and smaller
		/// than farclip.
		/// </summary>
		public void SetFov(float fov, float nearclip, float farclip)
		{
			nearClip = nearclip;
			farClip = farclip;
			FOV = fov;
			RestorePerspective();
		}
		///Change the distance at which things are clipped off
		///by the Direct x engine.
		public void SetViewDistance(float distance)
		{
			farClip = distance;
			RestorePerspective();
		}

		///Restor the perspective 
		///Call this if you change the windows size.
		public void RestorePerspective()
		{
			// Aspect is viewport width over height, for example 800/600 gives 1.333; a zero-height
			// viewport would divide by zero.
			Matrix projection = Matrix.PerspectiveFovLH(FOV, (float)device.Viewport.Width/(float)device.Viewport.Height ,nearClip,farClip);
			LoadProjectionMatrix(projection);
		}

		/// <summary>
		/// This should be called right before drawing.
		/// </summary>
		/// <param name="position">this is the position of the Camera</param>
		public void UpdateFrustrum(Vector3 position)
		{
			// position is not used; the frustum is rebuilt from the transforms currently set on
			// the device.
			frustrum.UpdateFrustrum(device);
		}

//matrix stuff
		private MatrixStack worldStack = new MatrixStack();
		private MatrixStack viewStack = new MatrixStack();
		private MatrixStack projectionStack = new MatrixStack();

		/// <summary>
		/// Replacing a stack does not push its top matrix to the device until the matching Update
		/// call runs.
		/// </summary>
		public MatrixStack WorldStack{get{return worldStack;} set{worldStack = value;}}
		public MatrixStack ViewStack{get{return viewStack;} set{viewStack = value;}}
		public MatrixStack ProjectionStack{get{return projectionStack;} set{projectionStack = value;}}
		
		
		///send the current World Matrix ontop of the stack
		///over to the device
		public void UpdateWorldTransform() 
		{
			device.Transform.World = worldStack.Top;
		}
		///send the current View Matrix ontop of the stack
		///over to the device
		public void UpdateViewTransform() 
		{
			device.Transform.View = viewStack.Top;
		}
		///send the current Projection Matrix ontop of the stack
		///over to the device
		public void UpdateProjectionTransform() 
		{
			device.Transform.Projection = projectionStack.Top;
		}

		///Create a new matrix ontop of the stack of view Matrix
		public void PushView() 
		{
			viewStack.Push(); 
			UpdateViewTransform();
		}
		///Remove the current view matrix
		///Warning! Unbalanced pops and pushes will cause
		///Unpredictable behavior
		public void PopView() 
		{
			viewStack.Pop();     
			UpdateViewTransform();
		}
		public void LoadViewMatrix(Matrix m) 
		{
			viewStack.LoadMatrix(m); 
			UpdateViewTransform();
		}
		
		
		///Create a new matrix ontop of the stack of view Matrix
		public void PushProjection() 
		{
			projectionStack.Push(); 
			UpdateProjectionTransform();
		}
		///Remove the current view matrix
		///Warning! Unbalanced pops and pushes will cause
		///Unpredictable behavior
		public void PopProjection() 
		{
			projectionStack.Pop();     
			UpdateProjectionTransform();
		}
		public void LoadProjectionMatrix(Matrix m) 
		{
			projectionStack.LoadMatrix(m); 
			UpdateProjectionTransform();
		}

		//### this is a different stack, that is only important to the screen
		//### manager for drawing 2d screen coordines
		///Create a new matrix ontop of the stack of 
		///World matricies
		public void Push() 
		{
			worldStack.Push(); 
			UpdateWorldTransform();
		}
		///Remove the current world matrix
		///Warning! Unbalanced pops and pushes will cause
		///Unpredictable behavior
		public void Pop() 
		{
			worldStack.Pop();     
			UpdateWorldTransform();
		}
		public void MultiplyMatrix(Matrix m) 
		{
			worldStack.MultiplyMatrix(m); 
			UpdateWorldTransform();
		}
		public void LoadMatrix(Matrix m) 
		{
			worldStack.LoadMatrix(m); 
			UpdateWorldTransform();
		}
		public void LoadIdentity() 
		{
			worldStack.LoadIdentity(); 
			UpdateWorldTransform();
		}

		Stack renderStateStack = new Stack();
	
		///save the current direct x render state
		public void PushState()
		{
			// Each push creates a new StateBlock that captures every render state, which makes it
			// an expensive call to put inside a draw loop.
			StateBlock sb = new StateBlock(device, StateBlockType.All);
			sb.Capture();
			renderStateStack.Push(sb);
		}
		///restore directx render state to the last state saved
		///Unbalanced pushes and pops will result in undefined behavior
		public void PopState()
		{
			// Throws InvalidOperationException if the stack is empty, so every PopState needs a
			// PushState before it.
			StateBlock sb = (StateBlock)renderStateStack.Pop();
			sb.Apply();
			sb.Dispose();
		}
		
		///Render using a spefic texture
		///texture 1, is used for light maps
		///NOTE! light mappings are additive blended
		public void SetTexture(int stage, ScreenTexture t)
		{
			if (t == null)
			{
				device.SetTexture(stage,null);
				return;
			}
			device.SetTexture(stage,t.DXT); 
		}

		public void BeginScene()
		{
			// All three stacks are pushed here and popped in EndScene, so draw code may load
			// matrices freely within a frame.
			Push();
			PushView();
			PushProjection();

			device.BeginScene();
			
			// The count is reset both here and in Present, so it always covers the current frame
			// only.
			polygonsDrawn = 0;
		}
		
		public void EndScene()
		{
			device.EndScene();
			
			Pop();
			PopView();
			PopProjection();
		}
		public PresentParameters currentParams = null;//the current parameters
		public PresentParameters fullscreenParams = new PresentParameters();
		public PresentParameters windowedParams = new PresentParameters();

		public bool fullscreen = false;
		public int polygonsDrawn = 0;
		/// <summary>
		/// Returns true when there is no device or the device is still lost after one recovery
		/// attempt; skip drawing for this frame when it does.
		/// </summary>
		public bool BadDevice()
		{
			if(device == null)
			{
				return true;
			}
			if (deviceLost == true)
			{
				AttemptRecovery();
			}
			if (deviceLost == true)
			{
				return true;
			}
			return false;
		}
		protected void AttemptRecovery()
		{
			try
			{
				// Throws DeviceLostException while the device cannot be used yet, and
				// DeviceNotResetException once it is ready for Reset.
				device.TestCooperativeLevel();
				deviceLost = false;
			}
			catch (DeviceLostException){}
			catch (DeviceNotResetException)
			{
				try
				{
					// Reset uses currentParams, so switching between windowed and fullscreen means
					// changing currentParams first.
					device.Reset(new PresentParameters[]{currentParams});
					deviceLost = false;
				}
				catch (DeviceLostException){}
			}
		}
	
		Surface renderTarget = null;
		Surface depthTargetSurface = null;

		///Call this if you want to load a texture as a rendering target.
		public void SaveRenderTarget()
		{
			// Holds the back buffer and depth surface so RestoreRenderTarget can put them back
			// after drawing into a texture.
			renderTarget = device.GetRenderTarget(0);
			depthTargetSurface = device.DepthStencilSurface;
		}
		///Call this if you want to restore the default rendering back buffer
		///NOTE! this only works if a SaveRenderTarget was called before hand.
		public void RestoreRenderTarget()
		{
			device.SetRenderTarget(0,renderTarget);
			device.DepthStencilSurface = depthTargetSurface;
		}
		///Call this if you want to load a texture as a rendering target.
		///NOTE! depthstencil
		public void LoadRenderTarget(ScreenTexture t)
		{
			LoadRenderTarget(t,null);
		}
		public void LoadRenderTarget(ScreenTexture t, ScreenTexture depthstencil)
		{
			using (Surface target = t.DXT.GetSurfaceLevel(0))
				device.SetRenderTarget(0, target);
			if (depthstencil != null)
			{
				// Drawn with this depth surface until RestoreRenderTarget puts the saved one back.
				using (Surface depth = depthstencil.DXT.GetSurfaceLevel(0))
					device.DepthStencilSurface = depth;
			}
		}
		
		public void SetDefaultTextureState()
		{
			//ColorTexture 1
			device.TextureState[0].ColorOperation = TextureOperation.Modulate;
			device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
			device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
			device.TextureState[0].AlphaOperation = TextureOperation.Modulate;
			device.TextureState[0].AlphaArgument1 = TextureArgument.TextureColor;
			device.TextureState[0].AlphaArgument2 = TextureArgument.Diffuse;

			//ColorTexture 2
			device.TextureState[1].ColorOperation = TextureOperation.Disable;
			device.TextureState[1].AlphaOperation = TextureOperation.Disable;
		}

		public void Clear(System.Drawing.Color color)
		{
			// Only the colour target is cleared; depth and stencil keep their contents.
			device.Clear(ClearFlags.Target,color.ToArgb(),1f,0);
		}
		public void Clear(System.Drawing.Color color, float z)
		{
			device.Clear(ClearFlags.Target | ClearFlags.ZBuffer,color.ToArgb(),z,0);
		}
		public void Clear(System.Drawing.Color color, float z, int stencil)
		{
			device.Clear(ClearFlags.Target | ClearFlags.ZBuffer | ClearFlags.Stencil, 
					color.ToArgb(),z,stencil);
		}
		
		///Draw a Transformed Texture at x,y screen coordinates
		public void DrawSprite(int x, int y, ScreenTexture t)
		{
			DrawSprite(x,y,t.DXT);
		}
		public void DrawSprite(int x, int y, Texture DXT)
		{
			device.SetTexture(0,DXT);

			// SelectArg1 shows the texture's own colour and alpha and ignores the vertex colour,
			// so the sprite keeps its original colours.
			device.TextureState[0].ColorOperation = TextureOperation.SelectArg1;
			device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
			device.TextureState[0].AlphaOperation = TextureOperation.SelectArg1;
			device.TextureState[0].AlphaArgument1 = TextureArgument.TextureColor;

			//ColorTexture 2
			device.TextureState[1].ColorOperation = TextureOperation.Disable;
			device.TextureState[1].AlphaOperation = TextureOperation.Disable;
			
			CustomVertex.TransformedColoredTextured[] verts = new CustomVertex.TransformedColoredTextured[4];
			// The quad takes the size of mip level 0, so the sprite is drawn at one texel per
			// pixel.
			SurfaceDescription sd = DXT.GetLevelDescription(0);
			
			verts[0].X = x;
			verts[0].Y = y;
			// The vertices are pre-transformed (Rhw 1), so the world, view and projection stacks
			// have no effect on them.
			verts[0].Z = .5f;
			verts[0].Rhw = 1;
			verts[0].Tu = 0;
			verts[0].Tv = 0;
			verts[0].Color = System.Drawing.Color.FromArgb(255,255,255,255).ToArgb();
			verts[1].X = x + sd.Width;
			verts[1].Y = y;
			verts[1].Z = .5f;
			verts[1].Rhw = 1;
			verts[1].Tu = 1;
			verts[1].Tv = 0;
			verts[1].Color = System.Drawing.Color.FromArgb(255,255,255,255).ToArgb();
			verts[2].X = x;
			verts[2].Y = y + sd.Height;
			verts[2].Z = .5f;
			verts[2].Rhw = 1;
			verts[2].Tu = 0;
			verts[2].Tv = 1;
			verts[2].Color = System.Drawing.Color.FromArgb(255,255,255,255).ToArgb();
			verts[3].X = x + sd.Width;
			verts[3].Y = y + sd.Height;
			verts[3].Z = .5f;
			verts[3].Rhw = 1;
			verts[3].Tu = 1;
			verts[3].Tv = 1;
			verts[3].Color = System.Drawing.Color.FromArgb(255,255,255,255).ToArgb();


			device.VertexFormat = CustomVertex.TransformedColoredTextured.Format;
			// The strip order is top-left, top-right, bottom-left, bottom-right, which gives two
			// triangles.
			device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, verts);//there are 4 vertices, so two triangles
		}
		
		public void DrawTexture(System.Drawing.Rectangle r, Texture DXT, System.Drawing.Color c)
		{
			int x = r.X;
			int y = r.Y;
			int width = r.Width;
			int height = r.Height;

			device.SetTexture(0, DXT);

			// Modulate tints the texture by c; white leaves it as is, and c's alpha scales the
			// texel alpha.
			device.TextureState[0].ColorOperation = TextureOperation.Modulate;
			device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
			device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
			device.TextureState[0].AlphaOperation = TextureOperation.Modulate;
			device.TextureState[0].AlphaArgument1 = TextureArgument.TextureColor;
			device.TextureState[0].AlphaArgument2 = TextureArgument.Diffuse;

			//ColorTexture 2
			device.TextureState[1].ColorOperation = TextureOperation.Disable;
			device.TextureState[1].AlphaOperation = TextureOperation.Disable;
			
			CustomVertex.TransformedColoredTextured[] verts = new CustomVertex.TransformedColoredTextured[4];
			SurfaceDescription sd = DXT.GetLevelDescription(0);
			
			verts[0].X = x;
			verts[0].Y = y;
			verts[0].Z = .5f;
			verts[0].Rhw = 1;
			verts[0].Tu = 0;
			verts[0].Tv = 0;
			verts[0].Color = c.ToArgb();
			verts[1].X = x + width;
			verts[1].Y = y;
			verts[1].Z = .5f;
			verts[1].Rhw = 1;
			verts[1].Tu = 1;
			verts[1].Tv = 0;
			verts[1].Color = c.ToArgb();
			verts[2].X = x;
			verts[2].Y = y + height;
			verts[2].Z = .5f;
			verts[2].Rhw = 1;
			verts[2].Tu = 0;
			verts[2].Tv = 1;
			verts[2].Color = c.ToArgb();
			verts[3].X = x + width;
			verts[3].Y = y + height;
			verts[3].Z = .5f;
			verts[3].Rhw = 1;
			verts[3].Tu = 1;
			verts[3].Tv = 1;
			verts[3].Color = c.ToArgb();


			device.VertexFormat = CustomVertex.TransformedColoredTextured.Format;
			device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, verts);//there are 4 vertices, so two triangles
				
		}

		///Draw a transparancey supported Rectangle from coordinates
		///In screen space
		public void DrawRect(System.Drawing.Rectangle r, System.Drawing.Color c)
		{
			DrawRect(r.X,r.Y,r.Right,r.Bottom,c);
		}
		public void DrawRect(int x, int y, int x2, int y2, System.Drawing.Color c)
		{
			device.SetTexture(0, null);
			
			// Alpha test is turned off, so the function and reference values below take no effect
			// while it stays off.
			device.RenderState.AlphaTestEnable = false;
			device.RenderState.AlphaFunction = Compare.GreaterEqual;
			device.RenderState.ReferenceAlpha = 32;
			// Culling is turned off because the strip winding alone would decide whether the quad
			// is shown.
			device.RenderState.CullMode = Cull.None;

			device.RenderState.AlphaBlendEnable = true;
			device.RenderState.AlphaBlendOperation = BlendOperation.Add; 
			
			device.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
			device.RenderState.AlphaDestinationBlend = Blend.InvSourceAlpha;
			// Standard alpha blend: the result is src*a + dst*(1-a), so a colour with alpha 128
			// covers roughly half.
			device.RenderState.SourceBlend = Blend.SourceAlpha;
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			device.RenderState.BlendOperation = BlendOperation.Add;
			
			CustomVertex.TransformedColored[] verts = new CustomVertex.TransformedColored[4];
			
			verts[0].X = x;
			verts[0].Y = y;
			verts[0].Z = .5f;
			verts[0].Rhw = 1;
			verts[0].Color = c.ToArgb();
			verts[1].X = x2;
			verts[1].Y = y;
			verts[1].Z = .5f;
			verts[1].Rhw = 1;
			verts[1].Color = c.ToArgb();
			verts[2].X = x;
			verts[2].Y = y2;
			verts[2].Z = .5f;
			verts[2].Rhw = 1;
			verts[2].Color = c.ToArgb();
			verts[3].X = x2;
			verts[3].Y = y2;
			verts[3].Z = .5f;
			verts[3].Rhw = 1;
			verts[3].Color = c.ToArgb();


			device.VertexFormat = CustomVertex.TransformedColored.Format;
			device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, verts);//there are 4 vertices, so two triangles
		}

		public void DrawPrimitives(PrimitiveType type, int startVertex, int primitiveCount)
		{
			device.DrawPrimitives(type,startVertex,primitiveCount);
			// Only draws made through these wrappers are added to polygonsDrawn.
			polygonsDrawn+=primitiveCount;
		}
		public void DrawIndexedPrimitives(PrimitiveType type, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primCount)
		{
			device.DrawIndexedPrimitives(type,baseVertex,minVertexIndex,numVertices,startIndex,primCount);
			polygonsDrawn+=primCount;
		}
		
		public void Present()
		{
			try
			{
				device.Present();
				polygonsDrawn = 0;
			}
			catch(DeviceLostException)
			{
				// Present failing here only sets the flag; recovery is left to the next BadDevice
				// call.
				deviceLost = true;
			}
		}
	}
}
