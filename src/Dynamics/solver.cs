/*
 * Owns an ODE world and a simple collision space and advances them together. Step empties the
 * previous contact joints, then collides the space, which calls CollideCallback for each candidate
 * pair. It then quick-steps the world, so contacts made during one Step act only in that Step.
 */
using Ode;
using DebugLib;
using System.Collections;


namespace Dynamics
{
	public class Solver
	{
		// Create a new ODE world and space.
		protected Ode.World world = new Ode.World();
		public World WorldObject { get { return world; } }
		protected Ode.Space worldSpace = new Ode.SimpleSpace();
		public Space WorldSpace { get { return worldSpace; } }

		protected ArrayList al = new ArrayList();
		protected Ode.JointGroup contactGroup = new Ode.JointGroup();
		protected Ode.CollideHandler collideCallback;


        public Solver()
		{
            
			world.SetGravity(0, -30f, 0);
			world.CFM = 0.001f;
			world.ERP = 0.9f;
			world.QuickStepNumIterations = 20;
			collideCallback = new Ode.CollideHandler(CollideCallback);
        }

		public xVector3 Gravity
		{
			get { return (xVector3)world.GetGravity(); }
			set { world.SetGravity(value.X,value.Y,value.Z); }
		}

		protected virtual void CollideCallback(Ode.Geom o1, Ode.Geom o2)
		{
			Ode.Body b1 = o1.Body;
			Ode.Body b2 = o2.Body;
			// Bodies already joined by a joint get no contacts, and neither do pairs with no body
			// at all; a pair with one body collides against the fixed world.
			if (b1 != null && b2 != null)
			{
				if (b1.IsConnectedTo(b2))
				{
					return;
				}
			}
			else if (b1 == null && b2 == null)
			{
				return;
			}
    

			// At most ten contact points are asked for per pair.
			Ode.ContactGeom[] firstResults = o1.Collide(o2, 10);

			if (firstResults.Length > 0) 
			{
				Ode.Contact[] contacts = Ode.Contact.FromContactGeomArray(firstResults);
       
				for (int i = 0; i < contacts.Length; i++) 
				{

					contacts[i].Surface.mode = Ode.SurfaceMode.Contact_Bounce | SurfaceMode.Contact_SoftCFM | SurfaceMode.Contact_SoftERP;
					contacts[i].Surface.mu = 5.7f;
					contacts[i].Surface.soft_erp = 0.9f;
					contacts[i].Surface.bounce = 0.1f;
					contacts[i].Surface.bounce_vel = 0.1f;
					contacts[i].Surface.soft_cfm = 0.01f;

					Ode.ContactJoint contactJoint = new Ode.ContactJoint(world, contactGroup, contacts[i]);
					// When one body is null, ODE attaches the joint to the static environment.
					contactJoint.Attach(b1, b2);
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
