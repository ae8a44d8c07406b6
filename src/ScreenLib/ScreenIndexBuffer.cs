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
            // Always makes 32-bit indices whatever bit32 says. If creation fails, Size stays 0 and
            // IB stays null.
            IB = new IndexBuffer(typeof(int), numIndices, SM.device, Usage.None, Pool.Managed);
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
            IB = new IndexBuffer(typeof(int), numIndices, SM.device, usage, pool);
            size = numIndices;
         } 
         catch
         {
            size = 0;
         }
      }

      public void Fill(Array array)
      {
         try
         {
            // Lock with size 0 locks the whole buffer. Any failure, including a null IB, is
            // silently ignored.
            GraphicsStream gs = IB.Lock(0, 0, 0);
            gs.Write(array);
            IB.Unlock();
         }
         catch{}
      }
   }

}
