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
	// the title (30 in, 30 held, 15 out), READY twice (4 x 15) and GO (30 + 30), and the next frame starts play.
	public const int intro = 238;
	public static readonly byte[] keyMap = { 0, 2, 4, 5, 7, 9, 11, 12 };
	public readonly StringBuilder text = new StringBuilder();
	public int frame;

	public Taps Add(string command, int frames) { text.Append(command).Append('\n'); frame += frames; return this; }
	public Taps Wait(int frames) { Assert.True(frames >= 0); return frames == 0 ? this : Add("wait " + S(frames / 60.0), frames); }
	public Taps WaitTo(int f) { return Wait(f - frame); }
	public Taps Click(string button) { return Add("click " + button, 2); }
	public Taps Slide(bool next) { return Add(next ? "drag 0.8 0.5 0.2 0.5 0.3" : "drag 0.2 0.5 0.8 0.5 0.3", 19).Wait(120); }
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

	/// <summary>Plays the notes from index first to last - 1 on time (long ones held in hard mode past their end)
	/// after the music started at frame start; play(i) may change what is done for note i.</summary>
	public Taps Play(List<(int frame, int key, bool isLong, int length)> notes, int start, bool hard, int first = 0, int last = int.MaxValue, Func<int, bool> play = null)
	{
		for (int i = first; i < Math.Min(last, notes.Count); i++)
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
		// Level 1 in hard mode, every note on time: all Perfect (a held long note counts once more), Master.
		var breeze = Taps.Notes("Episode0/Breeze");
		Taps t = new Taps().Wait(180).Slide(true).Click("Mode:EASY").Wait(30).Click("Play");
		int start = t.frame + Taps.intro;
		t.Play(breeze, start, true).Wait(600).Add("screen", 0).Click("Home").Wait(300);
		// Level 2 (Home moved on to it) in easy mode: every 16th note left to fall, three wrong keys, so about one
		// note in ten missed: Passed (miss rate under the threshold) but not Master (under half of it).
		var fun = Taps.Notes("Episode0/Let's Have Fun Easy");
		t.Add("screen", 0).Click("Mode:HARD").Wait(30).Click("Play");
		int start2 = t.frame + Taps.intro, wrong = 0;
		t.Play(fun, start2, false, 0, fun.Count, i =>
		{
			if (i % 16 == 8)
				return false;
			if (i % 60 != 30)
				return true;
			int[] near = fun.Skip(i - 2).Take(6).Select(n => n.key).ToArray();
			t.WaitTo(start2 + fun[i].frame).Tap(Taps.KeyX(Taps.keyMap.First(k => !near.Contains(k))));
			wrong++;
			return false;
		}).Wait(30).Add("screen", 0).Wait(600).Add("screen", 0);
		PlayerRun run = new PlayerRun("play-level");
		string user = "--google-user=" + Guid.NewGuid().ToString("N");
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
		Assert.Equal(new[] { "193", "193", (193 + longs).ToString() }, new[] { "Note", "Tap", "Combo" }.Select(n => Value(result, n + " Value")));
		AssertTable(result, 193 + longs, 0, 0, 0);
		Assert.Contains("texture Master Stamp", result);
		Assert.Contains("texture Record Stamp", result);
		Assert.Contains("text Level Name: 3. Let's Have Fun", screens[2]);

		int raw = int.Parse(Value(screens[3], "Score Value"), NumberStyles.AllowThousands);
		string passed = screens[4];
		Assert.Equal(3, wrong);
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
}
