/*
 * Drives one GUIText through fade-in, hold and fade-out states, enabling the component only while
 * a transition runs, so Update runs only then. FadeIn(true) stops once the text is fully shown,
 * and a later FadeOut then holds and fades it; Show skips the fade-in.
 */
using UnityEngine;

public class TextController : MonoBehaviour {
	public float fadeSpeed = 2.0f;
	public float waitSpeed = 1.0f;

	private GUIText text;
	private Color targetColor;
	private float time;
	private UIState state;
	private bool keep;

	private void Awake () {
		text = gameObject.guiText;
		targetColor = text.color;
		state = UIState.Stop;
		keep = false;
		enabled = false;
	}
	
	private void Update () {
		switch (state) {
		case UIState.FadeIn:
			time += fadeSpeed * Time.deltaTime;
			text.color = Color.Lerp(Color.clear, targetColor, time);
			if (time >= 1.0f) {
				time = 0.0f;
				if (keep) {
					state = UIState.Stop;
					enabled = false;
				}
				else {
					state = UIState.Wait;
				}
			}
			break;
		case UIState.Wait:
			// At waitSpeed 1 the hold lasts one second; a larger value shortens it.
			time += waitSpeed * Time.deltaTime;
			if (time >= 1.0f) {
				time = 0.0f;
				state = UIState.FadeOut;
			}
			break;
		case UIState.FadeOut:
			time += fadeSpeed * Time.deltaTime;
			text.color = Color.Lerp(targetColor, Color.clear, time);
			if (time >= 1.0f) {
				state = UIState.Stop;
				text.enabled = false;
				enabled = false;
			}
			break;
		}
	}
	
	public void Show() {
		text.color = targetColor;
		text.enabled = true;
		time = 0;
		state = UIState.Wait;
		enabled = true;
	}
	
	public void FadeIn(bool keepOn = false) {
		// Ignored while the text is showing, so repeated calls don't restart the cycle.
		if (text.enabled) {
			return;
		}
		text.color = Color.clear;
		text.enabled = true;
		time = 0;
		state = UIState.FadeIn;
		keep = keepOn;
		enabled = true;
	}
	
	public void FadeOut() {
		// Acts only on visible, idle text, such as text left on by FadeIn(true); a running cycle
		// is left alone.
		if (! text.enabled || enabled) {
			return;
		}
		text.color = targetColor;
		time = 0;
		state = UIState.Wait;
		enabled = true;
	}

	public bool isDone {
		get {
			return state == UIState.Stop;
		}
	}
}
