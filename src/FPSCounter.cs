/*
 * Shows the frame rate in the attached GUIText, recomputed each time at least frequency seconds of
 * real time have passed.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class FPSCounter: MonoBehaviour {
	public float frequency = 0.5f;

	public int FramesPerSec { get; protected set; }

	void Start() {
		StartCoroutine(FPS());
	}

	private IEnumerator FPS() {
		for(;;){
			int lastFrameCount = Time.frameCount;
			float lastTime = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - lastTime < frequency) yield return null;
			float timeSpan = Time.realtimeSinceStartup - lastTime;
			int frameCount = Time.frameCount - lastFrameCount;

			// For example, 31 frames in 0.52 s gives 59.6, shown as 60 fps.
			FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
			gameObject.guiText.text = FramesPerSec.ToString() + " fps";
		}
	}
}
