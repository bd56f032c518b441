/*
 * Works out screen metrics once, in the static constructor on first use, and exposes them as
 * read-only values for layout code.
 */
using UnityEngine;

public class Device {
	public static readonly bool isTablet;
	public static readonly float size;
	public static readonly float screenFactor;
	public static readonly float fontSizeRatio;
	public static readonly float referenceScreenWidth;

	static Device() {
		referenceScreenWidth = 1024;
		
		float xSize = Screen.width / Screen.dpi;
		float ySize = Screen.height / Screen.dpi;
		// Diagonal in inches: 2048x1536 at 264 dpi gives about 7.76 by 5.82, so size is 9.7 and
		// isTablet is true.
		size = Mathf.Sqrt(xSize*xSize + ySize*ySize);
		isTablet = size >= 6.0f;
		Debug.Log("dpi = " + Screen.dpi + ", xSize = " + xSize + ", ySize = " + ySize + ", size = " + size + ", isTablet = " + isTablet);

		// Equals 1.0 on a 4:3 screen and 1.333 on 16:9.
		screenFactor = (float)Screen.width / (float)Screen.height / (4.0f / 3.0f);
		fontSizeRatio = Screen.width / referenceScreenWidth;
	}
}
