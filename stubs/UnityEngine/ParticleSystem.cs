// Stand-in for UnityEngine.ParticleSystem: no particles are simulated; it keeps the play state
// and the emission module (enabled, rate) that scripts switch and tune.
using System;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

	public class ParticleSystem : Component
	{
		bool playing;
		bool paused;
		bool emissionEnabled = true;
		MinMaxCurve rateOverTimeValue = new MinMaxCurve(10f);

		public bool isPlaying { get { return playing && !paused; } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !playing && !paused; } }
		public bool isEmitting { get { return playing && !paused && emissionEnabled; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.playing = true;
				ps.paused = false;
			}
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.playing = false;
				ps.paused = false;
			}
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				if (ps.playing) ps.paused = true;
		}

		public void Clear() { Clear(true); }
		/// <summary>No particles exist, so there is nothing to clear.</summary>
		public void Clear(bool withChildren) { }

		/// <summary>No particles are simulated, so emitting shows nothing.</summary>
		public void Emit(int count) { }

		ParticleSystem[] Systems(bool withChildren)
		{
			if (!withChildren || gameObject == null) return new[] { this };
			return gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}

		public EmissionModule emission { get { return new EmissionModule(this); } }

		/// <summary>A view onto the system's emission settings: writes go to the system.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }

			public bool enabled
			{
				get { return system.emissionEnabled; }
				set { system.emissionEnabled = value; }
			}

			/// <summary>Particles per second.</summary>
			public MinMaxCurve rateOverTime
			{
				get { return system.rateOverTimeValue; }
				set { system.rateOverTimeValue = value; }
			}

			/// <summary>The older name of rateOverTime.</summary>
			public MinMaxCurve rate
			{
				get { return system.rateOverTimeValue; }
				set { system.rateOverTimeValue = value; }
			}

			public float rateOverTimeMultiplier
			{
				get { return system.rateOverTimeValue.constantMax; }
				set { system.rateOverTimeValue.constantMax = value; }
			}
		}

		/// <summary>A value that is a constant or a random pick between two constants.</summary>
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant)
			{
				mode = ParticleSystemCurveMode.Constant;
				constantMin = 0f;
				constantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				mode = ParticleSystemCurveMode.TwoConstants;
				constantMin = min;
				constantMax = max;
			}

			public float constant { get { return constantMax; } set { constantMax = value; } }

			public float Evaluate(float time, float lerpFactor)
			{
				return mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, lerpFactor) : constantMax;
			}

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}
	}
}
