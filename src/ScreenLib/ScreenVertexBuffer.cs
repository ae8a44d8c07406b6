using System;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace ScreenLib
{
	public class ScreenVertexBuffer
	{
		//debug information
		public int Size
		{get{return size;}}

		public VertexBuffer VB = null;
		
		protected int size = 0;
		protected Type vertexType;
		
		public ScreenVertexBuffer (	Type type, int numVertices, 
									ScreenManager SM, 
									Usage usage, VertexFormats format,  Pool memoryPool)
		{
			vertexType = type;
			
			// Any failure leaves VB null and Size 0; callers need to check VB before using it.
			try
			{
				VB = new VertexBuffer(type, numVertices, SM.device, 
									usage, format, memoryPool);
				size = numVertices;
			}
			catch (System.OutOfMemoryException)
			{
				size = 0;
				VB = null;
			}
			catch (Microsoft.DirectX.Direct3D.OutOfVideoMemoryException)
			{
				size = 0;
				VB = null;
			}
			catch
			{
				size = 0;
				VB = null;
			}
		}
		
		//fill
		public void Fill(Array array)
		{
			try
			{
				// Lock(0,0) locks the whole buffer, and Discard drops its old contents, so the
				// array must supply the full data each time.
				Microsoft.DirectX.GraphicsStream stm = VB.Lock(0, 0, LockFlags.Discard);
				stm.Write(array);
				VB.Unlock();
			}
			catch
			{
				//ignore an error, for now...
			}
		}
	}
}
