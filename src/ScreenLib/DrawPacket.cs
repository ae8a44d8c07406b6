/*
 * Bundles an effect, its world, view and projection matrices, and a vertex buffer and index buffer
 * into one object. The constructor keeps references to the effect and buffers and stores copies of
 * the matrices.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ScreenLib
{
	public class DrawPacket
	{

		private Effect effect;

		private Matrix world;
		private Matrix view;
		private Matrix projection;

		private VertexBuffer vb;
		private IndexBuffer ib;
		public DrawPacket(Effect _effect, Matrix _world, Matrix _view, Matrix _projection, VertexBuffer _vb, IndexBuffer _ib)
		{
			effect = _effect;

			world = _world;
			view = _view;
			projection = _projection;

			vb = _vb;
			ib = _ib;
		}
	}
}
