// Stand-in for Unity's audio components: AudioClip, AudioSource, AudioListener and
// AudioHighPassFilter. Nothing is heard; an AudioSource keeps its play state and playback
// position on the unscaled game clock (Time.unscaledTime) so isPlaying and time behave as in Unity.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int sampleCount;
		int channelCount;
		int sampleRate;

		AudioClip() { }

		/// <summary>A clip of lengthSamples samples per channel at frequency samples per second.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (frequency <= 0) throw new ArgumentException("AudioClip.Create: frequency must be greater than 0");
			return new AudioClip { name = name, sampleCount = lengthSamples, channelCount = channels, sampleRate = frequency };
		}

		/// <summary>Length in seconds.</summary>
		public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }
		public int samples { get { return sampleCount; } }
		public int channels { get { return channelCount; } }
		public int frequency { get { return sampleRate; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		public bool loop;

		float volumeValue = 1f;
		float pitchValue = 1f;
		bool playing;
		bool paused;
		float position;      // seconds into the clip at clock
		float clock;         // Time.unscaledTime when position was taken

		/// <summary>0..1.</summary>
		public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }

		/// <summary>Playback speed; negative plays backwards, 0 holds the position.</summary>
		public float pitch
		{
			get { return pitchValue; }
			set
			{
				Rebase();
				pitchValue = value;
			}
		}

		/// <summary>Playback position in seconds.</summary>
		public float time
		{
			get
			{
				Update();
				return playing ? Position() : position;
			}
			set
			{
				float len = clip != null ? clip.length : 0f;
				position = Mathf.Clamp(value, 0f, len);
				clock = Time.unscaledTime;
			}
		}

		/// <summary>True from Play until Stop, Pause, the end of a non-looping clip, or disabling.</summary>
		public bool isPlaying
		{
			get
			{
				Update();
				return playing && !paused;
			}
		}

		/// <summary>Starts the clip; does nothing without a clip or when disabled. A stopped source
		/// starts at time (0 unless set), a playing one restarts from 0, a paused one resumes.</summary>
		public void Play()
		{
			if (clip == null || !isActiveAndEnabled) return;
			Update();
			if (playing && !paused) position = 0f;
			playing = true;
			paused = false;
			// A backwards pitch from the start plays from the end.
			if (pitchValue < 0f && position <= 0f) position = clip.length;
			clock = Time.unscaledTime;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			position = 0f;
		}

		public void Pause()
		{
			if (!playing || paused) return;
			position = Position();
			paused = true;
		}

		public void UnPause()
		{
			if (!playing || !paused) return;
			paused = false;
			clock = Time.unscaledTime;
		}

		// Real seconds since clock; audio is not slowed by Time.timeScale.
		float Elapsed() { return Math.Max(0f, Time.unscaledTime - clock); }

		float Position()
		{
			if (paused) return position;
			float p = position + (Elapsed()) * pitchValue;
			float len = clip != null ? clip.length : 0f;
			if (loop && len > 0f) return Mathf.Repeat(p, len);
			return Mathf.Clamp(p, 0f, len);
		}

		void Rebase()
		{
			if (playing && !paused) position = Position();
			clock = Time.unscaledTime;
		}

		// Ends playback when a non-looping clip has run out or the source was disabled.
		void Update()
		{
			if (!playing) return;
			if (!isActiveAndEnabled || clip == null)
			{
				Stop();
				return;
			}
			if (loop || paused) return;
			float len = clip.length;
			float p = position + (Elapsed()) * pitchValue;
			if ((pitchValue > 0f && p >= len) || (pitchValue < 0f && p <= 0f)) Stop();
		}
	}

	public class AudioListener : Behaviour
	{
		static float volumeValue = 1f;

		/// <summary>Master volume, 0..1.</summary>
		public static float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }

		/// <summary>Pauses all audio while true.</summary>
		public static bool pause;
	}

	public class AudioHighPassFilter : Behaviour
	{
		/// <summary>Cutoff in Hz (Unity's range is 10..22000; kept as written).</summary>
		public float cutoffFrequency = 5000f;
		public float highpassResonanceQ = 1f;
	}
}
