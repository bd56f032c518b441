// The player: the host's part of the device. It builds the scenes (Scenes.cs), loads "Home", runs frames in
// simulated time, takes typed commands from standard input and prints what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string news = "http://127.0.0.1:8080/apps/Adlib/Android/";
		// Options are read as name and value pairs. A last option with no value is ignored. An
		// unknown name prints an error and ends Main before any scene is built.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			string value = args[i + 1];
			switch (args[i])
			{
			case "--data": Engine.dataPath = value; break;
			// Any value other than IPhonePlayer selects Android.
			case "--platform": Application.platform = value == "IPhonePlayer" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android; break;
			case "--screen":
				// Takes WIDTHxHEIGHT: "1024x768" sets width 1024 and height 768.
				string[] size = value.Split('x');
				Screen.width = int.Parse(size[0]);
				Screen.height = int.Parse(size[1]);
				break;
			// Parsed with the invariant culture, so "1.5" reads the same whatever the host's
			// locale.
			case "--dpi": Screen.dpi = float.Parse(value, CultureInfo.InvariantCulture); break;
			case "--news": news = value; break;
			case "--google-user": PlayGameServices.localPlayerName = value; break;
			default: Console.Error.WriteLine("unknown option " + args[i]); return;
			}
		}
		Directory.CreateDirectory(Engine.dataPath);
		Scenes.Register(news);
		// Home exists only once Register has added it, so Register must run first.
		Engine.LoadScene("Home");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			int hash = line.IndexOf('#');
			// Text after '#' is dropped, and a null separator list splits on any whitespace
			// without empty entries. "tap 0.5  0.5 # x" becomes tap, 0.5, 0.5.
			string[] w = (hash >= 0 ? line.Substring(0, hash) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				continue;
			if (w[0] == "quit")
				break;
			if (!Run(w))
				Console.WriteLine("unknown command: " + line);
		}
		// Saved once, after quit or the end of input.
		PlayerPrefs.Save();
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Wait(float seconds)
	{
		// Rounds seconds to whole frames: with a frame time of 0.02, "wait 0.5" runs 25 frames.
		// Less than half a frame runs none.
		for (int n = (int)Math.Round(seconds / Engine.frameTime); n > 0; n--)
			Engine.Frame();
	}

	static void Touch(float x1, float y1, float x2, float y2, float seconds)
	{
		// At least one touching frame, so a zero-length tap still presses once.
		int frames = Math.Max(1, (int)Math.Round(seconds / Engine.frameTime));
		for (int i = 0; i < frames; i++)
		{
			// t goes from 0 to 1 across the frames, so the first frame is at the start and the
			// last at the end. Three frames give t 0, 0.5 and 1.
			float t = frames == 1 ? 1f : i / (float)(frames - 1);
			Input.SetTouch(true, x1 + (x2 - x1) * t, y1 + (y2 - y1) * t);
			Engine.Frame();
		}
		// The release gets a frame of its own so scripts see the touch end.
		Input.SetTouch(false, 0f, 0f);
		Engine.Frame();
	}

	static bool Run(string[] w)
	{
		switch (w[0])
		{
		case "wait": Wait(F(w[1])); return true;
		// Tap and hold are drags whose end equals their start. Coordinates are the screen
		// fractions that click also produces.
		case "tap": Touch(F(w[1]), F(w[2]), F(w[1]), F(w[2]), 0f); return true;
		case "hold": Touch(F(w[1]), F(w[2]), F(w[1]), F(w[2]), F(w[3])); return true;
		case "drag": Touch(F(w[1]), F(w[2]), F(w[3]), F(w[4]), F(w[5])); return true;
		case "pause": Engine.Pause(true); return true;
		case "resume": Engine.Pause(false); return true;
		case "screen": PrintScreen(); return true;
		case "click":
			string text = string.Join(" ", w.Skip(1));
			// Words are rejoined with single spaces and must match a button's text exactly. If
			// several match, the last drawn wins.
			GUI.Record button = Engine.gui.LastOrDefault(r => r.kind == "button" && r.text == text);
			if (button == null)
				Console.WriteLine("no button \"" + text + "\" on the screen");
			else
			{
				// Converts the rect's centre to screen fractions and flips y, since the rect's y
				// grows downward. A rect at y 0 with height 100 on a 1000-pixel screen gives y = 1
				// - 50/1000 = 0.95.
				float x = (button.rect.x + button.rect.width / 2) / Screen.width, y = 1f - (button.rect.y + button.rect.height / 2) / Screen.height;
				Touch(x, y, x, y, 0f);
			}
			return true;
		}
		return false;
	}

	static void PrintScreen()
	{
		Console.WriteLine("== screen: " + Engine.sceneName + " ==");
		// Each component prints only when it is enabled, has text where it applies, and has alpha
		// above zero.
		foreach (GameObject go in Engine.objects.Where(o => o.activeInHierarchy))
		{
			GUIText text = go.GetComponent<GUIText>();
			if (text != null && text.enabled && text.text.Length > 0 && text.color.a > 0f)
				Console.WriteLine("text " + go.name + ": " + text.text.Replace("\n", "\\n"));
			GUITexture texture = go.GetComponent<GUITexture>();
			if (texture != null && texture.enabled && texture.color.a > 0f)
				Console.WriteLine("texture " + go.name);
			TextMesh mesh = go.GetComponent<TextMesh>();
			// With no Renderer, ?. yields null, and null != false holds, so the mesh prints. Only
			// a disabled renderer hides it.
			if (mesh != null && go.GetComponent<Renderer>()?.enabled != false && mesh.text.Length > 0 && mesh.color.a > 0f)
				Console.WriteLine("mesh " + go.name + ": " + mesh.text);
			if (go.tag == "NoteClone")
				Console.WriteLine("note at " + go.transform.position);
		}
		// Note clones are left out. Names are grouped with counts: two "Hit Effect" and one "Start
		// Effect" print "Hit Effect x2, Start Effect x1".
		string[] effects = Engine.objects.Where(o => o.activeInHierarchy && o.tag != "NoteClone" && o.GetComponent<ParticleSystem>()?.isPlaying == true).Select(o => o.name).ToArray();
		if (effects.Length > 0)
			Console.WriteLine("effects: " + string.Join(", ", effects.Distinct().Select(n => n + " x" + effects.Count(e => e == n))));
		foreach (GUI.Record r in Engine.gui)
			Console.WriteLine(r);
	}
}
