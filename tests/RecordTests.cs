/*
 * Tests how the player keeps level records: on the device in PlayerPrefs.txt, in a per-user cloud
 * file that the tests seed and read directly, and through the Google Play and Game Center
 * sign-ins. Each RecordTests case launches the player with a --google-user argument, then checks
 * its output, its last printed screen and the files beside its data folder. RecordRuleTests
 * instead calls RecordController in process, after ShareRuleTests.Fresh, and reads PlayerPrefs and
 * the engine's data folder back.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class RecordTests
{
	/// <summary>
	/// Date and Lang repeat PlayerRun.Run's defaults, but they must be passed here because the
	/// sign-in arguments follow them as params; Status ends with a semicolon so that more commands
	/// can be appended.
	/// </summary>
	const string Date = "2026-03-10 12:00:00", Lang = "en_US.UTF-8", Status = "click Status;wait 0.5;screen;";

	/// <summary>
	/// Each call gives a new user, so each test gets its own cloud folder.
	/// </summary>
	static string User() { return "u" + Guid.NewGuid().ToString("N").Substring(0, 8); }
	/// <summary>
	/// The ".." makes runs made with sameCloud share one file, e.g. data
	/// .../records-first-1a2b3c4d/records-first gives
	/// .../records-first-1a2b3c4d/cloud/&lt;user&gt;/0.txt.
	/// </summary>
	static string Cloud(PlayerRun run, string user) { return Path.GetFullPath(Path.Combine(run.data, "..", "cloud", user, "0.txt")); }
	/// <summary>
	/// Creates the folder first, so a cloud list can be seeded before the player ever runs.
	/// </summary>
	static void SetCloud(PlayerRun run, string user, string list)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(Cloud(run, user)));
		File.WriteAllText(Cloud(run, user), list);
	}
	/// <summary>
	/// Reads the score with its thousands commas, e.g. "12,345", from the last screen; it returns
	/// an empty string when no score is shown.
	/// </summary>
	static string Score(PlayerRun run) { return Regex.Match(run.Screen, "Score Value: ([0-9,]+)").Groups[1].Value; }
	// The Status window's value rows: total, episode, level high score, passed and master ratio.
	static string Row(string value, int row) { return "label \"" + value + "\" at (614, " + new[] { 218, 273, 328, 383, 439 }[row] + ","; }

	[Fact]
	public void DeviceRecordsAreKeptAndReadBackAtStart()
	{
		PlayerRun run = new PlayerRun("records-device");
		run.Run(Level1.Play() + "screen", Date, Lang, "--google-user", User());
		string score = Score(run);
		// The empty user makes sign-in fail, so the Status values can only come from the device
		// records.
		run.Run("wait 3;" + Status, Date, Lang, "--google-user", "");
		Assert.Contains("authenticationFailedEvent", run.output);
		Assert.Contains(Row(score, 0), run.Screen);
		Assert.Contains(Row("1 / 9", 3), run.Screen);
		Assert.Contains(Row("1 / 9", 4), run.Screen);
		string prefs = File.ReadAllText(Path.Combine(run.data, "PlayerPrefs.txt"));
		Assert.Contains("HighScore1\t", prefs);
		Assert.Contains("PlayCount\t", prefs);
		// The plain digits must not appear: RecordRuleTests stores a high score as the score
		// shifted 8 bits with a checksum byte.
		Assert.DoesNotContain(score.Replace(",", ""), prefs);
	}

	[Fact]
	public void SignInSyncsTheRecordsWithTheCloud()
	{
		string user = User();
		PlayerRun first = new PlayerRun("records-first"), second = new PlayerRun("records-second", first);
		first.Run(Level1.Play() + "screen", Date, Lang, "--google-user", user);
		string score = Score(first).Replace(",", "");
		// The cloud entry is Level, the level, its score, passed and master flags, each followed
		// by a comma.
		Assert.Equal("Level,1," + score + ",1,1,", File.ReadAllText(Cloud(first, user)));
		// The second device has no records of its own, so the high score and Master stamp must
		// arrive from the shared cloud file.
		second.Run("wait 3;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;screen", Date, Lang, "--google-user", user);
		Assert.Contains("set level 1 high score = " + score, second.output);
		Assert.Contains("Level Name: 2. Breeze", second.Screen);
		Assert.Contains("texture Master Stamp", second.Screen);
	}

	[Fact]
	public void AnotherGoogleUserAsksToChangeUser()
	{
		string one = User(), two = User();
		PlayerRun run = new PlayerRun("records-change");
		SetCloud(run, one, "Level,1,5000,1,0,");
		SetCloud(run, two, "Level,2,7000,1,1,");
		run.Run("wait 3", Date, Lang, "--google-user", one);
		Assert.Contains("set level 1 high score = 5000", run.output);

		// Signing in as a second user raises Change User; Yes wipes the device records and loads
		// that user's cloud list.
		run.Run("wait 3;screen;click Yes;wait 1;" + Status, Date, Lang, "--google-user", two);
		string[] s = run.output.Split("== screen:");
		Assert.Contains("modal window \"Change User\"", s[1]);
		Assert.Contains("<DeleteAllDeviceRecords>", s[1]);
		Assert.Contains("set level 2 high score = 7000", s[1]);
		Assert.Contains(Row("7,000", 0), s[2]);
		Assert.Contains(Row("1 / 9", 4), s[2]);

		// Declined, then signed in again from Status: the user is checked again; declined once more.
		run.Run("wait 3;click No;wait 1;" + Status + "click OFF;wait 1;screen;click No;wait 1;" + Status, Date, Lang, "--google-user", one);
		// Split index 2 is the screen printed after OFF, where signing in again brings the dialog
		// back.
		Assert.Contains("modal window \"Change User\"", run.output.Split("== screen:")[2]);
		Assert.Contains("<PlatGameServices.signOut>", run.output);
		Assert.Contains("button \"OFF\"", run.Screen);
		Assert.DoesNotContain("\"Boards\"", run.Screen);
		// After the second No, the device still holds user two's records.
		Assert.Contains(Row("7,000", 0), run.Screen);
		Assert.Contains("GooglePlay\t0", File.ReadAllText(Path.Combine(run.data, "PlayerPrefs.txt")));
	}

	[Fact]
	public void AchievementsAndBoardsShowWhatWasUnlocked()
	{
		string user = User();
		PlayerRun run = new PlayerRun("records-achieve");
		run.Run(Level1.Play() + "click Home;wait 4;" + Status + "click Boards;click Achieve.;wait 0.2", Date, Lang, "--google-user", user);
		Assert.Contains("button \"Boards\"", run.Screen);
		// The regex requires a positive score with no leading zero.
		Assert.Matches("Google Play Leaderboards of " + user + ": CgkIzo-4mYEOEAIQAQ = [1-9][0-9]*\n", run.output);
		// Single fails unless exactly one output line lists this user's achievements.
		string unlocked = run.output.Split('\n').Single(l => l.Contains("Google Play Achievements of " + user));
		// first passed, first master, combos of 30 and 100, notes 50 and 100, a score of 100,000, and not combo 200
		foreach (string id in new[] { "Ew", "FA", "GQ", "Gg", "HA", "HQ", "KQ" })
			Assert.Contains("CgkIzo-4mYEOEAIQ" + id + " unlocked", unlocked);
		Assert.DoesNotContain("CgkIzo-4mYEOEAIQGw", unlocked);
	}

	[Fact]
	public void OnIPhoneGameCenterSignsInAndThePlatformSwitches()
	{
		string user = User();
		PlayerRun run = new PlayerRun("records-iphone");
		SetCloud(run, user, "Level,1,5000,1,0,");
		run.Run("wait 3;" + Status + "click Boards;tap 0.159 0.721;wait 0.2;screen;click OFF;wait 0.5;screen;click OK;wait 0.1;" + Status + "click OK;wait 0.1;" + Status,
			Date, Lang, "--platform", "IPhonePlayer", "--google-user", user);
		string[] s = run.output.Split("== screen:");
		Assert.Contains("<HandleAuthenticate> result = True", s[0]);
		Assert.Contains("gamePlatform = GameCenter", s[0]);
		Assert.Contains("button \"Boards\"", s[1]);
		Assert.DoesNotContain("\"OFF\"", s[1]);
		Assert.Contains("Game Center leaderboards:", s[1]);
		Assert.Contains("<togglePlatform> gamePlatform = GooglePlay", s[1]);
		Assert.Contains("button \"OFF\"", s[2]);
		Assert.DoesNotContain("\"Boards\"", s[2]);
		Assert.Contains("set level 1 high score = 5000", s[2]);
		Assert.Contains("button \"ON\"", s[3]);
		Assert.Contains("button \"Boards\"", s[3]);
		// Switching platforms back and forth triggers the Google Play update only once.
		Assert.Single(Regex.Matches(run.output, "<UpdateGooglePlay>"));
		Assert.Contains("submitScore Total High Score = 5000", s[3]);
		Assert.Contains("UpdateGooglePlay\t1", File.ReadAllText(Path.Combine(run.data, "PlayerPrefs.txt")));
	}

	[Fact]
	public void TheCloudListMergesKeepingTheBetterSide()
	{
		string user = User();
		PlayerRun run = new PlayerRun("records-merge");
		SetCloud(run, user, "Level,1,9000,1,1,");
		run.Run("wait 3", Date, Lang, "--google-user", user);
		// Level 1 worse in the cloud, level 2 better, an unparsable score, trailing fields, an unknown and an unparsable level.
		SetCloud(run, user, "Level,1,100,0,0,Level,2,5000,1,0,note,Level,3,abc,1,0,Level,77,9,x,Level,zz,1,");
		run.Run("wait 3", Date, Lang, "--google-user", user);
		Assert.DoesNotContain("set level 1", run.output);
		Assert.Contains("set level 2 high score = 5000\n", run.output);
		Assert.Contains("set level 2 passed", run.output);
		Assert.DoesNotContain("set level 2 master", run.output);
		Assert.Contains("set level 3 passed", run.output);
		Assert.DoesNotContain("set level 3 high score", run.output);
		// Level 1 keeps the device's 9000,1,1 over the cloud's 100,0,0; the rest is the list
		// exactly as the player writes it back.
		Assert.Equal("Level,1,9000,1,1,Level,2,5000,1,0,note,,Level,77,9,x,Level,40,1", File.ReadAllText(Cloud(run, user)));
	}
}

[Collection("engine")]
public class RecordRuleTests
{
	[Fact]
	public void UpgradeRecordsOnceKeepingOnlyGoodValues()
	{
		ShareRuleTests.Fresh("records-upgrade");
		// 1000 << 8 is 256000, and the low byte holds the checksum; HighScore2's checksum is off
		// by one, so it must be rejected.
		PlayerPrefs.SetInt("HighScore1", 1000 << 8 | Crypto.CheckSum(1000));
		PlayerPrefs.SetInt("HighScore2", 2000 << 8 | (byte)(Crypto.CheckSum(2000) + 1));
		int[] scores = new int[LevelController.maxLevel + 1];
		bool[] passed = new bool[scores.Length], master = new bool[scores.Length];
		RecordController.GetRecordsFromPerfs(scores, passed, master);
		// Index 0 is unused; levels start at 1.
		Assert.Equal(new[] { 0, 1000, 0 }, scores.Take(3));
		// A rejected record is also deleted from PlayerPrefs.
		Assert.False(PlayerPrefs.HasKey("HighScore2"));

		PlayerPrefs.SetString("HighScore3", "not a record");
		PlayerPrefs.SetString("Passed1", "not a hash");
		PlayerPrefs.SetString("Master1", Crypto.Hash("Master1"));
		// A second pass reads the strings set above: a string where a record is expected leaves
		// the score at 0, a bad hash leaves passed false, and Master1's own hash sets master.
		RecordController.GetRecordsFromPerfs(scores, passed, master);
		Assert.Equal(new[] { 0, 1000, 0, 0 }, scores.Take(4));
		Assert.False(passed[1]);
		Assert.True(master[1]);
	}

	[Fact]
	public void AJumpToTwoHundredCombosUnlocksOnlyTheTopTier()
	{
		ShareRuleTests.Fresh("records-tiers");
		// Unlocks are written to googleplay.txt under this player name; the name is set back to
		// player1 afterwards.
		PlayGameServices.localPlayerName = "tiers";
		PlayGameServices.authenticate();
		Engine.Frame();
		RecordController.Reset();
		// Jumping straight to 200 and then 250 must add only the single top-tier line, not the
		// lower combo tiers.
		RecordController.CheckCombo(200);
		RecordController.CheckCombo(250);
		PlayGameServices.localPlayerName = "player1";
		string[] unlocked = File.ReadAllLines(Path.Combine(Engine.dataPath, "googleplay.txt"));
		Assert.Equal("achievement\ttiers\tCgkIzo-4mYEOEAIQGw", unlocked.Single());
	}
}
