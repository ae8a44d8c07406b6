/*
 * Serializable snapshot of a TerrainLayer: name, texture name, size, rule, and the alpha map as
 * row-major ARGB ints. Data is null when either side is not positive. The first TerrainLayer
 * constructor reads these fields back.
 */
using System;
using System.Drawing;

namespace World
{
	[Serializable]
	public class TerrainLayerDesc
	{
		public string name;
		public string textureName;
		public int width;
		public int height;
		public TexGen texgenrule;
		public int[] data;

		public TerrainLayerDesc(TerrainLayer l)
		{
			name = l.Name;
			textureName = l.LayerTexture.Name;
			width = l.Width;
			height = l.Height;
			texgenrule = l.TexGenMode;
			if (width > 0 & height > 0)
			{
				data = new int[width*height];
				int i =0;
				foreach(Color c in l.AlphaMap)
				{
					data[i]=c.ToArgb();
					i++;
				}
			}
			else
			{
				data = null;
			}
		}

	}
}
