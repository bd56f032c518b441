/*
 * Crossfades full-screen background images drawn from a pool of three GUITextures, and also runs a
 * black fade overlay and dim and flash tints. Each public transition sets a state, resets time and
 * enables the component. Update then tweens until time reaches 1 and disables it again, so isDone
 * reports completion. For slide navigation, neighbour images are preloaded one screen width to
 * each side, moved together by Drag, and rotated into place by SwitchSlideImage. Level effects
 * tagged "Effect" are turned on by name from LevelController.levelEffect.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour {
	const float     fadeSpeed = 1.5f;
	const float     flashSpeed = 1f;
	const float     changeSpeed = 1.5f;
	const float     bgAlphaHalf = 0.3f;
	const float     minDragOffset = 0.1f;
	const int       imagePoolSize = 3;		// active, left, right

	public Color	darkBackground;
	private GameObject[]  backgroundEffects;

	/// <summary>
	/// A pool slot counts as free when its texture is null, and GetFreeImage and FreeImage rely on
	/// that alone. Which slot is active, left, right or new is held only in the reference fields
	/// below.
	/// </summary>
	private GUITexture[]  backgroundImages = new GUITexture[imagePoolSize];
	private GUITexture  activeImage, newImage, rightImage, leftImage;

	private GUITexture  fadeImage;

	private Texture  homeTexture, newTexture;

	private Camera  backgroundCamera;
	private Color  fullBgColor, clearBgColor, currentBgColor, targetBgColor;
	private float  time;
	private UIState  state;
	
	public delegate void  Callback ();
	private Callback  ShowCallBack;

	void  Awake () {
		// FindGameObjectsWithTag returns only active objects, so the effects are collected before
		// DisableEffect deactivates them; later switching goes through this array.
		backgroundEffects = GameObject.FindGameObjectsWithTag ("Effect");
		DisableEffect ();

		backgroundImages[0] = GameObject.Find ("Background Image0").guiTexture;
		backgroundImages[1] = GameObject.Find ("Background Image1").guiTexture;
		backgroundImages[2] = GameObject.Find ("Background Image2").guiTexture;
		activeImage = backgroundImages[0];
		rightImage = leftImage = null;
		// The home texture is kept because its slot is cleared once another image becomes active,
		// and ShowHome needs it back.
		homeTexture = activeImage.texture;
		fullBgColor = clearBgColor = activeImage.color;
		clearBgColor.a = 0f;
		targetBgColor = fullBgColor;

		fadeImage = GameObject.Find ("Fade Image").guiTexture;
		backgroundCamera = GameObject.Find ("Background Camera").camera;
		state = UIState.Stop;
	}

	void  Start () {
		if (LevelController.levelEffect != string.Empty) {
			EnableEffect (LevelController.levelEffect);
		}
	}

	void  Update () {
		// Each state moves time from 0 toward 1 at its own speed and snaps to the end value on
		// reaching 1. At fadeSpeed 1.5 a fade lasts about 0.67 s, and at flashSpeed 1 a flash
		// lasts 1 s.
		switch (state) {
		case UIState.FadeIn:
			time += fadeSpeed * Time.deltaTime;
			fadeImage.color = Color.Lerp (Color.black, Color.clear, time);
			if (time >= 1f) {
				fadeImage.color = Color.clear;
				fadeImage.enabled = false;
				state = UIState.Stop;
				enabled = false;
			}
			break;
			
		case UIState.FadeOut:
			time += fadeSpeed * Time.deltaTime;
			fadeImage.color = Color.Lerp (Color.clear, Color.black, time);
			if (time >= 1f) {
				fadeImage.color = Color.black;
				state = UIState.Stop;
				enabled = false;
			}
			break;
			
		case UIState.Dim:
			time += fadeSpeed * Time.deltaTime;
			activeImage.color = Color.Lerp (currentBgColor, targetBgColor, time);
			if (time >= 1f) {
				activeImage.color = targetBgColor;
				// Reset so that later calls start from the full colour.
				targetBgColor = fullBgColor;
				state = UIState.Stop;
				enabled = false;
			}
			break;
			
		case UIState.Flash:
			time += flashSpeed * Time.deltaTime;
			activeImage.color = Color.Lerp (currentBgColor, targetBgColor, time);
			if (time >= 1f) {
				activeImage.color = targetBgColor;
				targetBgColor = fullBgColor;
				state = UIState.Stop;
				enabled = false;
			}
			break;
			
		case UIState.Show:
			time += changeSpeed * Time.deltaTime;
			// The outgoing image fades to transparent while the incoming one fades from
			// transparent to its target tint over the same time.
			activeImage.color = Color.Lerp (currentBgColor, clearBgColor, time);
			newImage.color = Color.Lerp (clearBgColor, targetBgColor, time);
			if (time >= 1f) {
				// State becomes Stop before the switch so that SwitchActiveImage runs
				// ShowCallBack.
				state = UIState.Stop;
				SwitchActiveImage (newImage);
				enabled = false;
			}
			break;
		}
	}

	public void  FadeIn () {
		targetBgColor = fullBgColor;
		fadeImage.enabled = true;
		time = 0f;
		state = UIState.FadeIn;
		enabled = true;
	}
	public void  FadeOut () {
		fadeImage.enabled = true;
		time = 0f;
		state = UIState.FadeOut;
		enabled = true;
	}

	public void  Dim () {
		// The black camera colour shows through as the image alpha drops to 0.3, darkening the
		// scene.
		backgroundCamera.backgroundColor = Color.black;
		currentBgColor = targetBgColor = fullBgColor;
		targetBgColor.a = bgAlphaHalf;
		time = 0f;
		state = UIState.Dim;
		enabled = true;
	}

	public  void  Flash () {
		// The image starts at 80% of full alpha over a white camera background, then rises back to
		// full alpha over one second.
		backgroundCamera.backgroundColor = Color.white;
		currentBgColor = targetBgColor = fullBgColor;
		currentBgColor.a *= 0.8f;
		time = 0f;
		state = UIState.Flash;
		enabled = true;
	}
	
	public void  ResetColor () {
		activeImage.color = fullBgColor;
	}

	public  void  ShowHome (Callback callBack) {
		Debug.Log ("<ShowHome>");
		targetBgColor = fullBgColor;
		ShowCallBack = callBack;
		ChangeTexture (homeTexture);
	}

	public  void  Show (string file, bool dark, Callback callBack) {
		Debug.Log ("<Show> " + file);
		if (dark) {
			targetBgColor = darkBackground;
		} else {
			targetBgColor = fullBgColor;
		}
		ShowCallBack = callBack;
		newTexture = Instantiate (Resources.Load (file)) as Texture;
		ChangeTexture (newTexture);
	}

	/// <summary>
	/// Replaces the active texture and tint at once, with no tween, after freeing both neighbours.
	/// </summary>
	public  void  ShowImmediately (string file, bool dark) {
		FreeImage (rightImage);
		FreeImage (leftImage);
		rightImage = leftImage = null;

		if (dark) {
			targetBgColor = darkBackground;
		} else {
			targetBgColor = fullBgColor;
		}
		activeImage.texture = Instantiate (Resources.Load (file)) as Texture;
		activeImage.color = targetBgColor;

		DisableEffect ();
		if (LevelController.levelEffect != string.Empty) {
			EnableEffect (LevelController.levelEffect);
		}
	}

	/// <summary>
	/// Places the next image one screen width to the right (viewport x 1.5) so Drag can slide it
	/// in. Repeated calls do nothing while a right image exists.
	/// </summary>
	public  void  PreloadRight (string file, bool dark) {
		if (rightImage != null) {
			return;
		}

		rightImage = GetFreeImage ();
		rightImage.texture = Instantiate (Resources.Load (file)) as Texture;
		if (dark) {
			SetImageDark (rightImage);
		} else {
			rightImage.color = fullBgColor;
		}

		Vector3 pos = rightImage.transform.position;
		pos.x = 0.5f + 1f;
		rightImage.transform.position = pos;
		rightImage.enabled = true;
	}

	public  void  PreloadLeft (string file, bool dark) {
		if (leftImage != null) {
			return;
		}

		leftImage = GetFreeImage ();
		leftImage.texture = Instantiate (Resources.Load (file)) as Texture;
		if (dark) {
			SetImageDark (leftImage);
		} else {
			leftImage.color = fullBgColor;
		}

		Vector3 pos = leftImage.transform.position;
		pos.x = 0.5f - 1f;
		leftImage.transform.position = pos;
		leftImage.enabled = true;
	}

	public  void  Drag (float offsetX, bool resting = false) {
		// Dragging is ignored while any transition is still running, but not the return to rest.
		if (enabled && !resting) {
			return;
		}

		// Positions are viewport x values with 0.5 at centre: for offsetX 0.2 the left image sits
		// at -0.3, the active one at 0.7 and the right one at 1.7.
		Vector3 pos;
		if (leftImage != null) {
			pos = leftImage.transform.position;
			pos.x = 0.5f - 1f + offsetX;
			leftImage.transform.position = pos;
		}

		pos = activeImage.transform.position;
		pos.x = 0.5f + offsetX;
		activeImage.transform.position = pos;

		if (rightImage != null) {
			pos = rightImage.transform.position;
			pos.x = 0.5f + 1f + offsetX;
			rightImage.transform.position = pos;
		}
	}

	public  void  SwitchSlideImage (float offset, bool dark) {
		// A running crossfade is completed first so the rotation acts on the final images; its
		// callback fires because state is already Stop.
		if (state == UIState.Show) {
			Debug.Log ("state = Show");
			state = UIState.Stop;
			SwitchActiveImage (newImage);
			enabled = false;
		}

		// A positive offset makes the preloaded left image active, turns the old active one into
		// the right neighbour and frees the old right one. A negative offset mirrors this, and
		// zero only snaps back.
		if (offset > 0) {
			FreeImage (rightImage);
			rightImage = activeImage;
			activeImage = leftImage;
			leftImage = null;

			if (dark) {
				SetImageDark (activeImage);
			} else {
				activeImage.color = fullBgColor;
			}
		} else if (offset < 0) {
			FreeImage (leftImage);
			leftImage = activeImage;
			activeImage = rightImage;
			rightImage = null;

			if (dark) {
				SetImageDark (activeImage);
			} else {
				activeImage.color = fullBgColor;
			}
		}
		// Passing resting = true gets past the enabled check in Drag, snapping all images to their
		// rest positions.
		Drag (0f, true);

		DisableEffect ();
		if (LevelController.levelEffect != string.Empty) {
			EnableEffect (LevelController.levelEffect);
		}
	}

	public  bool  isDone {
		get {
			return !enabled;
		}
	}

	public  UIState  uiState {
		get {
			return state;
		}
	}

	private void  ChangeTexture (Texture texture) {
		// An interrupted crossfade is finished without its callback, since state is still Show
		// during the switch.
		if (state == UIState.Show) {
			SwitchActiveImage (newImage);
		}

		DisableEffect ();

		// Both neighbours are freed so that GetFreeImage can find a slot among the three.
		FreeImage (rightImage);
		FreeImage (leftImage);
		rightImage = leftImage = null;

		backgroundCamera.backgroundColor = Color.white;
		newImage = GetFreeImage ();
		newImage.texture = texture;
		newImage.color = clearBgColor;
		Vector3 pos = newImage.transform.position;
		pos.x = 0.5f;
		newImage.transform.position = pos;

		newImage.enabled = true;
		currentBgColor = activeImage.color;
		time = 0;
		state = UIState.Show;
		enabled = true;
	}
	
	/// <summary>
	/// Gives the new image its target tint, hides and frees the old slot, and re-enables the level
	/// effect. The callback runs only when the caller has already left the Show state.
	/// </summary>
	private void  SwitchActiveImage (GUITexture image) {
		image.color = targetBgColor;
		activeImage.color = clearBgColor;
		activeImage.enabled = false;
		FreeImage (activeImage);
		activeImage = image;

		if (LevelController.levelEffect != string.Empty) {
			EnableEffect (LevelController.levelEffect);
		}

		if (state != UIState.Show) {
			ShowCallBack ();
		}
	}

	/// <summary>
	/// Returns the first slot with no texture, or null when all three hold one.
	/// </summary>
	private GUITexture  GetFreeImage () {
		for (int i = 0; i < imagePoolSize; i++) {
			if (backgroundImages[i].texture == null) {
				return backgroundImages[i];
			}
		}
		return null;
	}

	private void  FreeImage (GUITexture image) {
		if (image == null) {
			return;
		}

		if (image.texture != null) {
			image.texture = null;
			Resources.UnloadUnusedAssets ();
		}
	}
	
	private void  SetImageDark (GUITexture image) {
		image.color = darkBackground;
	}
	
	private void  EnableEffect (string effectName) {
		Debug.Log ("<EnableEffect> level = " + LevelController.level + " effect: " + effectName);
		foreach (GameObject effect in backgroundEffects) {
			if (effect.name == effectName) {
				effect.SetActive (true);
			}
		}
	}

	private void  DisableEffect () {
		foreach (GameObject effect in backgroundEffects) {
			effect.SetActive (false);
		}
	}
}
