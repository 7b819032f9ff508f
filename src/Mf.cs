namespace MelmeRa
{
	/// <summary>
	/// Math constants shared by the weapons.
	/// </summary>
	public static class Mf
	{
		/// <summary>
		/// Multiply an angle in degrees by this to get radians.
		/// </summary>
		public const float DEG_TO_RAD = (float)System.Math.PI / 180.0f;
	}
}
