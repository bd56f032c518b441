/*
 * Checks level locks, the point purse and purchases. LockTests runs the player through
 * HomeTests.Run and seeds records by appending to the PlayerPrefs file before a launch.
 * PaidPurchaseTests drives the engine in this process frame by frame with simulated touches, and
 * sets Billing.answerPaid so that purchases succeed. It then restores the shared statics and
 * relaunches the player on the same data folder to show that the points and licence were kept.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Level locks on Home, the points purse and purchases that billing answers unpaid, through the player.</summary>
public class LockTests
{
	/// <summary>
	/// A Left drag moves to the next level. Purse is the tap that opens the points purse.
	/// </summary>
	const string Left = "drag 0.8 0.5 0.2 0.5 0.3;wait 1;", Purse = "tap 0.879 0.931;wait 0.5;";
	const string BuyEpisode = "click Purchase;wait 0.1;click Episode 1;wait 0.1;click Yes;wait 0.1;";

	static string Prefs(PlayerRun run) { return File.ReadAllText(Path.Combine(run.data, "PlayerPrefs.txt")); }

	[Fact]
	public void HomeShowsEachLockUntilLevelsArePassed()
	{
		// Three Left slides from the Tutorial reach level 4, and a fourth reaches level 5.
		PlayerRun run = HomeTests.Run(new PlayerRun("lock-hints"), "wait 3;" + Left + Left + Left + "screen;" + Left + "screen;click 1;wait 2;screen");
		string[] s = HomeTests.Screens(run);
		Assert.Contains("text Level Name: 4. Silent Night", s[0]);
		Assert.Contains("text Hint Text: Please have previous levels passed first.", s[0]);
		Assert.DoesNotContain("button \"Play\"", s[0]);
		Assert.Contains("text Level Name: 5. Move", s[1]);
		Assert.Contains("text Hint Text: Please kindly support to purchase or share", s[1]);
		// Split gives one piece more than the number of matches, so minus one counts the untitled
		// buttons at x 942.
		Assert.Equal(2, s[1].Split("button \"\" at (942,").Length - 1);	// the Facebook and Twitter buttons
		Assert.DoesNotContain("button \"Play\"", s[1]);
		Assert.Contains("text Level Name: 1. Jingle Bells", s[2]);
		Assert.Contains("text Hint Text: Get master grade of all previous episode levels", s[2]);
		Assert.Contains("button \"Purchase\"", s[2]);
		Assert.Contains("text Point Text: x 2\n", s[2]);
		Assert.Contains("text Point Text: x 4\n", s[2]);
		// Levels 0..2 passed, as RecordController writes them after a passed play: level 3 opens.
		HomeTests.Prefs(run, "Passed0", Crypto.Hash("Passed0"), "Passed1", Crypto.Hash("Passed1"), "Passed2", Crypto.Hash("Passed2"));
		string after = HomeTests.Screens(HomeTests.Run(run, "wait 3;" + Left + Left + Left + "screen"))[0];
		Assert.Contains("text Level Name: 4. Silent Night", after);
		Assert.Contains("button \"Play\"", after);
		Assert.DoesNotContain("Hint Text", after);
	}

	[Fact]
	public void PurchaseEndsUnpaidWithTheMessageAndTheHomeInputBack()
	{
		PlayerRun run = HomeTests.Run(new PlayerRun("lock-unpaid"), "wait 3;click 1;wait 2;" + Purse + "screen;" + BuyEpisode
			+ "screen;click OK;wait 0.1;click Status;wait 0.1;screen");
		string[] s = HomeTests.Screens(run);
		// The purse with no balance stays off.
		Assert.Contains("texture Gold Coins Off", s[0]);
		Assert.DoesNotContain("Gold Coins On", s[0]);
		Assert.Contains("modal window \"Purchase\"", s[1]);
		Assert.Contains("label \"The request could not be handled now.", s[1]);
		// Skip(1) leaves one piece per occurrence, so Single demands exactly one unpaid callback.
		Assert.Single(run.output.Split("<PurchaseCallback> needUpdate = False").Skip(1));
		Assert.DoesNotContain("<PurchaseCallback> needUpdate = True", run.output);
		Assert.Contains("window \"Status\"", s[2]);
		Assert.Contains("button \"Purchase\"", s[2]);
		Assert.DoesNotContain("LicenseEpisode", Prefs(run));
	}

	[Fact]
	public void SpecialCostsWhenThePreviousEpisodeIsAllMaster()
	{
		PlayerRun run = new PlayerRun("lock-special");
		// Master0 to Master8 mark every level of episode 0 as master, which halves episode 1's
		// point costs from 2 and 4 to 1 and 2. Episode 3 keeps its costs.
		for (int level = 0; level <= 8; level++)
			HomeTests.Prefs(run, "Master" + level, Crypto.Hash("Master" + level));
		string[] s = HomeTests.Screens(HomeTests.Run(run, "wait 3;click 1;wait 2;screen;click 3;wait 2;screen"));
		Assert.Contains("text Hint Text: You have got 50% off for this episode !", s[0]);
		Assert.Contains("text Point Text: x 1\n", s[0]);
		Assert.Contains("text Point Text: x 2\n", s[0]);
		Assert.Contains("text Hint Text: Get master grade of all previous episode levels", s[1]);
		Assert.Contains("text Point Text: x 4\n", s[1]);
		Assert.Contains("text Point Text: x 8\n", s[1]);
	}

	[Fact]
	public void ATamperedPointsRecordReadsZero()
	{
		// Point records as PointController writes them, "POINT,SALT" and the salt, each encrypted: one whose salt
		// doesn't match, and one over the 200 cap.
		string[][] records = { new[] { "150,0.5", "0.25" }, new[] { "201,0.5", "0.5" } };
		foreach (string[] record in records)
		{
			PlayerRun run = new PlayerRun("lock-points");
			HomeTests.Prefs(run, "General", Crypto.Encrypt(record[0]), "Salt", Crypto.Encrypt(record[1]));
			// With a balance of zero, level 5 keeps its share lock, so it shows no Play button.
			string[] s = HomeTests.Screens(HomeTests.Run(run, "wait 3;click 1;wait 2;screen;click 0;wait 2;" + Left + Left + Left + Left + "screen"));
			Assert.Contains("point = 0\n", run.output);
			Assert.Contains("button \"Purchase\"", s[0]);
			Assert.DoesNotContain("texture Gold Coins On", s[0]);
			Assert.Contains("text Level Name: 5. Move", s[1]);
			Assert.DoesNotContain("button \"Play\"", s[1]);
		}
	}
}

/// <summary>A paid purchase: billing answers paid only when this test sets it, so the game runs in the test's own
/// process (a fresh start of the engine, as the player does it); the relaunch runs the player on the same storage.</summary>
[Collection("engine")]
public class PaidPurchaseTests
{
	static void Frames(float seconds)
	{
		// The frame count is seconds divided by the frame time, rounded. For example, at a
		// frameTime of 1/60 s, 3 s gives 180 frames.
		for (int n = (int)Math.Round(seconds / Engine.frameTime); n > 0; n--)
			Engine.Frame();
	}

	static void Tap(float x, float y)
	{
		// The touch is held for one frame, released, and then followed by 0.1 s of frames so the
		// GUI can react before the next step.
		Input.SetTouch(true, x, y);
		Engine.Frame();
		Input.SetTouch(false, 0f, 0f);
		Frames(0.1f);
	}

	static void Slide()
	{
		for (int i = 0; i < 19; i++)
		{
			// Over 19 frames x moves from 0.8 to 0.2 in 18 steps of 0.6/18, about 0.033 each. One
			// more second of frames then lets the level change settle.
			Input.SetTouch(true, 0.8f - 0.6f * i / 18, 0.5f);
			Engine.Frame();
		}
		Input.SetTouch(false, 0f, 0f);
		Frames(1f);
	}

	static bool Shown(string button) { return Engine.gui.Any(r => r.kind == "button" && r.text == button); }

	static void Click(string button)
	{
		// Takes the last matching button record. Its centre in GUI pixels (y downward) becomes a
		// normalised touch with y upward. For example, a button at y 0 with height 100 on a
		// 768-pixel-high screen gives 1 - 50/768, about 0.935.
		GUI.Record r = Engine.gui.Last(b => b.kind == "button" && b.text == button);
		Tap((r.rect.x + r.rect.width / 2) / Screen.width, 1f - (r.rect.y + r.rect.height / 2) / Screen.height);
	}

	static void Buy(string product)
	{
		Click("Purchase");
		Click(product);
		Click("Yes");
	}

	static Color Photo(string level)
	{
		// Searches the three background images for the one showing the level's photo. Its alpha
		// shows whether the level is locked.
		return Enumerable.Range(0, 3).Select(i => GameObject.Find("Background Image" + i).guiTexture)
			.First(t => t.texture != null && t.texture.name.StartsWith(level + " Photo")).color;
	}

	static int Balance { get { return GameObject.Find("Point System").GetComponent<PointController>().balance; } }

	[Fact]
	public void PaidPointsAndLicenceAreGivenTakenOnLoadLevelAndKeptAfterRelaunch()
	{
		PlayerRun run = new PlayerRun("lock-paid");
		// The data path is set before Reload so that the preferences are read from this run's
		// folder.
		Engine.dataPath = run.data;
		PlayerPrefs.Reload();
		// The player name is the data folder's name, as HomeTests.Run passes it with
		// --google-user, so the relaunch finds the same cloud player.
		PlayGameServices.localPlayerName = Path.GetFileName(run.data);
		Scenes.Register("http://127.0.0.1:9/apps/Adlib/Android/");
		Engine.LoadScene("Home");
		// Billing is set to answer paid only after Home loads. The finally block resets it and the
		// player name, because other engine tests share these statics.
		Billing.answerPaid = true;
		try
		{
			Frames(3f);
			Click("1");
			Frames(2f);
			Assert.True(Shown("Purchase"));
			Assert.Equal(0.5f, Photo("Jingle Bells").a);	// a locked level's photo is dark
			Buy("100 Points");
			// 100 points turn the purse on and cover episode 1's play cost.
			Assert.Equal(100, Balance);
			Assert.True(Shown("Play"));
			Assert.Equal(1f, Photo("Jingle Bells").a);
			// Any balance lifts the share lock of levels 4..8.
			Click("0");
			Frames(2f);
			for (int i = 0; i < 4; i++)
				Slide();
			Assert.Equal("5. Move", GameObject.Find("Level Name").guiText.text);
			Assert.True(Shown("Play"));
			Click("1");
			Frames(2f);
			Tap(0.879f, 0.931f);
			Assert.True(Shown("Purchase"));
			Click("Purchase");
			// The 100 Points product is offered only while one more 100 stays within the 200 cap.
			Assert.True(Shown("100 Points"));	// 100 + 100 is within the 200 cap
			Click("100 Points");
			Click("Yes");
			Assert.Equal(200, Balance);
			Tap(0.879f, 0.931f);
			Click("Purchase");
			Assert.False(Shown("100 Points"));	// the purse is full
			Click("Episode 1");
			Click("Yes");
			Assert.Equal(Crypto.Hash("LicenseEpisode1"), PlayerPrefs.GetString("LicenseEpisode1"));
			Assert.True(Shown("Play"));
			Click("2");
			Frames(2f);
			Assert.True(Shown("Purchase"));
			Tap(0.879f, 0.931f);
			Click("Play");
			Frames(3f);
			Assert.Equal("Silky Night", Engine.sceneName);
			// The balance was 200 before the licence purchase and the play, and 196 once the
			// episode 2 level has loaded.
			Assert.Equal(196, Balance);
			// Saving writes the preferences to disk so the relaunched player can read them.
			PlayerPrefs.Save();
		}
		finally
		{
			Billing.answerPaid = false;
			PlayGameServices.localPlayerName = "player1";
		}
		// The relaunch uses the same data folder, so Home should reopen on Silky Night with 196
		// points, and episode 1 should stay unlocked without showing its point cost.
		string[] s = HomeTests.Screens(HomeTests.Run(run, "wait 3;screen;click 1;wait 2;screen"));
		Assert.Contains("text Level Name: 1. Silky Night", s[0]);
		Assert.Contains("text Point Text: x 196\n", s[0]);
		Assert.Contains("text Level Name: 1. Jingle Bells", s[1]);
		Assert.Contains("button \"Play\"", s[1]);
		Assert.DoesNotContain("Hint Text", s[1]);
		Assert.DoesNotContain("text Point Text: x 4\n", s[1]);
	}
}
