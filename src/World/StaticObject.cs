using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using World.Dynamics;

namespace World
{
	/// <summary>
	/// Summary description for StaticObject.
	/// </summary>
	public class StaticObject : Entity
	{
		public StaticObject() : base()
		{			
		}
	}
}
