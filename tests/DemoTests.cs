using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The demo of a level, the short demo of a locked level, and the Tutorial, run from Home.</summary>
public class DemoTests
{
	const string ToLevel1 = "wait 3;drag 0.8 0.5 0.2 0.5 0.3;wait 2;";
	const string ToLevel4 = ToLevel1 + "drag 0.8 0.5 0.2 0.5 0.3;wait 2;drag 0.8 0.5 0.2 0.5 0.3;wait 2;drag 0.8 0.5 0.2 0.5 0.3;wait 2;";
	// Keys at the bottom of a 4:3 screen (PlayController.GetKey): x 0.2 is key 0, 0.35 key 2, 0.45 key 4.
	// The tutorial up to step 5, its note stopped at the Target and waiting for key 0.
	const string TutorialToStep5 = "wait 3;click Play;wait 6;click Next;wait 2;click Next;wait 2;click Next;wait 5;click Next;wait 4;";
	const string LongNoteToStep9 = "click Next;wait 5;click Next;wait 4;";

	static string[] Screens(PlayerRun run)
	{
		Assert.Equal("", run.errors);
		return run.output.Split("== screen:");
	}

	static float LogTime(string output, string line)
	{
		Match m = Regex.Match(output, @"\[([\d.]+)\] " + Regex.Escape(line));
		Assert.True(m.Success, line);
		return float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void DemoOfLevel1PlaysUnjudgedToItsEndThenTheDemoResultPageAndNextGoesOnDemoing()
	{
		PlayerRun run = new PlayerRun("demo");
		run.Run(ToLevel1 + "click Demo;wait 5;screen;wait 15;tap 0.2 0.02;tap 0.35 0.02;tap 0.45 0.02;screen;wait 90;screen;click Next;wait 6;screen");
		string[] s = Screens(run);
		Assert.Contains("Breeze ==", s[1]);
		Assert.Contains("note at", s[1]);
		Assert.DoesNotContain("Start Page", s[1]);
		// Taps are not judged and nothing scores.
		Assert.DoesNotMatch("mesh .*: (Perfect|Good|Ok|Miss)", s[2]);
		Assert.DoesNotContain("Score Value", s[2]);
		// The screenshot for sharing is written under --data and deleted when the scene goes.
		Assert.Matches("Screenshot1 has been taken[^=]*== screen[^<]*Delete image file", run.output);
		foreach (string button in new[] { "Comment", "Again", "Home", "Next" })
			Assert.Contains("button \"" + button + "\"", s[3]);
		Assert.DoesNotContain("Score Label", s[3]);
		Assert.Contains("Let's Have Fun ==", s[4]);
		Assert.Contains("note at", s[4]);
		Assert.DoesNotContain("Start Page", s[4]);
		// No record is kept.
		Assert.False(File.Exists(Path.Combine(run.data, "analytics.txt")));
	}

	[Fact]
	public void LockedDemoOfLevel4PlaysOnlyTheTenSecondsFrom60To70ThenItsResultAndTheLockStays()
	{
		PlayerRun run = new PlayerRun("locked-demo");
		run.Run(ToLevel4 + "screen;click Demo;wait 2;screen;wait 14;screen;click Home;wait 6;screen");
		string[] s = Screens(run);
		Assert.Contains("Level Name: 5. Move", s[1]);
		Assert.DoesNotContain("button \"Play\"", s[1]);
		Assert.Contains("Demo Text: This is free short demo", s[2]);
		Assert.Contains("note at", s[2]);
		Assert.DoesNotContain("Start Page", s[2]);
		Assert.Contains("button \"Home\"", s[3]);
		Assert.DoesNotContain("button \"Comment\"", s[3]);
		// The notes of 60 s are made one flight time (480 / tempo s) ahead, and the demo ends when the tune reaches 70 s.
		float start = LogTime(run.output, "<LoadLevel> Move");
		int tempo = int.Parse(Regex.Match(run.output.Substring(run.output.IndexOf("<LoadLevel>")), @"Tempo = (\d+)").Groups[1].Value);
		float end = LogTime(run.output, "Screenshot1 has been taken");
		Assert.InRange(end - start, 10 + 480 / tempo, 10 + 480 / tempo + 0.1f);
		Assert.Contains("Home ==", s[4]);
		Assert.Contains("Level Name: 5. Move", s[4]);
		Assert.Contains("button \"Demo\"", s[4]);
		Assert.DoesNotContain("button \"Play\"", s[4]);
		Assert.DoesNotContain("License", File.ReadAllText(Path.Combine(run.data, "PlayerPrefs.txt")));
	}

	[Fact]
	public void TutorialFromHomeLeadsTheStepsThenPlaysItsSongToTheResultPage()
	{
		PlayerRun run = new PlayerRun("tutorial");
		run.Run("wait 3;click Play;wait 6;click Next;wait 0.4;screen;wait 0.4;screen;click Next;wait 2;click Next;wait 2;screen;"
			+ "wait 5;screen;click Next;wait 4;screen;tap 0.2 0.02;wait 1;" + LongNoteToStep9 + "hold 0.45 0.02 1.5;wait 1;screen;"
			+ "click Next;wait 1;click Next;wait 1;click Next;wait 1;screen;click Next;wait 1;click Next;wait 1;screen;click Next;wait 2;screen;"
			+ "wait 30;screen;click Home;wait 5;screen");
		string[] s = Screens(run);
		// The text fades in over a third of a second before Next is offered.
		Assert.Contains("Tutorial Text: Different sounds", s[1]);
		Assert.DoesNotContain("button \"Next\"", s[1]);
		Assert.Contains("button \"Next\"", s[2]);
		// Step 3's note stops at the Reminder, step 5's at the Target until key 0.
		Assert.Contains("Tutorial Text: Play the right key when the ball \\nreaches the bottom.", s[3]);
		Assert.DoesNotContain("button \"Next\"", s[3]);
		Assert.Contains("Tutorial Text: The key color", s[4]);
		Assert.Contains("note at (-0.35, 2.00, 6.05)", s[4]);
		Assert.Contains("note at (-0.35, -0.21, 0.65)", s[5]);
		Assert.Contains("Tutorial Text: Great !", s[6]);
		Assert.Contains("Tutorial Text: \\n\\nRandom moving icons", s[7]);
		Assert.Contains("texture Prize(Clone)", s[7]);
		Assert.Contains("Tutorial Text: Ok, let's back to the keyboard", s[8]);
		Assert.Contains("Start Page: - READY -", s[9]);
		Assert.Contains("Tutorial ==", s[10]);
		Assert.Contains("Note Value: ", s[10]);
		Assert.Contains("button \"Again\"", s[10]);
		Assert.Contains("Home ==", s[11]);
	}

	[Fact]
	public void TutorialAsksAgainAfterAWrongKeyAndGoesBackToTheLongNoteAfterAnEarlyRelease()
	{
		PlayerRun run = new PlayerRun("tutorial-retry");
		run.Run(TutorialToStep5 + "tap 0.35 0.02;wait 1;screen;tap 0.2 0.02;wait 0.1;screen;tap 0.05 0.95;wait 2;click Resume;wait 4;screen;" + LongNoteToStep9
			+ "hold 0.45 0.02 0.3;wait 2;screen;click Next;wait 2;screen;wait 3;screen;click Next;wait 4;hold 0.45 0.02 1.5;wait 1;"
			+ "click Next;wait 1;screen");
		string[] s = Screens(run);
		Assert.Contains("Tutorial Text: Play the right key when the ball \\nreaches the bottom !", s[1]);
		Assert.Contains("note at (-0.35, -0.21, 0.65)", s[1]);
		Assert.DoesNotContain("button \"Next\"", s[1]);
		Assert.Contains("Tutorial Text: Good.", s[2]);
		Assert.Contains("mesh Tag Text(Clone): Perfect", s[2]);
		Assert.Contains("note at", s[2]);
		// A pause (one touch, also read as a mouse press) and Resume: the note falls on and is gone.
		Assert.Contains("Tutorial Text: Good.", s[3]);
		Assert.DoesNotContain("note at", s[3]);
		Assert.Contains("Tutorial Text: Please try again !", s[4]);
		Assert.Contains("mesh Tag Text(Clone): Miss", s[4]);
		Assert.Contains("Tutorial Text: There is another \"fireball\"", s[5]);
		Assert.Contains("Tutorial Text: A blue token", s[6]);
		Assert.Contains("note at (-0.07, 2.00, 6.05)", s[6]);
		Assert.Contains("Tutorial Text: The COMBO counter", s[7]);
	}
}
