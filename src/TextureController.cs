/*
 * Runs the same fade-in, hold and fade-out cycle as for text, but on a GUITexture and with no keep
 * option, so every cycle ends with the texture disabled. Show starts at the hold in full colour;
 * FadeIn starts from clear.
 */
using UnityEngine;

public class TextureController : MonoBehaviour {
	public float fadeSpeed = 1.0f;
	public float waitSpeed = 0.1f;

	private GUITexture _texture;
	private Color targetColor;
	private float time;
	private UIState state;

	private void Awake () {
		_texture = gameObject.guiTexture;
		targetColor = _texture.color;
		state = UIState.Stop;
		enabled = false;
	}

	private void Update () {
		switch (state) {
		case UIState.FadeIn:
			time += fadeSpeed * Time.deltaTime;
			_texture.color = Color.Lerp(Color.clear, targetColor, time);
			if (time >= 1.0f) {
				time = 0.0f;
				state = UIState.Wait;
			}
			break;
		case UIState.Wait:
			// At waitSpeed 0.1 the hold lasts ten seconds, while at fadeSpeed 1 each fade takes
			// one second.
			time += waitSpeed * Time.deltaTime;
			if (time >= 1.0f) {
				time = 0.0f;
				state = UIState.FadeOut;
			}
			break;
		case UIState.FadeOut:
			time += fadeSpeed * Time.deltaTime;
			_texture.color = Color.Lerp(targetColor, Color.clear, time);
			if (time >= 1.0f) {
				state = UIState.Stop;
				_texture.enabled = false;
				enabled = false;
			}
			break;
		}
	}
	
	public void Show() {
		time = 0;
		_texture.color = targetColor;
		_texture.enabled = true;
		state = UIState.Wait;
		enabled = true;
	}

	public void FadeIn() {
		time = 0;
		_texture.color = Color.clear;
		_texture.enabled = true;
		state = UIState.FadeIn;
		enabled = true;
	}
}
