// Stand-in for UnityEngine.Random (Unity engine, not available here): random numbers from one generator with a fixed seed, so runs repeat.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		internal static System.Random rng = new System.Random(0);

		public static float value { get { return (float)rng.NextDouble(); } }

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			if (min < max)
				return rng.Next(min, max);
			return min == max ? min : rng.Next(max + 1, min + 1);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2(value * 2f - 1f, value * 2f - 1f);
					if (v.x * v.x + v.y * v.y <= 1f)
						return v;
				}
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = insideUnitSphere;
					if (v.sqrMagnitude > 1e-4f)
						return v.normalized;
				}
			}
		}

		public static Quaternion rotation
		{
			get
			{
				double u1 = rng.NextDouble(), u2 = rng.NextDouble() * 2 * Math.PI, u3 = rng.NextDouble() * 2 * Math.PI;
				double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
