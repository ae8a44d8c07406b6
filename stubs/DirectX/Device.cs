// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D.Device and its state): a plain device
// that draws nothing. It keeps the state the code sets and gives it back (transforms, viewport taken
// from the window's client size, render, sampler and texture-stage states, lights, material, render
// targets, indices, vertex format); state blocks capture and apply that state. SetTexture,
// SetStreamSource, Clear, BeginScene, EndScene, the Draw calls and Present do nothing; the device is
// never lost, so DeviceLost and DeviceReset never fire.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	public class GraphicsException : DirectXException { }
	public class DeviceLostException : GraphicsException { }
	public class DeviceNotResetException : GraphicsException { }
	public class OutOfVideoMemoryException : GraphicsException { }

	public partial class PresentParameters
	{
		public bool Windowed;
		public Control DeviceWindow;
		public PresentInterval PresentationInterval;
		public SwapEffect SwapEffect;
		public bool EnableAutoDepthStencil;
		public Format BackBufferFormat;
		public DepthFormat AutoDepthStencilFormat;
	}

	public partial struct Viewport
	{
		public int X, Y, Width, Height;
		public float MinZ, MaxZ;
	}

	public partial struct Material
	{
		public Color Diffuse, Ambient, Specular, Emissive;
	}

	/// <summary>A set of named states; each property gives Direct3D's default until it is set.</summary>
	public abstract class StateSet
	{
		Dictionary<string, object> values = new Dictionary<string, object>();

		protected T Get<T>(T defaultValue, [CallerMemberName] string name = null)
		{
			object v;
			return values.TryGetValue(name, out v) ? (T)v : defaultValue;
		}
		protected void Set(object value, [CallerMemberName] string name = null) { values[name] = value; }

		internal void CopyFrom(StateSet source) { values = new Dictionary<string, object>(source.values); }
	}

	public partial class RenderStates : StateSet
	{
		public bool ZBufferEnable { get { return Get(true); } set { Set(value); } }
		public bool ZBufferWriteEnable { get { return Get(true); } set { Set(value); } }
		public FillMode FillMode { get { return Get(FillMode.Solid); } set { Set(value); } }
		public ShadeMode ShadeMode { get { return Get(ShadeMode.Gouraud); } set { Set(value); } }
		public Cull CullMode { get { return Get(Cull.CounterClockwise); } set { Set(value); } }
		public bool Lighting { get { return Get(true); } set { Set(value); } }
		public Color Ambient { get { return Get(Color.FromArgb(0)); } set { Set(value); } }
		public bool AlphaBlendEnable { get { return Get(false); } set { Set(value); } }
		public Blend SourceBlend { get { return Get(Blend.One); } set { Set(value); } }
		public Blend DestinationBlend { get { return Get(Blend.Zero); } set { Set(value); } }
		public BlendOperation BlendOperation { get { return Get(BlendOperation.Add); } set { Set(value); } }
		public Blend AlphaSourceBlend { get { return Get(Blend.One); } set { Set(value); } }
		public Blend AlphaDestinationBlend { get { return Get(Blend.Zero); } set { Set(value); } }
		public BlendOperation AlphaBlendOperation { get { return Get(BlendOperation.Add); } set { Set(value); } }
		public bool AlphaTestEnable { get { return Get(false); } set { Set(value); } }
		public Compare AlphaFunction { get { return Get(Compare.Always); } set { Set(value); } }
		public int ReferenceAlpha { get { return Get(0); } set { Set(value); } }
		public bool FogEnable { get { return Get(false); } set { Set(value); } }
		public Color FogColor { get { return Get(Color.FromArgb(0)); } set { Set(value); } }
		public float FogStart { get { return Get(0f); } set { Set(value); } }
		public float FogEnd { get { return Get(1f); } set { Set(value); } }
		public FogMode FogTableMode { get { return Get(FogMode.None); } set { Set(value); } }
		public bool StencilEnable { get { return Get(false); } set { Set(value); } }
		public Compare StencilFunction { get { return Get(Compare.Always); } set { Set(value); } }
		public StencilOperation StencilFail { get { return Get(StencilOperation.Keep); } set { Set(value); } }
		public StencilOperation StencilZBufferFail { get { return Get(StencilOperation.Keep); } set { Set(value); } }
		public StencilOperation StencilPass { get { return Get(StencilOperation.Keep); } set { Set(value); } }
		public int ReferenceStencil { get { return Get(0); } set { Set(value); } }
		public int StencilMask { get { return Get(-1); } set { Set(value); } }
		public int StencilWriteMask { get { return Get(-1); } set { Set(value); } }
	}

	public partial class SamplerStateManager : StateSet
	{
		public TextureFilter MagFilter { get { return Get(TextureFilter.Point); } set { Set(value); } }
		public TextureFilter MinFilter { get { return Get(TextureFilter.Point); } set { Set(value); } }
		public TextureFilter MipFilter { get { return Get(TextureFilter.None); } set { Set(value); } }
	}

	public partial class TextureStateManager : StateSet
	{
		internal int stage;
		public TextureOperation ColorOperation { get { return Get(stage == 0 ? TextureOperation.Modulate : TextureOperation.Disable); } set { Set(value); } }
		public TextureArgument ColorArgument1 { get { return Get(TextureArgument.TextureColor); } set { Set(value); } }
		public TextureArgument ColorArgument2 { get { return Get(TextureArgument.Current); } set { Set(value); } }
		public TextureOperation AlphaOperation { get { return Get(stage == 0 ? TextureOperation.SelectArg1 : TextureOperation.Disable); } set { Set(value); } }
		public TextureArgument AlphaArgument1 { get { return Get(TextureArgument.TextureColor); } set { Set(value); } }
		public TextureArgument AlphaArgument2 { get { return Get(TextureArgument.Current); } set { Set(value); } }
		public int TextureCoordinateIndex { get { return Get(stage); } set { Set(value); } }
	}

	/// <summary>As Direct3D's lights: set the values, then Update commits them (nothing to commit here).</summary>
	public partial class Light : StateSet
	{
		public bool Enabled { get { return Get(false); } set { Set(value); } }
		public LightType Type { get { return Get(LightType.Directional); } set { Set(value); } }
		public Color Diffuse { get { return Get(Color.FromArgb(0, 255, 255, 255)); } set { Set(value); } }
		public Vector3 Direction { get { return Get(new Vector3(0, 0, 1)); } set { Set(value); } }
		public void Update() { }
	}

	/// <summary>Indexed sets of states, made on first use.</summary>
	public class StateCollection<T> where T : StateSet, new()
	{
		internal List<T> items = new List<T>();

		public T this[int index]
		{
			get
			{
				while (items.Count <= index)
				{
					T t = new T();
					TextureStateManager ts = t as TextureStateManager;
					if (ts != null)
						ts.stage = items.Count;
					items.Add(t);
				}
				return items[index];
			}
		}

		internal void CopyFrom(StateCollection<T> source)
		{
			for (int i = 0; i < Math.Max(items.Count, source.items.Count); i++)
				this[i].CopyFrom(i < source.items.Count ? source.items[i] : new T());
		}
	}
	public partial class SamplerStateManagerCollection : StateCollection<SamplerStateManager> { }
	public partial class TextureStateManagerCollection : StateCollection<TextureStateManager> { }
	public partial class LightsCollection : StateCollection<Light> { }

	public partial class Transforms
	{
		internal Dictionary<TransformType, Matrix> matrices = new Dictionary<TransformType, Matrix>();

		public Matrix World { get { return this[TransformType.World]; } set { this[TransformType.World] = value; } }
		public Matrix View { get { return this[TransformType.View]; } set { this[TransformType.View] = value; } }
		public Matrix Projection { get { return this[TransformType.Projection]; } set { this[TransformType.Projection] = value; } }

		internal Matrix this[TransformType state]
		{
			get
			{
				Matrix m;
				return matrices.TryGetValue(state, out m) ? m : Matrix.Identity;
			}
			set { matrices[state] = value; }
		}
	}

	/// <summary>Everything a state block captures.</summary>
	internal sealed class DeviceState
	{
		public Transforms Transform = new Transforms();
		public RenderStates RenderState = new RenderStates();
		public SamplerStateManagerCollection SamplerState = new SamplerStateManagerCollection();
		public TextureStateManagerCollection TextureState = new TextureStateManagerCollection();
		public LightsCollection Lights = new LightsCollection();
		public Material Material;
		public Viewport Viewport;
		public IndexBuffer Indices;
		public VertexFormats VertexFormat;

		/// <summary>Copies the values of source into this set, keeping this set's objects.</summary>
		public void CopyFrom(DeviceState s)
		{
			Transform.matrices = new Dictionary<TransformType, Matrix>(s.Transform.matrices);
			RenderState.CopyFrom(s.RenderState);
			SamplerState.CopyFrom(s.SamplerState);
			TextureState.CopyFrom(s.TextureState);
			Lights.CopyFrom(s.Lights);
			Material = s.Material;
			Viewport = s.Viewport;
			Indices = s.Indices;
			VertexFormat = s.VertexFormat;
		}
	}

	/// <summary>Captures the device's state when made and on Capture; Apply puts it back. Every type
	/// captures all of it.</summary>
	public partial class StateBlock : IDisposable
	{
		Device device;
		DeviceState saved = new DeviceState();

		public StateBlock(Device device, StateBlockType type)
		{
			this.device = device;
			Capture();
		}
		public void Capture() { saved.CopyFrom(device.state); }
		public void Apply() { device.state.CopyFrom(saved); }
		/// <summary>
		/// Does nothing here; in Managed DirectX this releases the Direct3D state block.
		/// </summary>
		public void Dispose() { }
	}

	public partial class Device : IDisposable
	{
		internal DeviceState state;
		Control window;
		PresentParameters presentParams;
		Surface[] renderTargets = new Surface[4];
		Surface depthStencil;
		bool disposed;

		public event EventHandler DeviceLost { add { } remove { } }
		public event EventHandler DeviceReset { add { } remove { } }
		public event EventHandler Disposing;

		/// <summary>
		/// Adapter, device type and behavior flags are ignored and creation never fails, unlike
		/// Managed DirectX, which throws when the device cannot be made.
		/// </summary>
		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
		{
			window = renderWindow;
			Reset(presentationParameters);
		}

		/// <summary>As Direct3D's Reset: a new back buffer of the window's client size, the viewport
		/// covering it, and every state back to its default.</summary>
		public void Reset(params PresentParameters[] presentationParameters)
		{
			// Only the first set of parameters is read, and the back buffer always takes the
			// window's client size; in Managed DirectX the size comes from BackBufferWidth and
			// BackBufferHeight, with the client area used only when they are zero in windowed
			// mode.
			presentParams = presentationParameters[0];
			Control w = presentParams.DeviceWindow != null ? presentParams.DeviceWindow : window;
			int width = w.ClientSize.Width;
			int height = w.ClientSize.Height;
			state = new DeviceState();
			state.RenderState.ZBufferEnable = presentParams.EnableAutoDepthStencil;
			renderTargets = new Surface[4];
			SetRenderTarget(0, new Surface(width, height, presentParams.BackBufferFormat));
			depthStencil = presentParams.EnableAutoDepthStencil ?
				new Surface(width, height, (Format)presentParams.AutoDepthStencilFormat) : null;
		}


		public Transforms Transform { get { return state.Transform; } }
		public Matrix GetTransform(TransformType state) { return this.state.Transform[state]; }
		/// <summary>
		/// Any viewport is stored as given; Direct3D rejects one that does not fit inside the
		/// current render target.
		/// </summary>
		public Viewport Viewport { get { return state.Viewport; } set { state.Viewport = value; } }
		public RenderStates RenderState { get { return state.RenderState; } }
		public SamplerStateManagerCollection SamplerState { get { return state.SamplerState; } }
		public TextureStateManagerCollection TextureState { get { return state.TextureState; } }
		public LightsCollection Lights { get { return state.Lights; } }
		public Material Material { get { return state.Material; } set { state.Material = value; } }
		public IndexBuffer Indices { get { return state.Indices; } set { state.Indices = value; } }
		public VertexFormats VertexFormat { get { return state.VertexFormat; } set { state.VertexFormat = value; } }

		public void SetTexture(int stage, BaseTexture texture) { }
		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes) { }

		public Surface GetRenderTarget(int renderTargetIndex) { return renderTargets[renderTargetIndex]; }

		/// <summary>As Direct3D: setting target 0 also sets the viewport to the whole new target.</summary>
		public void SetRenderTarget(int renderTargetIndex, Surface renderTarget)
		{
			renderTargets[renderTargetIndex] = renderTarget;
			if (renderTargetIndex == 0 && renderTarget != null)
			{
				Viewport v = new Viewport();
				v.Width = renderTarget.Description.Width;
				v.Height = renderTarget.Description.Height;
				v.MaxZ = 1;
				state.Viewport = v;
			}
		}
		public Surface DepthStencilSurface { get { return depthStencil; } set { depthStencil = value; } }

		/// <summary>
		/// Multisample type, quality and lockable are ignored, and the surface is made from size
		/// and format alone.
		/// </summary>
		public Surface CreateRenderTarget(int width, int height, Format format, MultiSampleType multiSample, int multiSampleQuality, bool lockable)
		{
			return new Surface(width, height, format);
		}

		/// <summary>The device is never lost, so this never throws.</summary>
		public void TestCooperativeLevel() { }

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) { }
		public void Clear(ClearFlags flags, int color, float zdepth, int stencil) { }
		public void BeginScene() { }
		public void EndScene() { }
		public void Present() { }
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
		public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primCount) { }
		public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData) { }

		/// <summary>
		/// Raises Disposing only on the first call and frees nothing, whereas the Managed DirectX
		/// device releases its Direct3D device.
		/// </summary>
		public void Dispose()
		{
			if (disposed)
				return;
			if (Disposing != null)
				Disposing(this, EventArgs.Empty);
			disposed = true;
		}
	}
}
