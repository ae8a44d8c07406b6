/*
 * Builds, stores and persists placeable world entities and the catalogue of entity types they come
 * from. EntityTypeList caches EntityType objects by relative path, and each one reads its category
 * from an INI file under the startup folder. EntFactory uses that category to choose Vegetation or
 * StaticObject and initialises the result from XML or from a type. Entity keeps a location, a
 * yaw-pitch-roll rotation and a mesh, and builds the same rotate-then-translate world matrix for
 * drawing, visibility and ray tests. The type list can also be filled from a binary MOB file,
 * whose objects go into a WorldManager scene, and can be shown as a grouped TreeView.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.DirectX;

using FileLib;
using MathLib;

using ScreenLib;

namespace World{
	public class EntFactory {
		/// <summary>
		/// Only the typepath child decides the class, and looking it up registers an unknown path
		/// in the type list. Without a typepath, or for any category other than "vegetation", a
		/// StaticObject is made.
		/// </summary>
		public static Entity MakeEnt(ScreenManager screen,XmlNode n, EntityTypeList typeList) {
			string type = "";
			foreach(XmlNode node in n.ChildNodes) {
				if(node.LocalName=="typepath") {
					type = typeList.GetEntityType(node.InnerText).Type;
				}
			}
			Entity ret = null;
			if(type=="vegetation") {
				ret = new Vegetation();
			} else {
				ret = new StaticObject();
			}
			ret.Init(screen,n,typeList);
			return ret;
		}
		public static Entity MakeEnt(ScreenManager screen, EntityType t) {
			string type = t.Type;
			Entity ret = null;
			if(type=="vegetation") {
				ret = new Vegetation();
			} else {
				ret = new StaticObject();
			}
			ret.Init(screen, t);
			return ret;
		}
	}
	/// <summary>
	/// The constructors call the virtual Init, so an override runs before a derived constructor's
	/// body. Subclasses hook in through PostInit, which both Init paths call last.
	/// </summary>
	public abstract class Entity {
		protected ScreenManager screenRef;
		protected EntityType type;
		protected string scriptName;
		public Microsoft.DirectX.Vector3 location;
		public Microsoft.DirectX.Vector3 rotation;
        public float heightOffset = 0.0f;
        public bool Selected = false;

        public EntityType Type {
            get { return type; }
			set { type = value; }
		}
		public string ScriptName {
			get { return scriptName; }
			set { scriptName = value; }
		}
		public Microsoft.DirectX.Vector3 Location {
			get { return location; }
			set { location = value; }
		}
		public Microsoft.DirectX.Vector3 Rotation {
			get { return rotation; }
			set { rotation = value; }
		}
		public float HeightOffset {
			get { return heightOffset; }
			set { heightOffset = value; }
		}
		protected S3DMesh mesh = null;
		public S3DMesh EntMesh {
			get { return mesh; }
			set { mesh = value; }
		}
		/// <summary>
		/// Sets rather than adds: the previous yaw is replaced by a.
		/// </summary>
		public void RotateYaw(float a) {
			rotation.Y = a;
		}
		public Entity() {}
		public Entity(ScreenManager screen,XmlNode n,EntityTypeList typeList) {
			Init(screen,n,typeList);
		}
		public Entity(ScreenManager screen,EntityType entType)
		{
			Init(screen,entType,new Microsoft.DirectX.Vector3(0,0,0),new Microsoft.DirectX.Vector3(0,0,0));
		}
		public Entity(ScreenManager screen,EntityType entType,Microsoft.DirectX.Vector3 l,Microsoft.DirectX.Vector3 r) {
			Init(screen,entType,l,r);
		}
		public virtual bool Init(ScreenManager screen,EntityType t)
		{
			return Init(screen,t,new Microsoft.DirectX.Vector3(0,0,0),new Microsoft.DirectX.Vector3(0,0,0));
		}
		public virtual bool Init(ScreenManager screen,XmlNode n,EntityTypeList typeList) {
			screenRef = screen;
            // screenRef must be set first because ReadFromXMLNode loads the mesh through it.
            ReadFromXMLNode(n,typeList);
			PostInit();
			return true;
		}
		/// <summary>
		/// The mesh path comes from the graphics/object key of the type's INI file. Any failure
		/// while loading leaves mesh null, and every mesh user below checks for that.
		/// </summary>
		protected virtual bool Init(ScreenManager screen,EntityType entType,Microsoft.DirectX.Vector3 l,Microsoft.DirectX.Vector3 r)
		{
			screenRef = screen;
			type = entType;
			scriptName = "";
			location = l; rotation = r;

			try {
                mesh = new S3DMesh(screenRef, INI.ReadString(type.FullPath, "graphics", "object"));
			} catch {mesh = null;}
            PostInit();
			return true;
		}
		protected virtual bool PostInit() {
			return true;
		}
		public virtual void ReadXMLType(XmlNode node) {}

        /// <summary>
        /// Tests a ray against the mesh placed at the entity's pose: rotation first (yaw from
        /// rotation.Y, pitch from X, roll from Z), then translation to location. With no mesh there
        /// is no hit.
        /// </summary>
        public virtual bool PhotonCollision(Microsoft.DirectX.Vector3 origin, Microsoft.DirectX.Vector3 direction)
        {
            if (mesh == null)
                return false;
            Microsoft.DirectX.Matrix m = new Microsoft.DirectX.Matrix();
            Microsoft.DirectX.Matrix m2 = new Microsoft.DirectX.Matrix(); ;
            Microsoft.DirectX.Matrix m_transform = new Microsoft.DirectX.Matrix();

            m2.Translate(location);
            m_transform.RotateYawPitchRoll(rotation.Y, rotation.X, rotation.Z);

            m = m_transform * m2;
            if (mesh.PhotonCollision(m, origin, direction) == true)
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// Writes the type category and relative path, the script name, the location with its
		/// height offset, and the rotation. ReadFromXMLNode reads back all of these except the type
		/// element, taking the type from typepath instead.
		/// </summary>
		public virtual void WriteToXMLFile(XmlTextWriter tw) {
			tw.WriteStartElement("","entity","");

            tw.WriteStartElement("", "type", "");
            tw.WriteString(type.Type);
            tw.WriteEndElement();

			tw.WriteStartElement("","typepath","");
            tw.WriteString(type.RelativePath);
			tw.WriteEndElement();

			tw.WriteStartElement("","scriptname","");
			tw.WriteString(scriptName);
			tw.WriteEndElement();

			tw.WriteStartElement("","location","");
			tw.WriteAttributeString("","x","",""+(Location.X));
			tw.WriteAttributeString("","y","",""+(Location.Y));
			tw.WriteAttributeString("","z","",""+(Location.Z));
			tw.WriteAttributeString("","heightoffset","",""+(HeightOffset));
			tw.WriteEndElement();

			tw.WriteStartElement("","rotation","");
			tw.WriteAttributeString("","x","",""+(rotation.X));
			tw.WriteAttributeString("","y","",""+(rotation.Y));
			tw.WriteAttributeString("","z","",""+(rotation.Z));
			tw.WriteEndElement();

			tw.WriteEndElement();
		}
		/// <summary>
		/// Element and attribute names are matched case-sensitively, and components absent from the
		/// XML keep their current values. The mesh is then loaded through screenRef.MM from the
		/// type's graphics/object INI key, so a typepath must have been read or type set
		/// beforehand.
		/// </summary>
		public virtual void ReadFromXMLNode(XmlNode n,EntityTypeList typeList) {
			foreach(XmlNode node in n.ChildNodes) {
				if(node.LocalName=="typepath") {
					type = typeList.GetEntityType(node.InnerText);
				}
				if(node.LocalName=="scriptname") {
					scriptName = node.InnerText;
				}
				if(node.LocalName=="location") {
					foreach(XmlAttribute att in node.Attributes) {
						if(att.LocalName=="x") {
							location.X = float.Parse(att.InnerText);
						}
						if(att.LocalName=="y") {
							location.Y = float.Parse(att.InnerText);
						}
						if(att.LocalName=="z") {
							location.Z = float.Parse(att.InnerText);
						}
						if(att.LocalName=="heightoffset") {
							heightOffset = float.Parse(att.InnerText);
						}
					}
				}
				if(node.LocalName=="rotation") {
					foreach(XmlAttribute att in node.Attributes) {
						if(att.LocalName=="x") {
							rotation.X = float.Parse(att.InnerText);
						}
						if(att.LocalName=="y") {
							rotation.Y = float.Parse(att.InnerText);
						}
						if(att.LocalName=="z") {
							rotation.Z = float.Parse(att.InnerText);
						}
					}
				}
			}
			mesh = screenRef.MM.FromS3DMeshFile(INI.ReadString(type.FullPath,"graphics","object"));	
		}
		/// <summary>
		/// Plain-text form: one value or space-separated triple per line, closed by an "[end]"
		/// line.
		/// </summary>
		public virtual void WriteToTextFile(TextWriter tw) {
			tw.WriteLine(type.Type);
			tw.WriteLine(scriptName);
			tw.WriteLine(location.X+" "+Location.Y+" "+Location.Z);
			tw.WriteLine(rotation.X+" "+rotation.Y+" "+rotation.Z);
			tw.WriteLine(heightOffset);
			tw.WriteLine("[end]");
		}
        /// <summary>
        /// Uses the same world matrix as Visible; only the mesh test differs (AccurateVisibleCheck
        /// instead of Visible).
        /// </summary>
        public virtual bool PerfectlyVisible(Frustrum f)
        {
            
            if (mesh == null)
                return false;
            Microsoft.DirectX.Quaternion q = Microsoft.DirectX.Quaternion.RotationYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
            Microsoft.DirectX.Matrix m = Microsoft.DirectX.Matrix.Identity;
            m.RotateQuaternion(q);
            Microsoft.DirectX.Matrix m2 = Microsoft.DirectX.Matrix.Multiply(m, Microsoft.DirectX.Matrix.Translation(location));
            return mesh.AccurateVisibleCheck(m2, f);
        }
		public virtual bool Visible(Frustrum f) {
			if(mesh==null)
				return false;
			Microsoft.DirectX.Quaternion q = Microsoft.DirectX.Quaternion.RotationYawPitchRoll(rotation.Y,rotation.X,rotation.Z);
			Microsoft.DirectX.Matrix m = Microsoft.DirectX.Matrix.Identity; m.RotateQuaternion(q);
			Microsoft.DirectX.Matrix m2 = Microsoft.DirectX.Matrix.Multiply(m, Microsoft.DirectX.Matrix.Translation(location));
			return mesh.Visible(m2, f);
		}
		/// <summary>
		/// Push and Pop bracket LoadMatrix so the screen's matrix stack is restored after drawing.
		/// DrawBasic passes false for both mesh flags, while Draw passes Selected.
		/// </summary>
		public virtual void DrawBasic()
        {

            Microsoft.DirectX.Quaternion q = Microsoft.DirectX.Quaternion.RotationYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
			Microsoft.DirectX.Matrix m = Microsoft.DirectX.Matrix.Identity; m.RotateQuaternion(q);
			screenRef.Push();
			screenRef.LoadMatrix(Microsoft.DirectX.Matrix.Multiply(m,Microsoft.DirectX.Matrix.Translation(location)));
			if(mesh!=null)
			{  
                mesh.Draw(false, false);
			}
			screenRef.Pop();
		}
		public virtual void Draw(Camera3D cam) {
			Microsoft.DirectX.Quaternion q = Microsoft.DirectX.Quaternion.RotationYawPitchRoll(rotation.Y,rotation.X,rotation.Z);
			Microsoft.DirectX.Matrix m = Microsoft.DirectX.Matrix.Identity; m.RotateQuaternion(q);
			screenRef.Push();
			screenRef.LoadMatrix(Microsoft.DirectX.Matrix.Multiply(m,Microsoft.DirectX.Matrix.Translation(location)));
			if(mesh!=null)
			{  
                if (Selected)
                    mesh.Draw(true);
                else
                    mesh.Draw(false);
			}
			screenRef.Pop();
		}
	}
	/// <summary>
	/// Name is the file name without its extension, with underscores turned into spaces; for
	/// example, a relative path ending in oak_tree.ini gives "oak tree". Type is the
	/// properties/type value read from the INI at the startup-folder path.
	/// </summary>
	public class EntityType {
		public string FullPath {
			get { return fullPath; }
		}
		public string RelativePath {
			get { return relativePath; }
		}
		public string Name {
			get { return name; }
		}
		public string Type {
			get { return type; }
		}
		public string fullPath = "";
		public string relativePath = "";
		public string name = "";
		public string type = "";

		public EntityType(string rpath) {
			relativePath = rpath;
			fullPath = Application.StartupPath+"\\"+relativePath;
			type = INI.ReadString(fullPath,"properties","type");
			name = Path.GetFileNameWithoutExtension(relativePath);
			name = name.Replace("_"," ");
		}
	}
	public class EntityTypeList {
		/// <summary>
		/// Keyed by the relative path string exactly as given, so paths that differ only in case or
		/// separators become separate entries.
		/// </summary>
		public System.Collections.Hashtable typeList = new System.Collections.Hashtable();

		public EntityTypeList() {	}
		/// <summary>
		/// Reads only the header and the type-name records; the object count is read, but no
		/// objects are.
		/// </summary>
		public void ImportListFromMOB(string filename) 
		{
			FileStream fs = File.OpenRead(filename);
			try {
				int signature = (int)FileSerializer.ReadStruct(fs,typeof(int));
				if(signature!=1329869901) throw new FileLoadException("Bad file type: "+filename);

				int numTypes = (int)FileSerializer.ReadStruct(fs,typeof(int));
				int numObjects = (int)FileSerializer.ReadStruct(fs,typeof(int));

				byte[] nameString = new byte[128];
				string finalString = "";
				bool invalidChar = false;
				// Each name is a fixed 128-byte record cut at the first zero byte. Bytes equal to
				// an invalid path character are dropped, and the rest are widened byte by byte to
				// char.
				for(int i=0;i<numTypes;i++) {
					fs.Read(nameString,0,128);
					finalString = "";
					for(int j=0;j<128;j++) {
						if(nameString[j]==0) break;
						invalidChar = false;
						foreach(char c in Path.InvalidPathChars) {
							if(nameString[j]==c) 
								invalidChar = true;		
						}
						if(!invalidChar)
							finalString += (char)nameString[j];
					}
					// A name already in the list (from an earlier import or lookup) keeps its type.
					GetEntityType(finalString);
				}
			} finally {
				// The finally block closes the stream even when the signature check throws.
				fs.Close();
			}
		}
		/// <summary>
		/// Hashtable.Add throws if the path is already present, so callers that may repeat a path
		/// go through GetEntityType.
		/// </summary>
		public EntityType AddType(string filename) 
		{

			EntityType t = new EntityType(filename);
			typeList.Add(filename,t);
			return t;
		}
		public EntityType GetEntityType(string filename) 
		{
			EntityType t = (EntityType)(typeList[filename]);
			if(t == null) return AddType(filename);
			return t;
		}

		/// <summary>
		/// Type records are read in file order into types, so each object's Type field is an index
		/// into that list.
		/// </summary>
		public void ImportMOB(string filename,WorldManager wm,ScreenManager screen)
		{
			FileStream fs = File.OpenRead(filename);
			try {
				int signature = (int)FileSerializer.ReadStruct(fs,typeof(int));
				if(signature!=1329869901) throw new FileLoadException("Bad file type: "+filename);

				int numTypes = (int)FileSerializer.ReadStruct(fs,typeof(int));
				int numObjects = (int)FileSerializer.ReadStruct(fs,typeof(int));

				System.Collections.ArrayList types = new System.Collections.ArrayList();
				byte[] nameString = new byte[128];
				string finalString = "";
				bool invalidChar = false;
				for(int i=0;i<numTypes;i++) {
					fs.Read(nameString,0,128);
					finalString = "";
					for(int j=0;j<128;j++) {
						if(nameString[j]==0) break;
						invalidChar = false;
						foreach(char c in Path.InvalidPathChars) {
							if(nameString[j]==c) 
								invalidChar = true;		
						}
						if(!invalidChar)
							finalString += (char)nameString[j];
					}
					EntityType curType = GetEntityType(finalString);
					types.Add(curType);
				}
				MOBLoader.FileEntObject obj = new MOBLoader.FileEntObject();
				for(int i=0;i<numObjects;i++) {
					obj = (MOBLoader.FileEntObject)FileSerializer.ReadStruct(fs,typeof(MOBLoader.FileEntObject));
					// x and y are scaled by wm.Width or wm.Height times wm.Spacing, with y
					// flipped. For example, x=0.5 and y=0.25 with width and height 256 and spacing
					// 2 give (256, 0, 384). Height is always 0, and yaw is multiplied by π/180, so
					// 90 becomes about 1.571.
					wm.Scene.AddEnt((EntityType)(types[obj.Type]),new Microsoft.DirectX.Vector3(obj.x*wm.Width*wm.Spacing,0,(1.0f-obj.y)*wm.Height*wm.Spacing),new Microsoft.DirectX.Vector3(0,obj.yaw*0.017453292f,0));
				}
				types.Clear(); types = null;
			} finally {
				fs.Close();
			}
		}

		/// <summary>
		/// Expects tv to already have a root node. Under it go one child per type category and one
		/// leaf per distinct name, tagged with the relative path. Hashtable enumeration order is
		/// unspecified, so the nodes appear in no set order.
		/// </summary>
		public void FillTreeView(TreeView tv) {
			bool groupFound = false;
			bool nameFound = false;
			foreach(string str in typeList.Keys) {
				string type = ((EntityType)(typeList[str])).Type;
				string name = ((EntityType)(typeList[str])).Name;
				groupFound = false;
				int groupIndex = -1;
				
				for(int i=0;i<tv.Nodes[0].Nodes.Count;i++) {
					if(tv.Nodes[0].Nodes[i].Text==type) {
						groupFound = true;
						groupIndex = i;
					}
				}
				if(!groupFound)
					groupIndex = tv.Nodes[0].Nodes.Add(new TreeNode(type));

				nameFound = false;
				for(int i=0;i<tv.Nodes[0].Nodes[groupIndex].Nodes.Count;i++) {
					if(tv.Nodes[0].Nodes[groupIndex].Nodes[i].Text==name) {
						nameFound = true;
						break;
					}
				}

				// A name already present in its group is skipped, so two types with the same
				// display name in one category show as a single leaf, tagged with the path of
				// whichever was added first.
				if(!nameFound)
				{
					TreeNode node = new TreeNode(((EntityType)(typeList[str])).Name);
					node.Tag = ((EntityType)(typeList[str])).RelativePath;
					tv.Nodes[0].Nodes[groupIndex].Nodes.Add(node);
				}
			}
		}
	}
}
