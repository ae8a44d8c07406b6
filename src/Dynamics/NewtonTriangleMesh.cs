/*
 * Builds a Newton tree collision from a mesh's triangle list. Init opens a build, feeds each index
 * triple as one face, and then closes the build. Each face goes through a reused nine-float buffer
 * holding three vertex positions. The resulting handle is kept in treeCollision.
 */
using ScreenLib;
using Microsoft.DirectX;
using NewtonWrapper;
using DebugLib;
using System.Collections;

namespace Dynamics
{
	public class NewtonTriangleMesh
	{
		int treeCollision;

		public NewtonTriangleMesh(NewtonSolver solver, S3DMesh mesh)
		{
			Init(solver, mesh.GetRawVertices(), mesh.GetRawIndices());
		}

		private void Init(NewtonSolver solver, ArrayList rawVertices, ArrayList indices)
		{
			treeCollision = Newton.CreateTreeCollision(solver.WorldObject, 0);

			Newton.TreeCollisionBeginBuild(treeCollision);
			{
				float[] faceArray = new float[3*3];
				{
					int	numPolyVertex;
					short index0;
					short index1;
					short index2;

					Vector3 v0;
					Vector3 v1;
					Vector3 v2;


					// Indices are read three at a time, so their count must be a multiple of
					// three, and each entry must be a boxed short or the unboxing cast throws.
					for (int i = 0; i < indices.Count; i+=3)
					{

						index0 = (short)indices[i+0];
						index1 = (short)indices[i+1];
						index2 = (short)indices[i+2];

						v0 = (Vector3)rawVertices[index0];
						v1 = (Vector3)rawVertices[index1];
						v2 = (Vector3)rawVertices[index2];


						numPolyVertex = 0;
						faceArray[numPolyVertex * 3 + 0] = v0.X;
						faceArray[numPolyVertex * 3 + 1] = v0.Y;
						faceArray[numPolyVertex * 3 + 2] = v0.Z;
						numPolyVertex++;

						faceArray[numPolyVertex * 3 + 0] = v1.X;
						faceArray[numPolyVertex * 3 + 1] = v1.Y;
						faceArray[numPolyVertex * 3 + 2] = v1.Z;
						numPolyVertex++;

						faceArray[numPolyVertex * 3 + 0] = v2.X;
						faceArray[numPolyVertex * 3 + 1] = v2.Y;
						faceArray[numPolyVertex * 3 + 2] = v2.Z;
						numPolyVertex++;


						// A stride of 12 bytes steps over three 4-byte floats for each vertex.
						Newton.TreeCollisionAddFace(treeCollision, 3, faceArray, 12, 1);
					}
				}
			}
			Newton.TreeCollisionEndBuild(treeCollision, true);		
	
		}
	}
}
