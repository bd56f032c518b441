// Stand-in for the Google Play games services plugin: PlayGameServices, GPGManager (its events),
// GPGToastPlacement and GPGScore, as RecordController calls them. One local player, named by
// PlayGameServices.localPlayerName (the player's --google-user NAME), signs in when asked. Scores
// and achievements are kept in googleplay.txt under the device's storage (Engine.dataPath); cloud
// data is kept per player and key under PlayGameServices.cloudPath, the folder
// "cloud" beside the storage folder, so two devices (--data folders side by side) with the same
// Google user share it. Answers come on a later frame (Engine.Later), as from the device plugin.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum GPGToastPlacement {
	BOTTOM
}

// A score of a loaded leaderboard; only named in loadScoresSucceededEvent, which is never sent.
public class GPGScore {
}

// The plugin's events. Plain static delegates, so the stand-in can send them and a host starting
// the game afresh in the same process can clear them (set to null).
public static class GPGManager {
	public static Action<string> authenticationSucceededEvent;
	public static Action<string> authenticationFailedEvent;
	public static Action licenseCheckFailedEvent;
	public static Action<string> profileImageLoadedAtPathEvent;
	public static Action userSignedOutEvent;
	public static Action<string> reloadDataForKeyFailedEvent;
	public static Action<string> reloadDataForKeySucceededEvent;
	public static Action<string> loadCloudDataForKeyFailedEvent;
	public static Action<int, string> loadCloudDataForKeySucceededEvent;
	public static Action<string> updateCloudDataForKeyFailedEvent;
	public static Action<int, string> updateCloudDataForKeySucceededEvent;
	public static Action<string> clearCloudDataForKeyFailedEvent;
	public static Action<string> clearCloudDataForKeySucceededEvent;
	public static Action<string> deleteCloudDataForKeyFailedEvent;
	public static Action<string> deleteCloudDataForKeySucceededEvent;
	public static Action<string, string> unlockAchievementFailedEvent;
	public static Action<string, bool> unlockAchievementSucceededEvent;
	public static Action<string, string> incrementAchievementFailedEvent;
	public static Action<string, bool> incrementAchievementSucceededEvent;
	public static Action<string, string> revealAchievementFailedEvent;
	public static Action<string> revealAchievementSucceededEvent;
	public static Action<string, string> submitScoreFailedEvent;
	public static Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static Action<string, string> loadScoresFailedEvent;
	public static Action<List<GPGScore>> loadScoresSucceededEvent;
}

public static class PlayGameServices {
	// Settings of the host (the player program or a test).
	// The Google user of this device (--google-user NAME); it is also the player id sent on sign-in.
	public static string localPlayerName = "player1";
	// Folder of the cloud data: "cloud" beside the device's storage, so devices side by side share it.
	public static string cloudPath {
		get { return Path.GetFullPath(Path.Combine(Engine.dataPath, "..", "cloud")); }
	}

	const string stateFile = "googleplay.txt";
	static string signedInPlayer;
	static Dictionary<int, string> stagedData = new Dictionary<int, string>();

	// There are no toasts to place and no client to set up.
	public static void init(string id, bool flag1, bool flag2, bool flag3) {
	}

	public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset) {
	}

	public static void setAchievementToastSettings(GPGToastPlacement placement, int offset) {
	}

	public static bool isSignedIn() {
		return signedInPlayer != null;
	}

	public static void authenticate() {
		string name = localPlayerName;
		Engine.Later(() => {
			if (string.IsNullOrEmpty(name)) {
				if (GPGManager.authenticationFailedEvent != null) {
					GPGManager.authenticationFailedEvent("no Google user on this device");
				}
				return;
			}
			signedInPlayer = name;
			if (GPGManager.authenticationSucceededEvent != null) {
				GPGManager.authenticationSucceededEvent(name);
			}
		});
	}

	public static void signOut() {
		signedInPlayer = null;
		Engine.Later(() => {
			if (GPGManager.userSignedOutEvent != null) {
				GPGManager.userSignedOutEvent();
			}
		});
	}

	// The game calls these only when signed in.
	public static void submitScore(string leaderboardId, long score) {
		List<string[]> rows = DataFile.ReadAll(stateFile);
		string[] row = Find(rows, "score", leaderboardId);
		bool newBest = row == null || score > long.Parse(row[3]);
		if (row == null) {
			rows.Add(new string[] { "score", DataFile.Escape(signedInPlayer), DataFile.Escape(leaderboardId), score.ToString() });
		} else if (newBest) {
			row[3] = score.ToString();
		}
		DataFile.WriteAll(stateFile, rows);
		Dictionary<string, object> report = new Dictionary<string, object>();
		report["leaderboardId"] = leaderboardId;
		report["playerId"] = signedInPlayer;
		report["score"] = score;
		report["newBest"] = newBest;
		Engine.Later(() => {
			if (GPGManager.submitScoreSucceededEvent != null) {
				GPGManager.submitScoreSucceededEvent(leaderboardId, report);
			}
		});
	}

	public static void unlockAchievement(string achievementId, bool showCompletionNotification) {
		List<string[]> rows = DataFile.ReadAll(stateFile);
		bool newlyUnlocked = Find(rows, "achievement", achievementId) == null;
		if (newlyUnlocked) {
			rows.Add(new string[] { "achievement", DataFile.Escape(signedInPlayer), DataFile.Escape(achievementId) });
			DataFile.WriteAll(stateFile, rows);
		}
		Engine.Later(() => {
			if (GPGManager.unlockAchievementSucceededEvent != null) {
				GPGManager.unlockAchievementSucceededEvent(achievementId, newlyUnlocked);
			}
		});
	}

	public static void showLeaderboards() {
		Show("score", "Leaderboards");
	}

	public static void showAchievements() {
		Show("achievement", "Achievements");
	}

	public static void setStateData(string data, int key) {
		stagedData[key] = data;
	}

	public static void updateCloudDataForKey(int key, bool useRemoteDataForConflict) {
		string data = stagedData[key];
		string path = CloudFile(key);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, data);
		Engine.Later(() => {
			if (GPGManager.updateCloudDataForKeySucceededEvent != null) {
				GPGManager.updateCloudDataForKeySucceededEvent(key, data);
			}
		});
	}

	public static void loadCloudDataForKey(int key, bool useRemoteDataForConflict) {
		string path = CloudFile(key);
		string data = File.Exists(path) ? File.ReadAllText(path) : null;
		Engine.Later(() => {
			if (data != null) {
				if (GPGManager.loadCloudDataForKeySucceededEvent != null) {
					GPGManager.loadCloudDataForKeySucceededEvent(key, data);
				}
			} else if (GPGManager.loadCloudDataForKeyFailedEvent != null) {
				GPGManager.loadCloudDataForKeyFailedEvent("no cloud data for key " + key);
			}
		});
	}

	// The cloud file of the signed-in player and a key: CLOUDPATH/PLAYER/KEY.txt.
	static string CloudFile(int key) {
		return Path.Combine(cloudPath, signedInPlayer, key + ".txt");
	}

	// The state row of the signed-in player with this kind and id, or null.
	static string[] Find(List<string[]> rows, string kind, string id) {
		foreach (string[] row in rows) {
			if (row[0] == kind && row[1] == DataFile.Escape(signedInPlayer) && row[2] == DataFile.Escape(id)) {
				return row;
			}
		}
		return null;
	}

	// Prints what is kept for the signed-in player, as the plugin's full-screen view shows it.
	static void Show(string kind, string title) {
		List<string> lines = new List<string>();
		foreach (string[] row in DataFile.ReadAll(stateFile)) {
			if (row[0] == kind && row[1] == DataFile.Escape(signedInPlayer)) {
				lines.Add(kind == "score" ? row[2] + " = " + row[3] : row[2] + " unlocked");
			}
		}
		Debug.Log("Google Play " + title + " of " + signedInPlayer + ": " + (lines.Count == 0 ? "none" : string.Join(", ", lines)));
	}
}
