/*
 * Runs one level scene: first a step-by-step tutorial covering short notes, a held note, a prize
 * and the drum, then the level's real play, then the result page and the player's next choice.
 * Update drives a state machine on gameState, while uiState tracks the tutorial text's fade, wait
 * and key-in phases and is set to Play once the real play begins. tutorialState indexes both
 * LanguageController.tutorialStrings and pointerPositions. Steps 3, 5, 7 and 9 hide the Next
 * button, so collider callbacks from TutorialReminder and key callbacks from PlayController
 * advance the tutorial there instead. Pausing through the top-left corner or app suspension leads
 * to the result page, whose action resumes, restarts or leaves.
 */
using UnityEngine;
using System.Collections;

public class TutorialController : MonoBehaviour {

	public GameObject levelObject;
	public GameObject scoreObject;
	public Texture2D buttonTexture;
	public const int leadBeats = 8;

	// Controllers
	private PlayController playController;
	private BackgroundController backgroundController;
	private GuiController guiController;
	private VoiceController voiceController;
	private ScoreController scoreController;

	// Instrument
	private GameObject keyboard;
	private GameObject drum;
	private TutorialReminder reminder;
	private TutorialReminder target;

	// Music & Event
	private AudioController music;
	private MidiParser midiParser;
	private EventParser eventParser;

	// Blocks
	private StartPage startPage;
	private ResultPage resultPage;
	private ResultTable resultTable;

	// UI Texts
	private GUIText levelName;
	private GUIText tutorialText;
	private GUIText tutorialNextButton;
	private GUITexture tutorialPointer;

	// Animation
	private Color colorTextFull;
	private Color colorBtnFull;
	private Color colorPointerFull;
	private const float fadeSpeed = 3;
	/// <summary>
	/// Fade progress: reset to 0 when a fade starts and used as the lerp factor until it reaches 1.
	/// </summary>
	private float speed;
	private float time;

	// State
	private GameState gameState;
	private UIState uiState;
	private int tutorialState;
	/// <summary>
	/// Set by CheckEvent; when true the step enters Wait instead of KeyIn, so no Next button is
	/// drawn.
	/// </summary>
	private bool wait;
	/// <summary>
	/// Records whether notes were already paused when Pause ran, so Resume does not restart notes
	/// the tutorial had paused itself.
	/// </summary>
	private bool notesPaused;
	/// <summary>
	/// True once a target callback paused the notes, so steps 5 and 9 resume only notes paused by
	/// the reminder.
	/// </summary>
	private bool notesPausedByTarget;
	/// <summary>
	/// Makes the next fade-out end on the result page instead of moving to the next tutorial step.
	/// </summary>
	private bool paused;

	// Button
	private float buttonWidth = 0.2f;
	private float buttonHeight = 0.1f;
	private GUIStyle buttonStyle = new GUIStyle();

	// Tutorial Pointer
	Vector3[] pointerPositions = {
		new Vector3(0.55f, 0.1f, 0f),	// 0
		new Vector3(0.55f, 0.1f, 0f),
		new Vector3(0.1f, 0.1f, 0f),

		new Vector3(0.26f, 0.05f, 0f),	// 3
		new Vector3(0.26f, 0.05f, 0f),
		new Vector3(0.26f, 0.05f, 0f),	// 5
		new Vector3(0.26f, 0.05f, 0f),
		new Vector3(0.45f, 0.05f, 0f),
		new Vector3(0.45f, 0.05f, 0f),	// 8
		new Vector3(0.45f, 0.05f, 0f),
		new Vector3(0.45f, 0.05f, 0f),
		new Vector3(0.45f, 0.05f, 0f),
		new Vector3(0.73f, 0.77f, 0f),	// 12

		new Vector3(0.73f, 0.77f, 0f),	// 13
		new Vector3(2.00f, 0.10f, 0f),	// 14
		new Vector3(0.62f, 0.1f, 0f),
		new Vector3(2.00f, 0.10f, 0f),	// 16
	};

	void Awake () {
		Debug.Log(SystemInfo.deviceModel);
		Debug.Log(SystemInfo.deviceType);
		Debug.Log("Resolution: " + Screen.width + ", " + Screen.height);

		// The level controller is matched by its clone name and kept across scene loads, so it is
		// created only on the first scene that lacks it.
		if (GameObject.Find("Level Controller(Clone)") == null) {
			levelObject = Instantiate(levelObject, transform.position, Quaternion.identity) as GameObject;
			DontDestroyOnLoad(levelObject);
		}

		playController = GetComponent<PlayController>();
		backgroundController = GameObject.Find("Background").GetComponent<BackgroundController>();
		guiController = GameObject.Find("GUI").GetComponent<GuiController>();
		voiceController = GetComponent<VoiceController>();
		// Unlike the level controller, the score board is not kept across loads; a copy is made
		// whenever the scene has none, then found by its clone name.
		if (GameObject.Find("Score Board(Clone)") == null) {
			scoreObject = Instantiate(scoreObject, transform.position, Quaternion.identity) as GameObject;
		}
		scoreController = GameObject.Find("Score Board(Clone)").GetComponent<ScoreController>();
		reminder = GameObject.Find("Tutorial Reminder").GetComponent<TutorialReminder>();
		target = GameObject.Find("Tutorial Target").GetComponent<TutorialReminder>();
		
		music = GetComponent<AudioController>();
		midiParser = GetComponent<MidiParser>();
		eventParser = GetComponent<EventParser>();

		startPage = GameObject.Find("Start Page").GetComponent<StartPage>(); 
		resultPage = GameObject.Find("Result Page").GetComponent<ResultPage>(); 
		resultTable = GameObject.Find("Level Table").GetComponent<ResultTable>(); 

		levelName = GameObject.Find("Level Name").guiText;

		// set button size
		buttonWidth /= Device.screenFactor;

		// Adjust tutorial pointer position
		for (int i = 0; i < pointerPositions.Length; i++) {
			// Only positions in the bottom quarter are pulled toward the centre. For example, with
			// a screenFactor of 2, x = 0.1 becomes 0.5 + (0.1 − 0.5)/2 = 0.3.
			if (pointerPositions[i].y <= 0.25) {
				pointerPositions[i].x = 0.5f + (pointerPositions[i].x - 0.5f)/ Device.screenFactor;
			}
		}

		tutorialText = GameObject.Find("Tutorial Text").guiText;
		tutorialNextButton = GameObject.Find("Tutorial Next Button").guiText;
		tutorialPointer = GameObject.Find("Tutorial Pointer").guiTexture;
		Vector3 tempPos = tutorialPointer.transform.position;
		tempPos.x = 0.5f + (tempPos.x - 0.5f)/ Device.screenFactor;
		tutorialPointer.transform.position = tempPos;
		
		// The full colours are read before the text and pointer are cleared, so fades can lerp
		// back to them.
		colorTextFull = tutorialText.color;
		colorBtnFull = tutorialNextButton.color;
		colorPointerFull = tutorialPointer.color;
		
		tutorialText.color = Color.clear;
		tutorialPointer.color = Color.clear;
	}

	void Start () {
		LevelController.Init();
		scoreController.Init();

		levelName.font = LanguageController.font;
		levelName.text = LevelController.levelName;

		tutorialText.font = LanguageController.font;
		tutorialNextButton.enabled = false;

		buttonStyle.font = tutorialNextButton.font;
		buttonStyle.fontSize = tutorialNextButton.fontSize;
		buttonStyle.fontStyle = tutorialNextButton.fontStyle;
		buttonStyle.alignment = tutorialNextButton.anchor;
		buttonStyle.normal.background = buttonTexture;
		buttonStyle.normal.textColor = colorBtnFull;

		guiController.SelectKeyboard();
		eventParser.SetPatch(0);
		midiParser.ParseFile(LevelController.GetEnLevelName(LevelController.level));
		// The tempo read from the parsed song sets the note physics.
		float songTempo = 480 / midiParser.eventTable.tempo;
		guiController.SetPhysics(songTempo);
		scoreController.LevelReset();
		resultTable.gameObject.SetActive(false);

		backgroundController.FadeIn();
		tutorialState = 0;

		gameState = GameState.Start;
		uiState = UIState.Stop;
	}

	void Update () {
		switch (gameState) {
		case GameState.Start:
			// uiState Stop means the tutorial has not started yet. Any other value here, such as
			// Play after the tutorial ends, waits for the start page before starting music and
			// real play.
			if (uiState == UIState.Stop) {
				TutorialStart();
			}
			else if (startPage.isDone){
				playController.enabled = true;
				eventParser.enabled = true;
				music.Play(false);
				scoreController.FadeIn();
				gameState = GameState.Play;
			}
			CheckPause();
			break;
		case GameState.Tutorial:
			UpdateTutorial();
			CheckPause();
			break;
		case GameState.Play:
			CheckEnd();
			CheckPause();
			break;
		case GameState.Broken:
			scoreController.FadeOut();
			resultPage.Show();
			gameState = GameState.Result;
		    break;
		case GameState.Result:
			if (resultPage.isDone) {
				LevelController.demo = false;
				switch(resultPage.action) {
				case NextAction.Home:
					// A finished, passed level below maxLevel unlocks the next level before
					// returning home.
					if (eventParser.isEnded && scoreController.lastPlayPassed && !LevelController.demo && LevelController.level < LevelController.maxLevel) {
						LevelController.MoveToNextLevel();
					}
					LevelController.LoadHome();
					gameState = GameState.Stop;
					break;
				case NextAction.Resume:
					// After the tutorial, resuming restarts the song from the start page. During
					// the tutorial it reruns TutorialStart at the current step.
					if (uiState == UIState.Play) {
						guiController.DeleteNotes();
						eventParser.Reset();
						eventParser.Resume();
						startPage.Show();
					}
					else {
						if (!notesPaused) {
							guiController.ResumeNotes();
						}
						// In the shown paths, step 11 is held only after a held note succeeds,
						// while the text still shows string 10, so a resume continues from step
						// 12.
						if (tutorialState == 11) {
							tutorialState = 12;
						}
						uiState = UIState.Stop;
					}
					scoreController.ResumeReset();
					backgroundController.FadeIn();
					gameState = GameState.Start;
					break;
				case NextAction.Again:
					guiController.DeleteNotes();
					if (uiState == UIState.Play) {
						eventParser.Reset();
						startPage.Show();
					}
					else {
						// During the tutorial, playing again starts over from step 0 on the
						// keyboard.
						tutorialState = 0;
						guiController.SelectKeyboard();
						eventParser.SetPatch(0);
						uiState = UIState.Stop;
					}
					scoreController.LevelReset();
					backgroundController.FadeIn();
					gameState = GameState.Start;
					break;
				case NextAction.Next:
					LevelController.LoadNextLevel();
					gameState = GameState.Stop;
					break;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Suspending during real play stops music, notes and input. On return, only the Play game
	/// state is sent to Broken, which shows the result page on the next Update.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if (paused) {
			Debug.Log ("Game is broken !");
			if (uiState == UIState.Play) {
				eventParser.enabled = false;
				music.Stop();
				guiController.DeleteNotes();
				guiController.DeletePrizes();
				playController.enabled = false;
			}
		}
		else if (gameState == GameState.Play) {
		    gameState = GameState.Broken;
		}
	}

	private void CheckEnd() {
		if (eventParser.isEnded) {
			playController.enabled = false;
			guiController.DeleteNotes();
			guiController.DeletePrizes();
			music.FadeOut();
			scoreController.FadeOut();
	    	resultPage.Show();
			gameState = GameState.Result;
		}
	}

	private void CheckPause() {
		// A touch also reads as a mouse press, so the mouse counts only without touches, and a touch
		// only as it begins, so one press pauses once.
		if (Input.touchCount == 0 && Input.GetMouseButtonDown(0))
		{
			Vector2 pos = Input.mousePosition;
			float px = pos.x / Screen.width;
			float py = pos.y / Screen.height;
			// Input positions start at the bottom-left, so this is the top-left corner: the
			// leftmost 10% of the width and the top 10% of the height.
			if (px <= 0.1 && py >= 0.9) {
				Pause();
			}
		}
		for (int i = 0;i < Input.touchCount;++i) {
			Vector2 touch = Input.touches[i].position;
			float px = touch.x / Screen.width;
			float py = touch.y / Screen.height;
			if (px <= 0.1 && py >= 0.9 && Input.touches[i].phase == TouchPhase.Began) {
				Pause();
			}
		}
	}

	private void Pause() {		
		startPage.Hide();
		eventParser.enabled = false;
		playController.enabled = false;
		notesPaused = guiController.paused;
		guiController.PauseNotes ();
		guiController.DeletePrizes();
		music.FadeOut();
		scoreController.FadeOut();
		// In the tutorial, the text fades out first with paused set, and the fade's end then shows
		// the result page.
		if (gameState == GameState.Tutorial) {
			// pause
			paused = true;
			time = 0;
			uiState = UIState.FadeOut;
		}
		else {
			resultPage.Show();
			gameState = GameState.Result;
		}
	}

	// scene status

	private void TutorialStart() {
		// Waits for the background fade before showing step text, with demo set and keyboard play
		// and both colliders enabled.
		if (backgroundController.isDone) {
			LevelController.demo = true;

			playController.mode = PlayMode.Keyboard;
			playController.enabled = true;
			reminder.enabled = true;
			target.enabled = true;

			// tutorialState must stay below pointerPositions.Length (17), because it indexes both
			// arrays.
			tutorialText.text = LanguageController.tutorialStrings[tutorialState];
			tutorialPointer.transform.position = pointerPositions[tutorialState];

			scoreController.FadeIn();
			gameState = GameState.Tutorial;
			time = 0;
			uiState = UIState.FadeIn;
			paused = false;
		}
	}

	private void UpdateTutorial() {
		switch (uiState) {
		case UIState.FadeIn:		// fading in
			// At fadeSpeed 3 a fade lasts about a third of a second; at 60 fps each frame adds
			// about 0.05.
			time += fadeSpeed * Time.deltaTime;
			tutorialText.color = Color.Lerp(Color.clear, colorTextFull, time);
			tutorialPointer.color = Color.Lerp(Color.clear, colorPointerFull, time);
			// The fade-in ends when time reaches 1, as the fade-out does.
			if (time >= 1) {
				tutorialText.color = colorTextFull;
				tutorialPointer.color = colorPointerFull;
				// Events for a step fire only once its text is fully shown.
				CheckEvent(tutorialState);
				if (wait) {
					uiState = UIState.Wait;
				}
				else {
					uiState = UIState.KeyIn;
				}
			}
			break;
		case UIState.FadeOut:		// fading out
			time += fadeSpeed * Time.deltaTime;
			tutorialText.color = Color.Lerp(colorTextFull, Color.clear, time);
			tutorialPointer.color = Color.Lerp(colorPointerFull, Color.clear, time);
			if (time >= 1) {
				tutorialText.color = Color.clear;
				tutorialPointer.color = Color.clear;
				// Each Next press moves one step until the last string. After that, the fade-out
				// either ends the tutorial or, if paused, shows the result page.
				if (tutorialState < LanguageController.tutorialStrings.Length - 1 && !paused) {
					tutorialState += 1;
					tutorialText.text = LanguageController.tutorialStrings[tutorialState];
					tutorialPointer.transform.position = pointerPositions[tutorialState];
					time = 0;
					uiState = UIState.FadeIn;
				}
				else {
					reminder.enabled = false;
					target.enabled = false;
					if (paused) {
						paused = false;
						resultPage.Show();
						gameState = GameState.Result;
					}
					else {
						// Ending the tutorial resets the song and score and waits on the start
						// page. uiState Play then marks real play for Update, Pause and the
						// callbacks.
						resultTable.gameObject.SetActive(true);
						LevelController.demo = false;
						eventParser.Reset();
						scoreController.LevelReset();
						scoreController.FadeOut();
						backgroundController.FadeIn();
						startPage.Show();
						gameState = GameState.Start;
						uiState = UIState.Play;
					}
				}
			}
			break;
		default: break;
		}
	}

	// tutorial event
	private void CheckEvent(int state) {
		// Steps not listed leave wait false and only show text with the Next button.
		wait = false;
		switch(state) {
		case 1:
			eventParser.SetPatch(2);
			break;
		case 3:
			eventParser.SetPatch(0);
			// Steps 3 and 7 spawn a single note and wait until it reaches the reminder collider.
			// Steps 5 and 9 wait until it reaches the target, then until the right key is pressed.
			reminder.RegisterCallBack(UpdateReminder);
			guiController.DeleteNotes();
			guiController.MakeNote(0, false);
			notesPausedByTarget = false;
			wait = true;
			break;
		case 5:
			target.RegisterCallBack(UpdateTarget);
			// Notes paused at the reminder are resumed here so they travel on to the target.
			if (guiController.paused && !notesPausedByTarget) {
				guiController.ResumeNotes();		// for rejoin after pausing a game
			}
			wait = true;
			break;
		case 7:
			reminder.RegisterCallBack(UpdateLongReminder);
			guiController.DeleteNotes();
			guiController.MakeNote(4, true);
			notesPausedByTarget = false;
			wait = true;
			break;
		case 9:
			target.RegisterCallBack(UpdateLongTarget);
			if (guiController.paused && !notesPausedByTarget) {
				guiController.ResumeNotes();		// for rejoin after pausing a game
			}
			wait = true;
			break;
		case 12:
			guiController.DeleteNotes();
			break;
		case 14:
			guiController.MakePrize(0.0f);
			break;
		case 15:
			guiController.DeletePrizes();
			// Step 15 switches to the drum; step 16 returns to the keyboard.
			guiController.SelectDrum();
			eventParser.SetPatch(15);
			playController.mode = PlayMode.Drum;
			break;
		case 16:
			guiController.SelectKeyboard();
			eventParser.SetPatch(0);
			playController.mode = PlayMode.Keyboard;
			break;
		default: break;
		}
	}

	// event rescript

	private void UpdateReminder() {
		// Callbacks that arrive after real play begins are ignored so they cannot change the
		// song's notes or text.
		if (this.uiState == UIState.Play) {
			return;
		}
		guiController.PauseNotes();
		guiController.ShowReminder(0);
		// Moves to the step's follow-up text without a fade, for example from 3 to 4, and shows
		// Next; pressing it fades to step 5.
		tutorialText.text = LanguageController.tutorialStrings[++tutorialState];
		uiState = UIState.KeyIn;
	}
	
	private void UpdateTarget() {
		if (this.uiState == UIState.Play) {
			return;
		}
		guiController.PauseNotes();
		playController.RegisterCallBack(UpdatePlayKey);
		notesPausedByTarget = true;
	}
	
	/// <summary>
	/// Only key 0 counts; any other key registers this handler again so the next press is also
	/// checked.
	/// </summary>
	private void UpdatePlayKey(byte key) {
		if (key == 0) {
			tutorialText.text = LanguageController.tutorialStrings[++tutorialState];
			scoreController.AddPerfect();
			guiController.ShowPerfect(0);
			guiController.ResumeNotes();
			uiState = UIState.KeyIn;
		}
		else {
            playController.RegisterCallBack(UpdatePlayKey);
        }
	}
	
	private void UpdateLongReminder() {
		if (uiState == UIState.Play) {
			return;
		}
		guiController.PauseNotes();
		guiController.ShowReminder(4);
		guiController.ShowLongEffect(4);
		tutorialText.text = LanguageController.tutorialStrings[++tutorialState];
		uiState = UIState.KeyIn;
	}
	
	private void UpdateLongTarget() {
		if (uiState == UIState.Play) {
			return;
		}
		guiController.PauseNotes();
		playController.RegisterCallBack(UpdateLongPlayKey);
		notesPausedByTarget = true;
	}
	
	private void UpdateLongPlayKey(byte key) {
		if (key == 4) {
			scoreController.AddPerfect();
			guiController.ShowPerfect(4);
			guiController.ResumeNotes();
			// A correct press on key 4 only starts the hold check; the step does not advance until
			// CheckLongKey decides.
			StartCoroutine(CheckLongKey());
		}
		else {
            playController.RegisterCallBack(UpdateLongPlayKey);
        }
	}

	/// <summary>
	/// Checks the key ten times at 0.1 s intervals, so the note must be held for about one second.
	/// </summary>
	private IEnumerator CheckLongKey() {
		for (int i=0; i<10; i++) {
			yield return new WaitForSeconds(0.1f);
			if (!playController.KeyIsPressed(4)) {
				// On a release from step 9, two increments show string 11, the miss tip.
				// Subtracting 5 then leaves step 6, so Next fades to step 7 and respawns the held
				// note.
				tutorialState++;
				tutorialText.text = LanguageController.tutorialStrings[++tutorialState];
				voiceController.PlayExplosion();
				guiController.HideLongEffect(4);
				guiController.ShowLongMiss(4);
				scoreController.AddLongMiss();
				tutorialState -= 5;		// return short tip state
				uiState = UIState.KeyIn;
				break;
			}
		}
		if (playController.KeyIsPressed(4)) {
			// On a full hold from step 9, string 10 is shown and the state ends at 11, so Next
			// leads to step 12.
			tutorialText.text = LanguageController.tutorialStrings[++tutorialState];
			scoreController.AddPerfect();
			guiController.ShowPerfect(4);
			guiController.HideLongEffect(4);
			tutorialState++;
			uiState = UIState.KeyIn;
		}
	}

	// UI

	void OnGUI () {
		switch (uiState) {
		// The Next button exists only in KeyIn, so Wait steps show none.
		case UIState.KeyIn:		// key input
			CheckButton();
			break;
		}
	}
	
	private void CheckButton() {
		Rect buttonRect;
		float buttonX, buttonY;
		float buttonW, buttonH;
		// The button is centred on the text's viewport position; GUI y runs from the top, hence 1
		// − y. On a 1000×500 screen with the text at (0.5, 0.1) and a width of 0.2, the rect is
		// (400, 425, 200, 50).
		buttonX = Screen.width * (tutorialNextButton.transform.position.x - buttonWidth/2);
		buttonY = Screen.height * (1 - tutorialNextButton.transform.position.y - buttonHeight/2);
		buttonW = Screen.width * buttonWidth;
		buttonH = Screen.height * buttonHeight;
		buttonRect = new Rect(buttonX, buttonY, buttonW, buttonH);
		if (GUI.Button(buttonRect, "Next", buttonStyle)) {
			time = 0;
			uiState = UIState.FadeOut;
		}
	}
}
