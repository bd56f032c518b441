/*
 * Decides from the local clock, and for one case the chosen language, whether a holiday is on. It
 * then picks the matching share greeting or shows that holiday's banner textures.
 * congratulationString and ShowBandages test the holidays in the same order, Christmas first.
 */
using System;
using UnityEngine;

public class Festival : MonoBehaviour {
	public static bool isXmas {
		get { return DateTime.Now.Month == 12 &&
							(DateTime.Now.Day >= 21 && DateTime.Now.Day <= 26); }
	}

	public static bool isNewYear {
		get {
			if (DateTime.Now.Month == 1) {
				if (DateTime.Now.Day <= 3) {return true;}
			}
			return false;
		}
	}
	
	public static bool isChineseNewYear {
		get {
			// Only the two Chinese language codes qualify, and only inside one fixed window of one
			// year.
			if (LanguageController.language=="zh-Hant" || LanguageController.language=="zh-Hans") {
				if (DateTime.Now.Year == 2015) {
					if (DateTime.Now.Month == 2 && DateTime.Now.Day >= 19 && DateTime.Now.Day <= 23) {
						return true;
					}
				}
			}
			return false;
		}
	}

	public static string congratulationString {
		get {
			if (isXmas) {
				return LanguageController.shareChristmasString;
			}
			if (isNewYear) {
				return LanguageController.shareNewYearString;
			}
			if (isChineseNewYear) {
				return LanguageController.shareChineseNewYearString;
			}
			// An empty string means no holiday is active.
			return string.Empty;
		}
	}

	public static GameObject ShowBandages() {
		GameObject bandages = null;
		
		if (isXmas) {
			bandages = GameObject.Find("Merry Xmas");
			// Each GUITexture child needs a TextureController, whose Show holds the texture at
			// full colour and then fades it out.
			foreach (GUITexture texture in bandages.GetComponentsInChildren<GUITexture>()) {
				texture.gameObject.GetComponent<TextureController>().Show();
			}
		}
		
		if (isNewYear) {
			bandages = GameObject.Find("Happy New Year");
			foreach (GUITexture texture in bandages.GetComponentsInChildren<GUITexture>()) {
				texture.gameObject.GetComponent<TextureController>().Show();
			}
		}
		
		if (isChineseNewYear) {
			bandages = GameObject.Find("Chinese New Year");
			foreach (GUITexture texture in bandages.GetComponentsInChildren<GUITexture>()) {
				texture.gameObject.GetComponent<TextureController>().Show();
			}
			// This branch still shows its textures but returns null, so the caller gets no object
			// for this holiday.
			bandages = null;
		}

		return bandages;
	}
	
	public static void HideBandages() {
		GameObject bandages = GameObject.Find("Bandages");
		// Hides by disabling every GUITexture under the shared Bandages root, without going
		// through TextureController.
		foreach (GUITexture texture in bandages.GetComponentsInChildren<GUITexture>()) {
			texture.enabled = false;
		}
	}
}
