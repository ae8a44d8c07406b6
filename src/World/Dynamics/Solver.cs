/*
 * Wraps a physics world and a simple collision space. The constructor sets gravity to -30 on Y,
 * the global CFM and ERP, and 20 quick-step iterations. Step empties the contact group and lets
 * the space pass each nearby geometry pair to CollideCallback, which adds contact joints. Only
 * then does it advance the world, so each contact lasts exactly one step.
 */
using Ode;

namespace World.Dynamics
{
	/// <summary>
	/// Summary description for Solver.
	/// </summary>
	public class Solver
	{
		protected Ode.World world = new Ode.World();
		protected Space worldSpace = new SimpleSpace();
		protected System.Collections.ArrayList al = new System.Collections.ArrayList();
		protected JointGroup contactGroup = new JointGroup();
		
		protected CollideHandler collideCallback;

		public Ode.World WorldObject
		{
			get
			{
				return world;
			}
		}
		
		public Space WorldSpace
		{
			get
			{
				return worldSpace;
			}
		}

		public Solver()
		{
			world.SetGravity(0, -30, 0);
			world.CFM =  0.001f;
			world.ERP = 0.8f;
			world.QuickStepNumIterations = 20;
			collideCallback = new CollideHandler(CollideCallback);
	
		}

		public xVector3 Gravity
		{
			get
			{
				return (xVector3)world.GetGravity();
			}
			set
			{
				world.SetGravity(value.X, value.Y, value.Z);
			}
		}

		protected virtual void CollideCallback(Geom o1, Geom o2)
		{
			Ode.Body b1 = o1.Body;
			Ode.Body b2 = o2.Body;
			// Pairs whose bodies are already joined are skipped. So are pairs where neither
			// geometry has a body, since two static shapes need no contact.
			if (b1 != null && b2 != null && b1.IsConnectedTo(b2)) return;
			if (b1 == null && b2 == null) return;
			// At most 10 contact points are generated per pair, and each becomes its own joint
			// attached to both bodies.
			ContactGeom[] geoms = o1.Collide(o2, 10);
			if (geoms.Length > 0)
			{
				Contact[] con = Ode.Contact.FromContactGeomArray(geoms);
				for(int i =0; i < con.Length; i++)
				{
					con[i].Surface.mode = SurfaceMode.Bounce | SurfaceMode.SoftERP | SurfaceMode.SoftCFM;
					con[i].Surface.mu = 5.7f;
					con[i].Surface.soft_erp = 0.9f;
					con[i].Surface.bounce = 0.1f;
					con[i].Surface.bounce_vel = 0.1f;
					con[i].Surface.soft_cfm = 0.01f;
					ContactJoint cj = new ContactJoint(world, contactGroup, con[i]);
					cj.Attach(b1,b2);
				}
			}
		}

		public void Step(float frametime)
		{
			contactGroup.Empty();
			worldSpace.Collide(collideCallback);
			world.QuickStep(frametime);
		}
	}
}
