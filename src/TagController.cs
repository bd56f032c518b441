/*
 * Floats a TextMesh label upward while fading it out, then hides it and puts it back at its start
 * position. Tag rises 0.2 from the current position; Highlight rises 0.3 from the stored position.
 */
using UnityEngine;

public class TagController : MonoBehaviour {
	public float fadeSpeed = 0.5f;

	private ParticleSystem effect;
	private TextMesh text;
	private Vector3 orgFontPos;
	private Vector3 newFontPos;
	private Color orgColor;
	private float time;
	private UIState state;

	private void Awake () {
		effect = gameObject.GetComponentInChildren<ParticleSystem>();
		if (effect != null) {
			effect.Stop ();
		}
		text = gameObject.GetComponent<TextMesh>();
		orgFontPos = transform.position;
		orgColor = text.color;
		renderer.enabled = false;
		enabled = false;
	}
	
	private void Update () {
		time += fadeSpeed * Time.deltaTime;
		text.color = Color.Lerp(orgColor, Color.clear, time);
		// Fade and rise share time, so at fadeSpeed 0.5 both last two seconds.
		transform.position = Vector3.Lerp(orgFontPos, newFontPos, time);
		if (time >= 1.0f) {
			if (effect != null) {
				effect.Stop ();
			}
			// Resetting to orgFontPos lets the next Highlight start from the same place.
			transform.position = orgFontPos;
			renderer.enabled = false;
			enabled = false;
		}
	}

	public void Tag(string str) {
		orgFontPos = newFontPos = transform.position;
		newFontPos.y += 0.2f;

		time = 0;
		text.text = str;
		renderer.enabled = true;
		enabled = true;
		
		// The particle burst is only for "Perfect", and only where there is a particle child.
		if (str == "Perfect" && effect != null) {
			effect.Play (false);
		}
	}

	public void Highlight(string str) {
		transform.position = newFontPos = orgFontPos;
		newFontPos.y += 0.3f;
		
		time = 0;
		text.text = str;
		renderer.enabled = true;
		enabled = true;
	}
}
