namespace MelmeRa.Actor
{
	/// <summary>
	/// Values of Enemy.objectType, which is an int: 0 is an enemy, 1 an object, as the level
	/// editor writes them.
	/// </summary>
	public static class ObjectType
	{
		/// <summary>
		/// A normal enemy, loaded from Prefab/Enemys.
		/// </summary>
		public const int Enemy = 0;
	}
}
