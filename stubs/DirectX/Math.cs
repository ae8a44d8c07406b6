// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): the math types (Vector3, Matrix, Quaternion,
// Plane) compute for real, with D3DX's row-vector, left-handed conventions. Where System.Numerics does
// the same work (it uses the same row-vector layout) the work is handed on to it.
using System;
using Num = System.Numerics;
using Microsoft.DirectX.Direct3D;

namespace Microsoft.DirectX
{
	public class DirectXException : ApplicationException { }

	public partial struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float valueX, float valueY, float valueZ)
		{
			X = valueX;
			Y = valueY;
			Z = valueZ;
		}

		internal unsafe Num.Vector3 N { get { Vector3 v = this; return *(Num.Vector3*)&v; } }
		internal static unsafe Vector3 From(Num.Vector3 v) { return *(Vector3*)&v; }

		public static Vector3 operator +(Vector3 left, Vector3 right) { return From(left.N + right.N); }
		public static Vector3 operator -(Vector3 left, Vector3 right) { return From(left.N - right.N); }
		public static Vector3 operator *(Vector3 left, float right) { return From(left.N * right); }
		public override bool Equals(object compare) { return compare is Vector3 && N == ((Vector3)compare).N; }
		public override int GetHashCode() { return N.GetHashCode(); }

		public float Length() { return N.Length(); }
		public float LengthSq() { return N.LengthSquared(); }
		public static float Dot(Vector3 left, Vector3 right) { return Num.Vector3.Dot(left.N, right.N); }
		public static Vector3 Cross(Vector3 left, Vector3 right) { return From(Num.Vector3.Cross(left.N, right.N)); }
		public static Vector3 Lerp(Vector3 left, Vector3 right, float interpolater) { return From(Num.Vector3.Lerp(left.N, right.N, interpolater)); }

		/// <summary>As D3DXVec3Normalize: a zero vector stays zero.</summary>
		public static Vector3 Normalize(Vector3 source)
		{
			float l = source.Length();
			return l == 0 ? new Vector3() : source * (1.0f / l);
		}
		public void Normalize() { this = Normalize(this); }

		/// <summary>As D3DXVec3TransformCoordinate: transforms (x, y, z, 1) and divides by w.</summary>
		public static Vector3 TransformCoordinate(Vector3 source, Matrix sourceMatrix)
		{
			Num.Vector4 r = Num.Vector4.Transform(new Num.Vector4(source.N, 1), sourceMatrix.N);
			return new Vector3(r.X / r.W, r.Y / r.W, r.Z / r.W);
		}
		public void TransformCoordinate(Matrix sourceMatrix) { this = TransformCoordinate(this, sourceMatrix); }
		/// <summary>As D3DXVec3TransformNormal: transforms (x, y, z, 0), leaving out the translation.</summary>
		public void TransformNormal(Matrix sourceMatrix) { this = From(Num.Vector3.TransformNormal(N, sourceMatrix.N)); }

		/// <summary>As D3DXVec3Unproject: viewport (screen x, y and depth) back to object space.</summary>
		public static Vector3 Unproject(Vector3 v, Viewport viewport, Matrix projection, Matrix view, Matrix world)
		{
			Vector3 p = new Vector3(2 * (v.X - viewport.X) / viewport.Width - 1, 1 - 2 * (v.Y - viewport.Y) / viewport.Height,
				(v.Z - viewport.MinZ) / (viewport.MaxZ - viewport.MinZ));
			return TransformCoordinate(p, Matrix.Invert(world * view * projection));
		}
		public void Unproject(Viewport viewport, Matrix projection, Matrix view, Matrix world) { this = Unproject(this, viewport, projection, view, world); }
	}

	public partial struct Quaternion
	{
		public float X, Y, Z, W;

		public Quaternion(float valueX, float valueY, float valueZ, float valueW)
		{
			X = valueX;
			Y = valueY;
			Z = valueZ;
			W = valueW;
		}

		internal unsafe Num.Quaternion N { get { Quaternion q = this; return *(Num.Quaternion*)&q; } }
		internal static unsafe Quaternion From(Num.Quaternion q) { return *(Quaternion*)&q; }

		/// <summary>As D3DXQuaternionRotationYawPitchRoll: roll about Z, then pitch about X, then yaw about Y.</summary>
		public static Quaternion RotationYawPitchRoll(float yaw, float pitch, float roll) { return From(Num.Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll)); }
		public void RotateYawPitchRoll(float yaw, float pitch, float roll) { this = RotationYawPitchRoll(yaw, pitch, roll); }
	}

	public partial struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		internal unsafe Num.Matrix4x4 N { get { Matrix m = this; return *(Num.Matrix4x4*)&m; } }
		internal static unsafe Matrix From(Num.Matrix4x4 m) { return *(Matrix*)&m; }

		public static Matrix Identity { get { return From(Num.Matrix4x4.Identity); } }

		public static Matrix operator *(Matrix left, Matrix right) { return From(left.N * right.N); }
		public static Matrix Multiply(Matrix left, Matrix right) { return left * right; }

		public static Matrix Translation(float offsetX, float offsetY, float offsetZ) { return From(Num.Matrix4x4.CreateTranslation(offsetX, offsetY, offsetZ)); }
		public static Matrix Translation(Vector3 offset) { return From(Num.Matrix4x4.CreateTranslation(offset.N)); }
		public static Matrix Scaling(float x, float y, float z) { return From(Num.Matrix4x4.CreateScale(x, y, z)); }
		/// <summary>As D3DXMatrixRotationYawPitchRoll: roll about Z, then pitch about X, then yaw about Y.</summary>
		public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll) { return From(Num.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll)); }
		public static Matrix RotationQuaternion(Quaternion quat) { return From(Num.Matrix4x4.CreateFromQuaternion(quat.N)); }

		/// <summary>As D3DXMatrixInverse; a singular matrix has no inverse and is left as it is.</summary>
		public static Matrix Invert(Matrix source)
		{
			Num.Matrix4x4 r;
			return Num.Matrix4x4.Invert(source.N, out r) ? From(r) : source;
		}

		// The instance forms replace the matrix with the one built, as in Managed DirectX.
		public void Invert() { this = Invert(this); }
		public void Translate(float x, float y, float z) { this = Translation(x, y, z); }
		public void Translate(Vector3 v) { this = Translation(v); }
		public void RotateYawPitchRoll(float yaw, float pitch, float roll) { this = RotationYawPitchRoll(yaw, pitch, roll); }
		public void RotateQuaternion(Quaternion quat) { this = RotationQuaternion(quat); }

		/// <summary>As D3DXMatrixPerspectiveFovLH (System.Numerics builds right-handed ones).</summary>
		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
		{
			float ys = 1.0f / (float)Math.Tan(fieldOfViewY / 2);
			Matrix m = new Matrix();
			m.M11 = ys / aspectRatio;
			m.M22 = ys;
			m.M33 = zfarPlane / (zfarPlane - znearPlane);
			m.M34 = 1;
			m.M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane);
			return m;
		}

		/// <summary>As D3DXMatrixOrthoLH.</summary>
		public static Matrix OrthoLH(float width, float height, float znearPlane, float zfarPlane)
		{
			Matrix m = Identity;
			m.M11 = 2 / width;
			m.M22 = 2 / height;
			m.M33 = 1 / (zfarPlane - znearPlane);
			m.M43 = znearPlane / (znearPlane - zfarPlane);
			return m;
		}

		/// <summary>As D3DXMatrixLookAtLH.</summary>
		public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
		{
			Vector3 z = Vector3.Normalize(cameraTarget - cameraPosition);
			Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
			Vector3 y = Vector3.Cross(z, x);
			Matrix m = Identity;
			m.M11 = x.X; m.M12 = y.X; m.M13 = z.X;
			m.M21 = x.Y; m.M22 = y.Y; m.M23 = z.Y;
			m.M31 = x.Z; m.M32 = y.Z; m.M33 = z.Z;
			m.M41 = -Vector3.Dot(x, cameraPosition);
			m.M42 = -Vector3.Dot(y, cameraPosition);
			m.M43 = -Vector3.Dot(z, cameraPosition);
			return m;
		}
	}

	public partial struct Plane
	{
		public float A, B, C, D;

		public Plane(float valuePointA, float valuePointB, float valuePointC, float valuePointD)
		{
			A = valuePointA;
			B = valuePointB;
			C = valuePointC;
			D = valuePointD;
		}

		/// <summary>As D3DXPlaneFromPoints: unit normal Cross(point2 - point1, point3 - point1) (zero
		/// when the points are on one line).</summary>
		public static Plane FromPoints(Vector3 point1, Vector3 point2, Vector3 point3)
		{
			return FromPointNormal(point1, Vector3.Normalize(Vector3.Cross(point2 - point1, point3 - point1)));
		}

		/// <summary>As D3DXPlaneFromPointNormal: the normal is taken as given, not normalized.</summary>
		public static Plane FromPointNormal(Vector3 point, Vector3 normal)
		{
			return new Plane(normal.X, normal.Y, normal.Z, -Vector3.Dot(point, normal));
		}

		/// <summary>As D3DXPlaneIntersectLine: where the line through v1 and v2 meets the plane; a line
		/// parallel to the plane has no such point and gives the zero vector.</summary>
		public static Vector3 IntersectLine(Plane plane, Vector3 v1, Vector3 v2)
		{
			Vector3 n = new Vector3(plane.A, plane.B, plane.C);
			Vector3 dir = v2 - v1;
			float dot = Vector3.Dot(n, dir);
			if (dot == 0)
				return new Vector3();
			return v1 - dir * ((plane.D + Vector3.Dot(n, v1)) / dot);
		}

		/// <summary>As D3DXPlaneNormalize: all four values divided by the normal's length.</summary>
		public void Normalize()
		{
			float l = (float)Math.Sqrt(A * A + B * B + C * C);
			float s = l == 0 ? 0 : 1.0f / l;
			A *= s;
			B *= s;
			C *= s;
			D *= s;
		}
	}
}
