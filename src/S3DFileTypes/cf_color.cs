/*
 * Holds an RGBA color as four packed floats from a file record and converts it to a Color by
 * scaling each channel by 255.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;



namespace S3DFileTypes
{
   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct cf_color
   {
      public float r;
      public float g;
      public float b;
      public float a;


      public Color GetColor()
      {
         // The cast truncates, so 1.0 gives 255 and 0.5 gives 127.
         return Color.FromArgb((int)(255*a), (int)(255*r), (int)(255*g), (int)(255*b));
      }
   }
}
