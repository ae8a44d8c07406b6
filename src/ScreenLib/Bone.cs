using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ScreenLib
{
	//A single key frame layout
	public struct PositionKey
	{
		public float X;
		public float Y;
		public float Z;
		public float Yaw;
		public float Pitch;
		public float Roll;
		public float Time;
		public PositionKey(S4DFileTypes.cf_bone_position_key pk)
		{
			X = pk.x;
			Y = pk.y;
			Z = pk.z;
			Yaw= pk.Yaw;
			Pitch = pk.Pitch;
			Roll = pk.Roll;
			Time = pk.Time;
		}
	}
	
	//each bone can animate on their own, so store a list of all
	//the keyframes needed
	public class Bone
	{
		//used for local transformations of the bones
		public Vector3 Location;
		public float Yaw;
		public float Pitch;
		public float Roll;

		//calculate the cached matrix
		public Matrix cachedMatrix = Matrix.Identity;

		
		//hierachy stuff
		public string Name;
		public string ParentName;
		public Bone Parent = null;
		//if we know who the children are, we can draw more efficiently and calculate the
		//transforms more effceiently as well. Plus it makes the engine a bit easier to work with
		public ArrayList BoneList = new ArrayList();

		//animation stuff, these are the keyframes
		public ArrayList PositionKeys = new ArrayList();

		/// <summary>
		/// Reads one bone record: cf_bone, the bone's and its parent's 256-byte names, then its
		/// key frames.
		/// </summary>
		public Bone(FileStream stream)
		{
			S4DFileTypes.cf_bone b = (S4DFileTypes.cf_bone)FileLib.FileSerializer.ReadStruct(stream, typeof(S4DFileTypes.cf_bone));
			Name = FileLib.FileSerializer.ReadString(stream, 256);
			ParentName = FileLib.FileSerializer.ReadString(stream, 256);
			Location = new Vector3(b.x, b.y, b.z);
			Yaw = b.Yaw;
			Pitch = b.Pitch;
			Roll = b.Roll;

			object[] keys = FileLib.FileSerializer.ReadStruct(stream, typeof(S4DFileTypes.cf_bone_position_key), b.nKeys);
			foreach (S4DFileTypes.cf_bone_position_key pk in keys)
				AddKeyframe(pk);
		}

		/// <summary>
		/// Linear search by name: the first bone whose Name matches becomes the parent, and a
		/// ParentName with no match leaves Parent null.
		/// </summary>
		public void SetupHiearchyData(ArrayList boneList)
		{
			//find your parent
			foreach(Bone b in boneList)
			{
				if (b.Name == this.ParentName)
				{
					this.Parent = b;
					break;
				}				
			}
			//find your boneList
			foreach(Bone b in boneList)
			{
				// Every bone naming this one as its parent is added, so calling this twice adds
				// each child twice.
				if (b.ParentName == this.Name)
				{
					this.BoneList.Add(b);
				}
			}
		}

		public void AddKeyframe(S4DFileTypes.cf_bone_position_key pk)
		{
			this.PositionKeys.Add(new PositionKey(pk));
		}
		
		//dig through the hierachy and cache all the transformation
		//matricies as we go
		public void UpdateMatrixCache(Matrix currentTransform, int frame)
		{
			int askedFrame = frame;
			//make the frame get truncated to the number of frames we keep
			if (frame >= PositionKeys.Count)
			{
				frame = PositionKeys.Count-1;
			}

			//keyframe position if there is a keyframe for this position
			Matrix animationTransformation = Matrix.Identity;
			if (frame >= 0)
			{
				//get the key
				PositionKey pk = (PositionKey)PositionKeys[frame];
				animationTransformation = 
					Matrix.RotationYawPitchRoll(pk.Yaw, pk.Pitch, pk.Roll) * Matrix.Translation(pk.X,pk.Y,pk.Z);
			}
			
			//rotation + position, thus the rotations are localized to the bone
			//translations are global, this is the transform to take things to some local coordinate system
			Matrix localtransform = Matrix.RotationYawPitchRoll(Yaw,Pitch,Roll) * Matrix.Translation(Location);
			
			//cache the new matrix transformat for this bone
			cachedMatrix = animationTransformation * localtransform * currentTransform;
			
			//and also do it for this bones children
			foreach(Bone b in BoneList)
			{
				// Children get the frame as asked and clamp it to their own key count.
				b.UpdateMatrixCache(cachedMatrix,askedFrame);
			}
		}
		
		//recursively go through bone hierachy
		//calling draw on each bone
		public void Draw(ScreenManager screen, Mesh mesh)
		{
			screen.Push();
			// Loads, rather than multiplies, the cached matrix, because it already holds the full
			// chain of transforms from the root.
			screen.LoadMatrix(cachedMatrix);
			mesh.DrawSubset(0);

			foreach (Bone b in BoneList)
			{
				b.Draw(screen,mesh);
			}
			
			screen.Pop();
		}
	}
}
