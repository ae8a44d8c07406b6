// Stand-in for NewtonWrapper (Newton Game Dynamics is served by no registry here): the static class
// Newton hands out int handles and keeps the faces given to its tree collisions; it simulates nothing.
using System.Collections;

namespace NewtonWrapper
{
	public class Newton
	{
		class NewtonWorld
		{
			public float Time;
		}

		class TreeCollision
		{
			public ArrayList Faces = new ArrayList();
		}

		static Hashtable handles = new Hashtable();
		static int lastHandle = 0;

		static int Add(object o)
		{
			lastHandle++;
			handles[lastHandle] = o;
			return lastHandle;
		}

		/// <summary>Forgets every world and collision made so far.</summary>
		public static void ResetWrapper()
		{
			handles.Clear();
			lastHandle = 0;
		}

		public static int Create(int mallocFnt, int freeFnt)
		{
			return Add(new NewtonWorld());
		}

		/// <summary>Advances the world's clock; no bodies are simulated.</summary>
		public static void Update(int world, float timestep)
		{
			((NewtonWorld)handles[world]).Time += timestep;
		}

		public static int CreateTreeCollision(int world, int userCallback)
		{
			return Add(new TreeCollision());
		}

		public static void TreeCollisionBeginBuild(int treeCollision)
		{
			((TreeCollision)handles[treeCollision]).Faces.Clear();
		}

		/// <summary>Copies vertexCount vertices of three floats, strideInBytes apart, as one face.</summary>
		public static void TreeCollisionAddFace(int treeCollision, int vertexCount, float[] vertexPtr, int strideInBytes, int faceAttribute)
		{
			TreeCollision tree = (TreeCollision)handles[treeCollision];
			float[] face = new float[vertexCount * 3];
			for (int i = 0; i < vertexCount; i++)
			{
				face[i * 3 + 0] = vertexPtr[i * strideInBytes / 4 + 0];
				face[i * 3 + 1] = vertexPtr[i * strideInBytes / 4 + 1];
				face[i * 3 + 2] = vertexPtr[i * strideInBytes / 4 + 2];
			}
			tree.Faces.Add(face);
		}

		/// <summary>The faces are kept as given; nothing is optimised.</summary>
		public static void TreeCollisionEndBuild(int treeCollision, bool optimize)
		{
		}

		/// <summary>Stand-in only: the faces (float[3 * vertexCount] each) a tree collision holds.</summary>
		public static ArrayList TreeCollisionFaces(int treeCollision)
		{
			return ((TreeCollision)handles[treeCollision]).Faces;
		}
	}
}
