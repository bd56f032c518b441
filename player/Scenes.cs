// The player's scenes: builds in code, with the engine stand-in, the objects that the game's Unity scenes and prefabs hold.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Each registered builder calls Core first, which makes the shared assets and prefabs on the first
/// build. The builder then adds its scene's controllers. The static fields gc and gui hold the
/// current build's Game Controller and GUI, so Play and the scene builders depend on Core having
/// run in the same build.
/// </summary>
public static class Scenes
{
	// NewsWindow.serverPath of the Level Controller prefab (the player's --news).
	static string newsPath;

	// Where notes fly to (GuiController.SetPhysics); they start at (keyX, 6, 10.5), so z must stay below 10.5.
	static readonly Vector3 target = new Vector3(0f, -0.25f, 0.5f);
	static readonly Color white = new Color(1f, 1f, 1f, 1f), grey = new Color(0.5f, 0.5f, 0.5f, 1f),
		black = new Color(0f, 0f, 0f, 1f), gold = new Color(1f, 0.85f, 0.3f, 1f), red = new Color(0.8f, 0.15f, 0.1f, 1f);
	/// <summary>
	/// Fourteen colours, one per entry of keyNames.
	/// </summary>
	static readonly Color[] keyColors = {
		new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.2f, 1f), new Color(1f, 0.8f, 0.2f, 1f), new Color(0.8f, 1f, 0.2f, 1f),
		new Color(0.3f, 1f, 0.3f, 1f), new Color(0.2f, 1f, 0.7f, 1f), new Color(0.2f, 0.9f, 1f, 1f), new Color(0.2f, 0.6f, 1f, 1f),
		new Color(0.3f, 0.3f, 1f, 1f), new Color(0.6f, 0.3f, 1f, 1f), new Color(0.9f, 0.3f, 1f, 1f), new Color(1f, 0.3f, 0.7f, 1f),
		new Color(1f, 1f, 1f, 1f), new Color(0.7f, 0.7f, 0.7f, 1f)
	};
	// Keyboard parts and their x, the notes' x offsets of GuiController.keyPos (plus keys in between).
	static readonly string[] keyNames = { "keyC", "keyC_plus", "keyD", "keyD_plus", "keyE", "keyF", "keyF_plus", "keyG", "keyG_plus", "keyA", "keyA_plus", "keyB", "keyC_high", "wheel" };
	/// <summary>
	/// Parallel to keyNames; the wheel sits at -0.63, left of keyC.
	/// </summary>
	static readonly float[] keyX = { -0.35f, -0.28f, -0.21f, -0.14f, -0.07f, 0.07f, 0.14f, 0.21f, 0.28f, 0.35f, 0.42f, 0.49f, 0.63f, -0.63f };
	// Drum parts at GuiController.drumPos of keys 1, 3, 6, 8.
	static readonly string[] drumNames = { "cymbal1", "drum1", "drum2", "cymbal2" };
	/// <summary>
	/// Parallel to drumNames.
	/// </summary>
	static readonly float[] drumX = { -0.5f, -0.15f, 0.15f, 0.5f };
	/// <summary>
	/// Home builds all three; a level builds only the one its levelEffects entry names.
	/// </summary>
	static readonly string[] weathers = { "Snow Flakes 03", "Rain 01", "Soap Bubbles" };
	/// <summary>
	/// Each row gets a Label and a Value text in the result table.
	/// </summary>
	static readonly string[] tableRows = { "Score", "Time", "Note", "Tap", "Combo", "Perfect", "Good", "Ok", "Miss" };

	/// <summary>
	/// The prefabs persist across builds, while gc and gui are replaced by every Core.
	/// </summary>
	static GameObject levelPrefab, scorePrefab, gc, gui;
	static Transform fxLongKey, fxLongMiss, fxHit, fxStart, fxResult, fxScore, fxButton;
	static Font english, traditional, simplified;
	static GUISkin skin;
	static Texture2D blank;

	// Registers the scenes; the prefabs are made in the first scene's build (AddComponent outside a build would wake them).
	public static void Register(string news) {
		// Stored before any build, since LevelPrefab reads it during the first build.
		newsPath = news;
		Engine.AddScene("Home", BuildHome);
		Engine.AddScene("Tutorial", BuildTutorial);
		string[] names = (string[])LevelStatic("levelNames");
		// Index 0 is skipped, and each remaining non-empty name becomes a scene of that name.
		for (int i = 1; i < names.Length; i++) {
			if (names[i] == string.Empty) {
				continue;	// level 9
			}
			// Copied to a local so each delegate captures its own level. Capturing i would give
			// every scene its final value, names.Length.
			int level = i;
			Engine.AddScene(names[i], delegate { BuildLevel(level); });
		}
	}

	static object LevelStatic(string field) {
		// Reads a private static field of LevelController by reflection. GetField returns null for
		// a missing name, and GetValue then throws.
		return typeof(LevelController).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	// Shared assets and the prefabs, made once.
	static void Assets() {
		// levelPrefab doubles as the built-once flag.
		if (levelPrefab != null) {
			return;
		}
		english = new Font("Helvetica Rounded");
		traditional = new Font("DFHei TC");
		simplified = new Font("DFHei SC");
		skin = new GUISkin();
		blank = new Texture2D(64, 64);
		// Effects are made before the prefabs because ScorePrefab reads fxScore.
		fxLongKey = Fx("Long Key Effect", 0f, -0.35f, 0.5f);
		fxLongMiss = Fx("Long Miss Effect", 0f, -0.35f, 0.5f);
		fxHit = Fx("Hit Effect", 0f, -0.3f, 0.5f);
		fxStart = Fx("Start Effect", 0f, 1.5f, 6f);
		fxResult = Fx("Result Effect", 0f, 2f, 6f);
		fxScore = Fx("Score Effect", 0f, 1.5f, 6f);
		fxButton = Fx("Button Effect", 0f, 1f, 5f);
		levelPrefab = LevelPrefab();
		scorePrefab = ScorePrefab();
	}

	// ---- helpers ----

	static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f, float z = 0f) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent.transform;
		}
		// Coordinates are local to the parent, or world coordinates when there is none.
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GUIText Text(string name, GameObject parent, float x, float y, int size, string text, TextAnchor anchor = TextAnchor.MiddleCenter, FontStyle style = FontStyle.Normal, bool on = true) {
		// Text is placed at z 5. In Unity, z orders GUI elements, so this sits above the
		// backgrounds at 0 and below the Fade Image at 10.
		return AddText(Obj(name, parent, x, y, 5f), size, text, anchor, style, on);
	}

	static GUIText AddText(GameObject go, int size, string text, TextAnchor anchor = TextAnchor.MiddleCenter, FontStyle style = FontStyle.Normal, bool on = true) {
		GUIText t = go.AddComponent<GUIText>();
		t.text = text;
		// Uses the font Assets made, so Assets must run first.
		t.font = english;
		t.fontSize = size;
		t.anchor = anchor;
		t.fontStyle = style;
		t.color = white;
		t.enabled = on;
		return t;
	}

	// A GUITexture of w x h screen fractions centred at x, y.
	static GUITexture Tex(string name, GameObject parent, float x, float y, float w, float h, Color color, bool on = true, float z = 5f) {
		return AddTex(Obj(name, parent, x, y, z), w, h, color, on);
	}

	static GUITexture AddTex(GameObject go, float w, float h, Color color, bool on) {
		// Width and height live in localScale x and y as screen fractions; 0.06 by 0.08 is 6% by
		// 8% of the screen.
		go.transform.localScale = new Vector3(w, h, 1f);
		GUITexture t = go.AddComponent<GUITexture>();
		t.texture = blank;
		t.color = color;
		t.enabled = on;
		return t;
	}

	// A 3D object with a renderer and its own material.
	static GameObject Model(string name, GameObject parent, float x, float y, float z, Color color) {
		GameObject go = Obj(name, parent, x, y, z);
		// A fresh material per object, so changing one object's colour leaves the others alone.
		Material m = new Material();
		m.color = color;
		go.AddComponent<MeshRenderer>().material = m;
		return go;
	}

	static GameObject Mesh(string name, GameObject parent, float x, float y, float z, string text, Color color) {
		GameObject go = Model(name, parent, x, y, z, color);
		TextMesh mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		mesh.color = color;
		return go;
	}

	static void Box(GameObject go, float w, float h, float d, bool trigger) {
		Collider c = go.AddComponent<Collider>();
		c.size = new Vector3(w, h, d);
		c.isTrigger = trigger;
	}

	static AudioSource Source(GameObject go, AudioClip clip, bool loop = false) {
		AudioSource s = go.AddComponent<AudioSource>();
		s.clip = clip;
		s.loop = loop;
		// Clips play only when a script asks.
		s.playOnAwake = false;
		return s;
	}

	static void Music(GameObject go, string clip, float length) {
		go.AddComponent<AudioController>().clip = new AudioClip(clip, length);
	}

	static AudioClip[] Clips(string prefix, int count, float length) {
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) {
			// Names run prefix 1 to prefix count: Clips("Explosion", 2, 1f) gives "Explosion 1"
			// and "Explosion 2".
			clips[i] = new AudioClip(prefix + " " + (i + 1), length);
		}
		return clips;
	}

	// 13 instrument clips: patches 0..12, and on patch 15 the drums take keys 1, 3, 6, 8 (Synth.NoteOn).
	static void Synthesizer(GameObject go, string prefix) {
		AudioClip[] pool = new AudioClip[Synth.keyPoolSize];
		for (int i = 0; i < pool.Length; i++) {
			// Patches 1, 3, 6 and 8 get a drum suffix, as in "Main Patch 3 / Drum".
			pool[i] = new AudioClip(prefix + " Patch " + i + (Array.IndexOf(new[] { 1, 3, 6, 8 }, i) >= 0 ? " / Drum" : ""), 2f);
		}
		go.AddComponent<Synth>().patchPool = pool;
	}

	// A small effect prefab with a particle system; scripts Instantiate it at its own position.
	static Transform Fx(string name, float x, float y, float z) {
		GameObject go = Obj(name, null, x, y, z);
		go.AddComponent<ParticleSystem>().isPlaying = true;	// plays on awake; the game Stops the ones it keeps for later
		Engine.MakePrefab(go);
		return go.transform;
	}

	static Texture Photo(int level) {
		// Loads "<English level name> Photo". The as-cast gives null if the load returns nothing
		// or a non-Texture.
		return Resources.Load(LevelController.GetEnLevelName(level) + " Photo") as Texture;
	}

	// ---- prefabs ----

	static GameObject LevelPrefab() {
		// PurchaseController.Init finds the child "Point System" by name, so that name must stay.
		GameObject root = Obj("Level Controller");
		root.AddComponent<LevelController>();
		root.AddComponent<PurchaseController>().guiSkin = skin;
		NewsWindow news = root.AddComponent<NewsWindow>();
		news.guiSkin = skin;
		news.closeButtonTexture = blank;
		news.serverPath = newsPath;
		GameObject points = Obj("Point System", root);
		points.AddComponent<PointController>();
		// The purse, top right, is a button (PointController.pursePos); the costs sit above the Demo and Play buttons.
		GameObject purse = Obj("Purse", points);
		Tex("Gold Coins On", purse, 0.88f, 0.93f, 0.06f, 0.08f, grey);
		// On and Off share one spot: On is grey, Off dark and half transparent.
		Tex("Gold Coins Off", purse, 0.88f, 0.93f, 0.06f, 0.08f, new Color(0.25f, 0.25f, 0.25f, 0.5f));
		Text("Point Text", purse, 0.915f, 0.93f, 28, "0", TextAnchor.MiddleLeft, FontStyle.Bold).color = gold;
		string[] costs = { "Demo Cost", "Play Cost" };
		// Matches the x of the Demo (0.5) and Play (0.9) buttons in Home. The coin sits 0.02 left
		// of that x and the left-anchored amount 0.005 right of it.
		float[] costX = { 0.5f, 0.9f };
		for (int i = 0; i < costs.Length; i++) {
			GameObject cost = Obj(costs[i], points);
			Tex("Gold Coin", cost, costX[i] - 0.02f, 0.17f, 0.03f, 0.04f, grey);
			Text("Point Text", cost, costX[i] + 0.005f, 0.17f, 20, "0", TextAnchor.MiddleLeft).color = gold;
		}
		Engine.MakePrefab(root);
		return root;
	}

	static GameObject ScorePrefab() {
		GameObject root = Obj("Score Board");
		ScoreController score = root.AddComponent<ScoreController>();
		score.effect = fxScore;
		// Starts disabled.
		score.enabled = false;
		root.AddComponent<RecordController>();
		root.AddComponent<SocialController>();
		Text("Score Value", root, 0.97f, 0.94f, 36, "0", TextAnchor.MiddleRight, FontStyle.Bold);
		Text("HighScore Value", root, 0.97f, 0.88f, 22, "0", TextAnchor.MiddleRight);
		Text("Factor Text", root, 0.97f, 0.83f, 22, "", TextAnchor.MiddleRight);
		GameObject status = Obj("Status Window", root);
		StatusWindow window = status.AddComponent<StatusWindow>();
		window.guiSkin = skin;
		window.gameCenterTexture = blank;
		window.googlePlayTexture = blank;
		status.AddComponent<ChangeUserWindow>().guiSkin = skin;
		// Drawn by SocialController as GUI buttons at the right edge: width and height from FB's scale, y from each.
		Tex("FB Button", root, 0.96f, 0.56f, 0.08f, 0.1f, grey, false);
		Tex("Twitter Button", root, 0.96f, 0.44f, 0.08f, 0.1f, grey, false);
		Engine.MakePrefab(root);
		return root;
	}

	// ---- objects of every scene ----

	static void Core(string tune, float tuneLength, Texture picture) {
		// Runs first so the fonts, skin, blank texture and effects exist before anything below
		// uses them.
		Assets();
		gc = Obj("Game Controller");
		gc.AddComponent<MidiParser>();
		gc.AddComponent<EventParser>();
		Music(gc, tune, tuneLength);
		Synthesizer(gc, "Main");
		LanguageController language = gc.AddComponent<LanguageController>();
		language.englishFont = english;
		language.traditionalChineseFont = traditional;
		language.simplifiedChineseFont = simplified;

		gui = Obj("GUI");
		GuiController guiController = gui.AddComponent<GuiController>();
		// A copy, so the scene's controller can change its colours without touching the shared
		// array.
		guiController.keyColor = (Color[])keyColors.Clone();
		guiController.effectLongKey = fxLongKey;
		guiController.effectLongMiss = fxLongMiss;
		guiController.effectHit = fxHit;

		Obj("Light").AddComponent<LightController>();
		GameObject mainLight = Obj("Main Light", null, 0f, 8f, -6f);
		mainLight.transform.rotation = Quaternion.Euler(50f, 30f, 0f);
		mainLight.AddComponent<Light>().intensity = 0.8f;
		Obj("Main Camera", null, 0f, 1.5f, -2.5f).AddComponent<Camera>();

		GameObject background = Obj("Background");
		background.AddComponent<BackgroundController>().darkBackground = new Color(0.2f, 0.2f, 0.2f, 0.5f);
		// Image0 fills the screen. Image1 sits one screen right at 1.5 and Image2 one screen left
		// at -0.5, both hidden and without texture.
		Tex("Background Image0", background, 0.5f, 0.5f, 1f, 1f, grey, true, 0f).texture = picture;
		Tex("Background Image1", background, 1.5f, 0.5f, 1f, 1f, grey, false, 0f).texture = null;
		Tex("Background Image2", background, -0.5f, 0.5f, 1f, 1f, grey, false, 0f).texture = null;
		// At z 10 the black fade draws above every other GUI element built here.
		Tex("Fade Image", background, 0.5f, 0.5f, 1f, 1f, black, true, 10f);
		Obj("Background Camera", background, 0f, 0f, -10f).AddComponent<Camera>();

		// The note template; GuiController moves it to z = -1 and clones 64 notes from it.
		GameObject note = Model("Note", null, 0f, 6f, 10.5f, white);
		Box(note, 0.1f, 0.1f, 0.1f, false);
		// A 0.1 solid box and a rigidbody without gravity.
		note.AddComponent<Rigidbody>().useGravity = false;
		note.AddComponent<ParticleSystem>();
		// Five colour keys, all white.
		note.AddComponent<ParticleAnimator>().colorAnimation = new Color[] { white, white, white, white, white };

		GameObject effect = Obj("Effect");	// not tagged "Effect": BackgroundController would hide it
		GameObject tag = Mesh("Tag Text", effect, 0f, -0.25f, 0.5f, "Perfect", white);
		tag.AddComponent<TagController>();
		tag.AddComponent<ParticleSystem>();
		Mesh("Highlight Text", effect, 0f, 1.5f, 4f, "", gold).AddComponent<TagController>();
		GameObject prize = Obj("Prize", effect, 0.4f, 0.7f, 6f);
		// The prize object carries both the icon texture and the amount text, each hidden at
		// first.
		AddTex(prize, 0.1f, 0.1f, grey, false);	// localScale.x is the tap radius
		AddText(prize, 28, "", TextAnchor.MiddleCenter, FontStyle.Bold, false).color = gold;
		Source(prize, new AudioClip("Prize", 1f));
		PrizeController prizeController = prize.AddComponent<PrizeController>();
		prizeController.prizeIcons = new Texture2D[] { new Texture2D(64, 64), new Texture2D(64, 64), new Texture2D(64, 64) };
		// Starts disabled.
		prizeController.enabled = false;
	}

	// Festival banners; in Home the Xmas and New Year roots also bring their tune's synth and music.
	static void Bandages(bool home) {
		GameObject bandages = Obj("Bandages");
		string[] names = { "Merry Xmas", "Happy New Year", "Chinese New Year" };
		// Chinese New Year has no tune, so only the first two banners get a synth and music, and
		// only in Home.
		string[] tunes = { "Jingle Bells", "Let's Have Fun", null };
		for (int i = 0; i < names.Length; i++) {
			GameObject banner = Obj(names[i], bandages, 0.55f, 0.9f, 6f);
			// All three banners share one spot and start hidden.
			AddTex(banner, 0.4f, 0.12f, grey, false);
			banner.AddComponent<TextureController>();
			if (home && tunes[i] != null) {
				Synthesizer(banner, names[i]);
				Music(banner, tunes[i], 80f);
			}
		}
	}

	static void Weather(string name) {
		GameObject go = Obj(name, null, 0f, 5f, 8f);
		// Tagged "Effect", unlike the Effect root built in Core.
		go.tag = "Effect";
		go.AddComponent<ParticleSystem>();
	}

	static void Keyboard() {
		GameObject keyboard = Obj("Keyboard", null, 0f, -0.4f, 0.5f);
		for (int i = 0; i < keyNames.Length; i++) {
			bool plus = keyNames[i].EndsWith("_plus");
			// Sharp keys are black, raised 0.03 and set back 0.05; the others are white, flat on
			// the keyboard.
			Model(keyNames[i], keyboard, keyX[i], plus ? 0.03f : 0f, plus ? 0.05f : 0f, plus ? black : white);
		}
	}

	static void Drum() {
		GameObject drum = Obj("Drum", null, 0f, -0.4f, 0.5f);
		for (int i = 0; i < drumNames.Length; i++) {
			// Cymbals are gold and drums red.
			Model(drumNames[i], drum, drumX[i], 0f, 0f, drumNames[i].StartsWith("cymbal") ? gold : red);
		}
	}

	// ---- scenes ----

	static void BuildHome() {
		// Home gets a blank 1024 by 768 picture instead of a level photo.
		Core("Home", 60f, new Texture2D(1024, 768));
		HomeController home = gc.AddComponent<HomeController>();
		home.levelObject = levelPrefab;
		home.scoreObject = scorePrefab;
		home.circleButtonTexture = blank;
		home.buttonTexture = blank;
		home.greyButtonColor = grey;
		home.scrollSound = new AudioClip("Scroll", 0.3f);
		gui.AddComponent<ShareWindow>().guiSkin = skin;
		Obj("Sun", null, 0f, 3f, 8f).AddComponent<Light>().intensity = 1f;
		Obj("Highlight", null, 0f, 2f, 6f).AddComponent<Light>().intensity = 1f;

		Text("Episode Name", null, 0.03f, 0.97f, 40, "", TextAnchor.UpperLeft, FontStyle.Bold);
		Text("Level Name", null, 0.03f, 0.89f, 32, "", TextAnchor.UpperLeft);
		Text("Hint Text", null, 0.5f, 0.5f, 26, "", TextAnchor.MiddleCenter, FontStyle.Normal, false);
		Text("Episode Hint", null, 0.2f, 0.22f, 22, "", TextAnchor.MiddleCenter, FontStyle.Normal, false).gameObject.AddComponent<TextController>();
		Text("Slide Hint", null, 0.5f, 0.4f, 22, "", TextAnchor.MiddleCenter, FontStyle.Normal, false).gameObject.AddComponent<TextController>();
		Tex("Passed Stamp", null, 0.8f, 0.62f, 0.2f, 0.2f, grey, false);
		Tex("Master Stamp", null, 0.8f, 0.62f, 0.2f, 0.2f, grey, false);
		// Button centres (HomeController.InitButtons): episodes 0..3 from bottom left, then Demo, Mode (the
		// Purchase Button's x) and Play in one row at Demo's y; Status under the purse.
		Text("Episode Button", null, 0.06f, 0.1f, 28, "0", TextAnchor.MiddleCenter, FontStyle.Bold);
		Text("Status Button", null, 0.88f, 0.8f, 28, "Status");
		// Demo, Purchase and Play share y 0.08 at x 0.5, 0.7 and 0.9; the Point System's costs sit
		// at y 0.17 above Demo and Play.
		Text("Demo Button", null, 0.5f, 0.08f, 28, "Demo");
		Text("Purchase Button", null, 0.7f, 0.08f, 28, "Purchase");
		Text("Play Button", null, 0.9f, 0.08f, 28, "Play", TextAnchor.MiddleCenter, FontStyle.Bold);
		Bandages(true);
		foreach (string weather in weathers) {
			Weather(weather);
		}

		// Development aids, on the left edge below the names: the Reset button (drawn 0.05 below the
		// object), an effect button and the frame counter at the top centre.
		GameObject debug = Obj("Debug Reset", null, 0.04f, 0.75f, 5f);
		// The Reset label starts hidden.
		AddText(debug, 18, "Reset", TextAnchor.MiddleCenter, FontStyle.Normal, false);
		debug.AddComponent<DebugController>();
		GameObject effectButton = Obj("Effect Button", null, 0.04f, 0.6f, 5f);
		AddText(effectButton, 18, "FX");
		Button button = effectButton.AddComponent<Button>();
		button.effectToPlay = fxButton;
		// The copied position is the effect prefab's own, (0, 1, 5).
		button.effectPos = fxButton.position;
		GameObject fps = Obj("FPS Counter", null, 0.5f, 0.995f, 5f);
		AddText(fps, 14, "", TextAnchor.UpperCenter);
		fps.AddComponent<FPSCounter>();
	}

	static void BuildTutorial() {
		// The tutorial uses level 0's photo.
		Core("Tutorial", 60f, Photo(0));
		TutorialController tutorial = gc.AddComponent<TutorialController>();
		tutorial.levelObject = levelPrefab;
		tutorial.scoreObject = scorePrefab;
		tutorial.buttonTexture = blank;
		// Needs gc and gui from the Core call above.
		Play(PlayMode.Keyboard);
		Keyboard();
		Drum();
		// Both boxes straddle the flight of the key-0 and key-4 notes (x -0.35 and -0.07): the Reminder
		// half way, the Target where the notes meet the Note Target.
		Reminder("Tutorial Reminder", 0.5f, 1f);
		Reminder("Tutorial Target", 1f, 0.2f);
		Text("Tutorial Text", null, 0.5f, 0.65f, 30, "");
		Text("Tutorial Next Button", null, 0.82f, 0.4f, 32, "Next", TextAnchor.MiddleCenter, FontStyle.Bold);
		Tex("Tutorial Pointer", gui, 0.55f, 0.1f, 0.06f, 0.08f, grey, true, 6f);
	}

	static void Reminder(string name, float s, float depth) {
		// x -0.21 is midway between -0.35 and -0.07. The 0.6-wide box spans -0.51 to 0.09, so both
		// flights cross it.
		Vector3 p = Flight(-0.21f, s);
		GameObject go = Obj(name, null, p.x, p.y, p.z);
		// Starts disabled.
		go.AddComponent<TutorialReminder>().enabled = false;
		Box(go, 0.6f, 1f, depth, true);
	}

	// A note's position at fraction s of its flight from (x, 6, 10.5) to the target (GuiController.SetPhysics):
	// z falls evenly, y follows gravity a = vz / t.
	static Vector3 Flight(float x, float s) {
		const float y0 = 6f, z0 = 10.5f;
		// s 0 gives (x, 6, 10.5). s 1 gives y = 6 - 6.25 = -0.25 and z 0.5, the target. s 0.5
		// gives y = 6 - 3.125 - 5 * 0.25 = 1.625 and z = 5.5, where the Reminder sits.
		return new Vector3(x, y0 - (y0 - target.y) * s - (z0 - target.z) / 2f * (s - s * s), z0 - (z0 - target.z) * s);
	}

	static void BuildLevel(int level) {
		string name = ((string[])LevelStatic("levelNames"))[level];
		// Only the level named "Super Drummer" plays drums.
		bool drum = name == "Super Drummer";
		Core(name, 150f, Photo(level));
		GameController game = gc.AddComponent<GameController>();
		game.levelObject = levelPrefab;
		game.scoreObject = scorePrefab;
		Play(drum ? PlayMode.Drum : PlayMode.Keyboard);
		if (drum) {
			Drum();
			// Set after Play and Drum, on the synth Core added.
			gc.GetComponent<Synth>().patch = MidiConstant.PATCH_DRUM;
		} else {
			Keyboard();
		}
		string effect = ((string[])LevelStatic("levelEffects"))[level];
		// An empty entry means no weather.
		if (effect != string.Empty) {
			Weather(effect);
		}
	}

	// Objects of the Tutorial and of every level scene.
	static void Play(PlayMode mode) {
		PlayController play = gc.AddComponent<PlayController>();
		play.mode = mode;
		// Starts disabled.
		play.enabled = false;
		VoiceController voice = gc.AddComponent<VoiceController>();
		voice.badVoice = Clips("Bad Voice", 10, 1.5f);
		voice.explosion = Clips("Explosion", 2, 1f);
		voice.goodVoice = new AudioClip("Good Voice", 1.2f);
		voice.perfectVoice = new AudioClip("Perfect Voice", 1f);
		gui.AddComponent<GuageController>();
		Tex("Pause Button", gui, 0.05f, 0.95f, 0.08f, 0.1f, grey);	// pause area: x <= 0.1, y >= 0.9

		string[] guages = { "Guage Left", "Guage Right" }, labels = { "Time Text", "Grade Text" };
		for (int i = 0; i < 2; i++) {
			// Left gauge at x -2.2 in light blue, right at 2.2 in gold. The label sits at height
			// 1.2 above 20 scale steps from 0.05 up to 1.0.
			GameObject guage = Obj(guages[i], null, i == 0 ? -2.2f : 2.2f, 0.6f, 4f);
			Model(labels[i], guage, 0f, 1.2f, 0f, white);	// faded by material alpha
			for (int n = 1; n <= 20; n++) {
				Model("scale" + n, guage, 0f, 0.05f * n, 0f, i == 0 ? new Color(0.3f, 0.8f, 1f, 1f) : gold);
			}
		}
		GameObject noteTarget = Obj("Note Target", null, target.x, target.y, target.z);
		noteTarget.AddComponent<NoteTarget>();
		// Trigger box spanning x -1 to 1, which covers every key from -0.63 to 0.63 and every
		// drum.
		Box(noteTarget, 2f, 1f, 1f, true);

		GameObject start = Obj("Start Page", null, 0.5f, 0.6f, 5f);
		start.AddComponent<StartPage>().effect = fxStart;
		// The page text starts hidden.
		AddText(start, 48, "", TextAnchor.MiddleCenter, FontStyle.Bold, false);
		Music(start, "Intro", 3f);
		Text("Level Name", null, 0.5f, 0.97f, 28, "", TextAnchor.UpperCenter);

		GameObject result = Obj("Result Page");
		ResultPage page = result.AddComponent<ResultPage>();
		page.effect = fxResult;
		page.buttonTexture = blank;
		result.AddComponent<ShareWindow>().guiSkin = skin;
		Music(result, "Result Loop", 10f);
		// Button centres (ResultPage.InitButtons): Resume and Comment above a row of Again, Home, Next.
		string[] buttons = { "Resume", "Again", "Home", "Next", "Comment" };
		// Both arrays are parallel to buttons.
		float[] buttonX = { 0.35f, 0.25f, 0.5f, 0.75f, 0.65f }, buttonY = { 0.28f, 0.12f, 0.12f, 0.12f, 0.28f };
		for (int i = 0; i < buttons.Length; i++) {
			Text(buttons[i] + " Button", result, buttonX[i], buttonY[i], 32, buttons[i], TextAnchor.MiddleCenter, FontStyle.Bold);
		}
		GameObject footnote = Obj("Adlib Footnote", result, 0.5f, 0.04f, 5f);
		AddText(footnote, 18, "Adlib, a brand new 3D interactive musical game", TextAnchor.MiddleCenter, FontStyle.Normal, false);
		AddTex(footnote, 0.05f, 0.06f, grey, false);
		footnote.AddComponent<TextController>();
		footnote.AddComponent<TextureController>();
		GameObject table = Obj("Level Table", result);
		table.AddComponent<ResultTable>().enabled = false;
		// The counting sound loops.
		Source(table, new AudioClip("Counting", 2f), true);
		for (int i = 0; i < tableRows.Length; i++) {
			// Rows step down 0.05 from 0.85, so Score is at 0.85 and Miss at 0.45. Labels end at
			// 0.45, values start at 0.55.
			Text(tableRows[i] + " Label", table, 0.45f, 0.85f - 0.05f * i, 24, tableRows[i], TextAnchor.MiddleRight);
			Text(tableRows[i] + " Value", table, 0.55f, 0.85f - 0.05f * i, 24, "0", TextAnchor.MiddleLeft);
		}
		Music(Obj("Master Music"), "Master Music", 8f);
		string[] stamps = { "Passed Stamp", "Master Stamp", "Record Stamp" };
		for (int i = 0; i < stamps.Length; i++) {
			// Passed and Master stamps sit at y 0.7, the Record stamp at 0.45. Each is hidden with
			// its own stamp sound.
			Source(Tex(stamps[i], null, 0.78f, i < 2 ? 0.7f : 0.45f, 0.2f, 0.2f, grey, false, 6f).gameObject, new AudioClip("Stamp", 1.5f));
		}
		Text("Voice Text", null, 0.05f, 0.5f, 24, "", TextAnchor.MiddleLeft, FontStyle.Italic, false);
		Text("Demo Text", null, 0.5f, 0.8f, 26, "", TextAnchor.MiddleCenter, FontStyle.Normal, false);
		// Without Home's flag the banners get no synth or music.
		Bandages(false);
	}
}
