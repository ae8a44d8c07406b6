/*
 * Keeps one blend layer of the terrain: a base texture plus a per-texel alpha map. The map is held
 * both as a row-major Color array at x + y * width and as an A8R8G8B8 device texture. It is either
 * loaded from a TerrainLayerDesc or computed by GenerateDeviceTexture from the TexGen rule, using
 * the world manager's slope, height and water level. Paint edits it by hand in User mode; after
 * each change the map is copied to texture level 0 and the mip levels are rebuilt. The layer can
 * also be written as a binary descriptor, as raw alpha bytes or as an XML summary.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Xml;

using DebugLib;
using ScreenLib;

namespace World
{
	/// <summary>
	/// Summary description for TerrainLayer.
	/// </summary>
	public class TerrainLayer
	{
		ScreenTexture baseTexture = null;
		ScreenTexture alphaMask = null;
		System.Drawing.Color[] alphaMap = null;
		int alphaWidth=0;
		int alphaHeight=0;
		TexGen genMode = TexGen.User;
		private string name;
		private bool drawAsGrass=false;
		private float grassSize=0;
		private float grassDensity=1.0f;
		private WorldManager worldManager;
		public ScreenManager screenRef=null;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public ScreenTexture LayerTexture
		{
			get
			{
				return baseTexture;
			}
		}

		public ScreenTexture AlphaMask
		{
			get
			{
				return alphaMask;
			}
		}

		public int Width
		{
			get
			{
				return alphaWidth;
			}
		}

		public int Height
		{
			get
			{
				return alphaHeight;
			}
		}

		public System.Drawing.Color[] AlphaMap
		{
			get
			{
				return alphaMap;
			}
		}

		public TexGen TexGenMode
		{
			get
			{
				return genMode;
			}
			set
			{
				genMode = value;
			}
		}

		public override string ToString()
		{
			return Name;
		}
		
		public TerrainLayer(ScreenManager screen, WorldManager wm, TerrainLayerDesc desc, DebugLib.IProgressIndicator progress)
		{
			name = desc.name;
			baseTexture = screen.TM.ReserveSpace(desc.textureName);
			worldManager = wm;
			genMode = desc.texgenrule;
			screenRef = screen;
			
			// desc.data must hold width * height ARGB values in the same row-major order that
			// TerrainLayerDesc writes.
			alphaWidth = desc.width;
			alphaHeight = desc.height;
			alphaMap = new Color[alphaWidth*alphaHeight];
			if (progress!=null)
				progress.Reset("Opening layer: "+desc.name);
			
			for(int y=0;y<alphaHeight;y++)
			{
				for(int x=0;x<alphaWidth;x++)
				{
					if (progress!=null)
						progress.Percentage = (float)(x+y*alphaWidth)/(float)(alphaWidth*alphaHeight);
					alphaMap[x+y*alphaWidth] = Color.FromArgb(desc.data[x+y*alphaWidth]);
				}
			}
			if (progress != null)
				progress.Reset();

			// The device texture is created only after the map is filled; the whole map is then
			// uploaded.
			alphaMask = new ScreenTexture(screen, alphaWidth, alphaHeight, Format.A8R8G8B8, false);
			UpdateDeviceTextures(0,0,alphaWidth, alphaHeight);
		}

		public TerrainLayer(ScreenManager screen, WorldManager wm, string layerName, int w, int h, ScreenTexture layertexture, TexGen rules,
			bool showgrass, ScreenTexture grasstexture, float grassheight)
		{
			Init(screen, wm, layerName, w,h, layertexture, rules, showgrass, grasstexture, grassheight);
		}

		private void Init(ScreenManager screen, WorldManager wm, string layerName, int w, int h, ScreenTexture layertexture, TexGen rules, bool grass, ScreenTexture grasstexture, float height)
		{
			name=layerName;
			baseTexture = layertexture;
			worldManager=wm;
			genMode = rules;
			screenRef = screen;
			// Width and height are then read from the texture's level 0 rather than taken from w
			// and h, so alphaMap is sized from the texture itself.
			alphaMask = new ScreenTexture(screen, w, h, Format.A8R8G8B8, false);

			SurfaceDescription d = alphaMask.DXT.GetLevelDescription(0);
			alphaWidth = d.Width;
			alphaHeight = d.Height;
			alphaMap = new Color[alphaWidth*alphaHeight];
			// The new map is all zero, so in User mode this leaves every texel at alpha 0.
			GenerateDeviceTexture(null);
		}

		/// <summary>
		/// Rebuilds the alpha map and the level-0 texels from genMode. For example, in Slope mode a
		/// normal Y of 0.8 gives (0.8*1.25)^4*0.5 = 0.5, inverted to 0.5 and stored as alpha 128 (rounded to the nearest level).
		/// </summary>
		public void GenerateDeviceTexture(IProgressIndicator progress)
		{
			float spacing = worldManager.Spacing;
			float terrainWidth = worldManager.Width;
			float terrainHeight = worldManager.Height;

			if (progress != null)
				progress.TextMessage = "Generating device textures for layer: "+Name;
			alphaMask.DXT.AutoGenerateFilterType = TextureFilter.Point;
			// The lock returns a 2D array indexed [row, column], hence d[y, x] below.
			uint[,] d = (uint[,])alphaMask.DXT.LockRectangle(typeof(uint), 0, LockFlags.None, new int[2] { alphaWidth, alphaHeight });
			SurfaceDescription des = alphaMask.DXT.GetLevelDescription(0);
			int width = des.Width;
			int height = des.Height;
			System.Random r = new System.Random(0);

			// One texel step in terrain units along each axis.
			float dx = terrainWidth/width;
			float dy = terrainHeight/height;
			float alpha = 1.0f;
			float color=1;

			for(int y=0;y<height;y++)
			{
				for(int x=0;x<width;x++)
				{
					alpha = 1;
					if (genMode == TexGen.User)	{
						// In User mode the two inversions cancel and the stored alpha is kept:
						// alpha 200 gives color 1 - 200/255, which is inverted back to 200/255 and
						// rounded to 200.
						color=1-((float)alphaMap[x + y*width].A)/255.0f;
					}
					else if (genMode == TexGen.Slope) {
						color = worldManager.GetSmoothedNormal(x*dx*spacing,y*dy*(spacing),200).Y;
						color *= 1.25f;
						color = (float)Math.Pow(color,4);
						color *= 0.5f;
						if (color > 1) color = 1;
					}
					else if (genMode == TexGen.WaterHeight) {
						Vector3 norm;
						float wh = worldManager.GetTerrainHeight(x*dx*spacing, y*dy*spacing, out norm);
						float h = wh-worldManager.WaterHeight;
						// Ground below the water line gives 0 and so alpha 255. Up to 50 above it,
						// the value rises as a cube: h = 25 gives 0.125, stored as alpha 223.
						// Higher ground gives 1, stored as alpha 0.
						if (wh < worldManager.WaterHeight)
							color=0;
						else if (h <= 50)
							color = (float)Math.Pow(h/50,3);
						else 
							color=1;
					} else
						color=0;
					// Every mode is inverted here, so a rule result of 1 stores alpha 0 and a
					// result of 0, as any other mode gives, stores 255.
					color = 1-color;
					if (float.IsNaN(color)) color=0;
					if (color <0) color=0;
					if (color >1) color=1;
					alpha = (float)Math.Round(color*255.0f);
					alphaMap[x + y*width] = Color.FromArgb((int)alpha, (int)alpha,(int)alpha,(int)alpha);
					d[y, x] = (uint)Color.FromArgb((int)alpha,(int)alpha,(int)alpha,(int)alpha).ToArgb();
					if (progress != null)
						progress.Percentage = (float)(x + y * width) / (float)(width*height);
				}
			}
			alphaMask.DXT.UnlockRectangle(0);
			// Mip levels are rebuilt from level 0 using the Point filter set above.
			alphaMask.DXT.GenerateMipSubLevels();
			if (progress != null)
			{
				progress.TextMessage = "Done";
				progress.Percentage = 0.0f;
			}
			
		}

		public void Draw()
		{
		}

		private void UpdateDeviceTextures(int x0, int y0, int w, int h)
		{
			// Copies the whole alpha map to level 0 and rebuilds the mips with a Linear filter.
			alphaMask.DXT.AutoGenerateFilterType = TextureFilter.Linear;
			uint[,] d = (uint[,])alphaMask.DXT.LockRectangle(typeof(uint), 0, LockFlags.None, new int[2] { alphaWidth, alphaHeight });
			for(int y=0;y<alphaHeight;y++)
			{
				for(int x=0;x<alphaWidth;x++)
				{
					d[y, x] = (uint)alphaMap[x+y*Width].ToArgb();
				}
			}
			alphaMask.DXT.UnlockRectangle(0);
			alphaMask.DXT.GenerateMipSubLevels();
		}

		/// <summary>
		/// Maps a position to a texel by dividing by the terrain extent, Width * Spacing; with
		/// Width 256 and Spacing 4, x = 512 lands at half of alphaWidth. Returns that texel's
		/// alpha, from 0 to 255, and the position must lie inside the terrain for the index to be
		/// valid.
		/// </summary>
		public float GetVisibilityAt(float x, float y)
		{
			float nx = x/(worldManager.Width*worldManager.Spacing);
			float ny = y/(worldManager.Height*worldManager.Spacing);
			int atX = (int)(nx*alphaWidth);
			int atY = (int)(ny*alphaHeight);
			return alphaMap[atX+ atY*alphaWidth].A;
		}

		public void Paint(float x, float y, int radius, int material)
		{
			// Only User mode is edited; other modes derive the map in GenerateDeviceTexture.
			if (genMode != TexGen.User) return;
			Vector3 hit;
			float dist;
			if (worldManager.IntersectTerrain(x,y,3000, out hit))
			{
				// The hit's X and Z pick the texel.
				float nx = hit.X/(worldManager.Width*worldManager.Spacing);
				float ny = hit.Z/(worldManager.Height*worldManager.Spacing);
				int atX = (int)(nx*alphaWidth);
				int atY = (int)(ny*alphaHeight);
				if (atX < 0 || atY < 0 || atX >= alphaWidth || atY >= alphaHeight)
					return;
				int minX = atX - radius;
				int minY = atY - radius;
				int maxX = atX + radius;
				int maxY = atY + radius;
				if (minX < 0)
					minX = 0;
				if (minY < 0)
					minY = 0;
				if (maxX >= alphaWidth)
					maxX = alphaWidth-1;
				if (maxY >= alphaHeight)
					maxY = alphaHeight-1;
				// The loop bounds exclude maxX and maxY, so the brush covers texels minX to maxX -
				// 1 and minY to maxY - 1.
				for(int j=minY;j<maxY;j++)
				{
					for(int i=minX;i<maxX;i++)
					{
						dist = (float)(((i-atX)*(i-atX))+((j-atY)*(j-atY)));
						if (dist < (radius*radius))
						{
							// Falloff is linear in squared distance. With radius 4, a texel 2 away
							// has dist 4 and amt 0.75, so material 0 lowers its alpha by 24 and
							// material 1 raises it by 24; other materials change nothing.
							float amt=(1-(dist/(radius*radius)));
							float newA = ((float)alphaMap[i+j*alphaWidth].A);
							if (material==0)
								newA-=amt*32;
							if (material==1)
								newA+=amt*32;
							if (newA>255) newA=255;
							if (newA<0) newA=0;
							// All four channels get the new value, clamped to 0..255.
							alphaMap[i+j*alphaWidth]=Color.FromArgb((byte)newA, (byte)newA, (byte)newA, (byte)(newA));
						}
					}
				}
				UpdateDeviceTextures(minX,minY,radius*2,radius*2);
			}
		}

		public void ReadFile(FileStream fs, BinaryFormatter bin)
		{
		}

		/// <summary>
		/// The binary form carries the full alpha map through TerrainLayerDesc, which the first
		/// constructor reads back.
		/// </summary>
		public void WriteFile(FileStream fs, BinaryFormatter bin)
		{
			TerrainLayerDesc d = new TerrainLayerDesc(this);
			bin.Serialize(fs, d);
		}

		/// <summary>
		/// Writes one byte per texel, the alpha only, in row-major order with no header.
		/// </summary>
		public void WriteData(string filename)
		{
			FileStream fs = File.Create(filename);

			for(int i=0;i<alphaWidth*alphaHeight;i++)
				fs.WriteByte(AlphaMap[i].A);

			fs.Close();
		}

		/// <summary>
		/// Records the name, texture name, rule and size, but not the alpha values.
		/// </summary>
		public void WriteToXml(XmlTextWriter tw)
		{
			tw.WriteStartElement("","Layer","");
			tw.WriteStartElement("","Name","");
			tw.WriteString(Name);
			tw.WriteEndElement();
			
			tw.WriteStartElement("","TextureName","");			
			tw.WriteString(LayerTexture.Name);
			tw.WriteEndElement();

			tw.WriteStartElement("","TexGenRule","");
			tw.WriteString(TexGenMode.ToString());
			tw.WriteEndElement();
			
			tw.WriteStartElement("","Width","");
			tw.WriteString(""+Width);
			tw.WriteEndElement();
			
			tw.WriteStartElement("","Height","");
			tw.WriteString(""+Height);
			tw.WriteEndElement();

			tw.WriteEndElement();
		}

	}

}
