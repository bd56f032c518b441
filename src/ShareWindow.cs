using UnityEngine;

/// <summary>
/// Modal share dialog that shows a wait message during Share, then the result and an OK button
/// during Confirm.
/// </summary>
public class ShareWindow : MonoBehaviour {
	public	delegate void	Callback();
	
	// Window size
	const float windowWidth = 0.7f;
	const float windowHeight = 0.6f;
	const float labelWidth = 0.6f;
	const float labelHeight = 0.3f;
	const float topLineY = 0.5f;
	
	// Buttons
	private		float		buttonWidth = 0.2f;
	private		float		buttonHeight = 0.1f;
	
	// Calback function
	private		Callback	ShareWindowCallBack;
	
	// GUI skin
	public	GUISkin		guiSkin;
	
	private	Rect		windowPos;
	private Rect		labelPos;
	private Rect		okButtonPos;
	
	// Current state
	private		UIState		state;
	
	// Flag of share result
	private		bool		shareResult;

	// Use this for initialization
	void Start () {
		// Adjust button width based on screen DPI
		buttonWidth /= Device.screenFactor;

		// Create window pos based on screen size
		windowPos = new Rect(Screen.width * 0.15f, Screen.height * ((1.0f - windowHeight) / 2),  
							Screen.width * windowWidth, Screen.height * windowHeight);

		// Create label pos based on screen size
		labelPos = new Rect(Screen.width * ((windowWidth - labelWidth) / 2), Screen.height * 0.15f,  
							Screen.width * labelWidth, Screen.height * labelHeight);

		// Create button pos based on screen size
		okButtonPos = new Rect(Screen.width * (0.35f - buttonWidth / 2), Screen.height * (0.54f - buttonHeight / 2),  
							Screen.width * buttonWidth, Screen.height * buttonHeight);
	
		// Init callback function
		ShareWindowCallBack = null;
	}

	void OnGUI ()
	{
		// Switch between Showing Window and Drawing PopUp
		switch (state) {
		case UIState.Share:
		case UIState.Confirm:
			// A modal window blocks the rest of the GUI while it is open, so the results buttons
			// cannot be pressed behind it.
			GUI.ModalWindow(0, windowPos, DoWindow, LanguageController.shareString, guiSkin.window);
			break;
		}
	}
	
	
	// Draw content in window
	void DoWindow(int id) {
		switch (state) {
		case UIState.Share:
			// Show wait message
			GUI.Label(labelPos, LanguageController.waitString, guiSkin.label);
			break;
			
		case UIState.Confirm:
			// Show share result
			if (shareResult) {
				GUI.Label(labelPos, LanguageController.shareSuccessfulString, guiSkin.label);
			} else {
				GUI.Label(labelPos, LanguageController.shareFailString, guiSkin.label);
			}
		
			// Show OK button
			if (GUI.Button(okButtonPos, LanguageController.okString, guiSkin.button)) {
				// The callback is cleared after one call, so a second OK click cannot trigger it
				// again.
				if (ShareWindowCallBack != null) {
					ShareWindowCallBack();
					ShareWindowCallBack = null;
				}
				state = UIState.Stop;
				enabled = false;
			}
			break;
		}
	}

	// Show
	public	void	Show(GUIStyle style) {
		// Copy GUIStyle from the given style
		guiSkin.window.font = style.font;
		guiSkin.window.fontSize = style.fontSize;
		guiSkin.window.normal.textColor = style.normal.textColor;
		guiSkin.label.font = style.font;
		guiSkin.label.fontSize = (int)(style.fontSize * 1.0f);
		guiSkin.label.normal.textColor = style.normal.textColor;
		
		// GUIStyle is a reference type, so the skin's button shares the caller's style object,
		// including its current text colour.
		guiSkin.button = style;
	
		// Show only opens the wait message. ShowResult later switches to Confirm, which is the
		// only state with an OK button that closes the window.
		state = UIState.Share;
		enabled = true;
	}
	
	// Show result
	public	void	ShowResult(bool result, Callback callBack) {
		shareResult = result;
		ShareWindowCallBack = callBack;
		state = UIState.Confirm;
	}
}
