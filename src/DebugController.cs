/*
 * Draws a small Reset button placed from this object's transform as screen fractions; pressing it
 * deletes all PlayerPrefs and asks Game Center to reset achievements. Start copies the attached
 * GUIText's font, size, style, anchor and colour into the button style, so that component must
 * exist.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
	
public class DebugController : MonoBehaviour {
	private float buttonWidth = 0.05f;
	private float buttonHeight = 0.05f;
	private GUIStyle buttonStyle = new GUIStyle();

	private void Start () {
		buttonStyle.font = guiText.font;
		buttonStyle.fontSize = guiText.fontSize;
		buttonStyle.fontStyle = guiText.fontStyle;
		buttonStyle.alignment = guiText.anchor;
		buttonStyle.normal.textColor = guiText.color;
	}

	private void OnGUI () {
		float width = Screen.width * buttonWidth;
		float height = Screen.height * buttonHeight;
		Rect rect;
		float x, y;
		
		// transform.position is read as viewport fractions centred on the button, and y is flipped
		// because GUI coordinates grow downward.
		x = Screen.width * (transform.position.x - buttonWidth / 2);
		y = Screen.height * (1.0f - (transform.position.y - 0.05f) - buttonHeight / 2);
		rect = new Rect(x, y, width, height);
		if (GUI.Button(rect, "Reset", buttonStyle)) {
			Debug.Log("Delete PlayerPerf settings");
			PlayerPrefs.DeleteAll();
			GameCenterPlatform.ResetAllAchievements(HandleAchievementsReset);
		}
	}
	
	private void HandleAchievementsReset (bool result) {}
}
