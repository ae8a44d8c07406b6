using System;
using System.Collections;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MathLib
{
	/// <summary>
	/// Holds six planes whose normals point into the view; a positive signed distance means the
	/// point is on the inside.
	/// </summary>
	public class Frustrum
	{
		public Plane[] planeList;

		//constructor, just initializes the array and calls UpdateFrustrum
		public Frustrum(Device dev, Vector3 position, float x1, float y1, float x2, float y2)
		{
			planeList = new Plane[6];

			UpdateFrustrum(dev, position, x1, y1, x2, y2);
		}

		public void UpdateFrustrum(Device dev)
		{
			
			//Calculate view-projection matrix
			Matrix view = dev.Transform.View;
			Matrix proj = dev.Transform.Projection;
			// Combined view-projection; the planes below are read from its columns (rows of the
			// transpose), so the multiply order matters.
			Matrix matrix = Matrix.Multiply(view, proj);

			//Front face
			planeList[0].A = matrix.M14 + matrix.M11;
			planeList[0].B = matrix.M24 + matrix.M21;
			planeList[0].C = matrix.M34 + matrix.M31;
			planeList[0].D = matrix.M44 + matrix.M41;			
			
			//Back face
			planeList[1].A = matrix.M14 - matrix.M11;
			planeList[1].B = matrix.M24 - matrix.M21;
			planeList[1].C = matrix.M34 - matrix.M31;
			planeList[1].D = matrix.M44 - matrix.M41;

			//Top face
			planeList[2].A = matrix.M14 - matrix.M12;
			planeList[2].B = matrix.M24 - matrix.M22;
			planeList[2].C = matrix.M34 - matrix.M32;
			planeList[2].D = matrix.M44 - matrix.M42;

			//Bottom face
			planeList[3].A = matrix.M14 + matrix.M12;
			planeList[3].B = matrix.M24 + matrix.M22;
			planeList[3].C = matrix.M34 + matrix.M32;
			planeList[3].D = matrix.M44 + matrix.M42;

			//Left face
			planeList[4].A = matrix.M14 + matrix.M13;
			planeList[4].B = matrix.M24 + matrix.M23;
			planeList[4].C = matrix.M34 + matrix.M33;
			planeList[4].D = matrix.M44 + matrix.M43;

			//Right face
			planeList[5].A = matrix.M14 - matrix.M13;
			planeList[5].B = matrix.M24 - matrix.M23;
			planeList[5].C = matrix.M34 - matrix.M33;
			planeList[5].D = matrix.M44 - matrix.M43;


			//Normalize planes
			for (int i = 0; i < 6; i++)
			{
              planeList[i].Normalize();
			}
		}

		//updates the frustum from a screen rectangle
		public void UpdateFrustrum(Device dev, Vector3 position, float x1, float y1, float x2, float y2)
		{
			Vector3 p_far_vert_left, p_far_vert_right, p_near_vert_left, p_near_vert_right;

			Matrix v = dev.GetTransform(TransformType.View);
			Matrix p = dev.GetTransform(TransformType.Projection);

			Matrix matrix = Matrix.Multiply(v, p);


			//calculate 3d points from 2d
			
			p_far_vert_left = new Vector3(x1, y1, 1.0f);
			p_far_vert_left.Unproject(dev.Viewport, 
				dev.GetTransform(TransformType.Projection),
				dev.GetTransform(TransformType.View), Matrix.Identity);

			p_far_vert_right = new Vector3(x2, y1, 1.0f);
			p_far_vert_right.Unproject(dev.Viewport, 
				dev.GetTransform(TransformType.Projection),
				dev.GetTransform(TransformType.View), Matrix.Identity);

			p_near_vert_left = new Vector3(x1, y2, 1.0f);
			p_near_vert_left.Unproject(dev.Viewport, 
				dev.GetTransform(TransformType.Projection),
				dev.GetTransform(TransformType.View), Matrix.Identity);

			p_near_vert_right = new Vector3(x2, y2, 1.0f);
			p_near_vert_right.Unproject(dev.Viewport, 
				dev.GetTransform(TransformType.Projection),
				dev.GetTransform(TransformType.View), Matrix.Identity);

			// Point order sets the winding and therefore which side the normal faces; swapping two
			// points flips a plane.
			planeList[0] = Plane.FromPoints(p_far_vert_left, p_near_vert_left, position);
			planeList[1] = Plane.FromPoints(p_near_vert_right, p_far_vert_right, position);
			planeList[2] = Plane.FromPoints(p_far_vert_right, p_far_vert_left, position);
			planeList[3] = Plane.FromPoints(p_near_vert_left, p_near_vert_right, position);


			//Left face
			planeList[4].A = matrix.M14 + matrix.M13;
			planeList[4].B = matrix.M24 + matrix.M23;
			planeList[4].C = matrix.M34 + matrix.M33;
			planeList[4].D = matrix.M44 + matrix.M43;

			//Right face
			planeList[5].A = matrix.M14 - matrix.M13;
			planeList[5].B = matrix.M24 - matrix.M23;
			planeList[5].C = matrix.M34 - matrix.M33;
			planeList[5].D = matrix.M44 - matrix.M43;
			planeList[4].Normalize();
			planeList[5].Normalize();
		}

		//returns 0 if the box is outside, 1 if it intersects, 2 if it is inside
		public int BoxInFrustrum(Vector3 aabbmin, Vector3 aabbmax) {

			Vector3 vmin = new Vector3();
			Vector3 vmax = new Vector3();

			bool atLeastOneOutside = false;

			// For each plane, vmin takes the box corner furthest along the plane normal and vmax
			// the nearest. If even the furthest corner is behind a plane, the whole box is
			// outside.
			for (int i=0 ; i<6 ; i++) {
				if (planeList[i].A < 0) {
					vmin.X=aabbmin.X;
					vmax.X=aabbmax.X;
				}
				else {
					vmin.X=aabbmax.X;
					vmax.X=aabbmin.X;
				}
				if (planeList[i].B < 0) {
					vmin.Y=aabbmin.Y;
					vmax.Y=aabbmax.Y;
				}
				else {
					vmin.Y=aabbmax.Y;
					vmax.Y=aabbmin.Y;
				}
				if (planeList[i].C < 0) {
					vmin.Z=aabbmin.Z;
					vmax.Z=aabbmax.Z;
				}
				else {
					vmin.Z=aabbmax.Z;
					vmax.Z=aabbmin.Z;
				}
				if (Etc.PlaneDistanceToPoint(planeList[i],vmin) < 0)
					return 0;
				// If the nearest corner is on or behind a plane, the box straddles it, giving 1
				// rather than 2 unless another plane rejects it.
				if (Etc.PlaneDistanceToPoint(planeList[i],vmax) <= 0)
					atLeastOneOutside = true;
			}
			if (atLeastOneOutside == true)
				return 1;
			return 2;
		}

		public bool PointInFrustrum(Vector3 v) 
		{
			for(int i = 0; i < 6; i++) 
			{
				if(
					planeList[i].A * v.X +
					planeList[i].B * v.Y +
					planeList[i].C * v.Z + 
					planeList[i].D <= 0) {
					return false;
				} 
			}
		
			return true;
		}

		public bool SphereInFrustrum(Vector3 v, float radius)
		{
			for(int i = 0; i < 6; i++) 
			{
				if(
					planeList[i].A * v.X +
					planeList[i].B * v.Y +
					planeList[i].C * v.Z + 
					planeList[i].D <= -radius) {
					return false;
				} 
			}
		
			return true;
		}

		//checks to see which side of a plane a point is on
		public int PlaneCheckPointSide(Vector3 v, Plane p)
		{
			if(
				p.A * v.X +
				p.B * v.Y +
				p.C * v.Z + 
				p.D <= 0) 
			{
				return 0;
			}
		
			return 1;
		}

			//checks to see if a plane intersects a triangle
		public bool PlaneSplitsTriangle(Vector3[] vertices, Plane p)
		{
			// Expects at least three vertices; only the first three are read.
			Vector3 first = vertices[0];
			int comparison_value = PlaneCheckPointSide(first, p);
			
			for(int i = 1; i < 3; i++)
			{
				Vector3 v = vertices[i];
				if(PlaneCheckPointSide(v, p) != comparison_value)
				{
					return true; //if the comparison value is changed half way through, it must intersect
				}
			}

			return false; //comparison value remained the same for all 3 vertices, 
			//therefore plane does not intersect the triangle
		}

		public bool TriangleInFrustrum(Vector3[] vertices)
		{

			//first: check if any of the three points of the triangle are inside the frustum
			//if they are, good for us, the triangle is visible

			foreach(Vector3 vertice in vertices) 
			{
				if(PointInFrustrum(vertice))
				{
					return true;
					
				}
			}

			//if we're here, it means the triangle doesn't have points inside the frustum
			//test for intersections

			ArrayList sides_splitted = new ArrayList();
			// Only planes 0 to 3 are tested for splitting; planes 4 and 5 never are.
			for(int i = 0; i < 4; i++)
			{
				if(PlaneSplitsTriangle(vertices, planeList[i]))
				{
					sides_splitted.Add(i);
				}
			}

			//if more than two frustum planes intersect the triangle, it spans the view
			//and is treated as visible
			if(sides_splitted.Count > 2)
			{
				return true;
			}
            
			//if the triangle intersects two planes, then the triangle might be visible, however:
			//1. there is an edge case, where the triangle is so close it makes two sides of its edges 
			//intersect same side of the frustum. In such a rare case we want to render the triangle anyway


			if(sides_splitted.Count == 2)
			{
				// Indices were added in ascending order, so first_side is always less than
				// second_side.
				int first_side = (int)sides_splitted[0];
				int second_side=(int)sides_splitted[1];

				if(first_side <= 1 && second_side >= 2) //if the triangle intersects a side face and a top or bottom face
				{
					return true; //then the triangle is visible
				}
				else //otherwise we must check if it is on the camera frustum borders
				{
					if(first_side >= 2) 
					{
						if(PlaneSplitsTriangle(vertices, planeList[0]) || 
							PlaneSplitsTriangle(vertices, planeList[1]))
						{
							return true;
						}			
					} 
					else
					{
						if( PlaneSplitsTriangle(vertices, planeList[2]) || 
							PlaneSplitsTriangle(vertices, planeList[3]))
						{
							return true;
						}

					}

				}


			}


			return false;

		}


	}
}
