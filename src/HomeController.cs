/*
 * Runs the home screen where the player picks a level. It finds or creates the persistent
 * controller objects, then each frame runs a small state machine (FadeIn, Wait, Play, Demo)
 * alongside swipe handling that slides the background between neighbouring levels. A drag is
 * tracked in fractions of screen width. On release a target offset of -1, 0 or 1 is chosen, and
 * UpdateOffset steps toward it, changing LevelController.level when it arrives and asking for the
 * new neighbours' images to be preloaded. OnGUI draws the episode, status, demo, mode and
 * play/purchase/share buttons. The static UIEnabled flag is cleared while a share or purchase is
 * in progress and set again by their callbacks.
 */
using System;

using UnityEngine;

public class HomeController : MonoBehaviour
{
	/// <summary>
	/// Appended to a level's English name to form the background image name handed to
	/// backgroundController.
	/// </summary>
	private const string photoSuffix = " Photo";
	public GameObject levelObject;
	public GameObject scoreObject;
	public Texture2D circleButtonTexture;
	public Texture2D buttonTexture;
	public Color greyButtonColor;
	public AudioClip scrollSound;
	public GUIStyle buttonStyle = new GUIStyle();
	/// <summary>
	/// Minimum net horizontal movement since touch down, as a fraction of screen width, that
	/// commits a slide to the neighbouring level on release.
	/// </summary>
	public float minDragOffset = 0.05f;
	/// <summary>
	/// Amount dragOffsetX moves per frame in UpdateOffset; it is not scaled by frame time, so at
	/// 0.1 a slide from 0 to -1 takes ten frames.
	/// </summary>
	public float slideStep = 0.1f;
	/// <summary>
	/// Rate of the FadeIn lerp; time reaches 1 after 1/fadeSpeed seconds, so 0.5 s at the default
	/// of 2.
	/// </summary>
	public float fadeSpeed = 2f;
	/// <summary>
	/// Gates touch and mouse input in Update, and every button in CheckButtons except the episode
	/// buttons.
	/// </summary>
	public static bool UIEnabled;
	private PurchaseController purchaseController;
	private GuiController guiController;
	private PointController pointController;
	private ScoreController scoreController;
	private SocialController socialController;
	private NewsWindow newsWindow;
	private ShareWindow shareWindow;
	private StatusWindow statusWindow;
	private MidiParser midiParser;
	private EventParser eventParser;
	private BackgroundController backgroundController;
	private LightController lightController;
	private AudioController music;
	private AudioSource scrollSoundSource;
	private GUIText episodeText;
	private GUIText levelText;
	private GUIText hintText;
	private GUIText episodeHintText;
	private GUIText slideHintText;
	private GUIText episodeButton;
	private GUIText statusButton;
	private GUIText demoButton;
	private GUIText purchaseButton;
	private GUIText playButton;
	private GUITexture passedStamp;
	private GUITexture masterStamp;
	private Rect[] episodeButtonPos;
	private Rect statusButtonPos;
	private Rect demoButtonPos;
	private Rect modeButtonPos;
	private Rect playButtonPos;
	/// <summary>
	/// Button sizes as fractions of the screen; the widths are divided by Device.screenFactor in
	/// Awake.
	/// </summary>
	private float episodeWidth = 0.09f;
	private float episodeHeight = 0.12f;
	private float buttonWidth = 0.2f;
	private float buttonHeight = 0.1f;
	private Color colorTextFull;
	private Color colorTextClear;
	private Color colorBtnFull;
	private Color colorBtnClear;
	private GUIStyle episodeStyle = new GUIStyle();
	/// <summary>
	/// Touch x in screen-width units, minus the image offset at touch down, so a new drag continues
	/// from wherever the image already sits.
	/// </summary>
	private float dragStartX;
	private float dragOffsetX;
	private float imageOffsetX;
	private float targetDragOffsetX;
	/// <summary>
	/// Shared by two states: in FadeIn it is the 0..1 lerp factor, and in Wait it counts seconds up
	/// to 2.
	/// </summary>
	private float time;
	private UIState state;
	/// <summary>
	/// Set by UpdateBackground after a level switch and consumed at the start of the next Update,
	/// so the preload runs one frame after the switch.
	/// </summary>
	private bool preloadRight;
	private bool preloadLeft;

	private void Awake()
	{
		Debug.Log("Resolution: " + Screen.width + " x " + Screen.height);
		
		// The instantiated copy is kept across scene loads, so it is only created on the first
		// visit; later visits find the existing "(Clone)" by name.
		if (GameObject.Find("Level Controller(Clone)") == null)
		{
			levelObject = Instantiate(levelObject, transform.position, Quaternion.identity) as GameObject;
			DontDestroyOnLoad(levelObject);
		}
		
		// These lookups depend on Unity naming instantiated prefabs with a "(Clone)" suffix.
		purchaseController = GameObject.Find("Level Controller(Clone)").GetComponent<PurchaseController>();
		guiController = GameObject.Find("GUI").GetComponent<GuiController>();
		pointController = GameObject.Find("Point System").GetComponent<PointController>();
		if (GameObject.Find("Score Board(Clone)") == null)
		{
			scoreObject = Instantiate(scoreObject, transform.position, Quaternion.identity) as GameObject;
			DontDestroyOnLoad(scoreObject);
		}
		scoreController = GameObject.Find("Score Board(Clone)").GetComponent<ScoreController>();
		socialController = GameObject.Find("Score Board(Clone)").GetComponent<SocialController>();
		newsWindow = GameObject.Find("Level Controller(Clone)").GetComponent<NewsWindow>();
		shareWindow = GameObject.Find("GUI").GetComponent<ShareWindow>();
		statusWindow = GameObject.Find("Status Window").GetComponent<StatusWindow>();
		
		scrollSoundSource = gameObject.AddComponent<AudioSource>();
		scrollSoundSource.clip = scrollSound;
		scrollSoundSource.playOnAwake = false;
		scrollSoundSource.loop = false;
		scrollSoundSource.volume = 0.3f;
		
		Input.compass.enabled = false;
		Input.gyro.enabled = false;
		Input.multiTouchEnabled = false;
		midiParser = GetComponent<MidiParser>();
		eventParser = GetComponent<EventParser>();
		backgroundController = GameObject.Find("Background").GetComponent<BackgroundController>();
		lightController = GameObject.Find("Light").GetComponent<LightController>();
		music = GetComponent<AudioController>();
		
		episodeText = GameObject.Find("Episode Name").guiText;
		levelText = GameObject.Find("Level Name").guiText;
		hintText = GameObject.Find("Hint Text").guiText;
		episodeHintText = GameObject.Find("Episode Hint").guiText;
		slideHintText = GameObject.Find("Slide Hint").guiText;
		passedStamp = GameObject.Find("Passed Stamp").guiTexture;
		masterStamp = GameObject.Find("Master Stamp").guiTexture;
		
		// The editor colour is kept as the fully visible colour, with a zero-alpha copy beside it;
		// the texts start invisible and FadeIn lerps between the two.
		colorTextFull = colorTextClear = episodeText.color;
		colorTextClear.a = 0f;
		episodeText.color = colorTextClear;
		levelText.color = colorTextClear;
		
		// Only the widths are scaled, so buttons keep the same height across screen shapes.
		episodeWidth /= Device.screenFactor;
		buttonWidth /= Device.screenFactor;
		
		imageOffsetX = dragOffsetX = 0f;
	}
	
	private void Start()
	{
		UnityEngine.Random.seed = System.Environment.TickCount;
		// The controllers are initialised before InitButtons and UpdateUI, because both read
		// LevelController and scoreController state.
		LevelController.Init();
		purchaseController.Init();
		scoreController.Init();
		pointController.Init();
		
		InitButtons();
		hintText.font = LanguageController.font;
		// Level 0 gets no immediate photo here; the home background is used as is.
		if (LevelController.level > 0)
		{
			backgroundController.ShowImmediately(LevelController.GetEnLevelName(LevelController.level)
				+ photoSuffix, LevelController.isLocked);
		}
		PreLoadImage();
		episodeText.font = LanguageController.font;
		UpdateUI();
		
		backgroundController.FadeIn();
		
		time = 0f;
		state = UIState.FadeIn;
		preloadRight = preloadLeft = false;
		UIEnabled = true;
	}
	
	private void Update()
	{
		bool isTouch = false;
		
		// Runs preloads requested by UpdateBackground in the previous frame.
		if (preloadRight)
		{
			PreloadRight();
			preloadRight = false;
		}
		if (preloadLeft)
		{
			PreloadLeft();
			preloadLeft = false;
		}
		
		switch (state)
		{
		case UIState.FadeIn:
			if (backgroundController.isDone)
			{
				// time is still exactly 0 only on the first frame after the background finishes,
				// so the news window and the festival check run once.
				if (time == 0f)
				{
					newsWindow.Show();
					CheckFestivals();
				}
				time += fadeSpeed * Time.deltaTime;
				episodeText.color = levelText.color = Color.Lerp(colorTextClear, colorTextFull, time);
				episodeStyle.normal.textColor = buttonStyle.normal.textColor = Color.Lerp(colorBtnClear, colorBtnFull, time);
				if (time >= 1f)
				{
					episodeText.color = colorTextFull;
					levelText.color = colorTextFull;
					episodeStyle.normal.textColor = colorBtnFull;
					buttonStyle.normal.textColor = colorBtnFull;
					RecordController.Authenticate();
					// time is already at least 1 here, so the Wait state's 2-second threshold is
					// reached about one second later.
					state = UIState.Wait;
				}
			}
			break;
		// Play and Demo wait for the background fade-out started by the button before loading the
		// level.
		case UIState.Play:
			if (backgroundController.isDone)
			{
				LevelController.demo = false;
				LevelController.LoadLevel();
			}
			break;
		case UIState.Demo:
			if (backgroundController.isDone)
			{
				LevelController.demo = true;
				LevelController.LoadLevel();
			}
			break;
		// After 2 s it starts the light show, event playback and music, then moves to Stop, which
		// no case handles, so the state machine idles.
		case UIState.Wait:
			time += Time.deltaTime;
			if (time >= 2f)
			{
				lightController.Show();
				eventParser.Reset();
				eventParser.enabled = true;
				music.FadeIn(false);
				state = UIState.Stop;
			}
			break;
		}
		
		if (UIEnabled)
		{
			if (Input.touchCount > 0)
			{
				isTouch = true;
				// Only Began, Moved and Ended are handled; Stationary and Canceled frames are
				// ignored for swiping.
				switch (Input.touches[0].phase)
				{
				case TouchPhase.Began:
					TouchDown(Input.touches[0].position.x);
					break;
				case TouchPhase.Moved:
					Drag(Input.touches[0].position.x);
					break;
				case TouchPhase.Ended:
					TouchUp();
					break;
				}
			}
			
			if (Input.GetMouseButtonDown(0))
			{
				TouchDown(Input.mousePosition.x);
			}
			// A held finger or mouse button marks the frame as touched, which suppresses the
			// automatic slide below.
			if (Input.GetMouseButton(0))
			{
				isTouch = true;
				Drag(Input.mousePosition.x);
			}
			if (Input.GetMouseButtonUp(0))
			{
				TouchUp();
			}
		}
		
		// With nothing held, the offset keeps gliding toward the target chosen in TouchUp.
		if (!isTouch)
		{
			UpdateOffset();
		}
		
		// Restarts the home song and lights whenever event playback finishes, except while leaving
		// for Play or Demo.
		if (eventParser.isEnded && state != UIState.Play && state != UIState.Demo)
		{
			lightController.Show();
			eventParser.Reset();
			eventParser.enabled = true;
			music.Stop();
			music.Play(false);
		}
	}
	
	private void OnApplicationPause(bool paused)
	{
		// Nothing has been parsed yet, so there is no playback to stop or restore.
		if (eventParser.eventTable == null)
		{
			return;
		}
		if (paused)
		{
			Debug.Log("Game is broken !");
			eventParser.enabled = false;
			music.Stop();
			GetComponent<Synth>().AllNotesOff();
			guiController.DeleteNotes();
		}
		else
		{
			// On resume the text is forced fully visible and the Wait state is re-entered with
			// time 0, so music and lights restart after 2 seconds.
			SetTextColorFull();
			time = 0f;
			state = UIState.Wait;
			backgroundController.ShowImmediately(LevelController.GetEnLevelName(LevelController.level) + photoSuffix, LevelController.isLocked);
			PreLoadImage();
			UpdateUI();
		}
	}
	
	private void OnGUI()
	{
		// Buttons are hidden while the background is fading in and once Play or Demo has started.
		if (backgroundController.uiState != UIState.FadeIn && state != UIState.Play && state != UIState.Demo)
		{
			CheckButtons();
		}
	}
	
	private void SetTextColorFull()
	{
		episodeText.color = levelText.color = colorTextFull;
		episodeStyle.normal.textColor = buttonStyle.normal.textColor = colorBtnFull;
	}
	
	private void CheckFestivals()
	{
		// A non-null object means a festival is active; its song is parsed instead of the home
		// song.
		GameObject festivalObject = Festival.ShowBandages();
		if (festivalObject != null)
		{
			if (Festival.isXmas)
			{
				midiParser.ParseFile("Episode1/Jingle Bells");
			}
			else if (Festival.isNewYear)
			{
				midiParser.ParseFile("Episode0/Let's Have Fun");
			}
			Synth mainSynth = GetComponent<Synth>();
			Synth festivalSynth = festivalObject.GetComponent<Synth>();
			// The first keyPoolSize patches are copied from the festival synth into this object's
			// synth, and music then plays through the festival object's AudioController.
			for (int i = 0; i < Synth.keyPoolSize; i++)
			{
				mainSynth.patchPool[i] = festivalSynth.patchPool[i];
			}
			music = festivalObject.GetComponent<AudioController>();
		}
		else
		{
			midiParser.ParseFile("Episode0/Home");
		}
	}
	
	private void TouchDown(float x)
	{
		// Example: image at rest (offset 0), touch at 60% of the width gives dragStartX 0.6;
		// moving to 40% gives dragOffsetX -0.2.
		imageOffsetX = dragOffsetX;
		dragStartX = x / Screen.width - imageOffsetX;
	}
	
	private void Drag(float x)
	{
		dragOffsetX = x / Screen.width - dragStartX;
		// Dragging right at the first level or left at the last level is held at 0.
		if ((dragOffsetX > 0f && LevelController.level == 0) || (dragOffsetX < 0f && LevelController.level == LevelController.maxLevel))
		{
			dragOffsetX = 0f;
		}
		// Once the drag passes a full screen width, the level switches mid-drag and all three
		// values shift by one. Example: -1.1 becomes -0.1 with imageOffsetX +1, so dragOffsetX
		// minus imageOffsetX stays -1.1 for TouchUp.
		if (dragOffsetX < -1f)
		{
			LevelController.MoveToNextLevel();
			backgroundController.SwitchSlideImage(dragOffsetX, LevelController.isLocked);
			UpdateUI();
			PreloadRight();
			imageOffsetX++;
			dragStartX--;
			dragOffsetX++;
		}
		else if (dragOffsetX > 1f)
		{
			LevelController.MoveToLastLevel();
			backgroundController.SwitchSlideImage(dragOffsetX, LevelController.isLocked);
			UpdateUI();
			PreloadLeft();
			imageOffsetX--;
			dragStartX++;
			dragOffsetX--;
		}
		backgroundController.Drag(dragOffsetX);
	}
	
	private void TouchUp()
	{
		// Compares net movement since touch down. Example: with minDragOffset 0.05, a 0.08
		// rightward move above level 0 targets 1 (previous level); a move of 0.03 snaps back to 0.
		if (dragOffsetX - imageOffsetX >= minDragOffset && LevelController.level > 0)
		{
			targetDragOffsetX = 1f;
			scrollSoundSource.Play();
		}
		else if (dragOffsetX - imageOffsetX <= minDragOffset * -1f && LevelController.level < LevelController.maxLevel)
		{
			targetDragOffsetX = -1f;
			scrollSoundSource.Play();
		}
		else
		{
			targetDragOffsetX = 0f;
		}
	}
	
	private void UpdateOffset()
	{
		// Each branch clamps at the target, so the exact equality test in UpdateBackground is
		// reached.
		if (dragOffsetX > targetDragOffsetX)
		{
			dragOffsetX -= slideStep;
			if (dragOffsetX < targetDragOffsetX)
			{
				dragOffsetX = targetDragOffsetX;
			}
			UpdateBackground();
		}
		else if (dragOffsetX < targetDragOffsetX)
		{
			dragOffsetX += slideStep;
			if (dragOffsetX > targetDragOffsetX)
			{
				dragOffsetX = targetDragOffsetX;
			}
			UpdateBackground();
		}
	}
	
	private void UpdateBackground()
	{
		backgroundController.Drag(dragOffsetX);
		
		// Reaching -1 or 1 completes the slide: the level changes, the slide image is swapped, and
		// both offsets reset to 0 with the new image centred. A target of 0 only resets.
		if (dragOffsetX == targetDragOffsetX)
		{
			if (targetDragOffsetX == -1f)
			{
				LevelController.MoveToNextLevel();
				backgroundController.SwitchSlideImage(targetDragOffsetX, LevelController.isLocked);
				UpdateUI();
				SetTextColorFull();
				preloadRight = true;
			}
			else if (targetDragOffsetX == 1f)
			{
				LevelController.MoveToLastLevel();
				backgroundController.SwitchSlideImage(targetDragOffsetX, LevelController.isLocked);
				UpdateUI();
				SetTextColorFull();
				preloadLeft = true;
			}
			dragOffsetX = targetDragOffsetX = 0f;
		}
	}
	
	public void UpdateUI()
	{
		episodeText.text = LanguageController.episodeString + " " + LevelController.episode;
		levelText.font = LanguageController.levelFont;
		// Levels are numbered within groups of ten; for example level 23 shows as "4.".
		levelText.text = (LevelController.level % 10 + 1) + ". " + LevelController.levelName;
		
		if (LevelController.level == 0)
		{
			lightController.EnableSun();
		}
		else
		{
			lightController.DisableSun();
		}
		UpdateStamps();
		pointController.Show();
		
		if (LevelController.isLocked)
		{
			// Hints
			switch (LevelController.CheckLevelLock(LevelController.level))
			{
			case LevelLockStatus.RequireMasterGrades:
				hintText.text = LanguageController.requireMasterString;
				break;
			case LevelLockStatus.RequireShareToday:
				hintText.text = LanguageController.requireShareString;
				break;
			case LevelLockStatus.RequirePurchase:
				// To judge the purchase hint, LevelController is moved to the previous episode to
				// compare its master count with its level count; the level number is then
				// restored.
				int level = LevelController.level;
				LevelController.MoveToLastEpisode();
				if (scoreController.episodeMasterCount == LevelController.episodeTotalLevelCount)
				{
					hintText.text = LanguageController.iapOffString;
				}
				else
				{
					hintText.text = LanguageController.iapNoteString;
				}
				LevelController.level = level;
				break;
			}
			hintText.enabled = true;
		}
		else
		{
			hintText.enabled = false;
		}
		
		// The episode and slide hints fade in only at level 0 on first launch.
		if (LevelController.level == 0 && LevelController.isFirstLaunch)
		{
			episodeHintText.text = LanguageController.episodeHintString;
			episodeHintText.enabled = true;
			episodeHintText.gameObject.GetComponent<TextController>().FadeIn(false);
			slideHintText.text = LanguageController.slideHintString;
			slideHintText.enabled = true;
			slideHintText.gameObject.GetComponent<TextController>().FadeIn(false);
		}
		else
		{
			episodeHintText.enabled = false;
			slideHintText.enabled = false;
		}
	}
	
	/// <summary>
	/// Redraws the current level's background at once and refreshes neighbours and text; used after
	/// a share or purchase succeeds.
	/// </summary>
	public void UpdateScreen()
	{
		backgroundController.ShowImmediately(LevelController.GetEnLevelName(LevelController.level) + photoSuffix, LevelController.isLocked);
		PreLoadImage();
		UpdateUI();
	}
	
	private void UpdateStamps()
	{
		// The master stamp takes priority; the passed stamp shows only when the level is not
		// mastered.
		masterStamp.enabled = scoreController.currentLevelMaster;
		if (masterStamp.enabled)
		{
			passedStamp.enabled = false;
		}
		else
		{
			passedStamp.enabled = scoreController.currentLevelPassed;
		}
	}
	
	// Pre-load images for backgrond switch
	private void PreLoadImage()
	{
		PreloadRight();
		PreloadLeft();
	}
	
	private void PreloadRight()
	{
		int level = LevelController.level;
		// The last level has no right neighbour; the lock flag is true for any status other than
		// Unlocked.
		if (level < LevelController.maxLevel)
		{
			int nextLevel = LevelController.nextLevel;
			backgroundController.PreloadRight(LevelController.GetEnLevelName(nextLevel) + photoSuffix, (LevelController.CheckLevelLock(nextLevel) != LevelLockStatus.Unlocked));
		}
	}
	
	private void PreloadLeft()
	{
		int level = LevelController.level;
		if (level > 0)
		{
			int lastLevel = LevelController.lastLevel;
			backgroundController.PreloadLeft(LevelController.GetEnLevelName(lastLevel) + photoSuffix, (LevelController.CheckLevelLock(lastLevel) != LevelLockStatus.Unlocked));
		}
	}
	
	private void InitButtons()
	{
		episodeButton = GameObject.Find("Episode Button").guiText;
		statusButton = GameObject.Find("Status Button").guiText;
		demoButton = GameObject.Find("Demo Button").guiText;
		purchaseButton = GameObject.Find("Purchase Button").guiText;
		playButton = GameObject.Find("Play Button").guiText;
		
		// The scene's GUIText buttons are hidden and serve only as templates for font, colour and
		// position; the real buttons are drawn with GUI.Button.
		episodeButton.enabled = false;
		episodeStyle.font = episodeButton.font;
		episodeStyle.fontSize = episodeButton.fontSize;
		episodeStyle.fontStyle = episodeButton.fontStyle;
		episodeStyle.alignment = episodeButton.anchor;
		episodeStyle.normal.background = circleButtonTexture;
		colorBtnFull = colorBtnClear = episodeButton.color;
		colorBtnClear.a = 0f;
		episodeStyle.normal.textColor = colorBtnClear;
		Vector2 offset = new Vector2(-1, 8);
		episodeStyle.contentOffset = offset;
		
		statusButton.enabled = demoButton.enabled = purchaseButton.enabled = playButton.enabled = false;
		buttonStyle.font = LanguageController.font;
		buttonStyle.fontSize = playButton.fontSize;
		buttonStyle.fontStyle = playButton.fontStyle;
		buttonStyle.alignment = playButton.anchor;
		buttonStyle.normal.background = buttonTexture;
		buttonStyle.normal.textColor = colorBtnClear;
		
		episodeButtonPos = new Rect[LevelController.maxEpisode + 1];
		float width, height, x, y;
		// GUI y runs downward from the top, so the centre is flipped with 1 - y. Example: y 0.9
		// and height 0.12 give a top at 0.04 of screen height.
		y = Screen.height * (1f - episodeButton.transform.position.y - episodeHeight / 2f);
		width = Screen.width * episodeWidth;
		height = Screen.height * episodeHeight;
		// Episode buttons run rightward from the template's x, each episodeWidth apart, one per
		// episode from 0 to maxEpisode.
		for (int i = 0; i <= LevelController.maxEpisode; i++)
		{
			// Note Y axica in GUI is opposite with coordinate
			x = episodeButton.transform.position.x + episodeWidth * i;
			episodeButtonPos[i] = new Rect(Screen.width * (x - episodeWidth / 2f), y, width, height);
		}
		
		width = Screen.width * buttonWidth;
		height = Screen.height * buttonHeight;
		x = Screen.width * (statusButton.transform.position.x - buttonWidth / 2f);
		y = Screen.height * (1f - statusButton.transform.position.y - buttonHeight / 2f);
		statusButtonPos = new Rect(x, y, width, height);
		
		// The demo, mode and play buttons share the demo button's row; the mode button takes its x
		// from the purchase button template.
		y = Screen.height * (1f - demoButton.transform.position.y - buttonHeight / 2f);
		x = Screen.width * (demoButton.transform.position.x - buttonWidth / 2f);
		demoButtonPos = new Rect(x, y, width, height);
		
		x = Screen.width * (purchaseButton.transform.position.x - buttonWidth / 2f);
		modeButtonPos = new Rect(x, y, width, height);
		
		x = Screen.width * (playButton.transform.position.x - buttonWidth / 2f);
		playButtonPos = new Rect(x, y, width, height);
	}
	
	private void CheckButtons()
	{
		// Called on every OnGUI event, so the stamps track score changes without an explicit
		// refresh.
		UpdateStamps();
		
		int level;
		for (int i = 0; i <= LevelController.maxEpisode; i++)
		{
			// Colour priority: the current episode is yellow, locked episodes are grey, and the
			// rest use the full button colour.
			if (i == LevelController.episode)
			{
				episodeStyle.normal.textColor = Color.yellow;
			}
			else if (LevelController.CheckEpisodeLock(i))
			{
				episodeStyle.normal.textColor = greyButtonColor;
			}
			else
			{
				episodeStyle.normal.textColor = colorBtnFull;
			}
			if (GUI.Button(episodeButtonPos[i], i.ToString(), episodeStyle))
			{
				// Skips forward past levels with an empty English name to the first named level of
				// the episode.
				level = LevelController.episodeLevels[i];
				while (LevelController.GetEnLevelName(level) == string.Empty)
				{
					level++;
				}
				if (level == 0)
				{
					backgroundController.ShowHome(PreLoadImage);
				}
				else
				{
					backgroundController.Show(LevelController.GetEnLevelName(level)
						+ photoSuffix, (LevelController.CheckLevelLock(level) != LevelLockStatus.Unlocked), PreLoadImage);
				}
				LevelController.level = level;
				UpdateUI();
			}
		}
		
		// The episode buttons above stay active while UIEnabled is false; everything below is
		// skipped.
		if (!UIEnabled)
		{
			return;
		}
		
		level = LevelController.level;
		
		if (GUI.Button(statusButtonPos, LanguageController.statusString, buttonStyle))
		{
			if (!statusWindow.enabled)
			{
				statusWindow.Show(buttonStyle);
			}
			else
			{
				statusWindow.enabled = false;
			}
		}
		// Demo and the easy/hard toggle appear only for levels above 0.
		if (level > 0)
		{
			if (GUI.Button(demoButtonPos, LanguageController.demoString, buttonStyle))
			{
				eventParser.enabled = false;
				lightController.enabled = false;
				backgroundController.FadeOut();
				music.FadeOut();
				state = UIState.Demo;
			}
			if (LevelController.isHardMode)
			{
				if (GUI.Button(modeButtonPos, LanguageController.hardModeString, buttonStyle))
				{
					LevelController.isHardMode = false;
				}
			}
			else
			{
				if (GUI.Button(modeButtonPos, LanguageController.easyModeString, buttonStyle))
				{
					LevelController.isHardMode = true;
				}
			}
		}
		
		// A locked level replaces Play with share buttons or a purchase button depending on its
		// lock reason; other reasons offer no action.
		if (LevelController.isLocked)
		{
			switch (LevelController.CheckLevelLock(level))
			{
			case LevelLockStatus.RequireShareToday:
				if (GUI.Button(socialController.fbPos, string.Empty, socialController.fbStyle))
				{
					// Sharing runs only on Android and iPhone; elsewhere the rest of this GUI pass
					// is skipped.
					if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
					{
						return;
					}
					// Input stays disabled until the share window is dismissed and
					// ShareWindowCallback runs.
					UIEnabled = false;
					shareWindow.Show(buttonStyle);
					socialController.ShareFB(LanguageController.shareAppString, false, ShareCallback);
				}
				if (GUI.Button(socialController.twitterPos, string.Empty, socialController.twitterStyle))
				{
					if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
					{
						return;
					}
					UIEnabled = false;
					shareWindow.Show(buttonStyle);
					socialController.ShareTwitter(LanguageController.shareAppString, false, ShareCallback);
				}
				break;
			case LevelLockStatus.RequirePurchase:
				if (GUI.Button(playButtonPos, LanguageController.purchaseString, buttonStyle))
				{
					UIEnabled = false;
					purchaseController.Purchase(buttonStyle, PurchaseCallback);
				}
				break;
			default:
				break;
			}
		}
		else
		{
			if (GUI.Button(playButtonPos, LanguageController.playString, buttonStyle))
			{
				eventParser.enabled = false;
				lightController.enabled = false;
				backgroundController.FadeOut();
				music.FadeOut();
				state = UIState.Play;
			}
		}
	}
	
	private void ShareCallback(bool result)
	{
		// The result window is shown either way; on success the screen is rebuilt, since the share
		// can unlock the level.
		shareWindow.ShowResult(result, ShareWindowCallback);
		if (result)
		{
			UpdateScreen();
		}
	}
	
	private void ShareWindowCallback()
	{
		UIEnabled = true;
	}
	
	private void PurchaseCallback(bool needUpdate)
	{
		Debug.Log("<PurchaseCallback> needUpdate = " + needUpdate);
		
		// Input is re-enabled whatever the purchase result; the screen is redrawn only when the
		// callback reports a change.
		UIEnabled = true;
		if (needUpdate)
		{
			UpdateScreen();
		}
		
	}
}
