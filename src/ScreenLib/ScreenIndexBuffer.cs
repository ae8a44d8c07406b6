using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;





namespace ScreenLib
{
   public class ScreenIndexBuffer
   {
      public IndexBuffer IB;


      protected int size = 0;
      public int Size {get{return size;}}

      public ScreenIndexBuffer(ScreenManager SM, int numIndices, bool bit32)               
      {
         try
         {
            // 32-bit indices with bit32, else 16-bit. If creation fails, Size stays 0 and IB stays
            // null.
            IB = new IndexBuffer(bit32 ? typeof(int) : typeof(short), numIndices, SM.device, Usage.None, Pool.Managed);
            size = numIndices;
         } 
         catch
         {
            size = 0;
         }
      }






      public ScreenIndexBuffer(ScreenManager SM, int numIndices, bool bit32, Usage usage, Pool pool)               
      {
         try
         {
            IB = new IndexBuffer(bit32 ? typeof(int) : typeof(short), numIndices, SM.device, usage, pool);
            size = numIndices;
         } 
         catch
         {
            size = 0;
         }
      }

      public void Fill(Array array)
      {
         // Lock with size 0 locks the whole buffer. The buffer is unlocked even when the write
         // fails, and any failure, including a null IB, goes on to the caller.
         GraphicsStream gs = IB.Lock(0, 0, 0);
         try
         {
            gs.Write(array);
         }
         finally
         {
            IB.Unlock();
         }
      }
   }

}
