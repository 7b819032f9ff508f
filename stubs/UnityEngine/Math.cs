// Stand-in for Unity's math value types: Vector2, Vector3, Quaternion, Color, Color32, Mathf and
// UnityEngine.Random (a seeded Xorshift128 generator with a fixed default seed, so runs repeat).
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>Stand-in for UnityEngine.Vector2.</summary>
	[Serializable]
	public struct Vector2 : IEquatable<Vector2>
	{
		public float x;
		public float y;

		/// <summary>Creates a vector from its components.</summary>
		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>(0, 0).</summary>
		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		/// <summary>Length of the vector.</summary>
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		/// <summary>Squared length of the vector.</summary>
		public float sqrMagnitude { get { return x * x + y * y; } }

		/// <summary>The vector with a length of 1, or zero when it is too small.</summary>
		public Vector2 normalized
		{
			get
			{
				float mag = magnitude;
				if (mag > 1E-05f)
				{
					return this / mag;
				}
				return zero;
			}
		}

		/// <summary>Linear interpolation, t clamped to [0, 1].</summary>
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		/// <summary>Distance between two points.</summary>
		public static float Distance(Vector2 a, Vector2 b)
		{
			return (a - b).magnitude;
		}

		/// <summary>Dot product.</summary>
		public static float Dot(Vector2 lhs, Vector2 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y;
		}

		/// <summary>Reflects a direction off the plane given by its normal.</summary>
		public static Vector2 Reflect(Vector2 inDirection, Vector2 inNormal)
		{
			return -2f * Dot(inNormal, inDirection) * inNormal + inDirection;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		/// <summary>Exact component equality.</summary>
		public bool Equals(Vector2 other) { return x.Equals(other.x) && y.Equals(other.y); }

		/// <summary>Exact component equality.</summary>
		public override bool Equals(object other) { return other is Vector2 && Equals((Vector2)other); }

		/// <summary>Hash of the components.</summary>
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

		/// <summary>Unity's format: (x.x, y.y).</summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}

	/// <summary>Stand-in for UnityEngine.Vector3.</summary>
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		private const float EPSILON_SQR = 9.99999944E-11f;

		public float x;
		public float y;
		public float z;

		/// <summary>Creates a vector from its components.</summary>
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>Creates a vector with z = 0.</summary>
		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			this.z = 0f;
		}

		/// <summary>(0, 0, 0).</summary>
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

		/// <summary>(1, 1, 1).</summary>
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

		/// <summary>Length of the vector.</summary>
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		/// <summary>Squared length of the vector.</summary>
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		/// <summary>Linear interpolation, t clamped to [0, 1].</summary>
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		/// <summary>Distance between two points.</summary>
		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		/// <summary>Dot product.</summary>
		public static float Dot(Vector3 lhs, Vector3 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
		}

		/// <summary>Reflects a direction off the plane given by its normal.</summary>
		public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal)
		{
			return -2f * Dot(inNormal, inDirection) * inNormal + inDirection;
		}

		/// <summary>Component-wise product.</summary>
		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static bool operator ==(Vector3 lhs, Vector3 rhs) { return (lhs - rhs).sqrMagnitude < EPSILON_SQR; }
		public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }

		/// <summary>Exact component equality.</summary>
		public bool Equals(Vector3 other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z); }

		/// <summary>Exact component equality.</summary>
		public override bool Equals(object other) { return other is Vector3 && Equals((Vector3)other); }

		/// <summary>Hash of the components.</summary>
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

		/// <summary>Unity's format: (x.x, y.y, z.z).</summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	/// <summary>Stand-in for UnityEngine.Quaternion (Unity's Z, X, Y Euler order).</summary>
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		/// <summary>Creates a quaternion from its components.</summary>
		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>No rotation.</summary>
		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>Rotation of z degrees around z, then x around x, then y around y.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Mathf.Deg2Rad * 0.5;
			double hy = y * Mathf.Deg2Rad * 0.5;
			double hz = z * Mathf.Deg2Rad * 0.5;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}

		/// <summary>Rotation from Euler angles in degrees.</summary>
		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		/// <summary>The rotation as Euler angles in degrees, each in [0, 360).</summary>
		public Vector3 eulerAngles
		{
			get
			{
				// Rotation matrix elements for the Z, X, Y order: R = Ry * Rx * Rz.
				double sinX = 2.0 * (w * x - y * z);
				sinX = Math.Max(-1.0, Math.Min(1.0, sinX));
				double ex = Math.Asin(sinX);
				double ey;
				double ez;
				if (Math.Abs(sinX) < 0.9999999)
				{
					ey = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
					ez = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
				}
				else
				{
					ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
					ez = 0.0;
				}
				return new Vector3(Wrap360(ex), Wrap360(ey), Wrap360(ez));
			}
			set
			{
				this = Euler(value);
			}
		}

		private static float Wrap360(double rad)
		{
			float deg = (float)(rad * (180.0 / Math.PI));
			deg = deg % 360f;
			if (deg < 0f)
			{
				deg += 360f;
			}
			if (deg >= 360f)
			{
				deg -= 360f;
			}
			return deg;
		}

		/// <summary>Interpolates and normalizes, t clamped to [0, 1].</summary>
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			float sign = dot < 0f ? -1f : 1f;
			Quaternion q = new Quaternion(
				a.x + (sign * b.x - a.x) * t,
				a.y + (sign * b.y - a.y) * t,
				a.z + (sign * b.z - a.z) * t,
				a.w + (sign * b.w - a.w) * t);
			float len = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (len < 1E-06f)
			{
				return identity;
			}
			return new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len);
		}

		/// <summary>The inverse rotation.</summary>
		public static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		}

		/// <summary>Combines two rotations (rhs first, then lhs).</summary>
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		/// <summary>Rotates a point.</summary>
		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x2 = rotation.x * 2f;
			float y2 = rotation.y * 2f;
			float z2 = rotation.z * 2f;
			float xx = rotation.x * x2;
			float yy = rotation.y * y2;
			float zz = rotation.z * z2;
			float xy = rotation.x * y2;
			float xz = rotation.x * z2;
			float yz = rotation.y * z2;
			float wx = rotation.w * x2;
			float wy = rotation.w * y2;
			float wz = rotation.w * z2;
			Vector3 res;
			res.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
			res.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
			res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;
			return res;
		}

		/// <summary>Exact component equality.</summary>
		public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }

		/// <summary>Exact component equality.</summary>
		public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }

		/// <summary>Hash of the components.</summary>
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		/// <summary>Unity's format.</summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}

	/// <summary>Stand-in for UnityEngine.Color.</summary>
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		/// <summary>Creates a colour from its components.</summary>
		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// <summary>Creates an opaque colour.</summary>
		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = 1f;
		}

		/// <summary>(1, 1, 1, 1).</summary>
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

		/// <summary>(0, 0, 0, 1).</summary>
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }

		/// <summary>(1, 0, 0, 1).</summary>
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }

		/// <summary>Linear interpolation, t clamped to [0, 1].</summary>
		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		public static bool operator ==(Color lhs, Color rhs)
		{
			float dr = lhs.r - rhs.r;
			float dg = lhs.g - rhs.g;
			float db = lhs.b - rhs.b;
			float da = lhs.a - rhs.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}
		public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

		/// <summary>Exact component equality.</summary>
		public bool Equals(Color other) { return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a); }

		/// <summary>Exact component equality.</summary>
		public override bool Equals(object other) { return other is Color && Equals((Color)other); }

		/// <summary>Hash of the components.</summary>
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }

		/// <summary>Unity's format: RGBA(r, g, b, a).</summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	/// <summary>Stand-in for UnityEngine.Color32 (bytes per channel).</summary>
	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		/// <summary>Creates a colour from its components.</summary>
		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color32(Color c)
		{
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		private static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		}
	}

	/// <summary>Stand-in for UnityEngine.Mathf.</summary>
	public struct Mathf
	{
		public const float PI = 3.14159274f;
		public const float Deg2Rad = 0.0174532924f;
		public const float Rad2Deg = 57.29578f;
		public const float Infinity = float.PositiveInfinity;

		/// <summary>Sine of an angle in radians.</summary>
		public static float Sin(float f) { return (float)Math.Sin(f); }

		/// <summary>Cosine of an angle in radians.</summary>
		public static float Cos(float f) { return (float)Math.Cos(f); }

		/// <summary>Angle in radians whose tangent is y/x.</summary>
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

		/// <summary>Square root.</summary>
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }

		/// <summary>Absolute value.</summary>
		public static float Abs(float f) { return Math.Abs(f); }

		/// <summary>Absolute value.</summary>
		public static int Abs(int value) { return Math.Abs(value); }

		/// <summary>Smaller of two values.</summary>
		public static float Min(float a, float b) { return a < b ? a : b; }

		/// <summary>Smaller of two values.</summary>
		public static int Min(int a, int b) { return a < b ? a : b; }

		/// <summary>Larger of two values.</summary>
		public static float Max(float a, float b) { return a > b ? a : b; }

		/// <summary>Larger of two values.</summary>
		public static int Max(int a, int b) { return a > b ? a : b; }

		/// <summary>Largest float down.</summary>
		public static float Floor(float f) { return (float)Math.Floor(f); }

		/// <summary>Ceiling as an int.</summary>
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

		/// <summary>Clamps a value between min and max.</summary>
		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
			return value;
		}

		/// <summary>Clamps a value between min and max.</summary>
		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
			return value;
		}

		/// <summary>Clamps a value to [0, 1].</summary>
		public static float Clamp01(float value)
		{
			if (value < 0f)
			{
				return 0f;
			}
			if (value > 1f)
			{
				return 1f;
			}
			return value;
		}

		/// <summary>Linear interpolation, t clamped to [0, 1].</summary>
		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		/// <summary>Loops t so that it is never larger than length and never smaller than 0.</summary>
		public static float Repeat(float t, float length)
		{
			return Clamp(t - Floor(t / length) * length, 0f, length);
		}

		/// <summary>Shortest difference between two angles in degrees.</summary>
		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			if (delta > 180f)
			{
				delta -= 360f;
			}
			return delta;
		}
	}

	/// <summary>Stand-in for UnityEngine.Random: Xorshift128 seeded as Unity's InitState; a fixed default seed so runs repeat.</summary>
	public static class Random
	{
		private const int DEFAULT_SEED = 0x5EED;

		private static uint s_x;
		private static uint s_y;
		private static uint s_z;
		private static uint s_w;

		static Random()
		{
			InitState(DEFAULT_SEED);
		}

		/// <summary>Seeds the generator.</summary>
		public static void InitState(int seed)
		{
			s_x = (uint)seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
		}

		/// <summary>Host hook: back to the fixed default seed (engine reset).</summary>
		public static void ResetState()
		{
			InitState(DEFAULT_SEED);
		}

		private static uint NextUInt()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y;
			s_y = s_z;
			s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		/// <summary>A float in [0, 1] (both ends included).</summary>
		public static float value
		{
			get
			{
				return (NextUInt() & 0x7FFFFFu) / 8388607f;
			}
		}

		/// <summary>A float in [min, max].</summary>
		public static float Range(float min, float max)
		{
			float t = value;
			return t * min + (1f - t) * max;
		}

		/// <summary>An int in [min, max) (max excluded); min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return min + (int)(NextUInt() % (uint)(max - min));
			}
			if (max < min)
			{
				return min - (int)(NextUInt() % (uint)(min - max));
			}
			return min;
		}
	}
}
