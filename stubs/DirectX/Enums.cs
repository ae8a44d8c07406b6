// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): the enumerations the engine uses,
// with the values of their Direct3D 9 counterparts. Nothing here draws.
using System;

namespace Microsoft.DirectX.Direct3D
{
	public enum DeviceType { Hardware = 1, Reference = 2, Software = 3 }

	[Flags]
	public enum CreateFlags
	{
		FpuPreserve = 0x2, MultiThreaded = 0x4, PureDevice = 0x10, SoftwareVertexProcessing = 0x20,
		HardwareVertexProcessing = 0x40, MixedVertexProcessing = 0x80
	}

	public enum PresentInterval { Default = 0, One = 1, Two = 2, Three = 4, Four = 8, Immediate = unchecked((int)0x80000000) }

	public enum SwapEffect { Discard = 1, Flip = 2, Copy = 3 }

	public enum Format
	{
		Unknown = 0, R8G8B8 = 20, A8R8G8B8 = 21, X8R8G8B8 = 22, R5G6B5 = 23, X1R5G5B5 = 24, A1R5G5B5 = 25,
		A4R4G4B4 = 26, A8 = 28, L8 = 50, D16 = 80, D24S8 = 75, D24X8 = 77, D32 = 71
	}

	public enum DepthFormat { Unknown = 0, D16Lockable = 70, D32 = 71, D15S1 = 73, D24S8 = 75, D24X8 = 77, D16 = 80 }

	public enum MultiSampleType { None = 0, NonMaskable = 1, TwoSamples = 2, FourSamples = 4 }

	public enum TransformType
	{
		View = 2, Projection = 3, Texture0 = 16, Texture1 = 17, Texture2 = 18, Texture3 = 19, World = 256
	}

	[Flags]
	public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }

	[Flags]
	public enum Usage
	{
		None = 0, RenderTarget = 0x1, DepthStencil = 0x2, WriteOnly = 0x8, SoftwareProcessing = 0x10,
		Points = 0x40, Dynamic = 0x200, AutoGenerateMipMap = 0x400
	}

	public enum Pool { Default = 0, Managed = 1, SystemMemory = 2, Scratch = 3 }

	[Flags]
	public enum VertexFormats
	{
		None = 0, Position = 0x2, Transformed = 0x4, Normal = 0x10, PointSize = 0x20, Diffuse = 0x40,
		Specular = 0x80, Texture0 = 0, Texture1 = 0x100, Texture2 = 0x200, Texture3 = 0x300, Texture4 = 0x400
	}

	[Flags]
	public enum LockFlags
	{
		None = 0, ReadOnly = 0x10, NoSystemLock = 0x800, NoOverwrite = 0x1000, Discard = 0x2000,
		DoNotWait = 0x4000, NoDirtyUpdate = 0x8000
	}

	public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }

	public enum TextureFilter { None = 0, Point = 1, Linear = 2, Anisotropic = 3, PyramidalQuad = 6, GaussianQuad = 7 }

	public enum TextureOperation
	{
		Disable = 1, SelectArg1 = 2, SelectArg2 = 3, Modulate = 4, Modulate2X = 5, Modulate4X = 6, Add = 7,
		AddSigned = 8, AddSigned2X = 9, Subtract = 10, AddSmooth = 11, BlendDiffuseAlpha = 12,
		BlendTextureAlpha = 13, BlendFactorAlpha = 14, BlendCurrentAlpha = 16, DotProduct3 = 24, Lerp = 26
	}

	public enum TextureArgument
	{
		Diffuse = 0, Current = 1, TextureColor = 2, TFactor = 3, Specular = 4, Temp = 5, Constant = 6,
		Complement = 0x10, AlphaReplicate = 0x20
	}

	public enum Cull { None = 1, Clockwise = 2, CounterClockwise = 3 }

	public enum Compare { Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }

	public enum Blend
	{
		Zero = 1, One = 2, SourceColor = 3, InvSourceColor = 4, SourceAlpha = 5, InvSourceAlpha = 6,
		DestinationAlpha = 7, InvDestinationAlpha = 8, DestinationColor = 9, InvDestinationColor = 10,
		SourceAlphaSat = 11, BothSourceAlpha = 12, BothInvSourceAlpha = 13, BlendFactor = 14, InvBlendFactor = 15
	}

	public enum BlendOperation { Add = 1, Subtract = 2, RevSubtract = 3, Min = 4, Max = 5 }

	public enum FillMode { Point = 1, WireFrame = 2, Solid = 3 }

	public enum ShadeMode { Flat = 1, Gouraud = 2, Phong = 3 }

	public enum StencilOperation
	{
		Keep = 1, Zero = 2, Replace = 3, IncrementSaturation = 4, DecrementSaturation = 5, Invert = 6,
		Increment = 7, Decrement = 8
	}

	public enum FogMode { None = 0, Exp = 1, Exp2 = 2, Linear = 3 }

	public enum LightType { Point = 1, Spot = 2, Directional = 3 }

	public enum StateBlockType { All = 1, PixelState = 2, VertexState = 3 }

	[Flags]
	public enum DrawTextFormat
	{
		None = 0, Top = 0, Left = 0, Center = 0x1, Right = 0x2, VerticalCenter = 0x4, Bottom = 0x8,
		WordBreak = 0x10, SingleLine = 0x20, ExpandTabs = 0x40, NoClip = 0x100
	}

	[Flags]
	public enum MeshFlags { Use32Bit = 0x1, SystemMemory = 0x110, Managed = 0x220 }
}
