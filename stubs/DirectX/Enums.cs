// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): the enumerations the engine uses,
// with the values of their Direct3D 9 counterparts. Nothing here draws.
using System;

namespace Microsoft.DirectX.Direct3D
{
	public enum DeviceType { Hardware = 1 }

	[Flags]
	public enum CreateFlags { HardwareVertexProcessing = 0x40 }

	public enum PresentInterval { Immediate = unchecked((int)0x80000000) }

	public enum SwapEffect { Discard = 1 }

	public enum Format { A8R8G8B8 = 21, X8R8G8B8 = 22 }

	public enum DepthFormat { D24S8 = 75 }

	public enum MultiSampleType { None = 0 }

	public enum TransformType { View = 2, Projection = 3, World = 256 }

	[Flags]
	public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }

	[Flags]
	public enum Usage { None = 0, RenderTarget = 0x1, WriteOnly = 0x8, Dynamic = 0x200 }

	public enum Pool { Default = 0, Managed = 1 }

	[Flags]
	public enum VertexFormats
	{
		Position = 0x2, Transformed = 0x4, Normal = 0x10, Diffuse = 0x40, Texture1 = 0x100, Texture3 = 0x300
	}

	[Flags]
	public enum LockFlags { None = 0, Discard = 0x2000 }

	public enum PrimitiveType { PointList = 1, TriangleList = 4, TriangleStrip = 5 }

	public enum TextureFilter { None = 0, Point = 1, Linear = 2 }

	public enum TextureOperation { Disable = 1, SelectArg1 = 2, Modulate = 4 }

	public enum TextureArgument { Diffuse = 0, Current = 1, TextureColor = 2 }

	public enum Cull { None = 1, Clockwise = 2, CounterClockwise = 3 }

	public enum Compare { LessEqual = 4, GreaterEqual = 7, Always = 8 }

	public enum Blend { Zero = 1, One = 2, SourceColor = 3, SourceAlpha = 5, InvSourceAlpha = 6 }

	public enum BlendOperation { Add = 1 }

	public enum FillMode { Point = 1, WireFrame = 2, Solid = 3 }

	public enum ShadeMode { Flat = 1, Gouraud = 2 }

	public enum StencilOperation { Keep = 1, Increment = 7, Decrement = 8 }

	public enum FogMode { None = 0, Linear = 3 }

	public enum LightType { Directional = 3 }

	public enum StateBlockType { All = 1 }

	[Flags]
	public enum DrawTextFormat { None = 0 }

	/// <summary>
	/// No members here, unlike Managed DirectX, whose MeshFlags lists the mesh creation options;
	/// the other enumerations here also hold only some of their members.
	/// </summary>
	[Flags]
	public enum MeshFlags { }
}
