/*
 * Wraps an AudioSource that it creates itself, offering immediate play, pause, resume and stop
 * plus timed volume ramps. Each ramp method resets time to 0, picks a state and enables the
 * component so that Update runs. Update advances time toward 1, lerps the volume, and at 1 sets
 * the state to Stop, disables itself and raises fadeReadyEvent. The immediate methods disable the
 * component, which cancels any ramp in progress.
 */
using UnityEngine;
using System;

public class AudioController : MonoBehaviour
{
	public event Action fadeReadyEvent;
	public AudioClip clip;

	public float volume = 1f;
	public float fadeSpeed = 1f;

	// attached audio source component
	private AudioSource source;

	// for controlling fade-in/out/etc
	private float time;
	private float pauseTime;
	private float currentVolume;
	private float targetVolume;

	// current state
	private UIState state;

	// called once when this component is first initalized
	private void Awake()
	{
		// The source is added at runtime, so the public methods that check for a null source
		// return early if called before this runs.
		source = gameObject.AddComponent<AudioSource>();

		if (clip)
		{
			source.clip = clip;
		}

		source.playOnAwake = false;
		source.loop = false;

		// Starting at 1 keeps Update idle until a ramp resets time to 0.
		time = 1f;
		state = UIState.Stop;
	}

	// called once each frame
	private void Update()
	{
		if (time < 1)
		{
			// With fadeSpeed 1 a ramp lasts about one second; with fadeSpeed 2, about half a
			// second.
			time += Time.deltaTime * fadeSpeed;

			if (time > 1)
			{
				// Clamping to exactly 1 lets the time == 1 completion checks below succeed.
				time = 1;
			}

			switch (state)
			{
				case UIState.FadeOut:
				{
					// Starts from the configured volume, whatever the source's current volume is.
					source.volume = Mathf.Lerp(volume, 0, time);

					if (time == 1)
					{
						// Only a fade-out stops playback at the end; the other ramps leave the
						// clip playing.
						source.Stop();

						state = UIState.Stop;
						enabled = false;

						if (fadeReadyEvent != null)
						{ fadeReadyEvent(); }
					}
					break;
				}

				case UIState.FadeIn:
				{
					source.volume = Mathf.Lerp(0, volume, time);

					if (time == 1)
					{
						state = UIState.Stop;
						enabled = false;

						if (fadeReadyEvent != null)
						{ fadeReadyEvent(); }
					}
					break;
				}

				case UIState.Dim:
				case UIState.Bright:
				{
					source.volume = Mathf.Lerp(currentVolume, targetVolume, time);

					if (time == 1)
					{
						state = UIState.Stop;
						enabled = false;

						if (fadeReadyEvent != null)
						{ fadeReadyEvent(); }
					}
					break;
				}
			}
		}
	}

	// called when this component is destroyed
	private void OnDestroy()
	{
		enabled = false;
	}

	public void SetClip(AudioClip newClip)
	{
		source.clip = newClip;
	}

	public void SetTime(float newTime)
	{
		// Seeks one frame earlier and clamps at 0, e.g. 5.0 with a deltaTime of 0.02 seeks to
		// 4.98.
		newTime -= Time.deltaTime;

		if (newTime < 0)
		{
			newTime = 0;
		}

		source.time = newTime;
	}

	public void Play(bool loop = false)
	{
		if (source == null)
		{
			return;
		}

		source.loop = loop;
		source.volume = volume;
		source.Play();

		enabled = false;
	}

	public void Pause()
	{
		if (source == null)
		{
			return;
		}

		source.Pause();

		// Resume seeks back to this saved position before playing again.
		pauseTime = source.time;

		enabled = false;
	}

	public void Resume()
	{
		if (source == null)
		{
			return;
		}

		source.time = pauseTime;
		source.Play();

		enabled = false;
	}

	public void Stop()
	{ 
		if (source == null)
		{
			return;
		}

		source.Stop();

		enabled = false;
	}

	public void FadeIn(bool loop = false)
	{
		if (source == null)
		{
			return;
		}

		source.loop = loop;

		source.volume = 0;
		source.Play();

		time = 0;
		state = UIState.FadeIn;
		enabled = true;
	}

	public void FadeOut()
	{
		if (!isPlaying)
		{
			return;
		}

		time = 0;
		state = UIState.FadeOut;
		enabled = true;
	}

	public void Loud()
	{
		if (source == null)
		{
			return;
		}

		// Ramps start from the volume at call time, so interrupting one ramp with another
		// continues from where it was.
		currentVolume = source.volume;
		targetVolume = volume;
		time = 0;
		state = UIState.Bright;
		enabled = true;
	}

	public void Quite()
	{
		if (source == null)
		{
			return;
		}

		currentVolume = source.volume;
		// For example, a volume of 0.8 ramps down to 0.4.
		targetVolume = volume * 0.5f;
		time = 0;
		state = UIState.Dim;
		enabled = true;
	}

	public bool isPlaying
	{
		get
		{
			if (source == null)
			{
				return false;
			}

			return source.isPlaying;
		}
	}
}
