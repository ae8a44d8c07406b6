/*
 * Holds a Newton world handle; the constructor resets the wrapper and creates the world, and Step
 * advances it by the given time.
 */
using NewtonWrapper;
using Microsoft.DirectX;

namespace Dynamics
{
	public class NewtonSolver
	{
		int world = 0;
		float gravity = 0;
		public NewtonSolver()
		{
			Newton.ResetWrapper();
			world = Newton.Create(0, 0);
		}

		public int WorldObject { get { return world; } }
		public float Gravity { get { return gravity; } set { gravity = value; } }
		public void Step(float stepsize)
		{

			Newton.Update(world, stepsize);

		}
	}
}
