/*
 * Shows a status window with the player's high scores and episode level counts, a button that
 * cycles the game platform, a Google Play on/off switch, leaderboard and achievement buttons when
 * logged in, and an OK button that closes it. Start computes every rectangle from screen fractions
 * and disables the component, so nothing is drawn until Show copies a caller's style into the skin
 * and enables it. While enabled, OnGUI draws the window on each GUI pass through DoWindow. isDone
 * reports the window as closed whenever the component is disabled.
 */
using UnityEngine;

public class StatusWindow : MonoBehaviour {
	public GUISkin guiSkin;
	public Texture2D gameCenterTexture;
	public Texture2D googlePlayTexture;

	private const float windowWidth = 0.8f;
	private const float windowHeight = 0.6f;
	private const float buttonWidth = 0.2f;
	private const float buttonHeight = 0.1f;

	private const float platformButtonWidth = 0.12f;
	private const float platformButtonHeight = 0.16f;

    private const float labelWidth = 0.4f;
	private const float labelHeight = 0.12f;
	private const float valueWidth = 0.2f;
	private const float topLineY = 0.8f;
	private const int lableLineCount = 5;
	
	private ScoreController scoreController;

	private Rect windowPos;
	private Rect[] labelPos = new Rect[lableLineCount];
	private Rect[] valuePos = new Rect[lableLineCount];
	private Rect platformButtonPos;
	private Rect platformOnOffButtonPos;
	private Rect leaderBoardButtonPos;
	private Rect achievementButtonPos;
	private Rect okButtonPos;

	private GamePlatform gamePlatform;
	private GUIStyle platformButtonStyle = new GUIStyle();
	private GUIStyle platformOnOffButtonStyle = new GUIStyle();

	private void Start() {
		// The score board instance must already exist when Start runs.
		scoreController = GameObject.Find("Score Board(Clone)").GetComponent<ScoreController>();
		// Centred: on 1024x768 the window is 819.2 by 460.8 at (102.4, 153.6).
		windowPos = new Rect((1 - windowWidth) / 2 * Screen.width, (1 - windowHeight) / 2 * Screen.height, windowWidth * Screen.width, windowHeight * Screen.height);
		// Dividing by Device.screenFactor keeps the icon square: its width 0.12·W·(3H/4W) equals
		// 0.16·H, its height.
		platformButtonPos = new Rect(0f * Screen.width, 0f * Screen.height, platformButtonWidth * Screen.width / Device.screenFactor, platformButtonHeight * Screen.height);
		platformOnOffButtonPos = new Rect(0f * Screen.width, 0.22000001f * Screen.height, platformButtonWidth * Screen.width, 0.1f * Screen.height);
		// Rects drawn inside the window are relative to its top-left; x = 0.3·W centres this
		// button at half the window's 0.8·W width, while the other two sit at 20% and 80%.
		leaderBoardButtonPos = new Rect((windowWidth * 0.5f - buttonWidth / 2) * Screen.width, 0.49f * Screen.height, buttonWidth * Screen.width, buttonHeight * Screen.height);
		achievementButtonPos = new Rect((windowWidth * 0.2f - buttonWidth / 2) * Screen.width, 0.49f * Screen.height, buttonWidth * Screen.width, buttonHeight * Screen.height);
		okButtonPos = new Rect((windowWidth * 0.8f - buttonWidth / 2) * Screen.width, 0.49f * Screen.height, buttonWidth * Screen.width, buttonHeight * Screen.height);
		for (int i=0; i<lableLineCount; i++) {
			// Row i starts at (0.14 + 0.12·i) of the window height, e.g. 64.5 px for row 0 on a
			// 768-high screen, and each row is about 55.3 px lower.
			labelPos[i] = new Rect(0.08f * Screen.width, windowHeight * Screen.height * (1.0f - topLineY + labelHeight * i - 0.5f * labelHeight), labelWidth * Screen.width, labelHeight * Screen.height);
			valuePos[i] = new Rect(0.5f * Screen.width, windowHeight * Screen.height * (1.0f - topLineY + labelHeight * i - 0.5f * labelHeight), valueWidth * Screen.width, labelHeight * Screen.height);
		}
		// Kept disabled so OnGUI draws nothing until Show.
		enabled = false;
	}
	
	private void OnGUI() {
		// Window id 0; DoWindow draws the contents with rectangles relative to the window.
		GUI.Window(0, windowPos, DoWindow, LanguageController.statusString, guiSkin.window);
	}

	private void DoWindow(int id) {
		GUI.Label(labelPos[0], LanguageController.totalHighScoreString, guiSkin.label);
		GUI.Label(valuePos[0], scoreController.totalHighScore.ToString("N0"), guiSkin.label);
		
		GUI.Label(labelPos[1], LanguageController.episodeHighScoreString, guiSkin.label);
		GUI.Label(valuePos[1], scoreController.episodeHighScore.ToString("N0"), guiSkin.label);
		
		GUI.Label(labelPos[2], LanguageController.levelHighScoreString, guiSkin.label);
		GUI.Label(valuePos[2], scoreController.levelHighScore.ToString("N0"), guiSkin.label);
		
		GUI.Label(labelPos[3], LanguageController.episodePassedRatioString, guiSkin.label);
		// Shown as passed / total levels of the current episode.
		GUI.Label(valuePos[3], scoreController.episodePassedCount + " / " + LevelController.episodeTotalLevelCount, guiSkin.label);
		
		GUI.Label(labelPos[4], LanguageController.episodeMasterRatioString, guiSkin.label);
		GUI.Label(valuePos[4], scoreController.episodeMasterCount + " / " + LevelController.episodeTotalLevelCount, guiSkin.label);

		if (GUI.Button(platformButtonPos, string.Empty, platformButtonStyle)) {
			// togglePlatform returns the new platform, and the icon background follows it; None
			// leaves the button with no background.
			gamePlatform = RecordController.togglePlatform();
			switch (gamePlatform) {
			case GamePlatform.None:
				platformButtonStyle.normal.background = null;
				break;
			case GamePlatform.GameCenter:
				platformButtonStyle.normal.background = gameCenterTexture;
				break;
			case GamePlatform.GooglePlay:
				platformButtonStyle.normal.background = googlePlayTexture;
				break;
			}
		}

		// The switch appears only while Google Play is the chosen platform; its caption and colour
		// read the live setting on each pass.
		if (gamePlatform == GamePlatform.GooglePlay) {
			platformOnOffButtonStyle.normal.textColor = RecordController.googlePlayEnabled ? Color.white : Color.black;
			if (GUI.Button(platformOnOffButtonPos, RecordController.googlePlayEnabled ? "ON" : "OFF", platformOnOffButtonStyle)) {
				RecordController.toggleGooglePlay();
			}
		}

		// Leaderboard and achievement buttons are drawn only while the platform reports a login.
		if (RecordController.platformIsLoggedIn) {
			if (GUI.Button (leaderBoardButtonPos, LanguageController.leaderBoardString, guiSkin.button)) {
				RecordController.ShowLeaderBoard();
			}
			if (GUI.Button (achievementButtonPos, LanguageController.achievementString, guiSkin.button)) {
				RecordController.ShowAchievements();
			}
		}
		if (GUI.Button (okButtonPos, LanguageController.okString, guiSkin.button)) {
			// Closing only disables the component, which also makes isDone true.
			enabled = false;
		}
	}

    public void Show(GUIStyle style)
	{
		guiSkin.window.font = style.font;
		guiSkin.window.fontSize = style.fontSize;
		guiSkin.window.normal.textColor = style.normal.textColor;
		guiSkin.label.font = style.font;
		// Labels use 80% of the given size, truncated: 30 becomes 24.
		guiSkin.label.fontSize = (int)(style.fontSize * 0.8f);
		guiSkin.label.normal.textColor = style.normal.textColor;
		// GUIStyle is a reference type, so the skin shares the caller's style object rather than a
		// copy.
		guiSkin.button = style;

		platformOnOffButtonStyle.font = style.font;
		platformOnOffButtonStyle.fontSize = style.fontSize;
		platformOnOffButtonStyle.alignment = style.alignment;
		platformOnOffButtonStyle.normal.background = style.normal.background;

		// On iOS the Google Play state is refreshed before the platform is read.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			RecordController.UpdateGooglePlay();
		}
		// Seeds gamePlatform and the icon from the stored choice, so both match before any click.
		gamePlatform = RecordController.platform;
		Debug.Log("gamePlatform = " + gamePlatform);
		switch (gamePlatform) {
		case GamePlatform.None:
			platformButtonStyle.normal.background = null;
			break;
		case GamePlatform.GameCenter:
			platformButtonStyle.normal.background = gameCenterTexture;
			break;
		case GamePlatform.GooglePlay:
			platformButtonStyle.normal.background = googlePlayTexture;
			break;
		}

		enabled = true;
	}

	public bool isDone {
		get {
			return ! enabled;
		}
	}
}
