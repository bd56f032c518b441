using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The game starts on Home; browsing, mode, status and relaunch, driven through the player.</summary>
[Collection("engine")]
public class HomeTests
{
	/// <summary>Runs the player on the run's device, signed in to Google Play as a player of its own, so that no
	/// other test's cloud records reach this device.</summary>
	internal static PlayerRun Run(PlayerRun run, string commands)
	{
		run.Run(commands, "2026-03-10 12:00:00", "en_US.UTF-8", "--google-user", Path.GetFileName(run.data));
		return run;
	}

	internal static string[] Screens(PlayerRun run) { return run.output.Split("== screen:").Skip(1).ToArray(); }

	/// <summary>Writes records into the device's PlayerPrefs file as the game keeps them.</summary>
	internal static void Prefs(PlayerRun run, params string[] keyValues)
	{
		for (int i = 0; i < keyValues.Length; i += 2)
			File.AppendAllText(Path.Combine(run.data, "PlayerPrefs.txt"),
				Uri.EscapeDataString(keyValues[i]) + "\t" + Uri.EscapeDataString(keyValues[i + 1]) + "\n");
	}

	const string Left = "drag 0.8 0.5 0.2 0.5 0.3;wait 1;", Right = "drag 0.2 0.5 0.8 0.5 0.3;wait 1;";

	[Fact]
	public void StartShowsTheTutorialOnHomeAndLoopsTheHomeTune()
	{
		PlayerRun run = Run(new PlayerRun("home-start"), "wait 3;screen;wait 57");
		string[] s = Screens(run);
		Assert.Contains("text Episode Name: Episode 0", s[0]);
		Assert.Contains("text Level Name: 1. Tutorial", s[0]);
		Assert.Contains("text Episode Hint: Click numbers to change episodes", s[0]);
		Assert.Contains("text Slide Hint: Slide to change levels", s[0]);
		Assert.Contains("button \"Status\"", s[0]);
		Assert.Contains("button \"Play\"", s[0]);
		Assert.DoesNotContain("button \"Demo\"", s[0]);
		Assert.Contains("<ParseFile>: Episode0/Home", run.output);
		// The tune starts after the fade-in and, played by the demo path (Home has no PlayController), again when
		// the demo end delay (4 s) after its last note is over.
		double end = Taps.Notes("Episode0/Home").Max(n => n.frame + n.length) / 60.0;
		double[] resets = Regex.Matches(run.output, @"\[([\d.]+)\] <EventParser.Reset>").Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
		Assert.Equal(3, resets.Length);
		for (int i = 1; i < resets.Length; i++)
			Assert.InRange(resets[i] - resets[i - 1], end + 4, end + 4.05);
		Assert.Equal("", run.errors);
	}

	[Fact]
	public void BrowseByDragAndEpisodeButtonsShowsLevelsHintsAndStamps()
	{
		PlayerRun run = new PlayerRun("home-browse");
		Prefs(run, "Passed1", Crypto.Hash("Passed1"), "Master2", Crypto.Hash("Master2"));
		Run(run, "wait 3;" + Right + "screen;" + Left + "screen;" + Left + "screen;" + Left + Left + "screen;"
			+ "click 1;wait 2;screen;" + Right + "screen;" + Left + "screen;click 2;wait 2;screen;click 3;wait 2;"
			+ string.Concat(Enumerable.Repeat(Left, 9)) + "screen;" + Left + "screen;click 0;wait 2;screen");
		string[] s = Screens(run);
		string[] levels = { "0. 1. Tutorial", "0. 2. Breeze", "0. 3. Let's Have Fun", "0. 5. Move", "1. 1. Jingle Bells",
			"0. 9. Night Cruise",
			"1. 1. Jingle Bells", "2. 1. Silky Night", "3. 10. The Beauty", "3. 10. The Beauty", "0. 1. Tutorial" };
		Assert.Equal(levels.Length, s.Length);
		for (int i = 0; i < s.Length; i++)
		{
			Assert.Contains("text Episode Name: Episode " + levels[i][0], s[i]);
			Assert.Contains("text Level Name: " + levels[i].Substring(3) + "\n", s[i]);
		}
		Assert.Contains("texture Passed Stamp", s[1]);
		Assert.DoesNotContain("Master Stamp", s[1]);
		Assert.Contains("texture Master Stamp", s[2]);
		Assert.DoesNotContain("Passed Stamp", s[2]);
		Assert.DoesNotContain("Stamp", s[3]);
		Assert.Contains("text Hint Text: Please kindly support to purchase or share", s[3]);
		Assert.DoesNotContain("Hint Text", s[2]);
	}

	[Fact]
	public void ModeButtonTogglesAndIsKept()
	{
		PlayerRun run = Run(new PlayerRun("home-mode"), "wait 3;" + Left + "screen;click Mode:EASY;wait 0.2;screen;click Mode:HARD;wait 0.2;screen");
		string[] s = Screens(run);
		Assert.Contains("button \"Mode:EASY\"", s[0]);
		Assert.Contains("button \"Mode:HARD\"", s[1]);
		Assert.Contains("button \"Mode:EASY\"", s[2]);
		Assert.Contains("HardMode\t0", File.ReadAllText(Path.Combine(run.data, "PlayerPrefs.txt")));
	}

	[Fact]
	public void StatusButtonOpensTheWindowAndOkClosesIt()
	{
		PlayerRun run = Run(new PlayerRun("home-status"), "wait 3;click Status;wait 0.2;screen;click OK;wait 0.2;screen");
		string[] s = Screens(run);
		Assert.Contains("window \"Status\"", s[0]);
		foreach (string row in new[] { "Total High Score:", "Episode High Score:", "Level High Score:", "Episode Passed Ratio:", "Episode Master Ratio:" })
			Assert.Contains("label \"" + row + "\"", s[0]);
		Assert.Contains("label \"0 / 9\"", s[0]);
		Assert.DoesNotContain("window", s[1]);
	}

	[Fact]
	public void RelaunchKeepsTheLevelAndModeAndDropsTheHints()
	{
		// The game saves the selected level when a level (or Home) loads, so the user plays it before quitting.
		PlayerRun run = Run(new PlayerRun("home-relaunch"), "wait 3;" + Left + "click Mode:EASY;wait 0.2;click Play;wait 3;screen;quit");
		Assert.Contains("== screen: Breeze ==", run.output);
		string s = Screens(Run(run, "wait 3;screen"))[0];
		Assert.Contains("text Level Name: 2. Breeze", s);
		Assert.Contains("button \"Mode:HARD\"", s);
		Assert.DoesNotContain("Episode Hint", s);
		Assert.DoesNotContain("Slide Hint", s);
	}
}
