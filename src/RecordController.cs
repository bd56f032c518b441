/*
 * Keeps the player's per-level records (high score, passed, mastered) and the play and record
 * counters in PlayerPrefs, and mirrors them to Game Center and Google Play Games leaderboards,
 * achievements and cloud save. Awake wires the Google Play event handlers and sizes the cloud
 * arrays; GetRecordsFromPerfs then upgrades old records and loads them into arrays owned by
 * ScoreController. After a Google sign-in, authenticationSucceededEvent checks the account against
 * a stored hash and, if it matches, SyncCloudSave requests cloud slot 0, whose load callbacks
 * parse it with HandleCloudData and merge it with HandleSyncCloudSave. The Report, Check and Inc
 * methods are called during play to store progress locally and report it to whichever service is
 * signed in. All state is static, so the static calls depend on Awake having run once.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class RecordController : MonoBehaviour
{
	/// <summary>
	/// Written under RecordVersion by UpgradeRecords; only the presence of that key is checked, so
	/// any stored value stops the upgrade from running again.
	/// </summary>
	const	int		recordVersion = 2;

	const	string	recordVersionKey = "RecordVersion";
	const	string	updateGooglePlayKey = "UpdateGooglePlay";
	const	string	googlePlayKey = "GooglePlay";
	const	string	googleUserIdKey = "GoogleUser";
	const	string	levelKey = "Level";
	/// <summary>
	/// Per-level keys append the level number, e.g. "HighScore" + 7 gives "HighScore7". The Passed
	/// and Master keys follow the same pattern, and their stored value is Crypto.Hash of the key
	/// itself.
	/// </summary>
	const	string	highScoreKeyPrefix = "HighScore";
	const	string	passedKeyPrefix = "Passed";
	const	string	masterKeyPrefix = "Master";
	const	string	playCountKey = "PlayCount";
	const	string	recordCountKey = "RecordCount";

	const	string	totalHighScoreId = "Total";
	/// <summary>
	/// Game Center episode ids are built by appending the episode number, e.g. "Episode" + 2.
	/// </summary>
	const	string	episodeHighScoreIdPrefix = "Episode";
	const	string	episodePassedIdPrefix = "Passed";
	const	string	episodeMasterIdPrefix = "Master";
	const	string	gcFirstPassedId = "FirstPassed";
	const	string	gcFirstMasterId = "FirstMaster";

	/// <summary>
	/// Google Play leaderboard ids indexed by episode, with index 0 used for the total-score
	/// leaderboard, so episode numbers must stay below this array's length of four.
	/// </summary>
	static readonly string[] episodeHighScoreIds = {
		"CgkIzo-4mYEOEAIQAQ",
		"CgkIzo-4mYEOEAIQAg",
		"CgkIzo-4mYEOEAIQAw",
		"CgkIzo-4mYEOEAIQFg"
	};
	/// <summary>
	/// Indexed by episode. The unlock calls only read indexes from 1 up, because UpdateGooglePlay
	/// starts at episode 1 and the Report methods return early on episode 0.
	/// </summary>
	static readonly string[] passedAchievementIds = {
		string.Empty,
		"CgkIzo-4mYEOEAIQBA",
		"CgkIzo-4mYEOEAIQBg",
		"CgkIzo-4mYEOEAIQFw"
	};
	/// <summary>
	/// Indexed by episode like passedAchievementIds and read under the same conditions.
	/// </summary>
	static readonly string[] masterAchievementIds = {
		string.Empty,
		"CgkIzo-4mYEOEAIQBQ",
		"CgkIzo-4mYEOEAIQBw",
		"CgkIzo-4mYEOEAIQGA"
	};
	/// <summary>
	/// Unlocked by the Report methods on any level, including episode 0.
	/// </summary>
	static readonly string	gpFirstPassedId = "CgkIzo-4mYEOEAIQEw";
	static readonly string	gpFirstMasterId = "CgkIzo-4mYEOEAIQFA";
	/// <summary>
	/// Index-aligned with gpAchievementIds. Unlock, IncPlayCount and IncRecordCount use one index
	/// into both arrays, so the two must keep the same order and length.
	/// </summary>
	static readonly string[] gcAchievementIds = {
		"AdlibHighSchool",
		"AdlibCollege",
		"AdlibGraduateSchool",
		"AdlibLento",
		"AdlibModerato",
		"AdlibAllegro",
		"AdlibPresto",
		"AdlibIntern",
		"AdlibJuniorPlayer",
		"AdlibSeniorPlayer",
		"AdlibIndomitablePlayer",
		"AdlibExcellence",
		"AdlibMidtermPass",
		"AdlibGraduation",
		"AdlibMusician",
		"AdlibMaster",
		"AdlibGlory",
		"AdlibTriumph",
		"AdlibWinner",
		"AdlibAllPrizes",
		"AdlibPoster"
	};
	/// <summary>
	/// Google Play counterparts of gcAchievementIds, in the same order.
	/// </summary>
	static readonly string[] gpAchievementIds = {
		"CgkIzo-4mYEOEAIQGQ",
		"CgkIzo-4mYEOEAIQGg",
		"CgkIzo-4mYEOEAIQGw",
		"CgkIzo-4mYEOEAIQHA",
		"CgkIzo-4mYEOEAIQHQ",
		"CgkIzo-4mYEOEAIQHg",
		"CgkIzo-4mYEOEAIQHw",
		"CgkIzo-4mYEOEAIQIA",
		"CgkIzo-4mYEOEAIQIQ",
		"CgkIzo-4mYEOEAIQIg",
		"CgkIzo-4mYEOEAIQIw",
		"CgkIzo-4mYEOEAIQJA",
		"CgkIzo-4mYEOEAIQJQ",
		"CgkIzo-4mYEOEAIQJg",
		"CgkIzo-4mYEOEAIQJw",
		"CgkIzo-4mYEOEAIQKA",
		"CgkIzo-4mYEOEAIQKQ",
		"CgkIzo-4mYEOEAIQKg",
		"CgkIzo-4mYEOEAIQKw",
		"CgkIzo-4mYEOEAIQLA",
		"CgkIzo-4mYEOEAIQLQ"
	};

	/// <summary>
	/// Taken from the same GameObject in Awake. Its level arrays are the local record that the
	/// merge, the delete and the report methods read and write.
	/// </summary>
	static ScoreController	scoreController;
	/// <summary>
	/// Only set when an object named "Status Window" exists in the scene at Awake.
	/// </summary>
	static ChangeUserWindow	changeUserWindow;

	/// <summary>
	/// Service used by the leaderboard and achievement UI calls. It starts at None and is resolved
	/// when platform is read or togglePlatform runs.
	/// </summary>
	static GamePlatform		gamePlatform;
	/// <summary>
	/// Google Play player id from the latest handled sign-in. Null means no sign-in has been
	/// handled since start or since the last sign-out.
	/// </summary>
	static string			goggleUserId;
	/// <summary>
	/// Whether Google Play sign-in is wanted. Awake sets a default by runtime platform, and
	/// GetRecordsFromPerfs replaces it with the stored preference when one exists.
	/// </summary>
	static bool				googlePlayOn;

	/// <summary>
	/// Per-level copy of cloud slot 0, sized maxLevel + 1. cloudOthers keeps the text that follows
	/// a level's four known fields so it is written back unchanged, and its entry at maxLevel also
	/// gathers entries for levels beyond maxLevel.
	/// </summary>
	static int[]		cloudHighScores;
	static bool[]		cloudPassed;
	static bool[]		cloudMaster;
	static string[]		cloudOthers;

	/// <summary>
	/// Loaded in GetRecordsFromPerfs and stored encrypted after each increment.
	/// </summary>
	static int			playCount;
	static int			recordCount;

	/// <summary>
	/// Highest combo and score thresholds already unlocked in the current run, so each tier fires
	/// at most once until Reset.
	/// </summary>
	static int			achievementCombo;
	static int			achievementScore;
	/// <summary>
	/// One flag per prize type seen in the current run; CheckPrizes unlocks index 19 once all three
	/// are set.
	/// </summary>
	static bool[]		prizes = new bool[3];
	
	/// <summary>
	/// Thresholds map to achievement indexes as follows: combo to 0–2, exact note counts to 3–6,
	/// play count to 7–10, record count to 11, passed count to 12–13, master count to 14–15, and
	/// score to 16–18.
	/// </summary>
	const	int highSchoolAchievementCount = 30;
	const	int	collegeAchievementCount = 100;
	const	int graduateSchoolAchievementCount = 200;
	const	int lentoAchievementCount = 50;
	const	int moderatoAchievementCount = 100;
	const	int allegroAchievementCount = 200;
	const	int prestoAchievementCount = 300;
	const	int internAchievementCount = 10;
	const	int juniorPlayerAchievementCount = 20;
	const	int	seniorPlayerAchievementCount = 50;
	const	int indomitablePlayerAchievementCount = 100;
	const	int excellenceAchievementCount = 10;
	const	int midtermPassAchievementCount = 5;
	const	int graduationAchievementCount = 10;
	const	int musicianAchievementCount = 5;
	const	int masterAchievementCount = 10;
	const	int	gloryAchievementScore = 100000;
	const	int	triumphAchievementScore = 300000;
	const	int	winnerAchievementScore = 1000000;

	void Awake() 
	{
		scoreController = GetComponent<ScoreController>();

		if (GameObject.Find("Status Window") != null)
			changeUserWindow = GameObject.Find("Status Window").GetComponent<ChangeUserWindow>();
		
		// Sized maxLevel + 1 so that indexes 0..maxLevel, the range every level loop here walks,
		// are valid.
		cloudHighScores = new int[LevelController.maxLevel + 1];
		cloudPassed = new bool[LevelController.maxLevel + 1];
		cloudMaster = new bool[LevelController.maxLevel + 1];
		cloudOthers = new string[LevelController.maxLevel + 1];

		// The handlers are instance methods, so the Google Play callbacks run on this component
		// and can reach its instance members such as HandleSyncCloudSave.
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
		GPGManager.licenseCheckFailedEvent += licenseCheckFailedEvent;
		GPGManager.profileImageLoadedAtPathEvent += profileImageLoadedAtPathEvent;
		GPGManager.userSignedOutEvent += userSignedOutEvent;
		GPGManager.reloadDataForKeyFailedEvent += reloadDataForKeyFailedEvent;
		GPGManager.reloadDataForKeySucceededEvent += reloadDataForKeySucceededEvent;
		GPGManager.loadCloudDataForKeyFailedEvent += loadCloudDataForKeyFailedEvent;
		GPGManager.loadCloudDataForKeySucceededEvent += loadCloudDataForKeySucceededEvent;
		GPGManager.updateCloudDataForKeyFailedEvent += updateCloudDataForKeyFailedEvent;
		GPGManager.updateCloudDataForKeySucceededEvent += updateCloudDataForKeySucceededEvent;
		GPGManager.clearCloudDataForKeyFailedEvent += clearCloudDataForKeyFailedEvent;
		GPGManager.clearCloudDataForKeySucceededEvent += clearCloudDataForKeySucceededEvent;
		GPGManager.deleteCloudDataForKeyFailedEvent += deleteCloudDataForKeyFailedEvent;
		GPGManager.deleteCloudDataForKeySucceededEvent += deleteCloudDataForKeySucceededEvent;
		GPGManager.unlockAchievementFailedEvent += unlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent += unlockAchievementSucceededEvent;
		GPGManager.incrementAchievementFailedEvent += incrementAchievementFailedEvent;
		GPGManager.incrementAchievementSucceededEvent += incrementAchievementSucceededEvent;
		GPGManager.revealAchievementFailedEvent += revealAchievementFailedEvent;
		GPGManager.revealAchievementSucceededEvent += revealAchievementSucceededEvent;
		GPGManager.submitScoreFailedEvent += submitScoreFailedEvent;
		GPGManager.submitScoreSucceededEvent += submitScoreSucceededEvent;
		GPGManager.loadScoresFailedEvent += loadScoresFailedEvent;
		GPGManager.loadScoresSucceededEvent += loadScoresSucceededEvent;

		PlayGameServices.init("YOUR_CLIENT_ID.apps.googleusercontent.com", true, true, true);
		PlayGameServices.setWelcomeBackToastSettings(GPGToastPlacement.BOTTOM, 0);
		PlayGameServices.setAchievementToastSettings(GPGToastPlacement.BOTTOM, 0);
		
		GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);

		// None makes the platform getter choose a service on its first read.
		gamePlatform = GamePlatform.None;
		 
		// Google Play defaults to off on iPhone and on elsewhere. GetRecordsFromPerfs overrides
		// this when a stored choice exists.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			googlePlayOn = false;
		else
			googlePlayOn = true;

		// Null lets the first authenticationSucceededEvent record the id and run the user check.
		goggleUserId = null;
	}
	
	/// <summary>
	/// Resolves gamePlatform lazily. None becomes GameCenter when a Game Center user is
	/// authenticated and GooglePlay otherwise. GameCenter falls back to GooglePlay once that user
	/// is no longer authenticated, while GooglePlay is never changed here; only togglePlatform
	/// moves it back.
	/// </summary>
	public static GamePlatform platform
	{
		get
		{
			switch (gamePlatform)
			{
				case GamePlatform.None:
					if (Social.localUser.authenticated)
						gamePlatform = GamePlatform.GameCenter;
					else
						gamePlatform = GamePlatform.GooglePlay;
					break;
				case GamePlatform.GameCenter:
					if (!Social.localUser.authenticated)
						gamePlatform = GamePlatform.GooglePlay;
					break;
				case GamePlatform.GooglePlay:
					break;
			}
			return gamePlatform;
		}
	}

	/// <summary>
	/// Reads gamePlatform without resolving it, so it returns false while the value is still None,
	/// i.e. until platform or togglePlatform has set it.
	/// </summary>
	public static bool platformIsLoggedIn
	{
		get
		{
			bool	isLoggedIn = false;

			switch (gamePlatform)
			{
				case GamePlatform.GameCenter:
					isLoggedIn = Social.localUser.authenticated;
					break;
				case GamePlatform.GooglePlay:
					isLoggedIn = PlayGameServices.isSignedIn();
					break;
			}
			return isLoggedIn;
		}
	}

	public static bool googlePlayEnabled
	{
		get { return googlePlayOn; }
	}

	/// <summary>
	/// Flips and stores the preference, then signs in or out so the session matches it.
	/// </summary>
	public static void toggleGooglePlay()
	{
		googlePlayOn = !googlePlayOn;

		PlayerPrefs.SetInt(googlePlayKey, (googlePlayOn ? 1 : 0));

		if (googlePlayOn)
			LoginGooglePlay();
		else
			LogoutGooglePlay();
	}

	/// <summary>
	/// One-time push of existing local records to Google Play. It runs only while signed in and
	/// while the UpdateGooglePlay key is absent, and it writes that key at the end.
	/// </summary>
	public static void UpdateGooglePlay()
	{
		if (!PlayGameServices.isSignedIn())
			return;

		if (!PlayerPrefs.HasKey(updateGooglePlayKey))
		{
			Debug.Log("<UpdateGooglePlay>");

			int		storedLevel = LevelController.level;

			if (scoreController.totalHighScore > 0)
			{
				Debug.Log("submitScore Total High Score = " + scoreController.totalHighScore);
				PlayGameServices.submitScore(episodeHighScoreIds[0], scoreController.totalHighScore);
			}

			for (int e = 1; e <= LevelController.maxEpisode; e++)
			{
				// The episode values read below come through the current level, so the level is
				// set to e * 10 to select an episode by e (e.g. level 20 for e = 2). The original
				// level is restored after the loop.
				LevelController.level = e * 10;

				if (scoreController.episodeHighScore > 0)
				{
					Debug.Log("submitScore Episode" + LevelController.episode + " High Score = " + scoreController.episodeHighScore);
					PlayGameServices.submitScore(episodeHighScoreIds[e], scoreController.episodeHighScore);
				}

				// The episode achievement is unlocked only when every level of the episode counts,
				// e.g. 10 of 10.
				if (scoreController.episodePassedCount == LevelController.episodeTotalLevelCount)
				{
					Debug.Log("unlockAchievement Passed" + LevelController.episode + " ID = " + passedAchievementIds[e]);
					PlayGameServices.unlockAchievement(passedAchievementIds[e], true);
				}

				if (scoreController.episodeMasterCount == LevelController.episodeTotalLevelCount)
				{
					Debug.Log("unlockAchievement Master" + LevelController.episode + " ID = " + masterAchievementIds[e]);
					PlayGameServices.unlockAchievement(masterAchievementIds[e], true);
				}
			}

			LevelController.level = storedLevel;
			
			// The marker is written once all calls have been issued. Their results arrive later
			// and are only logged, so a failed submission does not make this run again.
			PlayerPrefs.SetString(updateGooglePlayKey, "1");
		}
	}

	/// <summary>
	/// Clears both the in-memory and the stored per-level records. ChangeUserCallBack runs it
	/// before a cloud sync refills them for a different account. Play and record counts are left
	/// unchanged.
	/// </summary>
	void DeleteAllDeviceRecords()
	{
		Debug.Log("<DeleteAllDeviceRecords>");

		for (int level = 0; level <= LevelController.maxLevel; level++)
		{
			scoreController.levelHighScores[level] = 0;

			if (PlayerPrefs.HasKey(highScoreKeyPrefix + level))
				PlayerPrefs.DeleteKey(highScoreKeyPrefix + level);

			scoreController.levelPassed[level] = false;

			if (PlayerPrefs.HasKey(passedKeyPrefix + level))
				PlayerPrefs.DeleteKey(passedKeyPrefix + level);

			scoreController.levelMaster[level] = false;

			if (PlayerPrefs.HasKey(masterKeyPrefix + level))
				PlayerPrefs.DeleteKey(masterKeyPrefix + level);
		}
	}

	/// <summary>
	/// Stores the score as an encrypted decimal string. If Encrypt returns null, the previously
	/// stored value is kept.
	/// </summary>
	static void SaveHighScore(int level, int score)
	{
		string encryptedScore = Crypto.Encrypt(score.ToString());

		if (encryptedScore != null)
		{
			PlayerPrefs.SetString(highScoreKeyPrefix + level, encryptedScore);
		}
	}

	/// <summary>
	/// Converts version-1 scores, which were stored as ints, into encrypted strings. The int holds
	/// the score shifted left 8 bits with Crypto.CheckSum of the score in the low byte: (1234
	/// &lt;&lt; 8) | CheckSum(1234) passes the check and is saved as 1234. The key is deleted
	/// before the check, so an entry whose low byte does not match is dropped.
	/// </summary>
	static void UpgradeRecords()
	{
		if (PlayerPrefs.HasKey(recordVersionKey))
			return;

		Debug.Log("<UpgradeRecords>");

		for (int level = 0; level <= LevelController.maxLevel; level++)
		{
			if (PlayerPrefs.HasKey(highScoreKeyPrefix + level))
			{
				int highScore = PlayerPrefs.GetInt(highScoreKeyPrefix + level);

				PlayerPrefs.DeleteKey(highScoreKeyPrefix + level);

				if ((byte)highScore == Crypto.CheckSum(highScore >> 8))
				{
					highScore >>= 8;
					SaveHighScore(level, highScore);
				}
			}
		}

		PlayerPrefs.SetInt(recordVersionKey, recordVersion);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The arrays must hold at least maxLevel + 1 entries. A missing score key sets 0, but a value
	/// that fails to decrypt or parse leaves the array's existing entry as it was.
	/// </summary>
	public static void GetRecordsFromPerfs(int[] levelHighScores, bool[] levelPassed, bool[] levelMaster)
	{
		UpgradeRecords();

		// A stored preference wins over the Awake default. With none stored, the default is saved
		// so later runs read it back.
		if (PlayerPrefs.HasKey(googlePlayKey))
		{
			if (PlayerPrefs.GetInt(googlePlayKey) == 0)
				googlePlayOn = false;
			else
				googlePlayOn = true;
		}
		else
			PlayerPrefs.SetInt(googlePlayKey, (googlePlayOn ? 1 : 0));

		for (int level = 0; level <= LevelController.maxLevel; level++)
		{
			if (PlayerPrefs.HasKey(highScoreKeyPrefix + level))
			{
				string encryptedScore = PlayerPrefs.GetString(highScoreKeyPrefix + level);
				string decryptedScore = Crypto.Decrypt(encryptedScore);

				if (decryptedScore != null)
				{
					try
					{
						levelHighScores[level] = int.Parse(decryptedScore);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
			else
				levelHighScores[level] = 0;

			levelPassed[level] = false;

			if (PlayerPrefs.HasKey(passedKeyPrefix + level))
			{
				string encodedPassed = PlayerPrefs.GetString(passedKeyPrefix + level);

				// A flag counts only when its stored value equals the hash of its own key; any
				// other value reads as false.
				if (Crypto.Hash(passedKeyPrefix + level) == encodedPassed)
					levelPassed[level] = true;
			}

			levelMaster[level] = false;

			if (PlayerPrefs.HasKey(masterKeyPrefix + level))
			{
				string encodedMaster = PlayerPrefs.GetString(masterKeyPrefix + level);

				if (Crypto.Hash(masterKeyPrefix + level) == encodedMaster)
					levelMaster[level] = true;
			}
		}

		// Follows the same rule as scores: a missing key gives 0, and an unreadable value keeps
		// the current count.
		if (PlayerPrefs.HasKey(playCountKey))
		{
			string encryptedCount = PlayerPrefs.GetString(playCountKey);
			string decryptedCount = Crypto.Decrypt(encryptedCount);

			if (decryptedCount != null)
			{
				try
				{
					playCount = int.Parse(decryptedCount);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
		else
			playCount = 0;

		if (PlayerPrefs.HasKey(recordCountKey))
		{
			string encryptedCount = PlayerPrefs.GetString(recordCountKey);
			string decryptedCount = Crypto.Decrypt(encryptedCount);

			if (decryptedCount != null)
			{
				try
				{
					recordCount = int.Parse(decryptedCount);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
		else
			recordCount = 0;
	}

	/// <summary>
	/// Clears the cloud copy, then requests slot 0. The answer arrives through
	/// loadCloudDataForKeySucceededEvent or loadCloudDataForKeyFailedEvent, and both run the merge.
	/// After a failure the merge sees these cleared values, so any local record marks the slot for
	/// rewriting from local data alone.
	/// </summary>
	static void GetRecordsFromCloudSave()
	{
		for (int level = 0; level <= LevelController.maxLevel; level++)
		{
			cloudHighScores[level] = 0;
			cloudPassed[level] = false;
			cloudMaster[level] = false;
			cloudOthers[level] = string.Empty;
		}

		Debug.Log("loadCloudDataForKey 0");
		PlayGameServices.loadCloudDataForKey(0, true);
	}

	/// <summary>
	/// Parses comma-separated records of the form "Level,n,score,passed,master" plus any extra
	/// fields up to the next "Level". For example, "Level,3,1500,1,0,x,Level,4,200,0,0," gives
	/// level 3 a score of 1500, passed, not master, with cloudOthers[3] = ",x", and gives level 4 a
	/// score of 200. Empty fields are dropped.
	/// </summary>
	void HandleCloudData(string data)
	{
		string[] loadedData = data.Split(',');

		int i = 0;

		while (i < loadedData.Length)
		{
			if (loadedData[i] == levelKey)
			{
				// If the number fails to parse, the level stays at maxLevel + 1 and is handled as
				// an out-of-range level.
				int	level = LevelController.maxLevel + 1;

				try
				{
					level = int.Parse(loadedData[++i]);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}

				if (level <= LevelController.maxLevel)
				{

					try
					{
						cloudHighScores[level] = int.Parse(loadedData[++i]);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}

					// Only "1" sets a flag. Flags are never cleared here, so this relies on
					// GetRecordsFromCloudSave having reset them first.
					if (loadedData[++i] == "1")
						cloudPassed[level] = true;

					if (loadedData[++i] == "1")
						cloudMaster[level] = true;
				}
				else
				{
					// A level above maxLevel is kept as text in cloudOthers[maxLevel], together
					// with its following fields, so it survives the rewrite.
					int l = level;
					level = LevelController.maxLevel;
					cloudOthers[level] += ",Level," + l;
				}

				// Gathers extra fields until the next "Level" marker. i is left on that marker, so
				// the outer loop picks it up.
				while (++i < loadedData.Length)
				{
					if (loadedData[i] == levelKey)
						break;

					if (loadedData[i] != string.Empty)
						cloudOthers[level] += "," + loadedData[i];
				}
			}
			else
				++i;
		}
	}

	/// <summary>
	/// Does nothing unless Google Play is signed in. The merge itself runs later, from the load
	/// callbacks.
	/// </summary>
	public static void SyncCloudSave()
	{
		Debug.Log("<SyncCloudSave>");

		if (!PlayGameServices.isSignedIn())
			return;

		GetRecordsFromCloudSave();
	}

	/// <summary>
	/// Merges each level both ways: the larger score wins on both sides, and a flag set on either
	/// side becomes set on both. changed means local records were updated (stored, then the UI is
	/// refreshed), and updated means the cloud copy needs writing. For example, local 900 against
	/// cloud 600 for level 5 gives cloud 900 and adds "Level,5,900,1,0" plus that level's extras.
	/// </summary>
	void HandleSyncCloudSave()
	{
		string	newData = string.Empty;
		bool	changed = false;
		bool	updated = false;

		Debug.Log("<HandleSyncCloudSave>");

		for (int level = 0; level <= LevelController.maxLevel; level++)
		{
			if (cloudHighScores[level] > scoreController.levelHighScores[level])
			{
				Debug.Log("set level " + level + " high score = " + cloudHighScores[level]);
				scoreController.levelHighScores[level] = cloudHighScores[level];
				SaveHighScore(level, cloudHighScores[level]);
				changed = true;
			}
			else if (scoreController.levelHighScores[level] > cloudHighScores[level])
			{
				cloudHighScores[level] = scoreController.levelHighScores[level];
				updated = true;
			}

			if (cloudPassed[level] && !scoreController.levelPassed[level])
			{
				Debug.Log("set level " + level + " passed");
				scoreController.levelPassed[level] = true;
				PlayerPrefs.SetString(passedKeyPrefix + level, Crypto.Hash(passedKeyPrefix + level));
				changed = true;
			}
			else if (scoreController.levelPassed[level] && !cloudPassed[level])
			{
				cloudPassed[level] = true;
				updated = true;
			}

			if (cloudMaster[level] && !scoreController.levelMaster[level])
			{
				Debug.Log("set level " + level + " master");
				scoreController.levelMaster[level] = true;
				PlayerPrefs.SetString(masterKeyPrefix + level, Crypto.Hash(masterKeyPrefix + level));
				changed = true;
			}
			else if (scoreController.levelMaster[level] && !cloudMaster[level])
			{
				cloudMaster[level] = true;
				updated = true;
			}

			// Only levels with a score above 0 are written, so passed or master flags on a level
			// whose score is 0 are not sent.
			if (cloudHighScores[level] > 0)
			{
				newData += levelKey + "," + level + "," + cloudHighScores[level] + "," +
					           ((cloudPassed[level]) ? "1" : "0") + "," + 
					           ((cloudMaster[level]) ? "1" : "0") + 
				               cloudOthers[level] + ",";
			}
		}

		if (updated)
		{
			// Extras gathered under maxLevel are only written by the loop when that level has a
			// score, so otherwise they are appended here.
			if (cloudHighScores[LevelController.maxLevel] == 0)
				newData += cloudOthers[LevelController.maxLevel];

			Debug.Log("setStateData 0, data = " + newData);
			// setStateData stages the text in slot 0 and updateCloudDataForKey sends it. The
			// outcome reaches the update events, which only log it.
			PlayGameServices.setStateData(newData, 0);
			PlayGameServices.updateCloudDataForKey(0, false);
		}

		if (changed)
		{
			PlayerPrefs.Save();
			// Needs an object named "Game Controller" with a HomeController to refresh the screen.
			HomeController	homeController = GameObject.Find("Game Controller").GetComponent<HomeController>();
			homeController.UpdateUI();
		}
	}

	/// <summary>
	/// Acts only on iPhone. GameCenter always switches to GooglePlay, GooglePlay switches to
	/// GameCenter only while a Game Center user is authenticated, and None is left as it is.
	/// </summary>
	public static GamePlatform togglePlatform()
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer)
			return gamePlatform;

		switch (gamePlatform)
		{
			case GamePlatform.GameCenter:
				gamePlatform = GamePlatform.GooglePlay;
				break;
			case GamePlatform.GooglePlay:
				if (Social.localUser.authenticated)
					gamePlatform = GamePlatform.GameCenter;
				break;
		}

		Debug.Log("<togglePlatform> gamePlatform = " + gamePlatform);
		return gamePlatform;
	}

	/// <summary>
	/// Starts Game Center sign-in on iPhone when no user is authenticated yet, and Google Play
	/// sign-in on any platform when it is enabled.
	/// </summary>
	public static void Authenticate()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (!Social.localUser.authenticated)
			{
				Debug.Log("<Social.localUser.Authenticate>");
				Social.localUser.Authenticate(HandleAuthenticate);
			}
		}

		if (googlePlayOn)
			LoginGooglePlay();
	}

	/// <summary>
	/// Skips only when both signed in and a user id has been handled. Being signed in without a
	/// recorded id still calls authenticate so that authenticationSucceededEvent can record it.
	/// </summary>
	static void LoginGooglePlay()
	{
		if (PlayGameServices.isSignedIn() && goggleUserId != null)
			return;

		Debug.Log("<PlayGameServices.authenticate>");
		PlayGameServices.authenticate();	
	}

	static void LogoutGooglePlay()
	{
		if (!PlayGameServices.isSignedIn())
			return;

		Debug.Log("<PlatGameServices.signOut>");
		PlayGameServices.signOut();
	}


	static void HandleAuthenticate(bool result)
	{
		Debug.Log("<HandleAuthenticate> result = " + result);
	}

	/// <summary>
	/// Compares the hash of the current id with the stored hash. On the first sign-in the hash is
	/// stored and sync may go ahead. On a mismatch the window is shown and the decision passes to
	/// ChangeUserCallBack. Returns whether the sync may start now.
	/// </summary>
	bool CheckUser()
	{
		Debug.Log("<CheckUser>");

		HomeController	homeController = GameObject.Find("Game Controller").GetComponent<HomeController>();
		bool			checkSync = true;

		if (PlayerPrefs.HasKey(googleUserIdKey))
		{
			string	hash = PlayerPrefs.GetString(googleUserIdKey);

			if (Crypto.Hash(goggleUserId) != hash)
			{
				Debug.Log("goggleUserId = " + goggleUserId + ", new hash = " + Crypto.Hash(goggleUserId) + "record hash = " + hash);
				changeUserWindow.Show(homeController.buttonStyle, ChangeUserCallBack);
				checkSync = false;
			}
		}
		else
			PlayerPrefs.SetString(googleUserIdKey, Crypto.Hash(goggleUserId));

		return checkSync;
	}

	/// <summary>
	/// Accepting wipes the local per-level records, stores the new account's hash and syncs from
	/// its cloud save. Declining signs out and flips the stored Google Play preference through
	/// toggleGooglePlay.
	/// </summary>
	void ChangeUserCallBack(bool changeUser)
	{
		if (changeUser)
		{
			DeleteAllDeviceRecords();

			Debug.Log("save new hash = " + Crypto.Hash(goggleUserId));
			PlayerPrefs.SetString(googleUserIdKey, Crypto.Hash(goggleUserId));

			SyncCloudSave();
		}
		else
		{
			LogoutGooglePlay();
			toggleGooglePlay();
		}
	}

	/// <summary>
	/// Uses gamePlatform without resolving it, so nothing is shown while it is None or while its
	/// service is not signed in.
	/// </summary>
	public static void ShowLeaderBoard()
	{
		switch (gamePlatform)
		{
			case GamePlatform.GameCenter:
				if (Social.localUser.authenticated)
					Social.ShowLeaderboardUI();
				break;
			case GamePlatform.GooglePlay:
				if (PlayGameServices.isSignedIn())
    				PlayGameServices.showLeaderboards();
				break;
		}
	}

	public static void ShowAchievements()
	{
		switch (gamePlatform)
		{
			case GamePlatform.GameCenter:
				if (Social.localUser.authenticated)
					Social.ShowAchievementsUI();
				break;
			case GamePlatform.GooglePlay:
				if (PlayGameServices.isSignedIn())
    				PlayGameServices.showAchievements();
				break;
		}
	}

	/// <summary>
	/// Stores the score under the current level, then reports the episode score (for episodes above
	/// 0) and the total score to each service that is signed in; both can receive it.
	/// </summary>
	public static void ReportHighScore(int highScore)
	{
		SaveHighScore(LevelController.level, highScore);

		if (Social.localUser.authenticated)
		{
			if (LevelController.episode > 0)
			{
				Debug.Log("ReportScore Episode" + LevelController.episode + " High Score = " + scoreController.episodeHighScore);
				Social.ReportScore(scoreController.episodeHighScore, episodeHighScoreIdPrefix + LevelController.episode, HandleScoreReported);
			}

			Debug.Log("ReportScore Total High Score = " + scoreController.totalHighScore);
			Social.ReportScore(scoreController.totalHighScore, totalHighScoreId, HandleScoreReported);
		}

		if (PlayGameServices.isSignedIn())
		{
			if (LevelController.episode > 0)
			{
				Debug.Log("submitScore Episode" + LevelController.episode + " High Score = " + scoreController.episodeHighScore);
				PlayGameServices.submitScore(episodeHighScoreIds[LevelController.episode], scoreController.episodeHighScore);
			}

			Debug.Log("submitScore Total High Score = " + scoreController.totalHighScore);
			PlayGameServices.submitScore(episodeHighScoreIds[0], scoreController.totalHighScore);
		}
	}

	static void HandleScoreReported(bool result)
	{
		Debug.Log("<HandleScoreReported> result = " + result);
	}

	/// <summary>
	/// Stores the current level's passed mark and reports the first-pass achievement. Episode 0
	/// stops after that.
	/// </summary>
	public static void ReportPassedProgress()
	{
		PlayerPrefs.SetString(passedKeyPrefix + LevelController.level, Crypto.Hash(passedKeyPrefix + LevelController.level));

		if (Social.localUser.authenticated)
		{
			Debug.Log("ReportProgress FirstPassed Progress = 100");
			Social.ReportProgress(gcFirstPassedId, 100.0, HandleProgressReported);
		}

		if (PlayGameServices.isSignedIn())
		{
			Debug.Log("unlockAchievement FirstPassed ID = " + gpFirstPassedId);
			PlayGameServices.unlockAchievement(gpFirstPassedId, true);
		}

		if (LevelController.episode == 0)
			return;

		if (Social.localUser.authenticated)
		{
			// Whole-number arithmetic: 7 of 10 gives 70, and 1 of 3 gives 33.
			double	progress = (scoreController.episodePassedCount * 100) / LevelController.episodeTotalLevelCount;
			Debug.Log("ReportProgress Passed" + LevelController.episode + " Progress = " + progress);
			Social.ReportProgress(episodePassedIdPrefix + LevelController.episode, progress, HandleProgressReported);
		}

		// Google Play has no partial progress here and unlocks only when every level of the
		// episode is passed.
		if (scoreController.episodePassedCount == LevelController.episodeTotalLevelCount && PlayGameServices.isSignedIn())
		{
			Debug.Log("unlockAchievement Passed" + LevelController.episode + " ID = " + passedAchievementIds[LevelController.episode]);
			PlayGameServices.unlockAchievement(passedAchievementIds[LevelController.episode], true);
		}
	}

	/// <summary>
	/// Same steps as ReportPassedProgress, applied to the master mark and the master achievements.
	/// </summary>
	public static void ReportMasterProgress()
	{
		PlayerPrefs.SetString(masterKeyPrefix + LevelController.level, Crypto.Hash(masterKeyPrefix + LevelController.level));

		if (Social.localUser.authenticated)
		{
			Debug.Log("ReportProgress FirstMaster Progress = 100");
			Social.ReportProgress(gcFirstMasterId, 100.0, HandleProgressReported);
		}

		if (PlayGameServices.isSignedIn())
		{
			Debug.Log("unlockAchievement FirstMaster ID = " + gpFirstMasterId);
			PlayGameServices.unlockAchievement(gpFirstMasterId, true);
		}

		if (LevelController.episode == 0)
			return;

		if (Social.localUser.authenticated)
		{
			double	progress = (scoreController.episodeMasterCount * 100) / LevelController.episodeTotalLevelCount;
			Debug.Log("ReportProgress Master" + LevelController.episode + " Progress = " + progress);
			Social.ReportProgress(episodeMasterIdPrefix + LevelController.episode, progress, HandleProgressReported);
		}

		if (scoreController.episodeMasterCount == LevelController.episodeTotalLevelCount && PlayGameServices.isSignedIn())
		{
			Debug.Log("unlockAchievement Master" + LevelController.episode + " ID = " + masterAchievementIds[LevelController.episode]);
			PlayGameServices.unlockAchievement(masterAchievementIds[LevelController.episode], true);
		}
	}

	/// <summary>
	/// Reports the same index to both services: 100 percent progress on Game Center and an unlock
	/// on Google Play.
	/// </summary>
	static void Unlock(int id)
	{
		if (Social.localUser.authenticated)
		{
			Debug.Log("ReportProgress ID = " + gcAchievementIds[id] + ", progress = 100");
			Social.ReportProgress(gcAchievementIds[id], 100.0, HandleProgressReported);
		}

		if (PlayGameServices.isSignedIn())
		{
			Debug.Log("unlockAchievement ID = " + gpAchievementIds[id]);
			PlayGameServices.unlockAchievement(gpAchievementIds[id], true);
		}
	}

	/// <summary>
	/// Checks the highest tier first and records it. For example, combo 120 with achievementCombo
	/// at 0 unlocks index 1 and sets 100; the 30 tier is not unlocked by that call, and a later
	/// combo of 40 no longer passes its check.
	/// </summary>
	public static void CheckCombo(int combo)
	{
		if (combo >= graduateSchoolAchievementCount && graduateSchoolAchievementCount > achievementCombo)
		{
			Unlock(2);
			achievementCombo = graduateSchoolAchievementCount;
		}
		else if (combo >= collegeAchievementCount && collegeAchievementCount > achievementCombo)
		{
			Unlock(1);
			achievementCombo = collegeAchievementCount;
		}
		else if (combo >= highSchoolAchievementCount && highSchoolAchievementCount > achievementCombo)
		{
			Unlock(0);
			achievementCombo = highSchoolAchievementCount;
		}
	}

	/// <summary>
	/// Compares for equality, so a tier fires only on the exact count: 100 unlocks index 4, while
	/// 101 unlocks nothing.
	/// </summary>
	public static void CheckNote(int note)
	{
		if (note == prestoAchievementCount)  
			Unlock(6);
		else if (note == allegroAchievementCount)
			Unlock(5);
		else if (note == moderatoAchievementCount)
			Unlock(4);
		else if (note == lentoAchievementCount)
			Unlock(3);
	}

	/// <summary>
	/// Sends Game Center the percentage for each of the four tiers, capped at 100; with playCount
	/// 15 that gives 100, 75, 30 and 15. Google Play unlocks every tier reached, again on each
	/// call. The new count is then stored encrypted.
	/// </summary>
	public static void IncPlayCount()
	{
		playCount++;

		if (Social.localUser.authenticated)
		{
			double	progress = (playCount * 100) / internAchievementCount;

			if (progress > 100.0)
				progress = 100.0;

			Debug.Log("ReportProgress ID = " + gcAchievementIds[7] + ", progress = " + progress);
			Social.ReportProgress(gcAchievementIds[7], progress, HandleProgressReported);

			progress = (playCount * 100) / juniorPlayerAchievementCount;

			if (progress > 100.0)
				progress = 100.0;

			Debug.Log("ReportProgress ID = " + gcAchievementIds[8] + ", progress = " + progress);
			Social.ReportProgress(gcAchievementIds[8], progress, HandleProgressReported);

			progress = (playCount * 100) / seniorPlayerAchievementCount;

			if (progress > 100.0)
				progress = 100.0;

			Debug.Log("ReportProgress ID = " + gcAchievementIds[9] + ", progress = " + progress);
			Social.ReportProgress(gcAchievementIds[9], progress, HandleProgressReported);

			progress = (playCount * 100) / indomitablePlayerAchievementCount;

			if (progress > 100.0)
				progress = 100.0;

			Debug.Log("ReportProgress ID = " + gcAchievementIds[10] + ", progress = " + progress);
			Social.ReportProgress(gcAchievementIds[10], progress, HandleProgressReported);
		}

		if (PlayGameServices.isSignedIn())
		{
			if (playCount >= internAchievementCount)
			{
				Debug.Log("unlockAchievement ID = " + gpAchievementIds[7]);
				PlayGameServices.unlockAchievement(gpAchievementIds[7], true);
			}

			if (playCount >= juniorPlayerAchievementCount)
			{
				Debug.Log("unlockAchievement ID = " + gpAchievementIds[8]);
				PlayGameServices.unlockAchievement(gpAchievementIds[8], true);
			}

			if (playCount >= seniorPlayerAchievementCount)
			{
				Debug.Log("unlockAchievement ID = " + gpAchievementIds[9]);
				PlayGameServices.unlockAchievement(gpAchievementIds[9], true);
			}

			if (playCount >= indomitablePlayerAchievementCount)
			{
				Debug.Log("unlockAchievement ID = " + gpAchievementIds[10]);
				PlayGameServices.unlockAchievement(gpAchievementIds[10], true);
			}
		}

		string	encryptedCount = Crypto.Encrypt(playCount.ToString());

		if (encryptedCount != null)
			PlayerPrefs.SetString(playCountKey, encryptedCount);
	}

	/// <summary>
	/// Same pattern as IncPlayCount for the single tier at index 11.
	/// </summary>
	public static void IncRecordCount()
	{
		recordCount++;

		if (Social.localUser.authenticated)
		{
			double	progress = (recordCount * 100) / excellenceAchievementCount;

			if (progress > 100.0)
				progress = 100.0;

			Debug.Log("ReportProgress ID = " + gcAchievementIds[11] + ", progress = " + progress);
			Social.ReportProgress(gcAchievementIds[11], progress, HandleProgressReported);
		}

		if (PlayGameServices.isSignedIn() && recordCount >= excellenceAchievementCount)
		{
			Debug.Log("unlockAchievement ID = " + gpAchievementIds[11]);
			PlayGameServices.unlockAchievement(gpAchievementIds[11], true);
		}

		string	encryptedCount = Crypto.Encrypt(recordCount.ToString());

		if (encryptedCount != null)
			PlayerPrefs.SetString(recordCountKey, encryptedCount);
	}

	/// <summary>
	/// The two thresholds are independent, and each qualifying call repeats the unlock.
	/// </summary>
	public static void CheckPassedCount(int count)
	{
		if (count >= midtermPassAchievementCount)
			Unlock(12);

		if (count >= graduationAchievementCount)
			Unlock(13);
	}

	public static void CheckMasterCount(int count)
	{
		if (count >= musicianAchievementCount)
			Unlock(14);

		if (count >= masterAchievementCount)
			Unlock(15);
	}

	/// <summary>
	/// Clears the per-run state, so combo, score and prize achievements can fire again in the next
	/// run.
	/// </summary>
	public static void Reset()
	{
		achievementCombo = 0;
		achievementScore = 0;

		for (int i = 0; i < prizes.Length; i++)
			prizes[i] = false;
	}

	/// <summary>
	/// Same highest-first rule as CheckCombo. For example, score 350000 from 0 unlocks index 17 and
	/// records 300000.
	/// </summary>
	public static void CheckScore(int score)
	{
		if (score >= winnerAchievementScore && winnerAchievementScore > achievementScore)
		{
			Unlock(18);
			achievementScore = winnerAchievementScore;
		}
		else if (score >= triumphAchievementScore && triumphAchievementScore > achievementScore)
		{
			Unlock(17);
			achievementScore = triumphAchievementScore;
		}
		else if (score >= gloryAchievementScore && gloryAchievementScore > achievementScore)
		{
			Unlock(16);
			achievementScore = gloryAchievementScore;
		}
	}

	/// <summary>
	/// prizeType indexes prizes and so must be 0..2. A type that is already set returns at once, so
	/// index 19 is unlocked on the call that sets the last missing type and on no other call in the
	/// same run.
	/// </summary>
	public static void CheckPrizes(int prizeType)
	{
		if (prizes[prizeType])
			return;

		prizes[prizeType] = true;

		for (int i = 0; i < prizes.Length; i++)
		{
			if (!prizes[i])
				return;
		}

		Unlock(19);
	}

	public static void UnlockPoster()
	{
		Unlock(20);
	}

	static void HandleProgressReported(bool result)
	{
		Debug.Log("<HandleProgressReported> result = " + result);
	}

	/// <summary>
	/// Only the first success after start or a sign-out is handled; later successes with an id
	/// already set do not check the user or sync again.
	/// </summary>
	void authenticationSucceededEvent(string param)
	{
		Debug.Log("authenticationSucceededEvent: " + param);

		if (goggleUserId != null)
			return;

		goggleUserId = param;

		// When the user check fails, the sync waits for ChangeUserCallBack instead.
		if (CheckUser())
			SyncCloudSave();
	}

	void authenticationFailedEvent(string error)
	{
		Debug.Log("authenticationFailedEvent: " + error);
	}

	void licenseCheckFailedEvent()
	{
		Debug.Log("licenseCheckFailedEvent");
	}

	void profileImageLoadedAtPathEvent(string path)
	{
		Debug.Log("profileImageLoadedAtPathEvent: " + path);
	}

	void userSignedOutEvent()
	{
		Debug.Log("userSignedOutEvent");
		// The next sign-in may be another account, so it is checked and synced again.
		goggleUserId = null;
	}

	void reloadDataForKeyFailedEvent(string error)
	{
		Debug.Log("reloadDataForKeyFailedEvent: " + error);
	}

	void reloadDataForKeySucceededEvent(string param)
	{
		Debug.Log("reloadDataForKeySucceededEvent: " + param);
	}

	void loadCloudDataForKeyFailedEvent(string error)
	{
		Debug.Log("loadCloudDataForKeyFailedEvent: " + error);
		// The merge still runs after a failed load, against the cleared cloud arrays.
		HandleSyncCloudSave();
	}

	void loadCloudDataForKeySucceededEvent(int key, string data)
	{
		Debug.Log("loadCloudDataForKeySucceededEvent:" + data);
		// Parsing has to come first, because the merge reads the cloud arrays that it fills.
		HandleCloudData(data);
		HandleSyncCloudSave();
	}

	void updateCloudDataForKeyFailedEvent(string error)
	{
		// A failed cloud write is only logged and is not retried here.
		Debug.Log("updateCloudDataForKeyFailedEvent: " + error);
	}

	void updateCloudDataForKeySucceededEvent(int key, string data)
	{
		Debug.Log("updateCloudDataForKeySucceededEvent: " + data);
	}

	void clearCloudDataForKeyFailedEvent(string error)
	{
		Debug.Log("clearCloudDataForKeyFailedEvent: " + error);
	}

	void clearCloudDataForKeySucceededEvent(string param)
	{
		Debug.Log("clearCloudDataForKeySucceededEvent: " + param);
	}

	void deleteCloudDataForKeyFailedEvent(string error)
	{
		Debug.Log("deleteCloudDataForKeyFailedEvent: " + error);
	}

	void deleteCloudDataForKeySucceededEvent(string param)
	{
		Debug.Log("deleteCloudDataForKeySucceededEvent: " + param);
	}

	void unlockAchievementFailedEvent(string achievementId, string error)
	{
		Debug.Log("unlockAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
	}

	void unlockAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
	{
		Debug.Log("unlockAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
	}

	void incrementAchievementFailedEvent(string achievementId, string error)
	{
		Debug.Log("incrementAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
	}

	void incrementAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
	{
		Debug.Log("incrementAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
	}

	void revealAchievementFailedEvent(string achievementId, string error)
	{
		Debug.Log("revealAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
	}

	void revealAchievementSucceededEvent(string achievementId)
	{
		Debug.Log("revealAchievementSucceededEvent: " + achievementId);
	}

	void submitScoreFailedEvent(string leaderboardId, string error)
	{
		Debug.Log("submitScoreFailedEvent. leaderboardId: " + leaderboardId + ", error: " + error);
	}

	void submitScoreSucceededEvent(string leaderboardId, System.Collections.Generic.Dictionary<string, object> scoreReport)
	{
		Debug.Log("submitScoreSucceededEvent");
		Prime31.Utils.logObject(scoreReport);
	}

	void loadScoresFailedEvent(string leaderboardId, string error)
	{
		Debug.Log("loadScoresFailedEvent. leaderboardId: " + leaderboardId + ", error: " + error);
	}

	void loadScoresSucceededEvent(System.Collections.Generic.List<GPGScore> scores)
	{
		Debug.Log("loadScoresSucceededEvent");
		Prime31.Utils.logObject(scores);
	}
}
