/*
 * Wraps a Direct3D render-target surface made on the ScreenManager's device and copies its pixels
 * into a ScreenTexture. MakeManagedTexture builds a texture with the surface's width, height and
 * format, then fills it through WriteManagedTexture. That method checks the sizes, locks both
 * resources, copies the pixels row by row and regenerates the texture's mipmaps. The ScreenManager
 * is kept so the new textures are made on the same screen.
 */
using System;

namespace ScreenLib
{
    public class RenderTarget : IDisposable
    {
        private ScreenManager screenRef;
        public Microsoft.DirectX.Direct3D.Surface RenderSurface
        {
            get { return renderSurface; }
        }
        private Microsoft.DirectX.Direct3D.Surface renderSurface = null;

        public RenderTarget(ScreenManager _screen, int _width, int _height, Microsoft.DirectX.Direct3D.Format _format)
        {
            // The last argument makes the surface lockable, which WriteManagedTexture needs in
            // order to read its pixels; no multisampling is used.
            renderSurface = _screen.device.CreateRenderTarget(_width, _height, _format, Microsoft.DirectX.Direct3D.MultiSampleType.None, 0, true);
            screenRef = _screen;
        }

        public void Dispose()
        {
            // The surface is null when the constructor failed.
            if (renderSurface != null)
                renderSurface.Dispose();
        }

        ~RenderTarget()
        {
            Dispose();
        }

        public ScreenTexture MakeManagedTexture()
        {
            ScreenTexture result = new ScreenTexture(screenRef, renderSurface.Description.Width, renderSurface.Description.Height, renderSurface.Description.Format, false);
            // Passes false so the rows keep the surface's top-to-bottom order.
            WriteManagedTexture(result, false);
            return result;
        }

        public void WriteManagedTexture(ScreenTexture managedTex, bool mirrorY)
        {
            Microsoft.DirectX.Direct3D.SurfaceDescription texDescription = managedTex.DXT.GetLevelDescription(0);
            if (renderSurface.Description.Width != texDescription.Width ||
                renderSurface.Description.Height != texDescription.Height)
            {
                throw new Exception("Texture resolutions do not match");
            }

            int width = renderSurface.Description.Width;
            int height = renderSurface.Description.Height;

            // Both locks return arrays of 32-bit values indexed as [row, column], so height comes
            // first in the dimensions.
            uint[,] texData = (uint[,])managedTex.DXT.LockRectangle(typeof(uint), 0, Microsoft.DirectX.Direct3D.LockFlags.None, new int[] { height, width });
            uint[,] surfaceData = (uint[,])renderSurface.LockRectangle(typeof(uint), Microsoft.DirectX.Direct3D.LockFlags.None, new int[] { height, width });

            int yDest = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (mirrorY)
                    {
                        // With mirrorY, source row 0 lands in the last row; for a height of 480,
                        // row 0 goes to 479 and row 479 goes to 0.
                        yDest = height - 1 - y;
                    }
                    else
                    {
                        yDest = y;
                    }
                    texData[yDest, x] = surfaceData[y, x];
                }
            }
            renderSurface.UnlockRectangle();
            managedTex.DXT.UnlockRectangle(0);
            // Rebuilds the lower mip levels from the top level that was just written.
            managedTex.DXT.GenerateMipSubLevels();
        }
    }
}
