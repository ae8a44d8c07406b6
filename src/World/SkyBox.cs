/*
 * Holds six textures, one per face of a box around the camera. The Direction enum indexes both the
 * texture array and the parallel array of image names. Textures come from the screen manager's
 * TM.ReserveSpace, either from six names passed to the constructor or from child elements of an
 * XML node. SaveXML writes the names back under a Sky element, and Draw renders the faces each
 * frame through the camera's rotation matrix.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Xml;

using DebugLib;
using ScreenLib;

namespace World
{
	/// <summary>
	/// Summary description for SkyBox.
	/// </summary>
	public class SkyBox
	{
		private ScreenManager screenRef;
		/// <summary>
		/// Values 0 to 5 index textureList, textureName and the triples of faceAxes, so this order
		/// must match that table.
		/// </summary>
		private enum Direction
		{
			North=0,
			East,
			South,
			West,
			Up,
			Down
		};

		public string NorthImage
		{
			get
			{
				return textureName[(int)Direction.North];
			}
			// A name for which ReserveSpace returns null is ignored, leaving the previous texture
			// and name in place; the five setters below follow the same rule.
			set
			{
				string t=value;
				ScreenTexture tx = screenRef.TM.ReserveSpace(t);
				if (tx != null)
				{
					textureList[(int)Direction.North]=tx;
					textureName[(int)Direction.North]=t;
				}
			}
		}
		public string EastImage
		{
			get
			{
				return textureName[(int)Direction.East];
			}
			set
			{
				string t=value;
				ScreenTexture tx = screenRef.TM.ReserveSpace(t);
				if (tx != null)
				{
					textureList[(int)Direction.East]=tx;
					textureName[(int)Direction.East]=t;
				}
			}
		}
		public string SouthImage
		{
			get
			{
				return textureName[(int)Direction.South];
			}
			set
			{
				string t=value;
				ScreenTexture tx = screenRef.TM.ReserveSpace(t);
				if (tx != null)
				{
					textureList[(int)Direction.South]=tx;
					textureName[(int)Direction.South]=t;
				}
			}
		}
		public string WestImage
		{
			get
			{
				return textureName[(int)Direction.West];
			}
			set
			{
				string t=value;
				ScreenTexture tx = screenRef.TM.ReserveSpace(t);
				if (tx != null)
				{
					textureList[(int)Direction.West]=tx;
					textureName[(int)Direction.West]=t;
				}
			}
		}
		public string UpImage
		{
			get
			{
				return textureName[(int)Direction.Up];
			}
			set
			{
				string t=value;
				ScreenTexture tx = screenRef.TM.ReserveSpace(t);
				if (tx != null)
				{
					textureList[(int)Direction.Up]=tx;
					textureName[(int)Direction.Up]=t;
				}
			}
		}
		public string DownImage
		{
			get
			{
				return textureName[(int)Direction.Down];
			}
			set
			{
				string t=value;
				ScreenTexture tx = screenRef.TM.ReserveSpace(t);
				if (tx != null)
				{
					textureList[(int)Direction.Down]=tx;
					textureName[(int)Direction.Down]=t;
				}
			}
		}
		/// <summary>
		/// Slots stay null until set, so a face whose name was never given keeps a null texture and
		/// a null name.
		/// </summary>
		private ScreenTexture[] textureList = new ScreenTexture[6];
		private string[] textureName = new string[6];
		/// <summary>
		/// Parameters map to faces as _t to Up, _w to West, _n to North, _e to East, _s to South
		/// and _b to Down. Unlike the setters, this stores each result of ReserveSpace even when it
		/// is null.
		/// </summary>
		public SkyBox(ScreenManager _screen, string _t, string _w, string _n, string _e, string _s, string _b)
		
		{
			screenRef=_screen;
			textureList[(int)Direction.North] = screenRef.TM.ReserveSpace(_n);
			textureList[(int)Direction.East] = screenRef.TM.ReserveSpace(_e);
			textureList[(int)Direction.South] = screenRef.TM.ReserveSpace(_s);
			textureList[(int)Direction.West] = screenRef.TM.ReserveSpace(_w);
			textureList[(int)Direction.Up] = screenRef.TM.ReserveSpace(_t);
			textureList[(int)Direction.Down] = screenRef.TM.ReserveSpace(_b);
			textureName[(int)Direction.North]=_n;			
			textureName[(int)Direction.East]=_e;			
			textureName[(int)Direction.South]=_s;			
			textureName[(int)Direction.West]=_w;			
			textureName[(int)Direction.Up]=_t;			
			textureName[(int)Direction.Down]=_b;
		}

		/// <summary>
		/// Element names are compared in lower case, so North and north both match, and their order
		/// does not matter. A later element for the same face replaces an earlier one, and a face
		/// with no element stays null.
		/// </summary>
		public SkyBox(ScreenManager _screen, XmlNode node)
		{
			screenRef=_screen;
			foreach(XmlNode cnode in node.ChildNodes)
			{
				if (cnode.LocalName.ToLower() == "north")
				{
					textureName[(int)Direction.North] = cnode.InnerText;
					textureList[(int)Direction.North] = screenRef.TM.ReserveSpace(cnode.InnerText);
				}
				if (cnode.LocalName.ToLower() == "east")
				{
					textureName[(int)Direction.East] = cnode.InnerText;
					textureList[(int)Direction.East] = screenRef.TM.ReserveSpace(cnode.InnerText);
				}
				if (cnode.LocalName.ToLower() == "south")
				{
					textureName[(int)Direction.South] = cnode.InnerText;
					textureList[(int)Direction.South] = screenRef.TM.ReserveSpace(cnode.InnerText);
				}
				if (cnode.LocalName.ToLower() == "west")
				{
					textureName[(int)Direction.West] = cnode.InnerText;
					textureList[(int)Direction.West] = screenRef.TM.ReserveSpace(cnode.InnerText);
				}
				if (cnode.LocalName.ToLower() == "up")
				{
					textureName[(int)Direction.Up] = cnode.InnerText;
					textureList[(int)Direction.Up] = screenRef.TM.ReserveSpace(cnode.InnerText);
				}
				if (cnode.LocalName.ToLower() == "down")
				{
					textureName[(int)Direction.Down] = cnode.InnerText;
					textureList[(int)Direction.Down] = screenRef.TM.ReserveSpace(cnode.InnerText);
				}
			}
		}

		/// <summary>
		/// Writes North, East, South, West, Up and Down inside one Sky element, using the names the
		/// XML constructor accepts.
		/// </summary>
		public void SaveXML(XmlTextWriter tw)
		{
			tw.WriteStartElement("","Sky","");
			tw.WriteStartElement("","North","");
			tw.WriteString(textureName[(int)Direction.North]);
			tw.WriteEndElement();
			tw.WriteStartElement("","East","");
			tw.WriteString(textureName[(int)Direction.East]);
			tw.WriteEndElement();
			tw.WriteStartElement("","South","");
			tw.WriteString(textureName[(int)Direction.South]);
			tw.WriteEndElement();
			tw.WriteStartElement("","West","");
			tw.WriteString(textureName[(int)Direction.West]);
			tw.WriteEndElement();
			tw.WriteStartElement("","Up","");
			tw.WriteString(textureName[(int)Direction.Up]);
			tw.WriteEndElement();
			tw.WriteStartElement("","Down","");
			tw.WriteString(textureName[(int)Direction.Down]);
			tw.WriteEndElement();
			tw.WriteEndElement();
		}

		/// <summary>
		/// Centre, right and up of each face seen from inside the box, in Direction order.
		/// </summary>
		private static readonly Vector3[] faceAxes = new Vector3[18]
		{
			new Vector3(0,0,1), new Vector3(1,0,0), new Vector3(0,1,0),
			new Vector3(1,0,0), new Vector3(0,0,-1), new Vector3(0,1,0),
			new Vector3(0,0,-1), new Vector3(-1,0,0), new Vector3(0,1,0),
			new Vector3(-1,0,0), new Vector3(0,0,1), new Vector3(0,1,0),
			new Vector3(0,1,0), new Vector3(1,0,0), new Vector3(0,0,-1),
			new Vector3(0,-1,0), new Vector3(1,0,0), new Vector3(0,0,1)
		};

		/// <summary>
		/// Draws the faces as a box around the eye, with the camera's rotation only so that the
		/// sky never comes nearer, and without depth, fog or lighting so that everything drawn
		/// after it covers it.
		/// </summary>
		public void Draw(ScreenLib.Camera3D cam)
		{
			Device dev = screenRef.device;
			// Fog is saved here and restored after drawing. The other states changed below are
			// reset to fixed values, not to what they were before.
			bool fog = dev.RenderState.FogEnable;
			screenRef.PushView();
			screenRef.LoadViewMatrix(cam.GetCameraRotationMatrix());
			screenRef.Push();
			screenRef.LoadIdentity();
			dev.RenderState.ZBufferEnable = false;
			dev.RenderState.ZBufferWriteEnable = false;
			dev.RenderState.FogEnable = false;
			dev.RenderState.Lighting = false;
			// Culling is off, so each face shows whatever its winding looks like from inside.
			dev.RenderState.CullMode = Cull.None;
			screenRef.SetDefaultTextureState();
			dev.VertexFormat = WaterVertex.Format;
			WaterVertex[] v = new WaterVertex[4];
			for (int f = 0; f < 6; f++)
			{
				// Strip order: top left, top right, bottom left, bottom right.
				for (int i = 0; i < 4; i++)
				{
					// r and u are the face's right and up axes, signed by the corner: i = 0 gives
					// -right and +up, and i = 3 gives +right and -up.
					Vector3 r = faceAxes[f * 3 + 1] * ((i % 2) * 2 - 1);
					Vector3 u = faceAxes[f * 3 + 2] * (1 - (i / 2) * 2);
					// Scaling by 10 puts each face 10 units from the eye, spanning -10 to 10 along
					// its two axes; for example, North corner 0 is (-10, 10, 10).
					v[i].v = (faceAxes[f * 3] + r + u) * 10.0f;
					v[i].color = System.Drawing.Color.White.ToArgb();
					// Texture coordinates follow the corner: tu runs from 0 on the left to 1 on
					// the right, and tv from 0 at the top to 1 at the bottom.
					v[i].tu = i % 2;
					v[i].tv = i / 2;
				}
				screenRef.SetTexture(0, textureList[f]);
				// The four strip vertices make two triangles, one quad per face.
				dev.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v);
			}
			// Unbinding stage 0 means later draws do not inherit the last face's texture.
			screenRef.SetTexture(0, null);
			dev.RenderState.ZBufferEnable = true;
			dev.RenderState.ZBufferWriteEnable = true;
			dev.RenderState.FogEnable = fog;
			dev.RenderState.Lighting = true;
			dev.RenderState.CullMode = Cull.CounterClockwise;
			// The pops run in the reverse order of the pushes: the world matrix first, then the
			// view.
			screenRef.Pop();
			screenRef.PopView();
		}
	}
}
