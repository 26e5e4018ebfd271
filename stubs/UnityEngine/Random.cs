// Stand-in for UnityEngine.Random: one shared generator (a System.Random), re-created by
// InitState(seed) so tests can make draws repeatable. Int Range excludes its top; float Range
// and value include both ends.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();

		/// <summary>Restarts the sequence from seed.</summary>
		public static void InitState(int seed) { generator = new System.Random(seed); }

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value { get { return (float)(generator.Next(0, (1 << 24) + 1) / (double)(1 << 24)); } }

		/// <summary>A float between min and max, both included (either order).</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>An int in [min, max); min when the two are equal; in (max, min] when max &lt; min.</summary>
		public static int Range(int min, int max)
		{
			if (min < max) return (int)(min + (long)(generator.NextDouble() * ((long)max - min)));
			if (min > max) return (int)(min - (long)(generator.NextDouble() * ((long)min - max)));
			return min;
		}

		/// <summary>A point inside or on a sphere of radius 1.</summary>
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}

		/// <summary>A point inside or on a circle of radius 1.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}

		/// <summary>A point on the surface of a sphere of radius 1.</summary>
		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = insideUnitSphere;
					float sq = p.sqrMagnitude;
					if (sq > 1e-6f) return p / (float)Math.Sqrt(sq);
				}
			}
		}

		/// <summary>A random rotation (not uniformly spread).</summary>
		public static Quaternion rotation { get { return Quaternion.Normalize(new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f))); } }

		/// <summary>A rotation drawn uniformly over all rotations.</summary>
		public static Quaternion rotationUniform
		{
			get
			{
				double u1 = generator.NextDouble(), u2 = generator.NextDouble(), u3 = generator.NextDouble();
				double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
				return new Quaternion(
					(float)(a * Math.Sin(2 * Math.PI * u2)),
					(float)(a * Math.Cos(2 * Math.PI * u2)),
					(float)(b * Math.Sin(2 * Math.PI * u3)),
					(float)(b * Math.Cos(2 * Math.PI * u3)));
			}
		}
	}
}
