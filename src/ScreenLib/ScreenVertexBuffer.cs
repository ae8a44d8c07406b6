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
			
			// Any failure leaves VB null and Size 0, and Fill then throws.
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
			// Lock(0,0) locks the whole buffer, and Discard drops its old contents, so the
			// array must supply the full data each time. A failure, including a null VB, goes on
			// to the caller, and the buffer is unlocked.
			Microsoft.DirectX.GraphicsStream stm = VB.Lock(0, 0, LockFlags.Discard);
			try
			{
				stm.Write(array);
			}
			finally
			{
				VB.Unlock();
			}
		}
	}
}
