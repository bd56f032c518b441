/*
 * Runs the level intro. Show moves the camera to an offset and glides it back, spawns the effect,
 * starts audio, and steps this GUIText through the level name, two READY captions and GO, then
 * fades in the gauge. Update drives the camera easing through cameraTime and the UIState machine,
 * where count picks the next caption after each fade-out. Hide jumps to a final fade-out so the
 * sequence ends early without starting the gauge.
 */
using UnityEngine;

public class StartPage : MonoBehaviour {
	public Transform effect;

	private const float fadeSpeedFast = 4.0f;
	private const float fadeSpeedSlow = 2.0f;
	private const float cameraMoveTime = 3.0f;
	private const float cameraMoveY = -2.0f;
	private const float cameraMoveZ = 20.0f;
	private const float titleWaitTime = 0.5f;
	
	private GuageController guageController;
	private Camera mainCamera;
	private UIState state;
	private float fadeSpeed;
	private Vector3 cameraStartPos;
	private Vector3 cameraEndPos;
	private GameObject adlibFootnote;
	private GUITexture stopButton;
	private GUIText levelName;
	private GUIText text;
	private Color stopColorClear;
	private Color levelColorClear;
	private Color textColorFull;
	private Color textColorClear;
	private byte count;
	private float cameraAccelerationY;
	private float cameraAccelerationZ;
	private float cameraTime;
	private float time;
	private bool hide;

	private void Awake() {
		guageController = GameObject.Find("GUI").GetComponent<GuageController>();

		adlibFootnote = GameObject.Find("Adlib Footnote");

		mainCamera = GameObject.Find("Main Camera").camera;
		// The start sits 2 units higher in y and 20 units lower in z than the scene position.
		cameraStartPos = cameraEndPos = mainCamera.transform.localPosition;
		cameraStartPos.y -= cameraMoveY;
		cameraStartPos.z -= cameraMoveZ;
		// Acceleration a = 2d/t² for a move that covers the offset in cameraMoveTime and slows to
		// rest, e.g. 2·20/9 ≈ 4.44 for z.
		cameraAccelerationY = cameraMoveY / cameraMoveTime / cameraMoveTime * 2;
		cameraAccelerationZ = cameraMoveZ / cameraMoveTime / cameraMoveTime * 2;

		stopButton = GameObject.Find("Pause Button").guiTexture;
		stopColorClear = stopButton.color;
		stopColorClear.a = 0.0f;

		levelName = GameObject.Find("Level Name").guiText;
		levelColorClear = levelName.color;
		levelColorClear.a = 0.0f;

		text = gameObject.guiText;
		textColorFull = textColorClear = text.color;
		textColorClear.a = 0.0f;

		state = UIState.Stop;
		count = 0;
	}
	
	private void Update () {
		if (cameraTime > 0.0f) {
			cameraTime -= Time.deltaTime;
			if (cameraTime > 0.0f) {
				Vector3 pos = cameraEndPos;
				// cameraTime is the time left, so the offset a·t²/2 shrinks to zero; at t = 3 it
				// is the full 20 in z, matching cameraStartPos.
				pos.y -= cameraAccelerationY * cameraTime * cameraTime / 2;
				pos.z -= cameraAccelerationZ * cameraTime * cameraTime / 2;
				mainCamera.transform.localPosition = pos;
			} else {
				mainCamera.transform.localPosition = cameraEndPos;
			}
		}
		
		switch (state) {
		case UIState.FadeIn:
			FadeIn();
			break;
		case UIState.FadeOut:
			FadeOut();
			break;
		case UIState.Wait:
			Wait();
			break;
		}
	}

	public void Show() {
		levelName.font = LanguageController.levelFont;

		text.font = LanguageController.levelFont;
		text.text = LevelController.levelName;
		text.color = textColorClear;
		text.enabled = true;

		// count 4 marks the title stage: FadeIn waits after it, and each FadeOut steps it down to
		// pick the next caption.
		count = 4;
		fadeSpeed = fadeSpeedSlow;
		
		Instantiate (effect, effect.position, Quaternion.identity);
		mainCamera.transform.localPosition = cameraStartPos;
		cameraTime = cameraMoveTime;
		time = 0.0f;

		AudioController audio = GetComponent<AudioController>();
		audio.FadeIn(false);

		adlibFootnote.GetComponent<TextController>().Show();
		
		hide = false;
		state = UIState.FadeIn;
		enabled = true;
	}
	
	public void Hide() {
		if (! isDone) {
			hide = true;
			state = UIState.FadeOut;
			// count 1 makes the next fade-out drop it to 0 and stop; hide keeps the gauge from
			// fading in.
			count = 1;
		}
	}

	private void FadeIn() {
		time += fadeSpeed * Time.deltaTime;
		// Fades in from the level label's colour with zero alpha, not from this text's own clear
		// colour.
		text.color = Color.Lerp(levelColorClear, textColorFull, time);
		if (time >= 1.0f) {
			text.color = textColorFull;
			time = 0.0f;

			if (count == 4) {
				state = UIState.Wait;
			}
			else {
				state = UIState.FadeOut;
			}
		}
	}

	private void FadeOut() {
		time += fadeSpeed * Time.deltaTime;
		text.color = Color.Lerp(textColorFull, textColorClear, time);
		if (time >= 1.0f) {
			text.color = textColorClear;
			time = 0.0f;

			// Trace from 4: 3 and 2 show READY at the fast speed, 1 shows GO at the slow speed, 0
			// ends the sequence.
			if (--count > 0) {
				switch (count) {
				case 1:
					text.text = "- GO -";
					fadeSpeed = fadeSpeedSlow;
					break;
				case 2:
				case 3:
					text.font = LanguageController.defaultFont;
					text.text = "- READY -";
					fadeSpeed = fadeSpeedFast;
					break;
				}
				state = UIState.FadeIn;
			}
			else {
				state = UIState.Stop;
				text.enabled = false;
				if (! LevelController.demo && ! hide) {
					guageController.FadeIn();
				}
				// Disabling stops Update, so it stays on while the camera still moves; a Hide can end
				// the fades before cameraMoveTime.
				enabled = cameraTime > 0.0f;
			}
		}
	}
	
	private void Wait() {
		time += Time.deltaTime;
		if (time >= titleWaitTime) {
			time = 0.0f;
			state = UIState.FadeOut;
		}
	}
	
	/// <summary>
	/// Also true before any Show, since Awake starts in Stop.
	/// </summary>
	public bool isDone {
		get { return state == UIState.Stop; }
	}
}
