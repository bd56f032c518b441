using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>Plays level 1 (Breeze, easy) from a fresh Home, tapping its notes on time as computed from its MIDI.</summary>
public static class Level1
{
	public const string Open = "wait 3;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;click Play;";
	const int openFrames = 180 + 19 + 90 + 2;
	static readonly int[] whiteKeys = { 60, 62, 64, 65, 67, 69, 71, 72 };

	// The frame play starts on, as the log tells it (PlayController starts the frame after).
	static readonly Lazy<int> start = new Lazy<int>(() =>
	{
		PlayerRun probe = new PlayerRun("probe");
		string line = probe.Run(Open + "wait 4").Split('\n').First(l => l.Contains("easyKeyboard"));
		return (int)Math.Round(double.Parse(line.Substring(1, line.IndexOf(']') - 1), CultureInfo.InvariantCulture) * 60);
	});

	/// <summary>Open, then a tap on every note but each skip-th, then the result page.</summary>
	public static string Play(int skip = 0)
	{
		byte[] d = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Episode0", "Breeze Easy.bytes"));
		List<(int tick, int key)> notes = new List<(int, int)>();
		int tempo = 0;
		for (int p = 14, end; p < d.Length; p = end)
		{
			end = p + 8 + (d[p + 4] << 24 | d[p + 5] << 16 | d[p + 6] << 8 | d[p + 7]);
			for (int q = p + 8, tick = 0, status = 0; q < end;)
			{
				tick += Var(d, ref q);
				if (d[q] == 0xFF)
				{
					int type = d[q + 1];
					q += 2;
					int length = Var(d, ref q);
					if (type == 0x51)
						tempo = (int)(60000000.0 / (d[q] << 16 | d[q + 1] << 8 | d[q + 2]));
					q += length;
					continue;
				}
				if (d[q] >= 0x80)
					status = d[q++];
				if ((status & 0xF0) == 0x90 && d[q + 1] > 0)
					notes.Add((tick, d[q]));
				q += (status & 0xE0) == 0xC0 ? 1 : 2;
			}
		}
		notes.Sort();
		int ticksPerSecond = tempo * 480 / 60, frame = openFrames;
		string commands = Open;
		for (int i = 0; i < notes.Count; i++)
		{
			int touch = start.Value + (int)Math.Round(notes[i].tick * 60.0 / ticksPerSecond);
			if (skip > 0 && i % skip == skip - 1)
				continue;
			float x = (Array.IndexOf(whiteKeys, notes[i].key) + 2.5f) / 10;
			commands += "wait " + ((touch - 1 - frame) / 60.0).ToString("R", CultureInfo.InvariantCulture) + ";tap " + x.ToString(CultureInfo.InvariantCulture) + " 0.02;";
			frame = touch + 1;
		}
		return commands + "wait 12;";
	}

	static int Var(byte[] d, ref int q)
	{
		int v = 0;
		do v = v << 7 | d[q] & 0x7F; while (d[q++] >= 0x80);
		return v;
	}
}

public class ShareTests
{
	// Home at level 4 ("5. Move"), which asks for a share today; the FB and Twitter buttons at the right edge.
	public const string ToMove = "wait 3;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;drag 0.8 0.5 0.2 0.5 0.3;wait 1.5;";
	public const string Fb = "tap 0.96 0.56;wait 1;", Twitter = "tap 0.96 0.44;wait 1;", Ok = "click OK;wait 0.1;";
	const string FbButton = "button \"\" at (942, 299", TwitterButton = "button \"\" at (942, 391", AppText = "Just played Adlib and it's really great: ";

	static string[] Screens(PlayerRun run) { return run.output.Split("== screen:"); }
	static string[][] Rows(PlayerRun run, string file) { return File.ReadAllLines(Path.Combine(run.data, file)).Select(l => l.Split('\t')).ToArray(); }

	[Fact]
	public void ShareFromHomeUnlocksTheLevelForToday()
	{
		PlayerRun run = new PlayerRun("share-home");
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
		Assert.Equal(new[] { "Facebook", AppText, SocialController.fbLink, "", "0" }, Rows(run, "feed.txt").Single());
		Assert.Equal(new[] { "Facebook", "Episode0/Move", AppText, "-1" }, Rows(run, "analytics.txt").Single());

		run.Run(ToMove + "screen", "2026-03-11 12:00:00");
		Assert.Contains("Level Name: 5. Move", run.Screen);
		Assert.DoesNotContain("\"Play\"", run.Screen);
		Assert.Contains(FbButton, run.Screen);
	}

	[Fact]
	public void ShareFromTheResultPageWithTheScreenshot()
	{
		PlayerRun run = new PlayerRun("share-result");
		run.Run(Level1.Play() + "screen;" + Fb + Ok + "screen;" + Twitter + Ok + "screen", "2026-03-10 12:00:00", "en_US.UTF-8", "--google-user", "share-" + Guid.NewGuid());
		string[] s = Screens(run);
		Assert.Contains("texture Master Stamp", s[1]);
		Assert.Contains(FbButton, s[1]);
		Assert.DoesNotContain(FbButton, s[2]);
		Assert.Contains(TwitterButton, s[2]);
		Assert.DoesNotContain(TwitterButton, s[3]);
		string[][] feed = Rows(run, "feed.txt");
		Assert.Equal(2, feed.Length);
		Assert.Matches("^Just played Adlib <Breeze> level with [0-9,]+ score, <Master> grade and wanna share it with you: " + SocialController.fbLink + "$", feed[0][1]);
		Assert.True(long.Parse(feed[0][4]) > 0);
		Assert.Equal(new[] { "Twitter", feed[0][1], "", "", "0" }, feed[1]);
		string[] hits = Rows(run, "analytics.txt").Select(r => r[0] + " " + r[1]).ToArray();
		Assert.Contains("Episode0/Breeze (Easy) HighScore", hits);
		Assert.Contains("Episode0/Breeze (Easy) Grade", hits);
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
		Assert.Matches("^Just played Adlib <Breeze> level with -[0-9,]+ score and wanna share it with you. " + SocialController.fbLink + "$", feed[2][1]);
		Assert.Equal(new[] { "Facebook", feed[2][1].Replace(" " + SocialController.fbLink, " "), SocialController.fbLink, "", "0" }, feed[3]);

		PlayerRun passed = new PlayerRun("share-passed");
		passed.Run(Level1.Play(12) + Twitter, "2026-03-10 12:00:00", "en_US.UTF-8", "--google-user", "share-" + Guid.NewGuid());
		Assert.Matches("^Twitter\tJust played Adlib <Breeze> level with [0-9,]+ score, <Passed> grade and wanna share it with you: ", File.ReadAllText(Path.Combine(passed.data, "feed.txt")));
	}
}

/// <summary>Tests that run the engine in this process: one at a time, with the other in-process tests.</summary>
[Collection("engine")]
public class ShareRuleTests
{
	/// <summary>Starts the player afresh in this process with a new --data folder, typed commands and their output.</summary>
	static string RunInProcess(string name, string commands)
	{
		Fresh(name);
		TextReader stdin = Console.In;
		TextWriter stdout = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetIn(new StringReader(commands.Replace(";", "\n")));
		Console.SetOut(output);
		try
		{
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
		foreach (GameObject go in Engine.objects.ToArray())
			UnityEngine.Object.Destroy(go);
		foreach (Type t in new[] { typeof(FacebookManager), typeof(TwitterManager), typeof(GPGManager) })
			foreach (FieldInfo f in t.GetFields())
				f.SetValue(null, null);
		Engine.dataPath = new PlayerRun(name).data;
		PlayerPrefs.Reload();
	}

	[Fact]
	public void AFailedShareSaysSoAndLeavesTheButtonToRetry()
	{
		Facebook.failNextPost = "500: internal server error";
		string[] s = RunInProcess("share-fail", ShareTests.ToMove + ShareTests.Fb + "screen;" + ShareTests.Ok + "screen;" + ShareTests.Fb + "screen").Split("== screen:");
		Assert.Contains("label \"The sharing was fail.", s[1]);
		Assert.Contains("button \"\" at (942, 299", s[2]);
		Assert.DoesNotContain("\"Play\"", s[2]);
		Assert.Contains("label \"The sharing was successful.\"", s[3]);
		Assert.Contains("Facebook\t", File.ReadAllText(Path.Combine(Engine.dataPath, "feed.txt")));
	}

	[Fact]
	public void HasSharedTodayOnlyOnTheDateSavedToday()
	{
		Fresh("share-date");
		SocialController social = new SocialController();
		Assert.False(social.hasSharedToday);
		foreach (int days in new[] { 0, -1 })
		{
			DateTime day = DateTime.Now.AddDays(days);
			PlayerPrefs.SetString("ShareDate", day.Year + "," + day.Month + "," + day.Day + ",");
			Assert.Equal(days == 0, social.hasSharedToday);
		}
	}
}
