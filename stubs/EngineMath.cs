// Stand-in for Unity's engine (UnityEngine): vectors, quaternions, colours, Mathf and Random, with real results.
using System;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float magnitude {
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		public static float Distance (Vector3 a, Vector3 b) {
			return (a - b).magnitude;
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}

		public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDelta) {
			Vector3 d = target - current;
			float m = d.magnitude;
			return m <= maxDelta || m == 0f ? target : current + d / m * maxDelta;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a) { return a * d; }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals (object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode () { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
		public override string ToString () { return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ", " + z.ToString("F2") + ")"; }
	}

	public struct Vector4 {
		public float x, y, z, w;

		public Vector4 (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Vector4 zero { get { return new Vector4(0, 0, 0, 0); } }

		public static implicit operator Vector4 (Vector3 v) {
			return new Vector4(v.x, v.y, v.z, 0f);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// Unity's order: z, then x, then y.
		public static Quaternion Euler (float x, float y, float z) {
			float h = Mathf.PI / 360f;
			Quaternion qx = new Quaternion(Mathf.Sin(x * h), 0, 0, Mathf.Cos(x * h));
			Quaternion qy = new Quaternion(0, Mathf.Sin(y * h), 0, Mathf.Cos(y * h));
			Quaternion qz = new Quaternion(0, 0, Mathf.Sin(z * h), Mathf.Cos(z * h));
			return qy * qx * qz;
		}

		public static Quaternion Euler (Vector3 angles) {
			return Euler(angles.x, angles.y, angles.z);
		}

		public Vector3 eulerAngles {
			get {
				float d = 180f / Mathf.PI;
				float sx = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f);
				float ax = (float)Math.Asin(sx) * d;
				float ay = (float)Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y)) * d;
				float az = (float)Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z)) * d;
				return new Vector3(Wrap(ax), Wrap(ay), Wrap(az));
			}
		}

		private static float Wrap (float angle) {
			angle %= 360f;
			return angle < 0f ? angle + 360f : angle;
		}

		public static Quaternion Inverse (Quaternion q) {
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			if (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f) {
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			Quaternion q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			float m = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Cross(u, v) * 2f;
			return v + t * q.w + Cross(u, t);
		}

		private static Vector3 Cross (Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1f) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
		public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f); } }

		public static bool operator == (Color c, Color o) {
			// Each channel may differ by up to 1e-4 here. Unity compares colours as four-component
			// vectors whose distance must stay below 1e-5, so some colours this stub calls equal
			// are unequal in Unity.
			return Mathf.Abs(c.r - o.r) < 1e-4f && Mathf.Abs(c.g - o.g) < 1e-4f && Mathf.Abs(c.b - o.b) < 1e-4f && Mathf.Abs(c.a - o.a) < 1e-4f;
		}

		public static bool operator != (Color c, Color o) { return !(c == o); }
		public override bool Equals (object o) { return o is Color && this == (Color)o; }
		public override int GetHashCode () { return r.GetHashCode() ^ g.GetHashCode() << 2 ^ b.GetHashCode() >> 2 ^ a.GetHashCode() >> 1; }
		public override string ToString () { return "RGBA(" + r.ToString("F3") + ", " + g.ToString("F3") + ", " + b.ToString("F3") + ", " + a.ToString("F3") + ")"; }
	}

	public struct Color32 {
		public byte r, g, b, a;

		public Color32 (byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color (Color32 c) {
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}

		public static implicit operator Color32 (Color c) {
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		private static byte ToByte (float f) {
			return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;

		public static float Abs (float f) { return Math.Abs(f); }
		public static float Min (float a, float b) { return Math.Min(a, b); }
		public static float Max (float a, float b) { return Math.Max(a, b); }
		public static int Min (int a, int b) { return Math.Min(a, b); }
		public static int Max (int a, int b) { return Math.Max(a, b); }
		public static float Clamp (float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp (int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01 (float v) { return Clamp(v, 0f, 1f); }
		public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float MoveTowards (float current, float target, float maxDelta) {
			return Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
		}
		public static float Ceil (float f) { return (float)Math.Ceiling(f); }
		public static float Round (float f) { return (float)Math.Round(f); }
		public static int RoundToInt (float f) { return (int)Math.Round(f); }
		public static float Sin (float f) { return (float)Math.Sin(f); }
		public static float Cos (float f) { return (float)Math.Cos(f); }
		public static float Atan (float f) { return (float)Math.Atan(f); }
		public static float Sqrt (float f) { return (float)Math.Sqrt(f); }
	}

	// Seeded by the start, so runs are repeatable.
	public static class Random {
		/// <summary>
		/// Until InitState is called, the generator starts from seed 1, so every run gives the same
		/// numbers; Unity seeds its generator differently on each run.
		/// </summary>
		private static System.Random random = new System.Random(1);

		public static void InitState (int seed) {
			random = new System.Random(seed);
		}

		public static float Range (float min, float max) {
			// NextDouble stays below 1, so max itself never comes back, while Unity's float Range
			// includes max. A given seed also yields other numbers than Unity's generator would.
			return min + (max - min) * (float)random.NextDouble();
		}

		public static int Range (int min, int max) {
			return max <= min ? min : random.Next(min, max);
		}
	}
}
