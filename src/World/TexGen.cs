namespace World
{
	/// <summary>
	/// How a terrain layer's alpha map is made: painted by the user, from the ground slope, or
	/// from the height above the water.
	/// </summary>
	public enum TexGen
	{
		User,
		Slope,
		WaterHeight
	}
}
