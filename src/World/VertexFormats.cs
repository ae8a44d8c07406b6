/*
 * Defines vertex layouts for points, water and terrain, each pairing its fields with a matching
 * Direct3D vertex format, and a holder grouping terrain vertex and index buffers with point
 * arrays.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
namespace World
{
	public struct PointVertex
	{
		public Vector3		v;
		public int			color;

		/// <summary>
		/// Field order must match the format's layout: position, then the 32-bit diffuse color.
		/// </summary>
		public static readonly VertexFormats	Format = VertexFormats.Diffuse | VertexFormats.Position;
	}

	public struct WaterVertex
	{
		public Vector3		v;
		public int			color;
		public float		tu;
		public float		tv;

		public static readonly VertexFormats	Format = VertexFormats.Diffuse | VertexFormats.Texture1 | VertexFormats.Position;
	}

	public struct TerrainVertex
	{
		public float		X;
		public float		Y;
		public float		Z;
	    
		/// <summary>
		/// Normal
		/// </summary>
		public float		NX;
		public float		NY;
		public float		NZ;

		public float		Tu;
		public float		Tv;	
		public float		Tu2;
		public float		Tv2;
		public float		Tu3;
		public float		Tv3;


		/// <summary>
		/// Texture3 declares three coordinate pairs, matching Tu through Tv3 in order.
		/// </summary>
		public static readonly VertexFormats	Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture3;
	};

	public class TerrainBuffers
	{
		public ScreenLib.ScreenVertexBuffer		VB;
		public ScreenLib.ScreenIndexBuffer		IB;
		
	    public PointVertex[] pointList = null;
		public PointVertex[] normalLineList = null;

	}

}
