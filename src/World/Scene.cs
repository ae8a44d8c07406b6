using System;
using System.Collections;
using Microsoft.DirectX;

using MathLib;
using ScreenLib;

namespace World
{
	/// <summary>
	/// The entities placed on a world's terrain. Every entity stands on the ground: its Y is the
	/// terrain height under it plus its HeightOffset.
	/// </summary>
	public class Scene
	{
		private ScreenManager screen;
		private WorldManager world;
		private ArrayList ents = new ArrayList();
		private Random random = new Random();

		public Scene(ScreenManager screenRef, WorldManager worldRef)
		{
			screen = screenRef;
			world = worldRef;
		}

		/// <summary>
		/// The entities in the order they were added.
		/// </summary>
		public ArrayList Entities
		{
			get { return ents; }
		}

		private void StandOnTerrain(Entity e)
		{
			Vector3 normal;
			e.location.Y = world.GetTerrainHeight(e.location.X, e.location.Z, out normal) + e.HeightOffset;
		}

		public Entity AddEnt(EntityType t, Vector3 location)
		{
			return AddEnt(t, location, new Vector3(0, 0, 0));
		}

		public Entity AddEnt(EntityType t, Vector3 location, Vector3 rotation)
		{
			Entity e = EntFactory.MakeEnt(screen, t);
			e.location = location;
			e.rotation = rotation;
			StandOnTerrain(e);
			ents.Add(e);
			return e;
		}

		/// <summary>
		/// Selects the entities inside the frustum and unselects the rest.
		/// </summary>
		public void SelectEnt(Frustrum f)
		{
			foreach (Entity e in ents)
				e.Selected = e.PerfectlyVisible(f);
		}

		/// <summary>
		/// Moves the selection over the terrain so that its centre comes to the terrain point under
		/// the screen position; the entities keep their places relative to each other.
		/// </summary>
		public void MoveSelectedEnts(float screenX, float screenY)
		{
			Vector3 hit;
			if (!world.IntersectTerrain(screenX, screenY, world.Atmos.ViewDistance, out hit))
				return;
			Vector3 centre = new Vector3(0, 0, 0);
			int count = 0;
			foreach (Entity e in ents)
			{
				if (e.Selected)
				{
					centre += e.location;
					count++;
				}
			}
			if (count == 0)
				return;
			centre *= 1.0f / count;
			foreach (Entity e in ents)
			{
				if (e.Selected)
				{
					e.location.X += hit.X - centre.X;
					e.location.Z += hit.Z - centre.Z;
					StandOnTerrain(e);
				}
			}
		}

		public void RaiseLowerSelectedEnts(float amount)
		{
			foreach (Entity e in ents)
			{
				if (e.Selected)
				{
					e.HeightOffset += amount;
					StandOnTerrain(e);
				}
			}
		}

		/// <summary>
		/// Adds the angles (radians) to the selection's rotation, which holds pitch in X, yaw in Y
		/// and roll in Z.
		/// </summary>
		public void RotateSelectedEnts(float yaw, float pitch, float roll)
		{
			foreach (Entity e in ents)
			{
				if (e.Selected)
					e.rotation += new Vector3(pitch, yaw, roll);
			}
		}

		public void DeleteSelectedEnts()
		{
			for (int i = ents.Count - 1; i >= 0; i--)
			{
				if (((Entity)ents[i]).Selected)
					ents.RemoveAt(i);
			}
		}

		public void DeleteEntsOfType(EntityType t)
		{
			for (int i = ents.Count - 1; i >= 0; i--)
			{
				if (((Entity)ents[i]).Type == t)
					ents.RemoveAt(i);
			}
		}

		/// <summary>
		/// Places amount entities of the type at random points of the map, on the terrain.
		/// </summary>
		public void Scatter(EntityType t, int amount)
		{
			float sizeX = (world.Width - 1) * world.Spacing;
			float sizeZ = (world.Height - 1) * world.Spacing;
			for (int i = 0; i < amount; i++)
			{
				Vector3 l = new Vector3((float)random.NextDouble() * sizeX, 0, (float)random.NextDouble() * sizeZ);
				AddEnt(t, l);
			}
		}

		/// <summary>
		/// Draws the entities inside the screen's view frustum.
		/// </summary>
		public void Draw(Camera3D cam)
		{
			foreach (Entity e in ents)
			{
				if (e.Visible(screen.frustrum))
					e.Draw(cam);
			}
		}
	}
}
