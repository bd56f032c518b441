/*
 * Runs the end-of-level screen as a small state machine kept in state. Show dims the background,
 * resets the texts and buttons, and enters FadeIn. Update fades the texts in, waits in Wait for
 * the result table, then shows stamps, plays music and takes a screenshot before counting a short
 * delay in KeyIn. OnGUI draws the navigation buttons during Wait and KeyIn, and after the delay it
 * also draws two share buttons that hand off to ShareWindow and SocialController and return to
 * KeyIn through callbacks. A navigation button records action and calls PrepareToFadeOut; FadeOut
 * then runs until the background is done and the component disables itself, which makes isDone
 * true.
 */
using UnityEngine;
using System.IO;

public class ResultPage : MonoBehaviour {
	/// <summary>
	/// Fade rate per second: time grows by 5 × deltaTime, so a fade from 0 to 1 takes about 0.2 s,
	/// roughly 12 frames at 60 fps.
	/// </summary>
	private const float fadeSpeed = 5.0f;
	public		Transform		effect;
	public		Texture2D		buttonTexture;

	// Buttons
	private		float			buttonWidth = 0.2f;
	/// <summary>
	/// Button sizes are fractions of the screen; buttonWidth is also divided by Device.screenFactor
	/// in Awake before InitButtons turns both into pixels.
	/// </summary>
	private		float			buttonHeight = 0.1f;
	/// <summary>
	/// Shared style for every navigation button; FadeIn and FadeOut animate its text color, and it
	/// is passed to ShareWindow.Show when a share starts.
	/// </summary>
	private		GUIStyle		buttonStyle = new GUIStyle();
	
	// Other objects
	private		ScoreController		scoreController;
	private		SocialController	socialController;
	private		BackgroundController	backgroundController;
	private		GuageController	guageController;
	private		ShareWindow		shareWindow;
	private		EventParser		eventParser;
	private		ResultTable		resultTable;
	private		AudioController	music;
	private		AudioController	masterMusic;
	private	GameObject		passedStamp;
	private	GameObject		masterStamp;
	private	GameObject		recordStamp;
	private	GameObject		adlibFootnote;
	private	GUITexture		bgImage;
	/// <summary>
	/// Every GUIText under this object, gathered once in Awake; the fades skip some of them by
	/// name.
	/// </summary>
	private	GUIText[]		texts;
		
	// Buttons
	private		GUIText 	resumeButton;
	private 	GUIText 	againButton;
	private 	GUIText 	homeButton;
	private 	GUIText 	nextButton;
	private 	GUIText 	commentButton;
		
	// Positions and sizes of button
	private		Rect		resumeButtonPos;
	private		Rect		againButtonPos;
	private		Rect		homeButtonPos;
	private		Rect		nextButtonPos;
	private		Rect		commentButtonPos;
	
	// File path to screenshot
	private		string 		pathToImage;
	
	// Vars for drawing
	private 	Color		colorFull;
	/// <summary>
	/// Serves two roles: fade progress from 0 upward in FadeIn and FadeOut, and a countdown from
	/// 0.1 in KeyIn that gates the share buttons.
	/// </summary>
	private		float		time;
	private		UIState		state;
	/// <summary>
	/// Set only by a successful share callback; while true, that share button is not drawn, and the
	/// next Show clears it.
	/// </summary>
	private		bool		fbHasBeenShared;
	private		bool		twitterHasBeenShared;
	
	
	/// <summary>
	/// Set by whichever navigation button started the fade out; nothing in this class reads it.
	/// </summary>
	public		NextAction	action;

	// Use this for initialization
	void Awake () {
		// Grab other objects
		backgroundController = GameObject.Find("Background").GetComponent<BackgroundController>();
		guageController = GameObject.Find("GUI").GetComponent<GuageController>();
		eventParser = GameObject.Find("Game Controller").GetComponent<EventParser>();
		// Looked up only when a Level Table object exists.
		if (GameObject.Find("Level Table") != null) {
			resultTable = GameObject.Find("Level Table").GetComponent<ResultTable>();
		}
		shareWindow = GetComponent<ShareWindow>();
		music = GetComponent<AudioController>();
		adlibFootnote = GameObject.Find("Adlib Footnote");
		masterMusic = GameObject.Find("Master Music").GetComponent<AudioController>();
		passedStamp = GameObject.Find("Passed Stamp");
		masterStamp = GameObject.Find("Master Stamp");
		recordStamp = GameObject.Find("Record Stamp");
		
		texts = GetComponentsInChildren<GUIText>();
		
		// Divided once here, so InitButtons in Start already uses the scaled width; with
		// screenFactor 2, a width of 0.2 becomes 0.1 of the screen.
		buttonWidth /= Device.screenFactor;

		// Path to screenshot
		pathToImage = Application.persistentDataPath + "/" + SocialController.screenshotFilename;
		Debug.Log("pathToImage = " + pathToImage);
		
		// Stop keeps Update and OnGUI idle until Show moves to FadeIn.
		state = UIState.Stop;
	}
	
	void Start() {
		// Score Board(Clone) must already exist by Start, since both controllers come from it.
		scoreController = GameObject.Find("Score Board(Clone)").GetComponent<ScoreController>();
		socialController = GameObject.Find("Score Board(Clone)").GetComponent<SocialController>();

		// Hide all stamps
		passedStamp.SetActive(false);
		masterStamp.SetActive(false);
		recordStamp.SetActive(false);

		// Init buttons
		InitButtons();

		// Hide all texts
		foreach(GUIText t in texts) {
			// Every text except the two score factor texts and the footnote is cleared and
			// disabled; Show re-enables the same set.
			if ((t.name != "Passed Score Factor") && (t.name != "Master Score Factor") && (t.name != "Adlib Footnote")) {
				t.color = Color.clear;
				t.enabled = false;
			}
		}

		// Disable itself
		enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		switch (state) {
		case UIState.FadeIn:
			FadeIn();
			break;
			
		case UIState.FadeOut:
			FadeOut();
			break;
			
		case UIState.Wait:
			// Waits for the result table to finish; this state only runs with the table active,
			// because FadeIn goes straight on to KeyIn when the table is hidden.
			if (resultTable.isDone) {
				// Master takes precedence: a master result shows only the master stamp and master
				// music, otherwise the passed stamp (if passed) and the regular music.
				if (scoreController.table.master) {
					masterStamp.SetActive(true);
					masterStamp.guiTexture.enabled = true;
					masterStamp.audio.Play();
					masterMusic.FadeIn(true);
				}
				else {
					if (scoreController.table.passed) {
						passedStamp.SetActive(true);
						passedStamp.guiTexture.enabled = true;
						passedStamp.audio.Play();
					}
					music.FadeIn(true);
				}
				
				if (scoreController.table.record) {
					recordStamp.SetActive(true);
					recordStamp.guiTexture.enabled = true;
					// The record stamp plays its sound only when no master or passed stamp does,
					// so at most one stamp sound starts.
					if (!(scoreController.table.master || scoreController.table.passed)) {
						recordStamp.audio.Play();
					}
				}
			
				if ((scoreController.table.master) || (scoreController.table.passed)) {
					Festival.ShowBandages();
					adlibFootnote.GetComponent<TextController>().Show();
					adlibFootnote.GetComponent<TextureController>().Show();
			
					// Taken only for master or passed results, after the stamps and footnote are
					// shown, so they are in the image; in demo mode Show takes it instead.
					Application.CaptureScreenshot(SocialController.screenshotFilename, 0);
					Debug.Log("Screenshot2 has been taken");
				}
				
				// A 0.1 s delay before the share buttons appear, counted down in KeyIn; at 60 fps
				// that is about six frames.
				time = 0.1f;
				state = UIState.KeyIn;
			}
			break;
		
		case UIState.KeyIn:
			if (time > 0) {
				time -= Time.deltaTime;
			}
			break;
		}
	}
	
	void OnGUI() {
		// Buttons are drawn only in Wait and KeyIn, so FadeIn, FadeOut, Share and Stop draw none.
		switch (state) {
		// Check button
		case UIState.Wait:
			CheckButtons();
			break;
			
		case UIState.KeyIn:
			CheckButtons();
			break;
		}
	}
	
	void OnDestroy() {
		DeleteImageFile();
	}
	
	void DeleteImageFile() {
		// Checks existence first, so calling it when no file is present does nothing.
		if (File.Exists(pathToImage)) {
			Debug.Log("Delete image file");
			File.Delete(pathToImage);
		}
	}
		
	// Show result page
	public void Show() {
		// Delete the image file from the previous game
		DeleteImageFile();
		
		// Fade out guage if not playing demo
		if (!LevelController.demo) {
			guageController.FadeOut();
		}
		else {
			// In demo mode the result table is hidden, so the screenshot is taken right away with
			// the bandages and footnote shown.
			GUIText demoText = GameObject.Find("Demo Text").guiText;
			demoText.enabled = false;
			
			Festival.ShowBandages();
			adlibFootnote.GetComponent<TextController>().Show();
			adlibFootnote.GetComponent<TextureController>().Show();

			Application.CaptureScreenshot(SocialController.screenshotFilename, 0);
			Debug.Log("Screenshot1 has been taken");
		}
		
		// Dim background
		backgroundController.Dim();
		
		// Alpha all GUItexts to 0
		foreach(GUIText t in texts) {
			// Same name filter as Start, but the texts are enabled with a clear color so FadeIn
			// can raise them from transparent.
			if ((t.name != "Passed Score Factor") && (t.name != "Master Score Factor") && (t.name != "Adlib Footnote")) {
				t.color = Color.clear;
				t.enabled = true;
			}
		}
		
		// Alpha font color to 0
		buttonStyle.normal.textColor = Color.clear;

		// Disable all buttons
		resumeButton.enabled = false;
		againButton.enabled = false;
		homeButton.enabled = false;
		nextButton.enabled = false;
		commentButton.enabled = false;
		
		// Check record
		if (!LevelController.demo && eventParser.isEnded) {
			scoreController.CheckRecord();
		}

		// If passed, display effect
		if ((!LevelController.demo) && eventParser.isEnded && (scoreController.table.passed)) {
			// Spawns a copy of the effect prefab at the prefab's own position.
			Instantiate(effect, effect.position, Quaternion.identity);
		}
		
		// Show / hide level result table
		if (LevelController.demo) {
			resultTable.gameObject.SetActive(false);
		} else {
			resultTable.gameObject.SetActive(true);
		}
		
		// Init local vars
		time = 0.0f;
		fbHasBeenShared = false;
		twitterHasBeenShared = false;
		// Clearing the share flags makes both share buttons available again for this showing.
		state = UIState.FadeIn;
		
		enabled = true;
	}

	void FadeIn() {
		// Color.Lerp clamps its factor, so the text stays at colorFull once time passes 1; at time
		// 0.5 it is halfway between clear and colorFull.
		time += fadeSpeed * Time.deltaTime;
				
		// Fade in screen
		buttonStyle.normal.textColor = Color.Lerp(Color.clear, colorFull, time);
		foreach(GUIText t in texts) {
			if ((t.name != "Passed Score Factor") && (t.name != "Master Score Factor") && (t.name != "Adlib Footnote")) {
				t.color = buttonStyle.normal.textColor;
				// Wait is set inside the loop, so the switch relies on at least one text passing
				// the name filter.
				if (time >= 1.0f) {
					t.color = colorFull;
					state = UIState.Wait;
				}
			}
		}
		// After all texts are showed, show result table
		if (state == UIState.Wait) {
			// With an active table, Update waits in Wait for it to finish; with a hidden table the
			// page goes straight to KeyIn with the 0.1 s share delay.
			if (resultTable.gameObject.activeSelf) {
				resultTable.Show(scoreController.table);
			} else {
				time = 0.1f;
				state = UIState.KeyIn;
			}
		}
	}
	
	void FadeOut() {
		time += fadeSpeed * Time.deltaTime;
		
		// Fade out screen
		buttonStyle.normal.textColor = Color.Lerp(colorFull, Color.clear, time);
		foreach(GUIText t in texts) {
			// Unlike the fade in, the footnote text is included here and faded to clear.
			if ((t.name != "Passed Score Factor") && (t.name != "Master Score Factor")) {
				t.color = buttonStyle.normal.textColor;
				if (time >= 1.0f) {
					t.color = Color.clear;
				}
			}
		}

		// After background is off, reset all
		if ((time >= 1.0f) && backgroundController.isDone) {
			// Reset results table
			if (resultTable != null) {
				// Cleanup waits for both the text fade and the background fade, so the page can
				// stay in FadeOut after time passes 1.
				resultTable.Reset();
			}
				
			// Return background to normal color
			backgroundController.ResetColor();
		
			state = UIState.Stop;
			// Disabling makes isDone true and stops Update until the next Show.
			enabled = false;
		}
	}

	/// <summary>
	/// True whenever the component is disabled: before the first Show and after each completed
	/// FadeOut.
	/// </summary>
	public	bool	isDone {
		get { return !enabled; }
	}
	
	// Init button pos
	void InitButtons() {
		// Get buttons
		resumeButton = GameObject.Find("Resume Button").guiText;
		againButton = GameObject.Find("Again Button").guiText;
		homeButton = GameObject.Find("Home Button").guiText;
		nextButton = GameObject.Find("Next Button").guiText;
		commentButton = GameObject.Find("Comment Button").guiText;

		// GUI style for button
		buttonStyle.font = LanguageController.font;
		// Font size, style and anchor come from the Home button's GUIText, and colorFull from its
		// color, so the fades end at that color.
		buttonStyle.fontSize = homeButton.fontSize;
		buttonStyle.fontStyle = homeButton.fontStyle;
		buttonStyle.alignment = homeButton.anchor;
		buttonStyle.normal.background = buttonTexture;
		
		colorFull = homeButton.color;
		buttonStyle.normal.textColor = Color.clear;
		
		// Calculate button position and size
		float w = Screen.width * buttonWidth;
		float h = Screen.height * buttonHeight;
		// Button transforms hold viewport positions from 0 to 1 with y pointing up, while GUI
		// rects use pixels with y pointing down, hence 1 − y and the half-size offset that centers
		// the rect. On 1280×720 with width 0.2 and height 0.1, a button at (0.5, 0.3) gives x =
		// 512, y = 468 and a size of 256 × 72.
		float x = Screen.width * (resumeButton.transform.position.x - buttonWidth / 2);
		float y = Screen.height * (1.0f - resumeButton.transform.position.y - buttonHeight / 2);
		resumeButtonPos = new Rect(x, y, w, h);

		x = Screen.width * (againButton.transform.position.x - buttonWidth / 2);
		y = Screen.height * (1.0f - againButton.transform.position.y - buttonHeight / 2);
		againButtonPos = new Rect(x, y, w, h);

		// Home and Next reuse y from the Again button, so all three sit on one row.
		x = Screen.width * (homeButton.transform.position.x - buttonWidth / 2);
		homeButtonPos = new Rect(x, y, w, h);

		x = Screen.width * (nextButton.transform.position.x - buttonWidth / 2);
		nextButtonPos = new Rect(x, y, w, h);

		x = Screen.width * (commentButton.transform.position.x - buttonWidth / 2);
		y = Screen.height * (1.0f - commentButton.transform.position.y - buttonHeight / 2);
		commentButtonPos = new Rect(x, y, w, h);
	}

	// Check button input
	void CheckButtons() {
		// Resume appears only while the events have not ended, and Again only when
		// LevelController.isPaid is false.
		if (!eventParser.isEnded) {
			if (GUI.Button(resumeButtonPos, LanguageController.resumeString, buttonStyle)) {
				// Disable all button
				PrepareToFadeOut();
				action = NextAction.Resume;
			}
		}
		if (!LevelController.isPaid) {
			if (GUI.Button(againButtonPos, LanguageController.againString, buttonStyle)) {
				// Disable all button
				PrepareToFadeOut();
				action = NextAction.Again;
			}
		}
		// Each navigation button starts the fade out and then records its action; Home is always
		// drawn.
		if (GUI.Button(homeButtonPos, LanguageController.homeString, buttonStyle)) {
			// Disable all button
			PrepareToFadeOut();
			action = NextAction.Home;
		}
		// Display Next button only if this is not the last level
		if (LevelController.level != LevelController.maxLevel) {
			// Next is hidden when level equals maxLevel.
			if (GUI.Button(nextButtonPos, LanguageController.nextString, buttonStyle)) {
				// Disable all button
				PrepareToFadeOut();
				action = NextAction.Next;
			}
		}
		
		// Display comment button only if it is not locked
		if (!LevelController.isLocked) {
			// Shows the comment label for a finished demo or a passed result, and the support
			// label otherwise; both only open an external page and leave the state unchanged.
			if ( ((LevelController.demo) && eventParser.isEnded) ||
				scoreController.table.passed ) {
				if (GUI.Button(commentButtonPos, LanguageController.commentString, buttonStyle)) {
		        	Application.OpenURL("https://play.google.com/store/apps/details?id=com.welratro.adlib");
				}
			} else {
				if (GUI.Button(commentButtonPos, LanguageController.supportString, buttonStyle)) {
		        	Application.OpenURL("https://www.facebook.com/adlibmusicalgame");
				}			
			}
		}
		
		// Share buttons appear only in KeyIn, once the countdown from Update has reached 0.
		if (state == UIState.KeyIn) {
			if (time <= 0) {
				if (!fbHasBeenShared) {
					if (GUI.Button(socialController.fbPos, string.Empty, socialController.fbStyle)) {
						// On platforms other than iPhone and Android, a click returns from
						// CheckButtons without opening the window, which also skips drawing the
						// rest for that frame.
						if ((Application.platform != RuntimePlatform.IPhonePlayer)			// run on device
							&& (Application.platform != RuntimePlatform.Android)) {			// run on device
							return;
						}
						
						shareWindow.Show(buttonStyle);
		    	   		ShareFB();
						// Share takes the page out of Wait and KeyIn, so no buttons are drawn
						// until ShareWindowCallback restores KeyIn; time is still at or below 0,
						// so the share buttons come back at once.
						state = UIState.Share;
					}
				}
				if (!twitterHasBeenShared) {
					if (GUI.Button(socialController.twitterPos, string.Empty, socialController.twitterStyle)) {
						if ((Application.platform != RuntimePlatform.IPhonePlayer)			// run on device
							&& (Application.platform != RuntimePlatform.Android)) {			// run on device
							return;
						}
						
						shareWindow.Show(buttonStyle);
						ShareTwitter();
						state = UIState.Share;
					}
				}
			}
		}
	}
	
	// Share
	void ShareFB() {
		// The message is chosen in this order: demo, master, passed, ended, otherwise a generic
		// app message; only the demo, master and passed cases pass true as the second argument.
		string comstr = Festival.congratulationString;
		
		if (LevelController.demo) {
	       	socialController.ShareFB(comstr + LanguageController.shareAppString, 
					true, ShareFBCallback);
		}
		else {
			// score.ToString("N0") adds group separators and no decimals, so 12345 becomes
			// "12,345" in an English culture.
			if (scoreController.table.master) {
	        	socialController.ShareFB(comstr + LanguageController.sharePlayString + 
					LevelController.levelName + LanguageController.levelString + 
					scoreController.table.score.ToString("N0") + 
					LanguageController.scoreString + LanguageController.shareMasterString,
					true, ShareFBCallback);
	    	}
			else if (scoreController.table.passed) {
	        	socialController.ShareFB(comstr + LanguageController.sharePlayString + 
					LevelController.levelName + LanguageController.levelString + 
					scoreController.table.score.ToString("N0") + 
					LanguageController.scoreString + LanguageController.sharePassedString,
					true, ShareFBCallback);
	    	}
			else if (eventParser.isEnded) {
	        	socialController.ShareFB(comstr + LanguageController.sharePlayString + 
					LevelController.levelName + LanguageController.levelString + 
					scoreController.table.score.ToString("N0") + 
					LanguageController.scoreString + LanguageController.shareScoreString,
					false, ShareFBCallback);
	    	}
			else {
	        	socialController.ShareFB(comstr + LanguageController.shareAppString, 
					false, ShareFBCallback);
			}
		}
	}

	void ShareTwitter() {
		string comstr = Festival.congratulationString;
	
		// Same message choice as ShareFB, but the second argument is false in every case.
		if (LevelController.demo) {
	       	socialController.ShareTwitter(comstr + LanguageController.shareAppString, 
					false, ShareTwitterCallback);
		}
		else {
			if (scoreController.table.master) {
	        	socialController.ShareTwitter(comstr + LanguageController.sharePlayString + 
					LevelController.levelName + LanguageController.levelString + 
					scoreController.table.score.ToString("N0") + 
					LanguageController.scoreString + LanguageController.shareMasterString,
					false, ShareTwitterCallback);
	    	}
			else if (scoreController.table.passed) {
	        	socialController.ShareTwitter(comstr + LanguageController.sharePlayString + 
					LevelController.levelName + LanguageController.levelString + 
					scoreController.table.score.ToString("N0") + 
					LanguageController.scoreString + LanguageController.sharePassedString,
					false, ShareTwitterCallback);
	    	}
			else if (eventParser.isEnded) {
	        	socialController.ShareTwitter(comstr + LanguageController.sharePlayString + 
					LevelController.levelName + LanguageController.levelString + 
					scoreController.table.score.ToString("N0") + 
					LanguageController.scoreString + LanguageController.shareScoreString,
					false, ShareTwitterCallback);
	    	}
			else {
	        	socialController.ShareTwitter(comstr + LanguageController.shareAppString, 
					false, ShareTwitterCallback);
			}
		}
	}
	
	void ShareFBCallback(bool result) {
		// A failed share leaves the flag false so the button stays available for another try;
		// either way the window switches to its result view and calls ShareWindowCallback when
		// dismissed.
		if (result) {
			fbHasBeenShared = true;
		}

		shareWindow.ShowResult(result, ShareWindowCallback);
	}
	
	void ShareTwitterCallback(bool result) {
		if (result) {
			twitterHasBeenShared = true;
		}
		
		shareWindow.ShowResult(result, ShareWindowCallback);
	}
	
	/// <summary>
	/// Called from ShareWindow after OK is pressed; returning to KeyIn brings the buttons back.
	/// </summary>
	void ShareWindowCallback() {
		// Back to input state
		state = UIState.KeyIn;
	}
	
	void PrepareToFadeOut() {
		passedStamp.SetActive(false);
		masterStamp.SetActive(false);
		recordStamp.SetActive(false);

		// The footnote parts are disabled directly here, whereas they were shown through
		// TextController and TextureController.
		adlibFootnote.guiText.enabled = false;
		adlibFootnote.guiTexture.enabled = false;
		
		Festival.HideBandages();
		
		// Hide result table
		resultTable.enabled = false;

		// time restarts at 0 for FadeOut; the result table only had its component disabled, and
		// its GameObject stays active until the next Show sets it.
		time = 0.0f;
		state = UIState.FadeOut;
		
		// Start returning bg color
		backgroundController.FadeOut();
		
		// Fade out music
		music.FadeOut();
		// Both tracks are faded, since either one may be playing.
		masterMusic.FadeOut();
		
		// Delete Image file
		DeleteImageFile();
	}
}
