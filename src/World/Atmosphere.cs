/*
 * Holds the scene's fog settings, view distance and sky box, reads them from and writes them to an
 * XML element, and pushes them to the render device. Setting FogStart, FogEnd or FogColor calls
 * SetRenderStates, which copies all three fog values and the view distance to the device, while
 * ViewDistance forwards only to the screen. Neither constructor touches the device, so defaults or
 * values read from XML take effect at the next SetRenderStates call or property set. DrawSky draws
 * the sky box only while DrawSkyBox is true.
 */
namespace World {
    using ScreenLib;
    using FileLib;
    using System;
    using System.Xml;
    using System.Drawing;
    using System.Windows.Forms;
	public class Atmosphere {
	
		protected float fogStart;
		protected float fogEnd;

		protected Color fogColor;
		protected float viewDistance;

        private bool drawSkyBox = true;
        public bool DrawSkyBox {
            get { return drawSkyBox; }
            set { drawSkyBox = value; }
        }
		public SkyBox skyBox;
		private ScreenManager screen;

		public float FogStart {
			get { return fogStart; }
			set { fogStart = value; SetRenderStates(); }
		}
		public float FogEnd {
			get { return fogEnd; }
			set { fogEnd = value; SetRenderStates(); }
		}
		public float ViewDistance {
			get { return viewDistance; }
			set { viewDistance = value; screen.SetViewDistance(viewDistance); }
		}

		public Color FogColor {
			get { return fogColor; }
			set { fogColor = value; SetRenderStates(); }
		}

		/// <summary>
		/// Defaults are fog from 100 to 10000 in white, a view distance of 10000, and a sky box
		/// built from six bitmaps under the base land art folder.
		/// </summary>
		public Atmosphere(ScreenManager screenRef) {
			screen = screenRef;
			fogStart = 100.0f;
			fogEnd = 10000.0f;
			fogColor = Color.White;
			viewDistance = 10000.0f;
			skyBox = new SkyBox(screen, ("..\\base\\art\\land\\skytop.bmp"), ("..\\base\\art\\land\\skywest.bmp"), 
				("..\\base\\art\\land\\skynorth.bmp"),("..\\base\\art\\land\\skyeast.bmp"),("..\\base\\art\\land\\skysouth.bmp"),("..\\base\\art\\land\\skybottom.bmp"));
		}
		public Atmosphere(ScreenManager screenRef,XmlNode node) {
			screen = screenRef;
			Open(node);
		}
		/// <summary>
		/// Child element names are matched case-insensitively, so the capitalised names that Save
		/// writes read back. A field with no matching element keeps its prior value, so drawSkyBox
		/// stays true.
		/// </summary>
		private void Open(XmlNode node) {
			byte r,g,b,a;
			foreach(XmlNode n in node.ChildNodes) {
                if (n.LocalName.ToLower() == "drawskybox")
                {
                    drawSkyBox = bool.Parse(n.InnerText);
                }
				if(n.LocalName.ToLower()=="fogstart") {
					fogStart = float.Parse(n.InnerText);
				}
				if(n.LocalName.ToLower()=="fogend") {
					fogEnd = float.Parse(n.InnerText);
				}
				if(n.LocalName.ToLower()=="viewdistance") {
					viewDistance = float.Parse(n.InnerText);
				}
				if(n.LocalName.ToLower()=="fogcolor") {
					// Components are reset for each FogColor element, so a missing attribute gives
					// 0. With only r, g and b present, the colour ends up with alpha 0.
					r = g = b = a = 0;
					foreach(XmlAttribute att in n.Attributes) {
						if(att.LocalName.ToLower()=="r") {
							r = byte.Parse(att.InnerText);
						}
						if(att.LocalName.ToLower()=="g") {
							g = byte.Parse(att.InnerText);
						}
						if(att.LocalName.ToLower()=="b") {
							b = byte.Parse(att.InnerText);
						}
						if(att.LocalName.ToLower()=="a") {
							a = byte.Parse(att.InnerText);
						}
					}
					fogColor = Color.FromArgb(a,r,g,b);
				}
				if(n.LocalName.ToLower() == "sky") {
					skyBox = new SkyBox(screen, n);
				}	
			}
		}
		public void Save(XmlTextWriter tw) {
			tw.WriteStartElement("","Atmosphere","");

            tw.WriteStartElement("", "DrawSkyBox", "");
            tw.WriteString(drawSkyBox.ToString());
            tw.WriteEndElement();
			
			tw.WriteStartElement("","FogStart","");
			tw.WriteString(""+fogStart);
			tw.WriteEndElement();		
			
			tw.WriteStartElement("","FogEnd","");
			tw.WriteString(""+fogEnd);
			tw.WriteEndElement();
			
			tw.WriteStartElement("","ViewDistance","");
			tw.WriteString(""+viewDistance);
			tw.WriteEndElement();
			
			tw.WriteStartElement("","FogColor","");
			tw.WriteAttributeString("","r","",""+fogColor.R);		
			tw.WriteAttributeString("","g","",""+fogColor.G);
			tw.WriteAttributeString("","b","",""+fogColor.B);
			tw.WriteAttributeString("","a","",""+fogColor.A);
			tw.WriteEndElement();

			// The sky box writes its own XML inside the Atmosphere element, before that element is
			// closed.
			skyBox.SaveXML(tw);
			
			tw.WriteEndElement();
		}

		public void DrawSky(Camera3D cam) {
            if (drawSkyBox)
            {
                skyBox.Draw(cam);
            }
		}
	
		public void SetRenderStates() {
			screen.device.RenderState.FogColor = fogColor;
			screen.device.RenderState.FogStart = fogStart;
			screen.device.RenderState.FogEnd = fogEnd;
			screen.SetViewDistance(viewDistance);
		}
	}
}
