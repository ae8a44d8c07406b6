// Replacement for the ODE.NET wrapper (namespace Ode): a thin layer over Debian's libode8 (double
// precision) by P/Invoke, with only the members the engine calls.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Ode
{
	[StructLayout(LayoutKind.Sequential)]
	public struct Vector3
	{
		public double X;
		public double Y;
		public double Z;

		public Vector3(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	public struct Quaternion
	{
		public double W;
		public double X;
		public double Y;
		public double Z;
	}

	/// <summary>Row-major 3x3 rotation, as ODE's dMatrix3 without its padding column.</summary>
	public struct Matrix3
	{
		public double m11, m12, m13;
		public double m21, m22, m23;
		public double m31, m32, m33;

		internal Matrix3(IntPtr r)
		{
			double[] v = new double[12];
			Marshal.Copy(r, v, 0, 12);
			m11 = v[0]; m12 = v[1]; m13 = v[2];
			m21 = v[4]; m22 = v[5]; m23 = v[6];
			m31 = v[8]; m32 = v[9]; m33 = v[10];
		}

		public Quaternion ToQuaternion()
		{
			double[] r = new double[] { m11, m12, m13, 0, m21, m22, m23, 0, m31, m32, m33, 0 };
			double[] q = new double[4];
			Native.dQfromR(q, r);
			Quaternion ret = new Quaternion();
			ret.W = q[0];
			ret.X = q[1];
			ret.Y = q[2];
			ret.Z = q[3];
			return ret;
		}
	}

	/// <summary>ODE's dContact mode flags, under both spellings the engine's solvers use.</summary>
	[Flags]
	public enum SurfaceMode
	{
		Bounce = 0x004,
		SoftERP = 0x008,
		SoftCFM = 0x010,
		Contact_Bounce = Bounce,
		Contact_SoftERP = SoftERP,
		Contact_SoftCFM = SoftCFM
	}

	/// <summary>dSurfaceParameters (dReal = double).</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SurfaceParameters
	{
		public SurfaceMode mode;
		public double mu;
		public double mu2;
		public double rho;
		public double rho2;
		public double rhoN;
		public double bounce;
		public double bounce_vel;
		public double soft_erp;
		public double soft_cfm;
		public double motion1, motion2, motionN;
		public double slip1, slip2;
	}

	/// <summary>dContactGeom: dVector3 holds four doubles, the last one padding.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ContactGeom
	{
		public Vector3 Position;
		double pad0;
		public Vector3 Normal;
		double pad1;
		public double Depth;
		internal IntPtr g1, g2;
		internal int side1, side2;
	}

	/// <summary>dContact.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Contact
	{
		public SurfaceParameters Surface;
		public ContactGeom Geom;
		public Vector3 FDir1;
		double pad;

		public static Contact[] FromContactGeomArray(ContactGeom[] geoms)
		{
			Contact[] contacts = new Contact[geoms.Length];
			for (int i = 0; i < geoms.Length; i++)
			{
				contacts[i].Geom = geoms[i];
			}
			return contacts;
		}
	}

	public class World
	{
		internal IntPtr id = Native.dWorldCreate();

		public void SetGravity(double x, double y, double z)
		{
			Native.dWorldSetGravity(id, x, y, z);
		}

		public Vector3 GetGravity()
		{
			double[] g = new double[4];
			Native.dWorldGetGravity(id, g);
			return new Vector3(g[0], g[1], g[2]);
		}

		public double CFM
		{
			set { Native.dWorldSetCFM(id, value); }
		}

		public double ERP
		{
			set { Native.dWorldSetERP(id, value); }
		}

		public int QuickStepNumIterations
		{
			set { Native.dWorldSetQuickStepNumIterations(id, value); }
		}

		public void QuickStep(double stepSize)
		{
			Native.ForThisThread();
			Native.dWorldQuickStep(id, stepSize);
		}
	}

	/// <summary>dMass: mass, centre (dVector3) and inertia (dMatrix3), 17 doubles.</summary>
	public class Mass
	{
		internal double[] data = new double[17];

		public Mass()
		{
			Native.dMassSetZero(data);
		}

		public void SetBox(double density, double lx, double ly, double lz)
		{
			Native.dMassSetBox(data, density, lx, ly, lz);
		}

		public void Adjust(double newMass)
		{
			Native.dMassAdjust(data, newMass);
		}
	}

	public class Body
	{
		internal IntPtr id;
		public readonly GeomCollection Geoms;

		public Body(World world)
		{
			id = Native.dBodyCreate(world.id);
			Geoms = new GeomCollection(this);
		}

		public bool Enabled
		{
			set
			{
				if (value)
				{
					Native.dBodyEnable(id);
				}
				else
				{
					Native.dBodyDisable(id);
				}
			}
		}

		public Vector3 Position
		{
			get { return Native.ReadVector3(Native.dBodyGetPosition(id)); }
			set { Native.dBodySetPosition(id, value.X, value.Y, value.Z); }
		}

		public void SetMass(Mass mass)
		{
			Native.dBodySetMass(id, mass.data);
		}

		public void AddForce(Vector3 force)
		{
			Native.dBodyAddForce(id, force.X, force.Y, force.Z);
		}

		public bool IsConnectedTo(Body other)
		{
			return Native.dAreConnected(id, other.id) != 0;
		}
	}

	/// <summary>The geoms of a body; adding one attaches it to the body (dGeomSetBody).</summary>
	public class GeomCollection
	{
		Body owner;
		ArrayList geoms = new ArrayList();

		internal GeomCollection(Body body)
		{
			owner = body;
		}

		public void Add(Geom geom)
		{
			Native.dGeomSetBody(geom.id, owner.id);
			geom.body = owner;
			geoms.Add(geom);
		}
	}

	public abstract class Geom
	{
		internal IntPtr id;
		internal Body body;

		/// <summary>The space keeps its geoms, so the collide callback can hand them back.</summary>
		protected Geom(Space space, IntPtr geomId)
		{
			id = geomId;
			space.geoms[id] = this;
		}

		public Body Body
		{
			get { return body; }
		}

		public Vector3 Position
		{
			get { return Native.ReadVector3(Native.dGeomGetPosition(id)); }
			set { Native.dGeomSetPosition(id, value.X, value.Y, value.Z); }
		}

		public Matrix3 Rotation
		{
			get { return new Matrix3(Native.dGeomGetRotation(id)); }
		}

		/// <summary>At most maxContacts contact points between the two geoms (dCollide).</summary>
		public ContactGeom[] Collide(Geom other, int maxContacts)
		{
			ContactGeom[] found = new ContactGeom[maxContacts];
			int n = Native.dCollide(id, other.id, maxContacts, found, Marshal.SizeOf(typeof(ContactGeom)));
			ContactGeom[] ret = new ContactGeom[n];
			Array.Copy(found, ret, n);
			return ret;
		}
	}

	public class BoxGeom : Geom
	{
		public BoxGeom(Space space, double lx, double ly, double lz)
			: base(space, Native.dCreateBox(space.id, lx, ly, lz))
		{
		}
	}

	public class SphereGeom : Geom
	{
		public SphereGeom(Space space, double radius)
			: base(space, Native.dCreateSphere(space.id, radius))
		{
		}
	}

	public class TriMeshGeom : Geom
	{
		TriMeshData data;

		public TriMeshGeom(Space space, TriMeshData data)
			: base(space, Native.dCreateTriMesh(space.id, data.id, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero))
		{
			this.data = data;
		}
	}

	/// <summary>
	/// ODE reads the vertices and indices in place for as long as the mesh lives, so Build copies
	/// them to unmanaged memory that is never freed.
	/// </summary>
	public class TriMeshData
	{
		internal IntPtr id = Native.dGeomTriMeshDataCreate();

		public void Build(Vector3[] vertices, short[] indices)
		{
			double[] v = new double[vertices.Length * 3];
			for (int i = 0; i < vertices.Length; i++)
			{
				v[i * 3 + 0] = vertices[i].X;
				v[i * 3 + 1] = vertices[i].Y;
				v[i * 3 + 2] = vertices[i].Z;
			}
			int[] ind = new int[indices.Length];
			for (int i = 0; i < indices.Length; i++)
			{
				ind[i] = (ushort)indices[i];
			}
			IntPtr vp = Marshal.AllocHGlobal(v.Length * 8);
			IntPtr ip = Marshal.AllocHGlobal(ind.Length * 4);
			Marshal.Copy(v, 0, vp, v.Length);
			Marshal.Copy(ind, 0, ip, ind.Length);
			Native.dGeomTriMeshDataBuildDouble(id, vp, 3 * 8, vertices.Length, ip, ind.Length, 3 * 4);
		}
	}

	public delegate void CollideHandler(Geom o1, Geom o2);

	public abstract class Space
	{
		internal IntPtr id;
		internal Hashtable geoms = new Hashtable();
		CollideHandler handler;
		// Kept in a field: ODE calls back into it during dSpaceCollide.
		Native.NearCallback nearCallback;

		protected Space(IntPtr spaceId)
		{
			id = spaceId;
			nearCallback = new Native.NearCallback(Near);
		}

		/// <summary>Calls the handler for every pair of geoms in the space that may touch.</summary>
		public void Collide(CollideHandler callback)
		{
			handler = callback;
			Native.ForThisThread();
			Native.dSpaceCollide(id, IntPtr.Zero, nearCallback);
			handler = null;
		}

		void Near(IntPtr data, IntPtr o1, IntPtr o2)
		{
			handler((Geom)geoms[o1], (Geom)geoms[o2]);
		}
	}

	public class SimpleSpace : Space
	{
		public SimpleSpace()
			: base(Native.dSimpleSpaceCreate(IntPtr.Zero))
		{
		}
	}

	public class JointGroup
	{
		internal IntPtr id = Native.dJointGroupCreate(0);

		/// <summary>Destroys every joint of the group.</summary>
		public void Empty()
		{
			Native.dJointGroupEmpty(id);
		}
	}

	public class ContactJoint
	{
		IntPtr id;

		public ContactJoint(World world, JointGroup group, Contact contact)
		{
			id = Native.dJointCreateContact(world.id, group.id, ref contact);
		}

		/// <summary>A null body attaches the joint to the static environment.</summary>
		public void Attach(Body b1, Body b2)
		{
			Native.dJointAttach(id, b1 == null ? IntPtr.Zero : b1.id, b2 == null ? IntPtr.Zero : b2.id);
		}
	}
}
