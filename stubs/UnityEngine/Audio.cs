// Stand-in for Unity's audio: sources keep their playing state over their clip's length, the mixer keeps its values; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		public float pitch = 1f, volume = 1f;
		bool Playing, Paused;
		float StartedAt, Position;

		/// <summary>
		/// Grows past the clip's end, also when looping; Unity's time stays within the clip.
		/// </summary>
		public float time { get { return Playing ? Position + (Time.realtimeSinceStartup - StartedAt) * Mathf.Abs(pitch) : Position; } }
		public bool isPlaying { get { return Playing && clip != null && (loop || time < clip.length); } }

		void OnEnable() { if (playOnAwake) Play(); }
		void OnDisable() { Playing = Paused = false; Position = 0f; }

		public void Play()
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (clip == null) return;
			Playing = true;
			Paused = false;
			Position = 0f;
			StartedAt = Time.realtimeSinceStartup;
		}
		public void Stop() { Playing = Paused = false; Position = 0f; }
		public void Pause() { if (!isPlaying) return; Position = time; Playing = false; Paused = true; }
		public void UnPause() { if (!Paused) return; Paused = false; Playing = true; StartedAt = Time.realtimeSinceStartup; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> Values = new Dictionary<string, float>();
		/// <summary>
		/// Always true, unlike Unity, which returns false for a name that is not an exposed
		/// parameter.
		/// </summary>
		public bool SetFloat(string name, float value) { Values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return Values.TryGetValue(name, out value); }
	}
}
