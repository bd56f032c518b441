// Stand-in for the game's Google Analytics helper (Analytics.gua): each event hit is appended as
// one line to analytics.txt under the device's storage (Engine.dataPath).
public class Analytics {
	static Analytics tracker = new Analytics();
	public static Analytics gua {
		get { return tracker; }
	}

	// One line: category, action, label and value, tab-separated.
	public void sendEventHit(string category, string action, string label, int value) {
		DataFile.Append("analytics.txt", category, action, label, value.ToString());
	}
}
