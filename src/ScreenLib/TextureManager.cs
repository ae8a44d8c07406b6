using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Collections;

namespace ScreenLib
{
	///Use this to handle all the DXT textures
	///so we can do reference counting
	public class ScreenTexture
	{
		public Texture DXT = null;

		//debug information
		public ScreenManager _screen;
		public int Width
		{get{return DXT.GetLevelDescription(0).Width;}}
		public int Height
		{get{return DXT.GetLevelDescription(0).Height;}}
		
		//if we need to recover this stuff
		protected string name = "";
		public string Name
		{
			set{name = value;} 
			get{return name;}
		}
		private int _width = 0;
		private int _height = 0;
		private Format _format = Format.A8R8G8B8;
		private bool _renderTarget = false;

		private bool lost = false;
		
		//creates a texture we can draw into
		public ScreenTexture(ScreenManager screen, int width, int height, Format fmt, bool renderTarget)
		{
			_screen = screen;
			Usage use = Usage.None;
			Pool pool = Pool.Managed;
			int mip = 1;
			_width = width;
			_height = height;
			_format = fmt;
			_renderTarget = renderTarget;
			
			if(renderTarget)
			{
				use = Usage.RenderTarget;
				pool = Pool.Default;
				mip = 1;
			}
			
	        try
	        {
			    DXT = new Texture(screen.device, width, height, mip, 
					         use, fmt, pool);
			    if (renderTarget == true)
			    {
				    // Only render targets are in Pool.Default and need to be rebuilt on reset;
				    // managed textures survive a device loss.
				    screen.device.DeviceReset += new EventHandler(this.RestoreDeviceObjects);
				    screen.device.DeviceLost += new EventHandler(this.InvalidateDeviceObjects);
			    }
			    screen.device.Disposing += new EventHandler(this.DeleteDeviceObjects);
			}
			catch(DirectXException dxe)
			{
				throw dxe;//throw a new eception to terminate me;
			}
			//refresh all the size information after creation
			_width = Width;
			_height = Height;
		}
		
		public ScreenTexture(ScreenManager Screen, string filename)
		{
	        try
	        {
				DXT = TextureLoader.FromFile(Screen.device, filename);
				Screen.device.Disposing += new EventHandler(this.DeleteDeviceObjects);
				_screen = Screen;
				_format = DXT.GetLevelDescription(0).Format;
				name = filename;
				//refresh all the size information after creation
				_width = Width;
				_height = Height;
		    }
		    catch(Exception e)
		    {
				throw e;
		    }
		}

		///creates a managed texture NOT suitable for drawing as a rendering target.
		public ScreenTexture MakeManagedTexture()
		{
			// Copies size and format only; the texels of this texture are not copied.
			ScreenTexture st = new ScreenTexture(_screen,Width, Height,_format, false);
			return st;
		}
		//refresh method
		//keep this for interface compatibility
		public void InvalidateDeviceObjects(object sender, EventArgs e)
		{
			if (!lost)
			{
				DXT.Dispose();
				DXT = null;	
				lost = true;
			}
		}

		//keep this for interface compatibility
		public void RestoreDeviceObjects(object sender, EventArgs e)
		{
			if (lost)
			{
				// This always rebuilds the texture as a one-level render target in the default
				// pool, matching what the constructor made for render targets.
				DXT = new Texture(_screen.device, _width, _height, 1, 
					         Usage.RenderTarget, _format, Pool.Default);
				lost = false;
			}
		}

		public void DeleteDeviceObjects(object sender, EventArgs e)
		{
			if (DXT != null)
			{
				DXT.Dispose();
			}
		}
	}
	
	//texture manager class
	//speeds up all texture allocation and deallocation
	public class TextureManager
	{
		//just do what the ScreenManager tells us to do
		ScreenManager SM;
		
		//Hash records of all texture
		public Hashtable TextureHash;

		//just at least keep a reference to these, so they don't get
		//garbage collected as easily even though no one is actually referencing
		//these textures
		public ArrayList volatileTextureList = null;
		
		public TextureManager(ScreenManager sm )
		{
			SM = sm;
			try
			{
				TextureHash = new Hashtable();

				volatileTextureList = new ArrayList();
			}
			catch
			{
				//for now, ignore this error, eventually when
				//things gets more involved do error correction
			}
		}
		
		//call this everytime we load a texture
		//returns the already loaded instance if there is one
		public ScreenTexture ReserveSpace(string filename)
		{
			ScreenTexture st = (ScreenTexture)TextureHash[filename];
			if (st == null)
			{
				ScreenTexture ret = null;
				try
				{
					ret = new ScreenTexture(SM,filename);
				}
				catch
				{
					//report file not able to load
					return null;
				}
				//store for future access
				TextureHash[filename] = ret;
				return ret;
			}
			return st;//already loaded, so just return it
		}
	}
}
