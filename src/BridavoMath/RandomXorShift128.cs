namespace MelmeRa.BridavoMath
{
	/// <summary>
	/// Marsaglia's xorshift128 generator. Its whole state is X, Y, Z and W, so a sequence can be
	/// saved and carried on later with InitState.
	/// </summary>
	public class RandomXorShift128 : IRandom
	{
		private const uint DEFAULT_X = 123456789;
		private const uint DEFAULT_Y = 362436069;
		private const uint DEFAULT_Z = 521288629;
		private const uint DEFAULT_W = 88675123;

		private uint m_x;
		private uint m_y;
		private uint m_z;
		private uint m_w;

		/// <summary>
		/// Starts from Marsaglia's seed.
		/// </summary>
		public RandomXorShift128()
		{
			InitState(DEFAULT_X, DEFAULT_Y, DEFAULT_Z, DEFAULT_W);
		}

		public uint X { get { return m_x; } }
		public uint Y { get { return m_y; } }
		public uint Z { get { return m_z; } }
		public uint W { get { return m_w; } }

		/// <summary>
		/// Sets the state. An all-zero state would give only zeros, so it takes the default seed.
		/// </summary>
		public void InitState(uint x, uint y, uint z, uint w)
		{
			if (x == 0 && y == 0 && z == 0 && w == 0)
			{
				x = DEFAULT_X;
				y = DEFAULT_Y;
				z = DEFAULT_Z;
				w = DEFAULT_W;
			}
			m_x = x;
			m_y = y;
			m_z = z;
			m_w = w;
		}

		/// <summary>
		/// Next 32-bit value.
		/// </summary>
		public uint Next()
		{
			uint t = m_x ^ (m_x << 11);
			m_x = m_y;
			m_y = m_z;
			m_z = m_w;
			m_w = (m_w ^ (m_w >> 19)) ^ (t ^ (t >> 8));
			return m_w;
		}

		/// <summary>
		/// Integer from min up to max, max excluded (min when the range is empty).
		/// </summary>
		public int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			long span = (long)max - min;
			return (int)(min + (long)(Next() % (ulong)span));
		}

		/// <summary>
		/// Float from 0 up to 1, 1 excluded.
		/// </summary>
		public float NextF()
		{
			return (Next() >> 8) * (1.0f / 16777216.0f);
		}

		/// <summary>
		/// Float from min up to max.
		/// </summary>
		public float Range(float min, float max)
		{
			return min + (max - min) * NextF();
		}
	}
}
