using System;
using System.Windows.Forms;

using DebugLib;
using MathLib;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace ScreenLib
{
	class ImposterAngleException : Exception
	{
		public ImposterAngleException()
		{
		}
	}

	public struct ImposterVertex
	{   
		public Vector3 v;
		public float tu, tv;   // The (u,v) texture coordinates
		/// <summary>
		/// These format flags match the field layout: a position followed by one UV pair.
		/// </summary>
		public static readonly VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;
    
	};
}
