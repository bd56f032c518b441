/*
 * Drives two 20-segment gauges, one for time and one for grade, by setting material alpha. FadeIn
 * and FadeOut run a half-second tween in Update that sets every segment to one alpha and both
 * labels to another, then disable the component. While stopped, UpdateTime and UpdateGrade light
 * the segments up to the current level and dim the rest. The time gauge asks ScoreController for a
 * prize check at every fifth level.
 */
using UnityEngine;

public class GuageController : MonoBehaviour {
	const float     fadeSpeed = 2f;
	const float     highAlpha = 0.8f;
	const float     lowAlpha = 0.15f;
	const int       maxGuageLevel = 20;
	const int       timeLevelCountForPrize = 5;

	private Renderer[]  timeGuageRenderers = new Renderer[maxGuageLevel];
	private Renderer[]  gradeGuageRenderers = new Renderer[maxGuageLevel];

	private ScoreController  scoreController;
	private GameObject  timeGuage, gradeGuage;
	private Renderer  timeTextRenderer, gradeTextRenderer;
	private Color  fullColor, clearColor, color;

	private int  lastTimeLevel, lastGradeLevel;

	private UIState  state;
	private float  time;

	void  Awake () {
		scoreController = GameObject.Find ("Score Board(Clone)").GetComponent <ScoreController> ();
		timeGuage = GameObject.Find ("Guage Left");
		gradeGuage = GameObject.Find ("Guage Right");
		timeTextRenderer = GameObject.Find ("Guage Left/Time Text").renderer;
		gradeTextRenderer = GameObject.Find ("Guage Right/Grade Text").renderer;

		// Segments are found by the names scale1 to scale20, and each starts fully transparent, as
		// do both labels.
		for (int i = 0; i < maxGuageLevel; i++) {
			string name = "Guage Left/scale" + (i + 1);
			timeGuageRenderers[i] = GameObject.Find (name).renderer;
			color = timeGuageRenderers[i].material.color;
			color.a = 0f;
			timeGuageRenderers[i].material.color = color;

			name = "Guage Right/scale" + (i + 1);
			gradeGuageRenderers[i] = GameObject.Find (name).renderer;
			color = gradeGuageRenderers[i].material.color;
			color.a = 0f;
			gradeGuageRenderers[i].material.color = color;
		}

		color = timeTextRenderer.material.color;
		color.a = 0f;
		timeTextRenderer.material.color = color;

		color = gradeTextRenderer.material.color;
		color.a = 0f;
		gradeTextRenderer.material.color = color;

		Vector3 pos = timeGuage.transform.localPosition;
		pos.x *= Device.screenFactor;
		timeGuage.transform.localPosition = pos;
		pos = gradeGuage.transform.localPosition;
		pos.x *= Device.screenFactor;
		gradeGuage.transform.localPosition = pos;

		state = UIState.Stop;
		time = 0f;
		enabled = false;
	}

	void  Update () {
		float guageAlpha = 0f;
		float textAlpha = 0f;
		// At fadeSpeed 2 the tween reaches time 1 after 0.5 s; Lerp clamps any value beyond that.
		time += fadeSpeed * Time.deltaTime;

		switch (state) {
		case UIState.FadeIn:			// going to show up
			guageAlpha = Mathf.Lerp (0f, lowAlpha, time);
			textAlpha = Mathf.Lerp (0f, highAlpha, time);
			break;
		case UIState.FadeOut:			// going to disappear
			guageAlpha = Mathf.Lerp (lowAlpha, 0f, time);
			textAlpha = Mathf.Lerp (highAlpha, 0f, time);
			break;
		}

		// time guage
		foreach (Renderer renderer in timeGuageRenderers) {
			// Every segment gets the same alpha, so the lit levels are overwritten during a fade.
			color = renderer.material.color;
			color.a = guageAlpha;
			renderer.material.color = color;
		}

		// grade guage
		foreach (Renderer renderer in gradeGuageRenderers) {
			color = renderer.material.color;
			color.a = guageAlpha;
			renderer.material.color = color;
		}

		// time text, grade text
		color = timeTextRenderer.material.color;
		color.a = textAlpha;
		timeTextRenderer.material.color = color;
		color = gradeTextRenderer.material.color;
		color.a = textAlpha;
		gradeTextRenderer.material.color = color;

		// stop UI
		if (time >= 1f) {
			state = UIState.Stop;
			enabled = false;
		}
	}

	// FadeIn -> Stop
	public void  FadeIn () {
		// Setting the remembered levels to -1 makes the next update redraw every segment after the
		// fade has flattened them.
		lastTimeLevel = lastGradeLevel = -1;
		state = UIState.FadeIn;
		time = 0f;
		enabled = true;
	}

	// FadeOut -> Stop
	public void  FadeOut () {
		// A label alpha of zero means the gauges are already hidden, so there is nothing to fade.
		if (timeTextRenderer.material.color.a == 0f) {
			return;
		}

		state = UIState.FadeOut;
		time = 0;
		enabled = true;
	}

	// update time
	public void  UpdateTime (float time) {
		// The argument is a fraction from 0 to 1. 0.53 gives level 10, lighting segments 0 to 10;
		// 1.0 gives 20, which is capped at 19.
		int newLevel = (int)(time * maxGuageLevel);
		if (newLevel >= maxGuageLevel) {
			newLevel = maxGuageLevel - 1;
		}
		// Updates are ignored during a fade and when the level is unchanged.
		if (state != UIState.Stop || newLevel == lastTimeLevel) {
			return;
		}

		for (int i = 0; i <= newLevel; i++) {
			color = timeGuageRenderers[i].material.color;
			color.a = highAlpha;
			timeGuageRenderers[i].material.color = color;
		}
		for (int i = newLevel + 1; i < maxGuageLevel; i++) {
			color = timeGuageRenderers[i].material.color;
			color.a = lowAlpha;
			timeGuageRenderers[i].material.color = color;
		}

		lastTimeLevel = newLevel;
		// Levels 0, 5, 10 and 15 trigger the prize check, once per change, since a repeated level
		// returns early.
		if (newLevel % timeLevelCountForPrize == 0) {
			scoreController.CheckGradeToMakePrize ();
		}
	}

	// update grade
	public void  UpdateGrade (float grade) {
		int newLevel = (int)(grade * maxGuageLevel);
		if (newLevel >= maxGuageLevel) {
			newLevel = maxGuageLevel - 1;
		}
		if (state != UIState.Stop || newLevel == lastGradeLevel) {
			return;
		}

		for (int i = 0; i <= newLevel; i++) {
			color = gradeGuageRenderers[i].material.color;
			color.a = highAlpha;
			gradeGuageRenderers[i].material.color = color;
		}
		for (int i = newLevel + 1; i < maxGuageLevel; i++) {
			color = gradeGuageRenderers[i].material.color;
			color.a = lowAlpha;
			gradeGuageRenderers[i].material.color = color;
		}

		lastGradeLevel = newLevel;
	}
}
