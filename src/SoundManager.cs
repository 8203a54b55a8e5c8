/*
 * Plays, stops, fades and delays sounds through one scene-wide instance. Sounds are addressed
 * either by a SoundList value, which indexes SourceList, or by a caller's own AudioSource. Two
 * private lists run in parallel with SourceList: a pending-play flag that lets StopSound cancel a
 * delayed play, and a fade direction that lets a newer play, stop or fade cancel a running fade.
 * Master volume and pitch go to the audio mixers. The sound on/off setting comes from
 * SaveDataManager.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so whichever instance wakes last is the one callers reach.
	/// </summary>
	public static SoundManager Instance;

	public List<AudioMixer> AudioMixers = new List<AudioMixer>();

	public enum Directions
	{
		In,
		Out,
		None
	}
	public enum SoundList
	{
		Explosion1,
		Explosion2,
		MissileLaunch,
		WaterSplash,
		BulletFire,
		SirenStinger,
		SirenWail,
		SirenYelp,
		OutOfAmmoClick,
		NotificationBeep,
		MenuMusic,
		NitroInitial,
		WingOut,
		WingIn,
		ShopMusic,
		ConfirmSelect,
		CancelSelect,
		ErrorSelect,
		LeftMove,
		RightMove,
		BikeUnlock,
		Select,
		LowSelect,
		HighSelect
	}
	public List<AudioSource> SourceList = new List<AudioSource>();
	/// <summary>
	/// Indexed by (int)SoundList and sized to SourceList.Count in Awake, so SourceList needs a
	/// slot, null allowed, for every enum value that is used, or indexing throws.
	/// </summary>
	private List<bool> WantSoundPlayed = new List<bool>();
	private List<SoundManager.Directions> WantedFadeDirection = new List<SoundManager.Directions>();
	private List<AudioSource> TempDuplicateSources = new List<AudioSource>();

	private float LastTimeScale = 1.0f;

	void Awake()
	{
		Instance = this;
		for (int i = 0; i < SourceList.Count; i++)
		{
			WantedFadeDirection.Add(Directions.None);
			WantSoundPlayed.Add(false);
		}
	}

	void Start()
	{
		UpdateSettings();

    }

	void Update()
	{
		// Mixer pitch tracks time scale; for example, a timeScale of 0.5 sets MasterPitch to 0.5,
		// and only the first mixer is touched.
		if (LastTimeScale != Time.timeScale)
		{
			LastTimeScale = Time.timeScale;
			AudioMixers[0].SetFloat("MasterPitch", LastTimeScale);
		}
	}

	public void UpdateSettings()
	{
		var PlayerSettings = SaveDataManager.Instance.PlayerSettings;

		// 0 dB leaves the mix untouched, while -80 dB is the mixer floor and is heard as silence.
		foreach (var AudioMixer in AudioMixers) AudioMixer.SetFloat("MasterVolume", PlayerSettings.SoundEnabled ? 0.0f : -80.0f);
	}

	public void PlaySound(AudioSource Sound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false)
	{
		Sound.enabled = true;
		Sound.loop = Loop;
		Sound.pitch = Pitch;
		Sound.volume = Volume;
		Sound.Play();
	}

	public void StopSound(AudioSource Sound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false)
	{
		Sound.Stop();
		Sound.enabled = false;
	}

	public void PauseSound(SoundList RequestedSound)
	{
		if (SourceList[(int)RequestedSound] == null) return;

		var SoundSource = SourceList[(int)RequestedSound];

		SoundSource.Pause();
	}

	public void UnPauseSound(SoundList RequestedSound)
	{
		if (SourceList[(int)RequestedSound] == null) return;

		var SoundSource = SourceList[(int)RequestedSound];

		SoundSource.UnPause();
	}

	public void PlaySoundDelayed(SoundList RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false, float Delay = 1.0f)
	{
		// The flag is checked when the delay ends, so a StopSound in the meantime clears it and
		// the sound never starts.
		WantSoundPlayed[(int)RequestedSound] = true;
		StartCoroutine(DelayPlaySound(RequestedSound, Pitch, Volume, Loop, Delay));
	}

    public void PlaySoundDelayed(AudioSource RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false, float Delay = 1.0f)
    {
		// For a caller's own source, the enabled flag serves as the cancel marker:
		// StopSound(AudioSource) disables it before the delay ends.
		RequestedSound.enabled = true;
        StartCoroutine(DelayPlaySound(RequestedSound, Pitch, Volume, Loop, Delay));
    }

    private IEnumerator DelayPlaySound(AudioSource RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false, float Delay = 1.0f)
    {
		yield return new WaitForSeconds(Delay);

		if (RequestedSound.enabled)
		{
			PlaySound(RequestedSound, Pitch, Volume, Loop);
		}
    }

    private IEnumerator DelayPlaySound(SoundList RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false, float Delay = 1.0f)
	{
		yield return new WaitForSeconds(Delay);

		if(WantSoundPlayed[(int)RequestedSound])
        {
			PlaySound(RequestedSound, Pitch, Volume, Loop);
		}
	}

	public void PlaySound(SoundList RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false)
	{
		if (SourceList[(int)RequestedSound] == null) return;

		var SoundSource = SourceList[(int)RequestedSound];

		// Resetting the direction to None makes any running FadeAudio for this sound exit on its
		// next frame instead of overriding this volume.
		WantedFadeDirection[(int)RequestedSound] = Directions.None;

		SoundSource.loop = Loop;
		SoundSource.pitch = Pitch;
		SoundSource.volume = Volume;
		SoundSource.Play();
	}

    public void PlaySound(SoundList RequestedSound, Vector3 Position, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false)
    {
        if (SourceList[(int)RequestedSound] == null) return;

        var SoundSource = SourceList[(int)RequestedSound];
        // The source is shared, so a new positional play moves any earlier play of the same sound
        // to the new location.
        SoundSource.transform.position = Position;

        WantedFadeDirection[(int)RequestedSound] = Directions.None;

        SoundSource.loop = Loop;
        SoundSource.pitch = Pitch;
        SoundSource.volume = Volume;
        SoundSource.Play();
    }

    public void StopSound(SoundList RequestedSound)
	{
		if (SourceList[(int)RequestedSound] == null) return;

		var SoundSource = SourceList[(int)RequestedSound];

		WantedFadeDirection[(int)RequestedSound] = Directions.None;

		SoundSource.Stop();
		WantSoundPlayed[(int)RequestedSound] = false;
	}

	public void AdjustSound(SoundList RequestedSound, float Pitch = 1.0f, float Volume = 1.0f)
	{
		if (SourceList[(int)RequestedSound] == null) return;

		var SoundSource = SourceList[(int)RequestedSound];

		// Passes the source's current loop flag so only pitch and volume change.
		AdjustSound(RequestedSound, Pitch, Volume, SoundSource.loop);
	}

	public void AdjustSound(SoundList RequestedSound, float Pitch, float Volume, bool Loop)
	{
		if (SourceList[(int)RequestedSound] == null) return;

		var SoundSource = SourceList[(int)RequestedSound];

		SoundSource.loop = Loop;
		SoundSource.pitch = Pitch;
		SoundSource.volume = Volume;
	}

	public void FadeOutAudio(SoundList RequestedSound, bool StopWhenDone = false)
	{
		if (SourceList[(int)RequestedSound] == null) return;

		// A fade-out is started only for a sound that is already playing.
		if (SourceList[(int)RequestedSound].isPlaying)
		{
			StartCoroutine(FadeAudio(RequestedSound, true, StopWhenDone));
		}
	}

	public void FadeInAudio(SoundList RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false)
	{
		if (SourceList[(int)RequestedSound] == null) return;

		var SoundSource = SourceList[(int)RequestedSound];

		if (!SoundSource.isPlaying)
		{
			// Starts silent so the fade rises from 0 to Volume.
			PlaySound(RequestedSound, Pitch, 0.0f, Loop);
		}
		StartCoroutine(FadeAudio(RequestedSound, false, false, Volume));
	}

	public Directions GetWantedFadeDirection(SoundList RequestedSound)
	{
		return WantedFadeDirection[(int)RequestedSound];
	}

	IEnumerator FadeAudio(SoundList RequestedSound, bool FadeOut = true, bool StopWhenDone = false, float TargetVolume = 1.0f)
	{
		// This direction works as a token: a later fade, PlaySound or StopSound overwrites it, and
		// the older loop ends.
		WantedFadeDirection[(int)RequestedSound] = FadeOut ? Directions.Out : Directions.In;
		var WantedVolume = SourceList[(int)RequestedSound].volume;

		while ((FadeOut && WantedVolume > 0.0f || !FadeOut && WantedVolume < TargetVolume) && GetWantedFadeDirection(RequestedSound) == (FadeOut ? Directions.Out : Directions.In))
		{
			// The rate is 0.3 volume per unscaled second, so going from 1.0 to 0 takes about 3.3
			// s, even while time is paused.
			WantedVolume += (FadeOut ? -1.0f : 1.0f) * (Time.unscaledDeltaTime * 0.3f);
			WantedVolume = Mathf.Clamp(WantedVolume, 0.0f, TargetVolume);
			AdjustSound(RequestedSound, SourceList[(int)RequestedSound].pitch, WantedVolume);

			yield return null;
		}

		// Only a fade that was not superseded stops the sound and clears its direction.
		if (GetWantedFadeDirection(RequestedSound) == (FadeOut ? Directions.Out : Directions.In))
		{
			if (StopWhenDone) StopSound(RequestedSound);
			WantedFadeDirection[(int)RequestedSound] = Directions.None;
		}
	}

	public void TempMuteSound()
    {
        // Mutes only the first mixer and leaves the saved setting alone, so TempUnmuteSound or
        // UpdateSettings restores the sound.
        if (SaveDataManager.Instance.PlayerSettings.SoundEnabled)
        {
			AudioMixers[0].SetFloat("MasterVolume", -80.0f);
		}
    }
	public void TempUnmuteSound()
    {
		if (SaveDataManager.Instance.PlayerSettings.SoundEnabled)
		{
			AudioMixers[0].SetFloat("MasterVolume", 0.0f);
		}
	}


	public void MuteSound()
	{
		// The choice is saved before it is applied, so it persists across sessions.
		SaveDataManager.Instance.PlayerSettings.SoundEnabled = false;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
		UpdateSettings();
	}

	public void UnmuteSound()
	{
		SaveDataManager.Instance.PlayerSettings.SoundEnabled = true;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
		UpdateSettings();
	}
}
