using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Typed commands for the player, counting the game frames they take (60 a second): wait n frames, tap 2
/// (touch, lift), hold n + 1, drag 0.3 s 19, click 2.</summary>
sealed class Taps
{
	// Frames from the end of "click Play" to the music's start: Home fades out for 42 frames, then StartPage shows
	// the title (30 in, 30 held, 30 out), READY twice (4 x 15) and GO (30 + 30), and the next frame starts play.
	public const int intro = 253;
	public static readonly byte[] keyMap = { 0, 2, 4, 5, 7, 9, 11, 12 };
	public readonly StringBuilder text = new StringBuilder();
	public int frame;

	public Taps Add(string command, int frames) { text.Append(command).Append('\n'); frame += frames; return this; }
	public Taps Wait(int frames) { Assert.True(frames >= 0); return frames == 0 ? this : Add("wait " + S(frames / 60.0), frames); }
	public Taps WaitTo(int f) { return Wait(f - frame); }
	public Taps Click(string button) { return Add("click " + button, 2); }
	public Taps Slide() { return Add("drag 0.8 0.5 0.2 0.5 0.3", 19).Wait(120); }
	public Taps Tap(double x, double y = 0.02) { return Add("tap " + S(x) + " " + S(y), 2); }
	public Taps Hold(double x, int frames) { return Add("hold " + S(x) + " 0.02 " + S(frames / 60.0), frames + 1); }
	static string S(double v) { return v.ToString("R", CultureInfo.InvariantCulture); }

	/// <summary>The screen x (bottom quarter, 4:3 screen) of a key as PlayController.GetKey maps it: ten blocks, the
	/// first the bend wheel (13), then the white keys, the first key two blocks wide.</summary>
	public static double KeyX(int key) { return ((key == 13 ? 0 : Array.IndexOf(keyMap, (byte)key) + 2) + 0.5) / 10; }

	/// <summary>The notes of a tune as the game's MidiParser reads it: frame after the music's start, key, long
	/// (2 beats or more) and its length in frames.</summary>
	public static List<(int frame, int key, bool isLong, int length)> Notes(string tune)
	{
		GameObject go = new GameObject("Tune " + tune);
		go.AddComponent<EventParser>();
		MidiParser parser = go.AddComponent<MidiParser>();
		Engine.Send(parser, "Awake");
		Assert.True(parser.ParseFile(tune));
		EventTable table = parser.eventTable;
		uint perSecond = (uint)(table.tempo * table.ticksPerBeat / 60.0f);
		Func<double, int> frames = tick => (int)Math.Round(tick * 60 / perSecond);
		return table.events.Take((int)table.count)
			.Where(e => (e.code & EventConstant.NOTE_MASK) == EventConstant.NOTE_ON || e.code == EventConstant.BEND_ON)
			.Select(e => (frames(e.tick), e.code == EventConstant.BEND_ON ? 13 : (int)(e.code & EventConstant.VALUE_MASK),
				e.duration >= 2 * table.ticksPerBeat, frames(e.duration))).ToList();
	}

	/// <summary>Plays the notes before index last on time (long ones held in hard mode past their end) after the
	/// music started at frame start; play(i) may do something else for note i and return false.</summary>
	public Taps Play(List<(int frame, int key, bool isLong, int length)> notes, int start, bool hard, int last = int.MaxValue, Func<int, bool> play = null)
	{
		for (int i = 0; i < Math.Min(last, notes.Count); i++)
			if (play == null || play(i))
			{
				WaitTo(start + notes[i].frame);
				if (hard && notes[i].isLong)
					Hold(KeyX(notes[i].key), notes[i].length + 3);
				else
					Tap(KeyX(notes[i].key));
			}
		return this;
	}
}

[Collection("engine")]
public class PlayTests
{
	static string Value(string screen, string name) { return Regex.Match(screen, "text " + name + ": (.*)").Groups[1].Value; }

	static void AssertTable(string screen, int perfect, int good, int ok, int miss)
	{
		Assert.Equal(new[] { perfect, good, ok, miss }, new[] { "Perfect", "Good", "Ok", "Miss" }.Select(n => int.Parse(Value(screen, n + " Value"))));
	}

	[Fact]
	public void PlayedLevelsShowTheirResultAndKeepTheirRecordsAfterARelaunch()
	{
		// Level 1 in hard mode, every note on time, after 1000 s on Home: all Perfect (a held long note counts once
		// more), Master.
		var breeze = Taps.Notes("Episode0/Breeze");
		Taps t = new Taps().Wait(180 + 60000).Slide().Click("Mode:EASY").Wait(30).Click("Play");
		int start = t.frame + Taps.intro;
		t.Play(breeze, start, true).Wait(600).Add("screen", 0).Click("Home").Wait(300);
		// Level 2 (Home moved on to it) in easy mode: every 16th note left to fall, three wrong keys, so about one
		// note in ten missed: Passed (miss rate under the threshold) but not Master (under half of it).
		var fun = Taps.Notes("Episode0/Let's Have Fun Easy");
		t.Add("screen", 0).Click("Mode:HARD").Wait(30).Click("Play");
		int start2 = t.frame + Taps.intro;
		t.Play(fun, start2, false, fun.Count, i =>
		{
			if (i % 16 == 8)
				return false;
			if (i % 60 != 30)
				return true;
			int[] near = fun.Skip(i - 2).Take(6).Select(n => n.key).ToArray();
			t.WaitTo(start2 + fun[i].frame).Tap(Taps.KeyX(Taps.keyMap.First(k => !near.Contains(k))));
			return false;
		}).Wait(30).Add("screen", 0).Wait(600).Add("screen", 0);
		PlayerRun run = new PlayerRun("play-level");
		string user = Guid.NewGuid().ToString("N");
		string output = run.Run(t.text.ToString(), args: new[] { "--google-user", user });
		Assert.Equal("", run.errors);
		Assert.Contains("[" + (start / 60f).ToString("F2", CultureInfo.InvariantCulture) + "] easyKeyboard = False", output);
		string[] screens = output.Split("== screen:");

		// The expected score: 400 a Perfect, 1000 a held long note, times the combo rate (the combo before the hit,
		// 1 to 5), a prize of 1000 x combo / 10 every 10 in a row, and x1.5 for Master.
		var hits = breeze.Select(n => (n.frame, 400)).Concat(breeze.Where(n => n.isLong).Select(n => (n.frame + n.length, 1000))).OrderBy(h => h.Item1);
		int score = 0, combo = 0;
		foreach (var hit in hits)
		{
			score += hit.Item2 * Math.Min(Math.Max(combo, 1), 5);
			if (++combo % 10 == 0)
				score += 1000 * combo / 10;
		}
		string result = screens[1];
		int longs = breeze.Count(n => n.isLong);
		Assert.Equal((score * 1.5).ToString("N0"), Value(result, "Score Value"));
		Assert.Equal(new[] { breeze.Count, breeze.Count, breeze.Count + longs }, new[] { "Note", "Tap", "Combo" }.Select(n => int.Parse(Value(result, n + " Value"))));
		AssertTable(result, breeze.Count + longs, 0, 0, 0);
		Assert.Contains("texture Master Stamp", result);
		Assert.Contains("texture Record Stamp", result);
		Assert.Contains("text Level Name: 3. Let's Have Fun", screens[2]);

		int raw = int.Parse(Value(screens[3], "Score Value"), NumberStyles.AllowThousands);
		string passed = screens[4];
		Assert.Equal(((int)(raw * 1.2f)).ToString("N0"), Value(passed, "Score Value"));
		AssertTable(passed, fun.Count - 12 - 3, 0, 0, 12 + 2 * 3);
		Assert.Contains("texture Passed Stamp", passed);
		Assert.DoesNotContain("Master Stamp", passed);

		// A relaunch with the same storage: Home shows each level's stamp, the Status window its high score.
		run.Run("wait 3\nscreen\nclick Status\nwait 1\nscreen\nclick OK\ndrag 0.2 0.5 0.8 0.5 0.3\nwait 2\nscreen",
			args: new[] { "--google-user", user });
		screens = run.output.Split("== screen:");
		Assert.Contains("Level Name: 3. Let's Have Fun", screens[1]);
		Assert.Contains("texture Passed Stamp", screens[1]);
		Assert.Contains("label \"Level High Score:\"", screens[2]);
		Assert.Matches("label \"" + Value(passed, "Score Value") + "\"", screens[2]);
		Assert.Contains("texture Master Stamp", screens[3]);
	}

	[Fact]
	public void TapsAreJudgedByTheirDistanceFromTheNoteAndLongNotesMustBeHeld()
	{
		// Level 1, hard, 107 bpm: 856 ticks a second, a frame is 14.3 ticks; Perfect within 80 ticks (1/6 beat),
		// Good 160, Ok 240 (1/2 beat). Notes 1-3 are tapped 10 frames early (143 ticks), 7 late (100) and 15 late
		// (214), note 4 is let fall; the first long note is held to its end (Perfect twice), the second let go after
		// a third of it (long miss).
		var breeze = Taps.Notes("Episode0/Breeze");
		int[] longs = Enumerable.Range(0, breeze.Count).Where(i => breeze[i].isLong).Take(2).ToArray();
		Taps t = new Taps().Wait(180).Slide().Click("Mode:EASY").Wait(30).Click("Play");
		int start = t.frame + Taps.intro;
		int[] offset = { 0, -10, 7, 15 };
		t.Play(breeze, start, true, longs[1] + 1, i =>
		{
			if (i >= 1 && i <= 3 || i == longs[1])
			{
				t.WaitTo(start + breeze[i].frame + (i <= 3 ? offset[i] : 0));
				if (i == longs[1])
					t.Hold(Taps.KeyX(breeze[i].key), breeze[i].length / 3);
				else
					t.Tap(Taps.KeyX(breeze[i].key));
			}
			return (i == 0 || i > 4) && i != longs[1];
		}).Wait(60).Tap(0.05, 0.95).Wait(180).Add("screen", 0);
		PlayerRun run = new PlayerRun("play-judge");
		run.Run(t.text.ToString(), args: new[] { "--google-user", Guid.NewGuid().ToString("N") });
		Assert.Equal("", run.errors);
		AssertTable(run.Screen, longs[1] + 1 - 4 + 1, 2, 1, 2);
	}

	[Fact]
	public void PauseStopsTheNotesResumeGoesBackAFlightAndHomeLeaves()
	{
		var breeze = Taps.Notes("Episode0/Breeze Easy");
		Taps t = new Taps().Wait(180).Slide().Click("Play");
		t.Play(breeze, t.frame + Taps.intro, false, 10).Wait(30).Tap(0.05, 0.95).Wait(60).Add("screen", 0).Wait(60).Add("screen", 0)
			.Click("Resume").Wait(300).Add("screen", 0).Add("pause", 0).Wait(60).Add("resume", 0).Wait(180).Add("screen", 0)
			.Click("Again").Wait(Taps.intro).Tap(0.05, 0.95).Wait(30).Click("Resume").Wait(Taps.intro + 60).Tap(0.05, 0.95).Wait(30).Add("screen", 0)
			.Click("Home").Wait(300).Add("screen", 0);
		PlayerRun run = new PlayerRun("play-pause");
		string[] screens = run.Run(t.text.ToString(), args: new[] { "--google-user", Guid.NewGuid().ToString("N") }).Split("== screen:");
		Assert.Equal("", run.errors);
		Func<string, string> notes = screen => string.Join("\n", screen.Split('\n').Where(l => l.StartsWith("note at")));
		// The pause dialog is the result page with Resume; the notes in flight stand still.
		Assert.Contains("button \"Resume\"", screens[1]);
		AssertTable(screens[1], 10, 0, 0, 0);
		Assert.NotEqual("", notes(screens[1]));
		Assert.Equal(notes(screens[1]), notes(screens[2]));
		// Resume: the intro again, then notes fall from a note's flight (480 / 107 = 4 s) before the paused point.
		Assert.Contains("<EventParser.Resume>", run.output);
		Assert.NotEqual("", notes(screens[3]));
		Assert.NotEqual(notes(screens[2]), notes(screens[3]));
		// The app suspended and back during play: the same dialog (GameState.Broken).
		Assert.Contains("Game is broken !", run.output);
		Assert.Contains("button \"Resume\"", screens[4]);
		Func<string, int> seconds = screen => int.Parse(Regex.Match(Value(screen, "Time Value"), "0 m (\\d+) s").Groups[1].Value);
		Assert.InRange(seconds(screens[4]), seconds(screens[1]) - 4, seconds(screens[1]));
		// Again, paused at once and resumed: back to the start of this play, not to the points paused before it.
		Assert.InRange(seconds(screens[5]), 0, 2);
		Assert.Contains("text Level Name: 2. Breeze", screens[6]);
	}

	[Fact]
	public void APauseDuringTheIntroStillBringsTheCameraToRest()
	{
		ShareRuleTests.RunInProcess("play-intro-pause", "wait 3;drag 0.8 0.5 0.2 0.5 0.3;wait 2;click Play;wait 1.5;tap 0.05 0.95;wait 4");
		Vector3 camera = GameObject.Find("Main Camera").transform.localPosition;
		Assert.Equal(new[] { 0f, 1.5f, -2.5f }, new[] { camera.x, camera.y, camera.z });
	}

	[Fact]
	public void SuperDrummerIsLockedAndItsDemoFallsOnTheFourDrums()
	{
		// Level 26 is in episode 2: without a licence or points it offers Purchase (billing answers unpaid) and the
		// short demo, not Play; the demo shows the drum scene, its notes in the four drum lanes.
		PlayerRun run = new PlayerRun("play-drum");
		string drag = "drag 0.8 0.5 0.2 0.5 0.3\nwait 1.5\n";
		string[] screens = run.Run("wait 3\nclick 2\nwait 2\n" + string.Concat(Enumerable.Repeat(drag, 6)) + "screen\nclick Demo\nwait 6\nscreen",
			args: new[] { "--google-user", Guid.NewGuid().ToString("N") }).Split("== screen:");
		Assert.Equal("", run.errors);
		Assert.Contains("text Level Name: 7. Super Drummer", screens[1]);
		Assert.True(screens[1].Contains("button \"Purchase\"") && !screens[1].Contains("button \"Play\""));
		Assert.StartsWith(" Super Drummer ==", screens[2]);
		string[] lanes = Regex.Matches(screens[2], "note at \\((-?[0-9.]+),").Select(m => m.Groups[1].Value).Distinct().ToArray();
		Assert.Subset(new HashSet<string> { "-0.50", "-0.15", "0.15", "0.50" }, lanes.ToHashSet());
		Assert.True(lanes.Length >= 3);
	}

	[Fact]
	public void GetKeyMapsTheBottomQuarterToTheBendWheelAndWhiteKeysOrToTheFourDrums()
	{
		MethodInfo getKey = typeof(PlayController).GetMethod("GetKey", BindingFlags.NonPublic | BindingFlags.Instance);
		PlayController play = new GameObject("Keys").AddComponent<PlayController>();
		Func<double, double, byte> key = (x, y) => (byte)getKey.Invoke(play, new object[] { new Vector2((float)(x * Screen.width), (float)(y * Screen.height)) });
		Assert.Equal(new byte[] { 13, 0, 0, 2, 4, 5, 7, 9, 11, 12, 14 }, new[] { 0.05, 0.15, 0.25, 0.35, 0.45, 0.55, 0.65, 0.75, 0.85, 0.95, 0.5 }
			.Select(x => key(x, x == 0.5 ? 0.3 : 0.02)));
		play.mode = PlayMode.Drum;
		Assert.Equal(new byte[] { 1, 3, 6, 8, 14 }, new[] { 0.1, 0.3, 0.6, 0.9, 0.5 }.Select(x => key(x, x == 0.5 ? 0.3 : 0.2)));
	}

	[Fact]
	public void TheScoreCountsToItsTargetWithoutPassingIt()
	{
		ShareRuleTests.Fresh("score-steps");
		GameObject board = new GameObject("Score Board(Clone)");
		foreach (string name in new[] { "HighScore Value", "Score Value", "Factor Text" })
		{
			GameObject text = new GameObject(name);
			text.AddComponent<GUIText>();
			text.transform.parent = board.transform;
		}
		ScoreController score = board.AddComponent<ScoreController>();
		Engine.Send(score, "Awake");
		FieldInfo table = typeof(ScoreController).GetField("scoreTable", BindingFlags.NonPublic | BindingFlags.Instance);
		GUIText shown = (GUIText)typeof(ScoreController).GetField("scoreText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(score);
		Func<int, string> steps = target =>
		{
			ScoreTable t = (ScoreTable)table.GetValue(score);
			t.score = target;
			table.SetValue(score, t);
			List<string> shownList = new List<string>();
			for (int i = 0; i < 3; i++)
			{
				Engine.Send(score, "Update");
				shownList.Add(shown.text);
			}
			return string.Join(" ", shownList);
		};
		// 800, 400 or 200 a frame, and a rest under 200 at once, as a multiplied score leaves it.
		Func<int[], string> shows = values => string.Join(" ", values.Select(v => v.ToString("N0")));
		Assert.Equal(shows(new[] { 800, 900, 900 }), steps(900));
		Assert.Equal(shows(new[] { 1080, 1080, 1080 }), steps(1080));
		Assert.Equal(shows(new[] { 880, 750, 750 }), steps(750));
	}

	[Fact]
	public void TheSynthTakesASilentVoiceAndKeepsAHeldKeySounding()
	{
		Synth synth = new GameObject("Synth").AddComponent<Synth>();
		for (int i = 0; i < synth.patchPool.Length; i++)
			synth.patchPool[i] = new AudioClip("Patch " + i, 10f);
		Engine.Send(synth, "Awake");
		// Key 0 is held while key 3 is let go, faded and struck again; key 1 then takes a silent voice, not key 0's.
		synth.NoteOn(3);
		synth.NoteOn(0);
		synth.NoteOff(3);
		for (int i = 0; i < 10; i++)
			Engine.Send(synth, "Update");
		synth.NoteOn(3);
		synth.NoteOn(1);
		Assert.Contains(synth.GetComponentsInChildren<AudioSource>(), source => source.isPlaying && source.pitch == 1f);
	}

	[Fact]
	public void ArmedKeyPoolJudgesEachKeysNotesFirstInFirstOut()
	{
		ArmedKeyPool pool = new ArmedKeyPool();
		for (uint tick = 100; tick <= 800; tick += 100)
			pool.NewArmedKey(3).tickStart = tick;
		pool.NewArmedKey(5).tickStart = 150;
		pool.DeleteArmedKey(3);
		pool.NewArmedKey(3).tickStart = 900;	// the ring's freed first slot, read after the seven before it
		List<uint> order = new List<uint>();
		for (ArmedKey k; (k = pool.GetArmedKey(3)).tickStart != 0; pool.DeleteArmedKey(3))
			order.Add(k.tickStart);
		Assert.Equal(new uint[] { 200, 300, 400, 500, 600, 700, 800, 900 }, order);
		Assert.Equal(150u, pool.GetArmedKey(5).tickStart);
	}

	[Fact]
	public void ResultTableCountsUpByTheHighestDifferingDigit()
	{
		MethodInfo match = typeof(ResultTable).GetMethod("Match", BindingFlags.NonPublic | BindingFlags.Instance);
		ResultTable table = new GameObject("Table").AddComponent<ResultTable>();
		Func<int, int, List<int>> steps = (from, to) =>
		{
			List<int> list = new List<int>();
			for (int v = from; v != to && list.Count < 50; list.Add(v = (int)match.Invoke(table, new object[] { v, to }))) { }
			return list;
		};
		Assert.Equal(new[] { 1000, 1100, 1200, 1210, 1220, 1230, 1231, 1232, 1233, 1234 }, steps(0, 1234));
		Assert.Equal(new[] { -100, -110, -120 }, steps(0, -120));
	}
}
