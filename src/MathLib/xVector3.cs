/// <summary>
/// The engine's bridge between Microsoft.DirectX.Vector3 (floats) and Ode.Vector3 (doubles).
/// </summary>
public struct xVector3
{
	public float X;
	public float Y;
	public float Z;

	public xVector3(Microsoft.DirectX.Vector3 v)
	{
		X = v.X;
		Y = v.Y;
		Z = v.Z;
	}

	public static explicit operator Ode.Vector3(xVector3 v)
	{
		return new Ode.Vector3(v.X, v.Y, v.Z);
	}

	public static explicit operator xVector3(Ode.Vector3 v)
	{
		xVector3 r;
		r.X = (float)v.X;
		r.Y = (float)v.Y;
		r.Z = (float)v.Z;
		return r;
	}
}
