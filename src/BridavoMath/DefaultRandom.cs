namespace MelmeRa.BridavoMath
{
	/// <summary>
	/// IRandom on UnityEngine.Random, the engine's shared generator.
	/// </summary>
	public class DefaultRandom : IRandom
	{
		/// <summary>
		/// Next 32-bit value, made of two 16-bit draws.
		/// </summary>
		public uint Next()
		{
			uint high = (uint)UnityEngine.Random.Range(0, 0x10000);
			uint low = (uint)UnityEngine.Random.Range(0, 0x10000);
			return (high << 16) | low;
		}

		/// <summary>
		/// Integer from min up to max, max excluded.
		/// </summary>
		public int Range(int min, int max)
		{
			return UnityEngine.Random.Range(min, max);
		}

		/// <summary>
		/// Float from 0 to 1.
		/// </summary>
		public float NextF()
		{
			return UnityEngine.Random.value;
		}

		/// <summary>
		/// Float from min to max.
		/// </summary>
		public float Range(float min, float max)
		{
			return UnityEngine.Random.Range(min, max);
		}
	}
}
