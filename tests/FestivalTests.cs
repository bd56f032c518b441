/*
 * Drives the player through PlayerRun command scripts and checks the printed screens, the log and
 * the files left in the run's data folder. One run uses a clock inside the Christmas festival and
 * checks the festival tune, banners and share text. Two runs use Chinese locales. Three runs share
 * one data folder: they show the FPS text and click effect, then reset the preferences so that the
 * following launch upgrades the records and shows the hints again.
 */
using System.IO;
using Xunit;

/// <summary>Festivals under faketime, the language from LANG, and the development aids on Home.</summary>
public class FestivalTests
{
	// From Home to level 5 (a level to share for).
	const string toLevel5 = "drag 0.8 0.5 0.2 0.5 0.3;wait 2;drag 0.8 0.5 0.2 0.5 0.3;wait 2;drag 0.8 0.5 0.2 0.5 0.3;wait 2;drag 0.8 0.5 0.2 0.5 0.3;wait 2";

	// The screens a run printed, in order.
	static string[] Screens(PlayerRun run) { return run.output.Split("== screen: "); }

	[Fact]
	public void XmasHomePlaysJingleBellsWithBannersAndTheResultShareStartsWithTheGreeting()
	{
		PlayerRun run = new PlayerRun("xmas");
		// The second argument sets the clock the player sees, which places this run within the
		// Christmas festival.
		run.Run("wait 3;screen;" + toLevel5 + ";click Demo;wait 16;screen;tap 0.9595 0.561;wait 2;click OK;wait 0.1;click Home;screen", "2026-12-24 12:00:00");
		// Splitting on the marker leaves the output before the first screen in element 0, so the
		// first screen is screens[1].
		string[] screens = Screens(run);
		Assert.Contains("<ParseFile>: Episode1/Jingle Bells", run.output);
		Assert.Contains("texture Merry Xmas", screens[1]);
		// Each screen's text begins with its scene name, so StartsWith shows which scene was
		// showing.
		Assert.StartsWith("Move", screens[2]);
		Assert.Contains("texture Merry Xmas", screens[2]);
		Assert.StartsWith("Facebook\tMerry Xmas! Just played Adlib", File.ReadAllText(Path.Combine(run.data, "feed.txt")));
		Assert.StartsWith("Move", screens[3]);
		Assert.DoesNotContain("Merry Xmas", screens[3]);
	}

	[Theory]
	[InlineData("zh_TW.UTF-8", "1. 教學", "開始", "除黑鍵外琴鍵是可動的")]
	[InlineData("zh_CN.UTF-8", "1. 教程", "开始", "除黑键外琴键是可动的")]
	public void LocaleFromLangPicksTheLanguageOfHomeAndTutorial(string lang, string level, string play, string firstStep)
	{
		PlayerRun run = new PlayerRun("lang");
		// The Play button carries the localized label, so the click must use it.
		run.Run("wait 3;screen;click " + play + ";wait 3;screen", lang: lang);
		string[] screens = Screens(run);
		Assert.Contains("text Level Name: " + level, screens[1]);
		Assert.Contains("button \"" + play + "\"", screens[1]);
		Assert.StartsWith("Tutorial", screens[2]);
		Assert.Contains("text Tutorial Text: " + firstStep, screens[2]);
	}

	[Fact]
	public void FpsTextClickEffectAndResetMakeTheNextLaunchAFirstLaunch()
	{
		PlayerRun run = new PlayerRun("devaids");
		run.Run("wait 3;screen;tap 0.04 0.6;wait 0.3;screen;wait 0.2;screen");
		string[] screens = Screens(run);
		Assert.Contains("text FPS Counter: 60 fps", screens[1]);
		Assert.DoesNotContain("Button Effect", screens[2]);
		// The effect is missing 0.3 s after the tap and present 0.2 s later, so it appears with a
		// delay.
		Assert.Contains("Button Effect(Clone) x1", screens[3]);
		Assert.Contains("RecordVersion", File.ReadAllText(Path.Combine(run.data, "PlayerPrefs.txt")));
		// This run reuses the data folder of the first one, so it starts from the PlayerPrefs
		// written there.
		run.Run("wait 3;screen;click Reset;wait 1");
		Assert.DoesNotContain("Episode Hint", run.Screen);
		Assert.Contains("Delete PlayerPerf settings", run.output);
		// After Reset the preferences file is empty, so the third launch runs the upgrade and
		// shows the first-launch hints again.
		Assert.Equal("", File.ReadAllText(Path.Combine(run.data, "PlayerPrefs.txt")).Trim());
		run.Run("wait 3;screen");
		Assert.Contains("<UpgradeRecords>", run.output);
		Assert.Contains("text Episode Hint", run.Screen);
	}
}
