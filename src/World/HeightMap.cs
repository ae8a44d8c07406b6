using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MathLib;

namespace World
{
    public partial class HeightMap
    {
        #region index_variables
        /// <summary>
        /// The grid is stored row-major, so point (x, y) sits at index x + y * width in both
        /// arrays.
        /// </summary>
        private int width = 0;
        private int height = 0;
        #endregion
        private float[] heightMap = null;
        private Vector3[] normalBuffer = null;

        /// <summary>
        /// Both arrays are copied into new buffers, so edits to this map do not change the source
        /// map.
        /// </summary>
        public HeightMap(HeightMap h)
        {
            width = h.Width;
            height = h.Height;
            heightMap = new float[width * height];
            h.heightMap.CopyTo(heightMap, 0);
            normalBuffer = new Vector3[width * height];
            h.normalBuffer.CopyTo(normalBuffer, 0);
        }
        /// <summary>
        /// Every point of the area must lie inside the source grid. Cell (area.X + j, area.Y + i)
        /// of the source becomes (j, i) here.
        /// </summary>
        public HeightMap(HeightMap h, Rectangle area)
        {
            width = area.Width;
            height = area.Height;
            heightMap = new float[width * height];
            normalBuffer = new Vector3[width * height];
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    heightMap[j + i * width] = h.GetHeight(area.X + j, area.Y + i);
                    normalBuffer[j + i * width] = h.GetNormal(area.X + j, area.Y + i);
                }
            }
        }

        /// <summary>
        /// Return the normal at a particular x y grid position
        /// </summary>
        public Vector3 GetNormal(int x, int y)
        {
            // Out-of-range x or y is not checked against width. x equal to width reads the first
            // point of the next row.
            return normalBuffer[x + y * width];
        }
        public void SetNormal(int x, int y, Vector3 n)
        {
            normalBuffer[x + y * width] = n;
        }
        public float GetHeight(int x, int y)
        {   
            return heightMap[x + y * width];
        }
        public void SetHeight(int x, int y, float value)
        {
            heightMap[x + y * width] = value;
        }
        public Vector3 GetSmoothedNormal(float wx, float wy, float spacing)
        {
            Plane triangle_plane;
            Vector3 world_position;
            Vector3 v0, v1, v2;
            Vector3 n0, n1, n2;

            // The returned array holds the three triangle vertices followed by their normals, in
            // matching order.
            Vector3[] tri = GetTriangleAtPosition(wx, wy, spacing);
            v0 = tri[0];
            v1 = tri[1];
            v2 = tri[2];
            n0 = tri[3];
            n1 = tri[4];
            n2 = tri[5];
            

            Vector3 planeNormal = new Vector3(1, 0, 0);
            float wz = GetHeightAtPosition (wx, wy, spacing , out world_position);
            // Y is the up axis, so the grid's wy goes into Z and the interpolated height goes into
            // Y. This replaces the value written through the out parameter.
            world_position = new Vector3(wx, wz, wy);
            //triangle_plane is a vertical plane that passes through the sample position;
            //its normal is in the x direction.
                        
            triangle_plane = Plane.FromPointNormal(world_position, planeNormal);

            // The plane normal has unit length along X, so each result is the signed X offset of a
            // vertex from the sample. For example, v0.X = 3 and wx = 2.5 give 0.5.
            float result0 = triangle_plane.A * v0.X + triangle_plane.B * v0.Y
                         + triangle_plane.C * v0.Z + triangle_plane.D;
            float result1 = triangle_plane.A * v1.X + triangle_plane.B * v1.Y
                         + triangle_plane.C * v1.Z + triangle_plane.D;
            float result2 = triangle_plane.A * v2.X + triangle_plane.B * v2.Y
                         + triangle_plane.C * v2.Z + triangle_plane.D;

            // A plane crosses at most two edges of a triangle, so two slots are enough.
            PhongShadedLine[] lines = new PhongShadedLine[2];
            lines.Initialize();
            int lineCount = 0;
            // A product of zero or less means the edge's ends lie on opposite sides of the plane
            // or touch it. The inequality drops an edge whose ends both lie in the plane.
            if (result0 * result1 <= 0 && result0 != result1)
            {
                lines[lineCount].PointA = v0;
                lines[lineCount].NormalA = n0;
                lines[lineCount].PointB = v1;
                lines[lineCount].NormalB = n1;
                lineCount++;
            }
            if (result0 * result2 <= 0 && result0 != result2)
            {
                lines[lineCount].PointA = v0;
                lines[lineCount].NormalA = n0;
                lines[lineCount].PointB = v2;
                lines[lineCount].NormalB = n2;
                lineCount++;
            }
            if (result1 * result2 <= 0 && lineCount < 2 && result1 != result2)//The second check should never become relevant
            {
                lines[lineCount].PointA = v1;
                lines[lineCount].NormalA = n1;
                lines[lineCount].PointB = v2;
                lines[lineCount].NormalB = n2;
                lineCount++;
            }

            //Now we have the two lines whose edpoints define the two triangle edges intersected
            //by the vertical plane.  Next we execute plane/line intersections.
            float distToIntersection;
            for (int i = 0; i < 2; i++)
            {
                lines[i].TestPoint = Plane.IntersectLine(triangle_plane, lines[i].PointA, lines[i].PointB);
                // This gives the fraction along the edge from PointA. An intersection 1 unit from
                // PointA on a 4-unit edge gives 0.25, so the normals are blended 75/25.
                distToIntersection = (lines[i].TestPoint - lines[i].PointA).Length() / (lines[i].PointB - lines[i].PointA).Length();
                lines[i].InterpolatedResult = Vector3.Lerp(lines[i].NormalA, lines[i].NormalB, distToIntersection);
            }
            //Now that we have the two interpolated results, we must find an interpolant point on the 
            //line between the test points to interpolate over delta u.
            //We'll find out how much of the line between our interpolated points our test point makes
            //by testing the ratio of lengths between the two vectors:

            Vector3 interpolantVector = world_position - lines[0].TestPoint;
            Vector3 interpolatedVector = lines[1].TestPoint - lines[0].TestPoint;

            // This is the sample's fraction of the way between the two edge crossings. It blends
            // the two edge-interpolated normals into the final one. Crossings that meet at one
            // vertex (the sample itself) give that vertex's normal.
            float crossingDistance = interpolatedVector.Length();
            distToIntersection = crossingDistance == 0 ? 0 : interpolantVector.Length() / crossingDistance;
            return Vector3.Lerp(lines[0].InterpolatedResult, lines[1].InterpolatedResult, distToIntersection);
        }

        /// <summary>
        /// x, y and radius are in grid units. Points within the radius rise by amount, falling off
        /// to nothing at the edge; a negative amount carves. Normals are left to the caller.
        /// </summary>
        public void Raise(float x, float y, float amount, float radius)
        {
            int x0 = Math.Max((int)Math.Ceiling(x - radius), 0);
            int y0 = Math.Max((int)Math.Ceiling(y - radius), 0);
            int x1 = Math.Min((int)Math.Floor(x + radius), width - 1);
            int y1 = Math.Min((int)Math.Floor(y + radius), height - 1);
            for (int j = y0; j <= y1; j++)
            {
                for (int i = x0; i <= x1; i++)
                {
                    float dist = (i - x) * (i - x) + (j - y) * (j - y);
                    if (dist < radius * radius)
                        heightMap[i + j * width] += amount * (1 - dist / (radius * radius));
                }
            }
        }
        #region accessors
        private int Width
        {
            get { return width; }
        }
        private int Height
        {
            get { return height; }
        }
        #endregion
    }
    public class Layer
    {
        public Layer()
        {
        }
    }
    public class NormalMap
    {
        public NormalMap(HeightMap h)
        {
        }
    }
}
