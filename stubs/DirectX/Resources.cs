// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D resources): vertex and index buffers,
// textures and surfaces keep in memory what is written to them and give it back typed, as the callers
// cast it; TextureLoader reads the real image through System.Drawing. Nothing is ever drawn.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX
{
	/// <summary>A stream over the locked part of a buffer or surface: what is written goes straight into
	/// it.</summary>
	public partial class GraphicsStream : Stream
	{
		Array data;
		int start;
		int length;
		long position;

		internal GraphicsStream(Array data, int start, int length)
		{
			this.data = data;
			this.start = start;
			this.length = length;
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return true; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { return length; } }
		public override long Position { get { return position; } set { position = value; } }
		public override void Flush() { }
		public override void SetLength(long value) { throw new NotSupportedException(); }

		public override long Seek(long offset, SeekOrigin origin)
		{
			position = offset + (origin == SeekOrigin.Begin ? 0 : origin == SeekOrigin.Current ? position : length);
			return position;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int n = (int)Math.Max(0, Math.Min(count, length - position));
			Direct3D.Store.Copy(data, start + (int)position, buffer, offset, n);
			position += n;
			return n;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			WriteBytes(buffer, offset, count);
		}

		/// <summary>Writes an array (all its elements) or a single structure.</summary>
		public void Write(object value)
		{
			Array a = value as Array;
			if (a == null)
			{
				a = Array.CreateInstance(value.GetType(), 1);
				a.SetValue(value, 0);
			}
			WriteBytes(a, 0, Direct3D.Store.ByteSize(a));
		}

		void WriteBytes(Array source, int offset, int count)
		{
			if (count > length - position)
				throw new InvalidOperationException("Write past the end of the locked data.");
			Direct3D.Store.Copy(source, offset, data, start + (int)position, count);
			position += count;
		}
	}
}

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>The memory of a buffer or surface, kept as a typed array.</summary>
	internal sealed class Store
	{
		internal Array data;
		Array locked;
		int lockedAt;

		public Store(Array data) { this.data = data; }

		public int ByteLength { get { return ByteSize(data); } }
		public static int ByteSize(Array a) { return a.Length * Marshal.SizeOf(a.GetType().GetElementType()); }

		/// <summary>The data from offsetBytes on as an array of type (shaped by ranks when given): the
		/// storage itself where it already has that form, otherwise a copy written back by Unlock.</summary>
		public Array Lock(int offsetBytes, Type type, int[] ranks)
		{
			if (offsetBytes == 0 && data.Rank == 1 && type == data.GetType().GetElementType() &&
				(ranks == null || ranks.Length == 0 || (ranks.Length == 1 && ranks[0] == data.Length)))
				return data;
			if (ranks == null || ranks.Length == 0)
				ranks = new int[] { (ByteLength - offsetBytes) / Marshal.SizeOf(type) };
			Array a = Array.CreateInstance(type, ranks);
			Copy(data, offsetBytes, a, 0, Math.Min(ByteSize(a), ByteLength - offsetBytes));
			locked = a;
			lockedAt = offsetBytes;
			return a;
		}

		public GraphicsStream LockStream(int offsetBytes, int sizeBytes)
		{
			return new GraphicsStream(data, offsetBytes, sizeBytes > 0 ? sizeBytes : ByteLength - offsetBytes);
		}

		public void Unlock()
		{
			if (locked != null)
				Copy(locked, 0, data, lockedAt, Math.Min(ByteSize(locked), ByteLength - lockedAt));
			locked = null;
		}

		/// <summary>Copies count bytes between arrays of blittable elements.</summary>
		public static unsafe void Copy(Array source, int sourceOffset, Array destination, int destinationOffset, int count)
		{
			if (sourceOffset < 0 || destinationOffset < 0 || sourceOffset + count > ByteSize(source))
				throw new ArgumentOutOfRangeException("count");
			GCHandle s = GCHandle.Alloc(source, GCHandleType.Pinned);
			GCHandle d = GCHandle.Alloc(destination, GCHandleType.Pinned);
			try
			{
				Buffer.MemoryCopy((byte*)s.AddrOfPinnedObject() + sourceOffset, (byte*)d.AddrOfPinnedObject() + destinationOffset,
					ByteSize(destination) - destinationOffset, count);
			}
			finally
			{
				s.Free();
				d.Free();
			}
		}
	}

	public abstract partial class Resource : IDisposable
	{
		public void Dispose() { }
	}

	public partial class VertexBuffer : Resource
	{
		Store store;

		/// <summary>Room for numVerts vertices of the given type.</summary>
		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
		{
			store = new Store(Array.CreateInstance(typeVertexType, numVerts));
		}

		/// <summary>Lock(offset, flags) gives the vertices from offset on, typed; Lock(offset, size,
		/// flags) a stream over size bytes (0: all the rest).</summary>
		public Array Lock(int offsetToLock, LockFlags flags) { return store.Lock(offsetToLock, store.data.GetType().GetElementType(), null); }
		public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags) { return store.LockStream(offsetToLock, sizeToLock); }
		public void Unlock() { store.Unlock(); }
	}

	public partial class IndexBuffer : Resource
	{
		Store store;

		/// <summary>Room for numberIndices indices of typeIndexType (int or short).</summary>
		public IndexBuffer(Type typeIndexType, int numberIndices, Device device, Usage usage, Pool pool)
		{
			store = new Store(Array.CreateInstance(typeIndexType, numberIndices));
		}

		public Array Lock(int offsetToLock, LockFlags flags) { return store.Lock(offsetToLock, store.data.GetType().GetElementType(), null); }
		public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags) { return store.LockStream(offsetToLock, sizeToLock); }
		public void Unlock() { store.Unlock(); }
	}

	public partial struct SurfaceDescription
	{
		public Format Format;
		public int Width;
		public int Height;
	}

	/// <summary>A surface's pixels, kept as bytes in its format (made on first use).</summary>
	public partial class Surface : Resource
	{
		SurfaceDescription description;
		Store store;

		internal Surface(int width, int height, Format format)
		{
			description.Width = width;
			description.Height = height;
			description.Format = format;
		}

		public SurfaceDescription Description { get { return description; } }
		internal byte[] Bytes
		{
			get
			{
				if (store == null)
					store = new Store(new byte[description.Width * description.Height * 4]);
				return (byte[])store.data;
			}
		}

		/// <summary>The pixels as an array of typeLock shaped by ranks (e.g. uint [rows, columns]);
		/// what is written to it is kept at UnlockRectangle.</summary>
		public Array LockRectangle(Type typeLock, LockFlags flags, params int[] ranks)
		{
			byte[] b = Bytes;
			return store.Lock(0, typeLock, ranks);
		}
		public void UnlockRectangle()
		{
			if (store != null)
				store.Unlock();
		}

		/// <summary>Fills this surface (half the size) from a 4-byte-per-pixel source, taking each 2x2
		/// block's top-left pixel (point) or its average.</summary>
		internal void ShrinkFrom(Surface source, bool point)
		{
			byte[] s = source.Bytes, d = Bytes;
			int sw = source.description.Width, sh = source.description.Height;
			for (int y = 0; y < description.Height; y++)
				for (int x = 0; x < description.Width; x++)
					for (int c = 0; c < 4; c++)
					{
						int x0 = Math.Min(2 * x, sw - 1), x1 = Math.Min(2 * x + 1, sw - 1);
						int y0 = Math.Min(2 * y, sh - 1), y1 = Math.Min(2 * y + 1, sh - 1);
						int v = s[(y0 * sw + x0) * 4 + c];
						if (!point)
							v = (v + s[(y0 * sw + x1) * 4 + c] + s[(y1 * sw + x0) * 4 + c] + s[(y1 * sw + x1) * 4 + c] + 2) / 4;
						d[(y * description.Width + x) * 4 + c] = (byte)v;
					}
		}
	}

	public abstract partial class BaseTexture : Resource
	{
		internal Surface[] levels;
		TextureFilter autoGenerateFilterType = TextureFilter.Linear;

		public TextureFilter AutoGenerateFilterType { get { return autoGenerateFilterType; } set { autoGenerateFilterType = value; } }

		/// <summary>Rebuilds every smaller level from the one above it.</summary>
		public void GenerateMipSubLevels()
		{
			for (int i = 1; i < levels.Length; i++)
				levels[i].ShrinkFrom(levels[i - 1], autoGenerateFilterType == TextureFilter.Point);
		}
	}

	public partial class Texture : BaseTexture
	{
		/// <summary>numLevels 0 makes the whole chain of levels down to 1x1.</summary>
		public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool)
		{
			if (numLevels <= 0)
				for (numLevels = 1; (Math.Max(width, height) >> numLevels) > 0; numLevels++) { }
			levels = new Surface[numLevels];
			for (int i = 0; i < numLevels; i++)
				levels[i] = new Surface(Math.Max(1, width >> i), Math.Max(1, height >> i), format);
		}

		public SurfaceDescription GetLevelDescription(int level) { return levels[level].Description; }
		public Surface GetSurfaceLevel(int level) { return levels[level]; }

		public Array LockRectangle(Type typeLock, int level, LockFlags flags, params int[] ranks)
		{
			return levels[level].LockRectangle(typeLock, flags, ranks);
		}
		public void UnlockRectangle(int level) { levels[level].UnlockRectangle(); }
	}

	public sealed partial class TextureLoader
	{
		/// <summary>As D3DX: reads the image (through a FileStream, so the IO path mapping applies),
		/// sizes it up to powers of two, A8R8G8B8 when it has alpha and X8R8G8B8 otherwise, with the
		/// whole chain of levels. Throws when the file is missing or is no image.</summary>
		public static Texture FromFile(Device device, string srcFile)
		{
			using (FileStream fs = new FileStream(srcFile, FileMode.Open, FileAccess.Read))
			using (Bitmap image = new Bitmap(fs))
			{
				int w = 1, h = 1;
				while (w < image.Width) w *= 2;
				while (h < image.Height) h *= 2;
				Format f = Image.IsAlphaPixelFormat(image.PixelFormat) ? Format.A8R8G8B8 : Format.X8R8G8B8;
				Texture t = new Texture(device, w, h, 0, Usage.None, f, Pool.Managed);
				using (Bitmap b = new Bitmap(w, h, PixelFormat.Format32bppArgb))
				{
					using (Graphics g = Graphics.FromImage(b))
					{
						g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
						g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
						g.DrawImage(image, new Rectangle(0, 0, w, h));
					}
					BitmapData bd = b.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
					byte[] d = t.levels[0].Bytes;
					for (int y = 0; y < h; y++)
						Marshal.Copy(bd.Scan0 + y * bd.Stride, d, y * w * 4, w * 4);
					b.UnlockBits(bd);
				}
				t.GenerateMipSubLevels();
				return t;
			}
		}
	}

	/// <summary>A mesh that keeps nothing; DrawSubset draws nothing.</summary>
	public partial class Mesh
	{
		public static Mesh Sphere(Device device, float radius, int slices, int stacks)
		{
			return new Mesh();
		}
		/// <summary>The adjacency is not worked out: it comes back null.</summary>
		public static Mesh Sphere(Device device, float radius, int slices, int stacks, out GraphicsStream adjacency)
		{
			adjacency = null;
			return Sphere(device, radius, slices, stacks);
		}
		public static Mesh Box(Device device, float width, float height, float depth, out GraphicsStream adjacency)
		{
			adjacency = null;
			return new Mesh();
		}

		/// <summary>Only checks that the file can be opened (throws when it cannot); nothing is read.</summary>
		public static Mesh FromFile(string filename, MeshFlags options, Device device)
		{
			new FileStream(filename, FileMode.Open, FileAccess.Read).Close();
			return new Mesh();
		}

		public void DrawSubset(int attributeID) { }
	}

	public partial class Sprite { }

	/// <summary>A font that draws nothing.</summary>
	public partial class Font
	{
		System.Drawing.Font font;

		public Font(Device device, System.Drawing.Font font) { this.font = font; }
		public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color) { return 0; }
	}

	public partial class Effect { }
	public partial class EffectPool { }
	public partial class RenderToSurface { }

	public sealed partial class CustomVertex
	{
		public struct TransformedColored
		{
			public float X, Y, Z, Rhw;
			public int Color;
			public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse;
		}

		public struct TransformedColoredTextured
		{
			public float X, Y, Z, Rhw;
			public int Color;
			public float Tu, Tv;
			public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse | VertexFormats.Texture1;
		}
	}

	/// <summary>As ID3DXMatrixStack: starts with the identity; popping the last matrix does nothing.</summary>
	public partial class MatrixStack
	{
		System.Collections.Generic.List<Matrix> stack = new System.Collections.Generic.List<Matrix>(new Matrix[] { Matrix.Identity });

		public Matrix Top { get { return stack[stack.Count - 1]; } }
		public void Push() { stack.Add(Top); }
		public void Pop()
		{
			if (stack.Count > 1)
				stack.RemoveAt(stack.Count - 1);
		}
		public void LoadIdentity() { LoadMatrix(Matrix.Identity); }
		public void LoadMatrix(Matrix matrix) { stack[stack.Count - 1] = matrix; }
		/// <summary>Top = Top * matrix.</summary>
		public void MultiplyMatrix(Matrix matrix) { LoadMatrix(Top * matrix); }
	}

	public partial struct IntersectInformation { }

	public sealed partial class Geometry
	{
		/// <summary>As D3DXIntersectTri: both faces count; the hit is p0 + u (p1 - p0) + v (p2 - p0) =
		/// rayPosition + dist rayDirection, with u, v, u + v in 0..1 and dist at least 0.</summary>
		public static bool IntersectTri(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 rayPosition, Vector3 rayDirection, out IntersectInformation intersectInformation)
		{
			intersectInformation = new IntersectInformation();
			Vector3 e1 = p1 - p0, e2 = p2 - p0;
			Vector3 p = Vector3.Cross(rayDirection, e2);
			float det = Vector3.Dot(e1, p);
			if (det == 0)
				return false;
			Vector3 t = rayPosition - p0;
			Vector3 q = Vector3.Cross(t, e1);
			float u = Vector3.Dot(t, p) / det, v = Vector3.Dot(rayDirection, q) / det, dist = Vector3.Dot(e2, q) / det;
			if (u < 0 || v < 0 || u + v > 1 || dist < 0)
				return false;
			return true;
		}
	}
}
