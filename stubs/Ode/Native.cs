// Replacement for the ODE.NET wrapper: P/Invoke declarations of the ODE C API (libode8, built with
// dReal = double). The static constructor calls dInitODE2 once, before any other ODE call; each
// thread that steps or collides asks for its thread data first (dAllocateODEDataForThread).
using System;
using System.Runtime.InteropServices;

namespace Ode
{
	internal static class Native
	{
		const string Lib = "ode";

		static Native()
		{
			dInitODE2(0);
		}

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		internal delegate void NearCallback(IntPtr data, IntPtr o1, IntPtr o2);

		[DllImport(Lib)] static extern int dInitODE2(uint flags);
		[DllImport(Lib)] static extern int dAllocateODEDataForThread(uint flags);

		/// <summary>ODE's data for the calling thread, collision data included; repeated calls do nothing.</summary>
		internal static void ForThisThread()
		{
			dAllocateODEDataForThread(0xFFFFFFFF);
		}

		[DllImport(Lib)] internal static extern IntPtr dWorldCreate();
		[DllImport(Lib)] internal static extern void dWorldSetGravity(IntPtr w, double x, double y, double z);
		[DllImport(Lib)] internal static extern void dWorldGetGravity(IntPtr w, double[] gravity);
		[DllImport(Lib)] internal static extern void dWorldSetCFM(IntPtr w, double cfm);
		[DllImport(Lib)] internal static extern void dWorldSetERP(IntPtr w, double erp);
		[DllImport(Lib)] internal static extern void dWorldSetQuickStepNumIterations(IntPtr w, int num);
		[DllImport(Lib)] internal static extern int dWorldQuickStep(IntPtr w, double stepsize);

		[DllImport(Lib)] internal static extern IntPtr dBodyCreate(IntPtr w);
		[DllImport(Lib)] internal static extern void dBodySetPosition(IntPtr b, double x, double y, double z);
		[DllImport(Lib)] internal static extern IntPtr dBodyGetPosition(IntPtr b);
		[DllImport(Lib)] internal static extern void dBodySetMass(IntPtr b, double[] mass);
		[DllImport(Lib)] internal static extern void dBodyAddForce(IntPtr b, double fx, double fy, double fz);
		[DllImport(Lib)] internal static extern void dBodyEnable(IntPtr b);
		[DllImport(Lib)] internal static extern void dBodyDisable(IntPtr b);
		[DllImport(Lib)] internal static extern int dAreConnected(IntPtr b1, IntPtr b2);

		[DllImport(Lib)] internal static extern void dMassSetZero(double[] mass);
		[DllImport(Lib)] internal static extern void dMassSetBox(double[] mass, double density, double lx, double ly, double lz);
		[DllImport(Lib)] internal static extern void dMassAdjust(double[] mass, double newmass);

		[DllImport(Lib)] internal static extern IntPtr dJointGroupCreate(int maxSize);
		[DllImport(Lib)] internal static extern void dJointGroupEmpty(IntPtr g);
		[DllImport(Lib)] internal static extern IntPtr dJointCreateContact(IntPtr w, IntPtr g, ref Contact contact);
		[DllImport(Lib)] internal static extern void dJointAttach(IntPtr j, IntPtr b1, IntPtr b2);

		[DllImport(Lib)] internal static extern IntPtr dSimpleSpaceCreate(IntPtr space);
		[DllImport(Lib)] internal static extern void dSpaceCollide(IntPtr space, IntPtr data, NearCallback callback);
		[DllImport(Lib)] internal static extern IntPtr dCreateBox(IntPtr space, double lx, double ly, double lz);
		[DllImport(Lib)] internal static extern IntPtr dCreateSphere(IntPtr space, double radius);
		[DllImport(Lib)] internal static extern IntPtr dCreateTriMesh(IntPtr space, IntPtr data, IntPtr callback, IntPtr arrayCallback, IntPtr rayCallback);
		[DllImport(Lib)] internal static extern IntPtr dGeomTriMeshDataCreate();
		[DllImport(Lib)] internal static extern void dGeomTriMeshDataBuildDouble(IntPtr g, IntPtr vertices, int vertexStride, int vertexCount, IntPtr indices, int indexCount, int triStride);
		[DllImport(Lib)] internal static extern void dGeomSetBody(IntPtr g, IntPtr b);
		[DllImport(Lib)] internal static extern void dGeomSetPosition(IntPtr g, double x, double y, double z);
		[DllImport(Lib)] internal static extern IntPtr dGeomGetPosition(IntPtr g);
		[DllImport(Lib)] internal static extern IntPtr dGeomGetRotation(IntPtr g);
		/// <summary>
		/// ODE writes at most as many contacts as the low 16 bits of flags give, with skip as the
		/// byte stride between them, so the array must hold that many and skip must equal the
		/// marshalled ContactGeom size.
		/// </summary>
		[DllImport(Lib)] internal static extern int dCollide(IntPtr o1, IntPtr o2, int flags, [Out] ContactGeom[] contact, int skip);
		[DllImport(Lib)] internal static extern void dQfromR(double[] q, double[] r);

		/// <summary>Reads a dVector3 that ODE hands out by pointer.</summary>
		internal static Vector3 ReadVector3(IntPtr p)
		{
			double[] v = new double[3];
			// ODE's dVector3 holds four dReal values, the last only padding, so copying three
			// doubles reads the whole vector.
			Marshal.Copy(p, v, 0, 3);
			return new Vector3(v[0], v[1], v[2]);
		}
	}
}
