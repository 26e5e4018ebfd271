// Stand-in for UnityEngine.AnimationCurve and Keyframe: keys with tangents, evaluated by cubic
// Hermite interpolation between keys and clamped to the first/last key outside them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> keyList = new List<Keyframe>();

		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		/// <summary>A copy of the keys, sorted by time; setting replaces them all.</summary>
		public Keyframe[] keys
		{
			get { return keyList.ToArray(); }
			set
			{
				keyList = new List<Keyframe>(value ?? new Keyframe[0]);
				keyList.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return keyList.Count; } }
		public Keyframe this[int index] { get { return keyList[index]; } }

		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < keyList.Count; i++)
			{
				if (keyList[i].time == key.time) return -1;
				if (keyList[i].time > key.time)
				{
					keyList.Insert(i, key);
					return i;
				}
			}
			keyList.Add(key);
			return keyList.Count - 1;
		}
		/// <summary>
		/// Gives the key flat (zero) tangents; Unity's AddKey(time, value) computes smooth tangents
		/// from the neighbouring keys instead.
		/// </summary>
		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

		public void RemoveKey(int index) { keyList.RemoveAt(index); }

		public int MoveKey(int index, Keyframe key)
		{
			// When another key already sits at key.time, AddKey returns -1 here and the moved key
			// is gone; Unity's MoveKey instead keeps it, at the old key's time.
			keyList.RemoveAt(index);
			return AddKey(key);
		}

		/// <summary>The curve's value at time: 0 without keys, the end keys' values outside them.</summary>
		public float Evaluate(float time)
		{
			int n = keyList.Count;
			if (n == 0) return 0f;
			Keyframe first = keyList[0], last = keyList[n - 1];
			if (n == 1) return first.value;
			float span = last.time - first.time;
			if (time < first.time)
			{
				if (preWrapMode == WrapMode.Loop && span > 0f) time = first.time + Mathf.Repeat(time - first.time, span);
				else if (preWrapMode == WrapMode.PingPong && span > 0f) time = first.time + Mathf.PingPong(time - first.time, span);
				else return first.value;
			}
			else if (time > last.time)
			{
				if (postWrapMode == WrapMode.Loop && span > 0f) time = first.time + Mathf.Repeat(time - first.time, span);
				else if (postWrapMode == WrapMode.PingPong && span > 0f) time = first.time + Mathf.PingPong(time - first.time, span);
				else return last.value;
			}
			for (int i = 0; i < n - 1; i++)
			{
				Keyframe k0 = keyList[i], k1 = keyList[i + 1];
				if (time > k1.time) continue;
				float dt = k1.time - k0.time;
				if (dt <= 0f) return k1.value;
				// An infinite tangent makes the segment a step that holds the left key's value.
				if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return time >= k1.time ? k1.value : k0.value;
				float t = (time - k0.time) / dt;
				float t2 = t * t, t3 = t2 * t;
				float h00 = 2f * t3 - 3f * t2 + 1f;
				float h10 = t3 - 2f * t2 + t;
				float h01 = -2f * t3 + 3f * t2;
				float h11 = t3 - t2;
				return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
			}
			return last.value;
		}

		/// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		/// <summary>An S-curve with flat tangents at both ends.</summary>
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return Linear(timeStart, value, timeEnd, value);
		}
	}
}
