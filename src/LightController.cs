/*
 * Animates the scene lighting. The main light swings between its starting rotation and a mirror of
 * it in time with the music, and it can fade its intensity on request. A sun light and a highlight
 * light run a separate fade and blink cycle. Update runs two independent state machines:
 * lightState for the main-light fades started by Bright, Dim or Flash, and state for the sun and
 * highlight, set by Show, EnableSun or DisableSun. The rotation is set by UpdateLight from a time
 * the caller supplies, after SetTimeHalfBeat has set the cycle length.
 */
using System;
using UnityEngine;


public class LightController : MonoBehaviour
{
	public byte beatsPerRotateCycle = 4;	// default to 4

	private GameObject mainLightObject;
	private Light mainLight;
	private GameObject sunObject;
	private Light highlight;

	private Quaternion rightLightRotation;
	private Quaternion leftLightRotation;

	private float lightFadeSpeed = 1f;
	private float sunFadeSpeed = 1f;
	private float highlightFadeSpeed = 10f;

	private float fullLightIntensity;
	private float darkLightIntensity;
	private float currentLightIntensity;
	private float targetLightIntensity;

	private float fullSunIntensity;
	private float fullHighlightIntensity;

	private float maxHighlightWaitTime = 3f;
	private float timeHalfBeat;

	private float timeFadeHalfCycle;
	private float timeRotateHalfCycle;
	private float timeWait;
	private float time;

	private Vector3 startSunPosition;
	private Vector3 endSunPosition;

	private UIState state;
	private UIState lightState;


	private void Awake()
	{
		mainLightObject = GameObject.Find("Main Light");
		rightLightRotation = mainLightObject.transform.rotation;
		// The left rotation mirrors the y angle, so a starting y of 30 becomes 330.
		leftLightRotation = Quaternion.Euler(rightLightRotation.eulerAngles.x, 360f - rightLightRotation.eulerAngles.y, rightLightRotation.eulerAngles.z);
		mainLight = mainLightObject.light;
		fullLightIntensity = mainLight.intensity;
		// Dim targets half of the intensity found in the scene.
		darkLightIntensity = fullLightIntensity * 0.5f;

		sunObject = GameObject.Find("Sun");
		if (sunObject != null)
		{
			startSunPosition = endSunPosition = sunObject.transform.position;
			// The sun starts at x 10 and 2 units below its scene position, then moves there during
			// FadeIn.
			startSunPosition.x = 10f;
			startSunPosition.y -= 2f;

			sunObject.transform.position = startSunPosition;
			fullSunIntensity = sunObject.light.intensity;
			sunObject.light.intensity = 0f;

			highlight = GameObject.Find("Highlight").light;
			fullHighlightIntensity = highlight.intensity;
		}

		enabled = false;
	}


	// Update is called once per frame
	private void Update()
	{
		// The main light fades on its own state, so Dim, Bright and Flash leave the sun and highlight
		// cycle running.
		switch (lightState)
		{
			case UIState.Dim:
			case UIState.Bright:
			case UIState.Flash:
				time += lightFadeSpeed * Time.deltaTime;
				// time rises by lightFadeSpeed per second, so with a speed of 1 the fade takes one
				// second; Update then stops unless the sun cycle runs.
				mainLight.intensity = Mathf.Lerp(currentLightIntensity, targetLightIntensity, time);

				if (time >= 1)
				{
					mainLight.intensity = targetLightIntensity;
					lightState = UIState.Stop;
					// After a fade ends, Update stays on only if the sun and highlight cycle is
					// still running.
					enabled = state != UIState.Stop;
				}
				break;
		}

		switch (state)
		{
			case UIState.FadeIn:
				// sun fade
				sunObject.light.intensity = Mathf.Lerp(sunObject.light.intensity, fullSunIntensity, sunFadeSpeed * Time.deltaTime);

				// sun pos
				sunObject.transform.position = Vector3.Lerp(sunObject.transform.position, endSunPosition, sunFadeSpeed * Time.deltaTime);

				// if almost reached
				if (sunObject.light.intensity > fullSunIntensity * 0.999f)
				{	// avoid flickering by directly assign
					sunObject.light.intensity = fullSunIntensity;
					state = UIState.BlinkIn;
				}

				break;

			case UIState.FadeOut:
				// sun fade
				sunObject.light.intensity = Mathf.Lerp(sunObject.light.intensity, 0f, sunFadeSpeed * Time.deltaTime);

				// if almost disappeared
				if (sunObject.light.intensity < 0.05f)
				{
					sunObject.light.intensity = 0f;
					sunObject.light.enabled = false;
					state = UIState.BlinkIn;
				}

				break;

			// black-out effect
			case UIState.BlinkIn:
				highlight.intensity = Mathf.Lerp(highlight.intensity, fullHighlightIntensity, highlightFadeSpeed * Time.deltaTime);

				if (highlight.intensity > fullHighlightIntensity * 0.95)
				{	// avoid flickering by directly assign
					highlight.intensity = fullHighlightIntensity;
					state = UIState.BlinkOut;
				}

				break;

			// black-out effect
			case UIState.BlinkOut:
				highlight.intensity = Mathf.Lerp(highlight.intensity, 0f, highlightFadeSpeed * Time.deltaTime);

				if (highlight.intensity < 0.05f)
				{
					highlight.intensity = 0f;
					// After each blink the highlight stays dark for a random 0 to 3 s; BlinkIn,
					// BlinkOut and Wait then repeat while the component is enabled.
					timeWait = UnityEngine.Random.Range(0f, maxHighlightWaitTime);
					state = UIState.Wait;
				}

				break;

			// general purpose code
			case UIState.Wait:
				timeWait -= Time.deltaTime;
				if (timeWait <= 0)
				{
					state = UIState.BlinkIn;
				}

				break;
		}
	}



	// public functions
	public void Show()
	{
		if (sunObject == null)
		{
			Debug.LogError("No Sun object to show");
			return;
		}

		if (state == UIState.FadeOut)
		{	// previously stopped in FadeOut state
			sunObject.light.intensity = 0f;
			sunObject.light.enabled = false;
		}

		sunObject.light.intensity = 0f;
		sunObject.transform.position = startSunPosition;
		highlight.intensity = 0f;
		// A sun whose light is disabled skips FadeIn and goes straight into the blink cycle.
		if (sunObject.light.enabled)
		{
			state = UIState.FadeIn;
		}
		else
		{
			state = UIState.BlinkOut;
		}

		enabled = true;
	}

	public void ResetLight()
	{
		// init light direction
		mainLightObject.transform.rotation = rightLightRotation;
	}

	public void UpdateLight(float time)
	{
		// light rotation
		float rotate_time = time % (timeRotateHalfCycle * 2f);
		// With timeHalfBeat 0.25 and 4 beats per cycle the half cycle is 1 s, so at time 2.5
		// rotate_time is 0.5 and the light is halfway from right to left. A value of 0 leaves the
		// rotation unchanged.
		if (beatsPerRotateCycle > 0)
		{
			if (rotate_time < timeRotateHalfCycle)
			{
				mainLightObject.transform.rotation = Quaternion.Lerp(rightLightRotation, leftLightRotation, rotate_time / timeRotateHalfCycle);
			}
			else
			{
				mainLightObject.transform.rotation = Quaternion.Lerp(leftLightRotation, rightLightRotation, (rotate_time - timeRotateHalfCycle) / timeRotateHalfCycle);
			}
		}
	}

	public void SetTimeHalfBeat(float time)
	{
		timeHalfBeat = time;
		timeRotateHalfCycle = timeHalfBeat * beatsPerRotateCycle;
	}

	public void EnableSun() {
		sunObject.light.enabled = true;
		// enabled is not set here, so the blink only runs if Update is already active.
		state = UIState.BlinkOut;
	}

	public void DisableSun()
	{
		if (!sunObject.light.enabled) {
			return;
		}
		state = UIState.FadeOut;
		enabled = true;
	}

	public void Bright()
	{
		// Starting from the current intensity keeps an interrupted fade from jumping.
		currentLightIntensity = mainLight.intensity;
		targetLightIntensity = fullLightIntensity;
		time = 0f;
		lightState = UIState.Bright;
		enabled = true;
	}

	public void Dim()
	{
		currentLightIntensity = mainLight.intensity;
		targetLightIntensity = darkLightIntensity;
		time = 0f;
		lightState = UIState.Dim;
		enabled = true;
	}

	public void Flash()
	{
		// Jumps to 1.5 times full intensity, then fades back to full over one second at the
		// default speed.
		mainLight.intensity = fullLightIntensity * 1.5f;
		currentLightIntensity = mainLight.intensity;
		targetLightIntensity = fullLightIntensity;
		time = 0f;
		lightState = UIState.Flash;
		enabled = true;
	}
}
