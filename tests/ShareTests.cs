/*
 * Plays the game in a separate player process, or inside the test process, by typing commands,
 * then checks the printed screens and the tab-separated feed and analytics files that sharing
 * leaves in the data folder. Level1 builds the command text for a full play of level 1, and the
 * result-page tests use it as a prefix. ShareRuleTests runs Program.Main inside the test process
 * with the console redirected, after Fresh has cleared the static state left by earlier runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>Plays level 1 (Breeze, easy) from a fresh Home, tapping its notes on time as the game's MidiParser reads them.</summary>
public static class Level1
{
	/// <summary>A slide to level 1 and Play, then a tap on every note but each skip-th, then the result page.</summary>
	public static string Play(int skip = 0)
	{
		var breeze = Taps.Notes("Episode0/Breeze Easy");
		Taps t = new Taps().Wait(180).Slide().Click("Play");
		// With skip 12 the filter is false for i = 11, 23, 35 and so on, so every twelfth note is
		// left untapped; with skip 0 every note is tapped.
		return t.Play(breeze, t.frame + Taps.intro, false, breeze.Count, i => skip == 0 || i % skip != skip - 1).Wait(720).text.ToString();
	}
}

/// <summary>
/// Both classes share the xUnit collection "engine", so xUnit runs their tests one after another,
/// never side by side.
/// </summary>
[Collection("engine")]
public class ShareTests
{
	// Home at level 4 ("5. Move"), which asks for a share today; the FB and Twitter buttons at the right edge.
	public const string ToMove = "wait 3;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;";
	public const string Fb = "tap 0.96 0.56;wait 1;", Twitter = "tap 0.96 0.44;wait 1;", Ok = "click OK;wait 0.1;";
	/// <summary>
	/// The button texts stop inside the printed position, so only the start of the coordinates has
	/// to match.
	/// </summary>
	const string FbButton = "button \"\" at (942, 299", TwitterButton = "button \"\" at (942, 391", AppText = "Just played Adlib and it's really great: ";

	/// <summary>
	/// Element 0 is whatever came before the first "screen" command, so s[1] is the first printed
	/// screen.
	/// </summary>
	static string[] Screens(PlayerRun run) { return run.output.Split("== screen:"); }
	static string[][] Rows(PlayerRun run, string file) { return File.ReadAllLines(Path.Combine(run.data, file)).Select(l => l.Split('\t')).ToArray(); }

	[Fact]
	public void ShareFromHomeUnlocksTheLevelForToday()
	{
		PlayerRun run = new PlayerRun("share-home");
		// A screen before the tap, one right after it, one a second later and one after OK show
		// the Share button, the wait label, the success label and then Play.
		run.Run(ToMove + "screen;tap 0.96 0.56;screen;wait 1;screen;" + Ok + "screen");
		string[] s = Screens(run);
		Assert.Contains("Level Name: 5. Move", s[1]);
		Assert.Contains(FbButton, s[1]);
		Assert.Contains(TwitterButton, s[1]);
		Assert.DoesNotContain("\"Play\"", s[1]);
		Assert.Contains("label \"Please wait...\"", s[2]);
		Assert.Contains("label \"The sharing was successful.\"", s[3]);
		Assert.Contains("button \"Play\"", s[4]);
		Assert.Contains("unlockAchievement ID = CgkIzo-4mYEOEAIQLQ", run.output);
		// Single() requires that exactly one post was written.
		Assert.Equal(new[] { "Facebook", AppText, SocialController.fbLink, "", "0" }, Rows(run, "feed.txt").Single());
		Assert.Equal(new[] { "Facebook", "Episode0/Move", AppText, "-1" }, Rows(run, "analytics.txt").Single());

		// The same data folder on the next day shows the level locked again, so the unlock lasts
		// only for the day of the share.
		run.Run(ToMove + "screen", "2026-03-11 12:00:00");
		Assert.Contains("Level Name: 5. Move", run.Screen);
		Assert.DoesNotContain("\"Play\"", run.Screen);
		Assert.Contains(FbButton, run.Screen);
	}

	[Fact]
	public void ShareFromTheResultPageWithTheScreenshot()
	{
		PlayerRun run = new PlayerRun("share-result");
		// A new Google user name each run keeps scores from other runs out of this one.
		run.Run(Level1.Play() + "screen;" + Fb + Ok + "screen;" + Twitter + Ok + "screen", "2026-03-10 12:00:00", "en_US.UTF-8", "--google-user", "share-" + Guid.NewGuid());
		string[] s = Screens(run);
		Assert.Contains("texture Master Stamp", s[1]);
		Assert.Contains(FbButton, s[1]);
		Assert.DoesNotContain(FbButton, s[2]);
		Assert.Contains(TwitterButton, s[2]);
		Assert.DoesNotContain(TwitterButton, s[3]);
		string[][] feed = Rows(run, "feed.txt");
		Assert.Equal(2, feed.Length);
		// The Master grade comes from tapping every note; the Twitter row below repeats this
		// message with empty link and image columns.
		Assert.Matches("^Just played Adlib <Breeze> level with [0-9,]+ score, <Master> grade and wanna share it with you: " + SocialController.fbLink + "$", feed[0][1]);
		Assert.True(long.Parse(feed[0][4]) > 0);
		Assert.Equal(new[] { "Twitter", feed[0][1], "", "", "0" }, feed[1]);
		string[] hits = Rows(run, "analytics.txt").Select(r => r[0] + " " + r[1]).ToArray();
		Assert.Contains("Episode0/Breeze (Easy) HighScore", hits);
		Assert.Contains("Episode0/Breeze (Easy) Grade", hits);
		// Apart from the score and grade hits, there must be exactly these two share hits, in this
		// order.
		Assert.Equal(new[] { "Facebook Episode0/Breeze", "Twitter Episode0/Breeze" }, hits.Where(h => !h.StartsWith("Episode0/Breeze (Easy)")));
	}

	[Fact]
	public void TheResultPageMessageFollowsDemoPausePassedAndEnd()
	{
		PlayerRun run = new PlayerRun("share-messages");
		// A demo (Facebook with the screenshot), then a play paused at once, resumed and left to end unplayed.
		run.Run("wait 3;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;click Demo;wait 110;" + Fb + Ok + "click Home;wait 3;click Play;wait 10;tap 0.05 0.95;wait 2;"
			+ Twitter + Ok + "click Resume;wait 110;" + Twitter + Ok + Fb + Ok);
		string[][] feed = Rows(run, "feed.txt");
		Assert.Equal(new[] { "Facebook", AppText + SocialController.fbLink, "", "" }, feed[0].Take(4));
		Assert.True(long.Parse(feed[0][4]) > 0);
		Assert.Equal(AppText + SocialController.fbLink, feed[1][1]);
		// The play left to end unplayed gives a negative score and no grade, so the message has no
		// grade part.
		Assert.Matches("^Just played Adlib <Breeze> level with -[0-9,]+ score and wanna share it with you. " + SocialController.fbLink + "$", feed[2][1]);
		// In the Facebook row the link moves out of the message into its own column, and a
		// trailing space is left where it was.
		Assert.Equal(new[] { "Facebook", feed[2][1].Replace(" " + SocialController.fbLink, " "), SocialController.fbLink, "", "0" }, feed[3]);

		PlayerRun passed = new PlayerRun("share-passed");
		// Missing every twelfth note lowers the grade from Master to Passed.
		passed.Run(Level1.Play(12) + Twitter, "2026-03-10 12:00:00", "en_US.UTF-8", "--google-user", "share-" + Guid.NewGuid());
		Assert.Matches("^Twitter\tJust played Adlib <Breeze> level with [0-9,]+ score, <Passed> grade and wanna share it with you: ", File.ReadAllText(Path.Combine(passed.data, "feed.txt")));
	}
}

/// <summary>Tests that run the engine in this process: one at a time, with the other in-process tests.</summary>
[Collection("engine")]
public class ShareRuleTests
{
	/// <summary>Starts the player afresh in this process with a new --data folder, typed commands and their output.</summary>
	internal static string RunInProcess(string name, string commands)
	{
		Fresh(name);
		// The console streams are saved here and put back in finally, so a throwing Main cannot
		// leave them redirected.
		TextReader stdin = Console.In;
		TextWriter stdout = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetIn(new StringReader(commands.Replace(";", "\n")));
		Console.SetOut(output);
		try
		{
			// Main reads the commands from the redirected Console.In.
			Program.Main(new[] { "--data", Engine.dataPath, "--platform", "Android", "--google-user", name });
		}
		finally
		{
			Console.SetIn(stdin);
			Console.SetOut(stdout);
		}
		return output.ToString();
	}

	/// <summary>A new device folder; the objects and the plugins' listeners of earlier in-process runs are gone.</summary>
	internal static void Fresh(string name)
	{
		// A copy is walked, so Destroy may change Engine.objects without disturbing the loop.
		foreach (GameObject go in Engine.objects.ToArray())
			UnityEngine.Object.Destroy(go);
		// Each public field is set with a null target, which clears it as a static field.
		foreach (Type t in new[] { typeof(FacebookManager), typeof(TwitterManager), typeof(GPGManager) })
			foreach (FieldInfo f in t.GetFields())
				f.SetValue(null, null);
		// The PlayerRun is built only for its new folder; it starts no process.
		Engine.dataPath = new PlayerRun(name).data;
		PlayerPrefs.Reload();
	}

	[Fact]
	public void AFailedShareSaysSoAndLeavesTheButtonToRetry()
	{
		// Only the first post fails, so the second Facebook tap in the script succeeds.
		Facebook.failNextPost = "500: internal server error";
		string[] s = RunInProcess("share-fail", ShareTests.ToMove + ShareTests.Fb + "screen;" + ShareTests.Ok + "screen;" + ShareTests.Fb + "screen").Split("== screen:");
		Assert.Contains("label \"The sharing was fail.", s[1]);
		// After the failure the share button stays and Play stays hidden, so the user can retry.
		Assert.Contains("button \"\" at (942, 299", s[2]);
		Assert.DoesNotContain("\"Play\"", s[2]);
		Assert.Contains("label \"The sharing was successful.\"", s[3]);
		Assert.Contains("Facebook\t", File.ReadAllText(Path.Combine(Engine.dataPath, "feed.txt")));
	}
}
