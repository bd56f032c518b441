/*
 * Shows a modal yes/no dialog and passes the answer to a callback. Show restyles the skin from the
 * given style, hides the status window and enables the component. OnGUI then draws the window
 * every frame until a button press calls back and disables it again.
 */
using UnityEngine;

public class ChangeUserWindow : MonoBehaviour {
	const float     windowWidth = 0.8f;
	const float     windowHeight = 0.6f;
	const float     buttonWidth = 0.2f;
	const float     buttonHeight = 0.1f;
	const float     labelWidth = 0.7f;
	const float     labelHeight = 0.4f;
	const float     topLineY = 0.5f;

	public GUISkin	guiSkin;

	private Rect  windowPos, labelPos, yesButtonPos, noButtonPos;

	public delegate void  Callback (bool changeUser);
	private Callback  ChangeUserCallBack;

	void  Start () {
		// Sizes are fractions of the screen. On a 1000×800 screen the window is 800×480 at (100,
		// 160). Inside the window, the no button sits at x 60 and the yes button at x 540, both at
		// y 392.
		windowPos = new Rect (Screen.width * (1 - windowWidth)/2, Screen.height * (1 - windowHeight) / 2, Screen.width * windowWidth, Screen.height * windowHeight);
		labelPos = new Rect (Screen.width * ((windowWidth - labelWidth) / 2), Screen.height * ((windowHeight - labelHeight) / 2), Screen.width * labelWidth, Screen.height * labelHeight);

		float width = Screen.width * buttonWidth;
		float height = Screen.height * buttonHeight;
		noButtonPos = new Rect (Screen.width * (windowWidth * 0.2f - buttonWidth / 2), Screen.height * (topLineY - 0.01f), width, height);
		yesButtonPos = new Rect (Screen.width * (windowWidth * 0.8f - buttonWidth / 2), Screen.height * (topLineY - 0.01f), width, height);
		// Stays disabled until Show, so no window is drawn before then.
		enabled = false;
	}

	void  OnGUI () {
		GUI.ModalWindow (0, windowPos, new GUI.WindowFunction (DoWindow), LanguageController.changeUserString, guiSkin.window);
	}

	void  DoWindow (int id) {
		GUI.Label (labelPos, LanguageController.changeUserLabelString, guiSkin.label);
		if (GUI.Button (yesButtonPos, LanguageController.yesString, guiSkin.button)) {
			ChangeUserCallBack (true);
			enabled = false;
		}
		if (GUI.Button (noButtonPos, LanguageController.noString, guiSkin.button)) {
			ChangeUserCallBack (false);
			enabled = false;
		}
	}

	public  void  Show (GUIStyle style, Callback callback) {
		Debug.Log ("<ChangeUserWindow.Show>");
		guiSkin.window.font = style.font;
		guiSkin.window.fontSize = style.fontSize;
		guiSkin.window.normal.textColor = style.normal.textColor;
		guiSkin.label.font = style.font;
		guiSkin.label.fontSize = style.fontSize;
		guiSkin.label.normal.textColor = style.normal.textColor;
		guiSkin.button = style;
		ChangeUserCallBack = callback;

		StatusWindow statusWindow = GameObject.Find ("Status Window").GetComponent <StatusWindow> ();
		if (statusWindow.enabled) {
			statusWindow.enabled = false;
		}

		enabled = true;
	}
}
