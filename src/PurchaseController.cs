using UnityEngine;

/// <summary>
/// Modal purchase dialog on the Level Controller. It offers the current episode's licence, 100 points
/// while the purse can take them, and a restore of the licences bought before. A product is
/// confirmed with Yes or No, a wait message shows while billing answers, then what was paid is
/// given and the window closes, or the reason shows with an OK button.
/// </summary>
public class PurchaseController : MonoBehaviour {
	public	delegate void	Callback(bool needUpdate);

	// Window size, fractions of the screen
	const float windowWidth = 0.8f;
	const float windowHeight = 0.6f;
	const float labelWidth = 0.7f;
	const float labelHeight = 0.35f;
	const float buttonWidth = 0.18f;
	const float buttonHeight = 0.1f;
	const float buttonLineY = 0.45f;

	// Product ids, as billing knows them: "episode1".."episode3" and 100 points
	const string episodeProductPrefix = "episode";
	const string pointsProductId = "points100";
	// One unit is 100 points (PointController's charge unit)
	const int pointsUnit = 1;

	// GUI skin
	public	GUISkin		guiSkin;

	private	Rect		windowPos;
	private	Rect		labelPos;
	private	PointController	pointController;

	// Callback function, cleared once called; the current state (Show lists the products, or the
	// failure message when there is one), episode, product and failure message
	private	Callback	PurchaseCallBack;
	private	UIState		state;
	private	int			episode;
	private	string		productId;
	private	string		message;

	// Called by HomeController.Start each time Home loads
	public	void	Init() {
		pointController = GameObject.Find("Point System").GetComponent<PointController>();

		// Label and button rects are relative to the window, as GUI.ModalWindow draws in window space
		windowPos = new Rect(Screen.width * (1 - windowWidth) / 2, Screen.height * (1 - windowHeight) / 2, Screen.width * windowWidth, Screen.height * windowHeight);
		labelPos = new Rect(Screen.width * (windowWidth - labelWidth) / 2, Screen.height * 0.08f, Screen.width * labelWidth, Screen.height * labelHeight);
		state = UIState.Stop;
		enabled = false;
	}

	void OnGUI () {
		if (state != UIState.Stop) {
			GUI.ModalWindow(0, windowPos, DoWindow, LanguageController.purchaseString, guiSkin.window);
		}
	}

	// Draw content in window
	void DoWindow(int id) {
		switch (state) {
		case UIState.Show:
			if (message != null) {
				GUI.Label(labelPos, message, guiSkin.label);
				if (GUI.Button(ButtonPos(0.5f), LanguageController.okString, guiSkin.button)) {
					Close(false);
				}
				break;
			}
			if (GUI.Button(ButtonPos(0.14f), ProductName(episodeProductPrefix + episode), guiSkin.button)) {
				productId = episodeProductPrefix + episode;
				state = UIState.Confirm;
			}
			if (pointController.IsRechargeable(pointsUnit) && GUI.Button(ButtonPos(0.38f), ProductName(pointsProductId), guiSkin.button)) {
				productId = pointsProductId;
				state = UIState.Confirm;
			}
			if (GUI.Button(ButtonPos(0.62f), LanguageController.restoreString, guiSkin.button)) {
				state = UIState.Wait;
				Billing.restore(RestoreDone);
			}
			if (GUI.Button(ButtonPos(0.86f), LanguageController.noString, guiSkin.button)) {
				Close(false);
			}
			break;

		case UIState.Confirm:
			GUI.Label(labelPos, LanguageController.purchaseConfirmationString + "\n\n" + ProductName(productId), guiSkin.label);
			if (GUI.Button(ButtonPos(0.2f), LanguageController.noString, guiSkin.button)) {
				Close(false);
			}
			if (GUI.Button(ButtonPos(0.8f), LanguageController.yesString, guiSkin.button)) {
				state = UIState.Wait;
				Billing.purchase(productId, PurchaseDone);
			}
			break;

		case UIState.Wait:
			GUI.Label(labelPos, LanguageController.waitString, guiSkin.label);
			break;
		}
	}

	// Button rect centred at the given fraction of the window width, on the button line
	Rect ButtonPos(float x) {
		return new Rect(Screen.width * (windowWidth * x - buttonWidth / 2), Screen.height * buttonLineY, Screen.width * buttonWidth, Screen.height * buttonHeight);
	}

	string ProductName(string id) {
		if (id == pointsProductId) {
			return "100 " + LanguageController.pointsString;
		}
		return LanguageController.episodeString + " " + episode;
	}

	// Show
	public	void	Purchase(GUIStyle style, Callback callback) {
		Debug.Log("<PurchaseController.Purchase> episode " + LevelController.episode);

		// Copy GUIStyle from the given style; the buttons share the caller's style object
		guiSkin.window.font = style.font;
		guiSkin.window.fontSize = style.fontSize;
		guiSkin.window.normal.textColor = style.normal.textColor;
		guiSkin.label.font = style.font;
		guiSkin.label.fontSize = style.fontSize;
		guiSkin.label.normal.textColor = style.normal.textColor;
		guiSkin.button = style;

		PurchaseCallBack = callback;
		episode = LevelController.episode;
		message = null;
		state = UIState.Show;
		// The store is only on the devices, as the share buttons are
		if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
			Fail(LanguageController.purchaseProhibitedString);
		}
		enabled = true;
	}

	// Billing's answer to a purchase: nothing is given unless it was paid
	void PurchaseDone(string id, bool paid) {
		Debug.Log("<PurchaseController.PurchaseDone> " + productId + " paid = " + paid);
		if (!paid) {
			Fail(LanguageController.productFailString);
			return;
		}
		if (productId == pointsProductId) {
			pointController.RechargePoint(pointsUnit);
		} else {
			License(episode);
		}
		Close(true);
	}

	// Billing's answer to a restore: the episode licences bought before (points are used up)
	void RestoreDone(string[] ids) {
		bool restored = false;
		foreach (string id in ids) {
			for (int i = 1; i <= LevelController.maxEpisode; ++i) {
				if (id == episodeProductPrefix + i) {
					License(i);
					restored = true;
				}
			}
		}
		Debug.Log("<PurchaseController.RestoreDone> restored = " + restored);
		if (restored) {
			Close(true);
		} else {
			Fail(LanguageController.productFailString);
		}
	}

	// The licence LevelController.Awake reads back
	void License(int i) {
		PlayerPrefs.SetString(LevelController.episodeKeyPrefix + i, Crypto.Hash(LevelController.episodeKeyPrefix + i));
		PlayerPrefs.Save();
		LevelController.LicenseEpisode(i);
	}

	void Fail(string text) {
		message = text;
		state = UIState.Show;
	}

	// Close the window and call back once
	void Close(bool needUpdate) {
		state = UIState.Stop;
		enabled = false;
		if (PurchaseCallBack != null) {
			Callback callback = PurchaseCallBack;
			PurchaseCallBack = null;
			callback(needUpdate);
		}
	}
}
