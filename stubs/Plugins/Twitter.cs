// Stand-in for the Twitter plugin: TwitterCombo and TwitterManager (its events), as
// SocialController calls them. The login dialog always signs in the local user. A status update,
// with or without an image file, is appended as one line to feed.txt under the device's storage
// (Engine.dataPath) and answered as done on a later frame (Engine.Later).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Prime31 {
	// The plugin's events. Plain static delegates, so the stand-in can send them and a host
	// starting the game afresh in the same process can clear them (set to null).
	public static class TwitterManager {
		public static Action<string> loginSucceededEvent;
		public static Action<string> loginFailedEvent;
		public static Action<string> requestDidFailEvent;
		public static Action<object> requestDidFinishEvent;
		public static Action<bool> tweetSheetCompletedEvent;
	}

	public static class TwitterCombo {
		static string loggedInUser;

		public static void init(string key, string secret) {
		}

		public static bool isLoggedIn() {
			return loggedInUser != null;
		}

		public static void showLoginDialog() {
			string name = "player1";
			Engine.Later(() => {
				loggedInUser = name;
				if (TwitterManager.loginSucceededEvent != null) {
					TwitterManager.loginSucceededEvent(name);
				}
			});
		}

		public static void postStatusUpdate(string status) {
			Post(status, null);
		}

		public static void postStatusUpdate(string status, string imagePath) {
			Post(status, imagePath);
		}

		// Appends the update to feed.txt (Twitter, message, no link, image file name, image size)
		// and answers with its id, its line number in the feed. The game posts only when logged in
		// and its image file is there.
		static void Post(string status, string imagePath) {
			string image = imagePath == null ? string.Empty : Path.GetFileName(imagePath);
			long size = imagePath == null ? 0 : new FileInfo(imagePath).Length;
			DataFile.Append("feed.txt", "Twitter", status, string.Empty, image, size.ToString());
			Dictionary<string, object> result = new Dictionary<string, object>();
			result["id"] = DataFile.LineCount("feed.txt").ToString();
			result["user"] = loggedInUser;
			result["text"] = status;
			Engine.Later(() => {
				if (TwitterManager.requestDidFinishEvent != null) {
					TwitterManager.requestDidFinishEvent(result);
				}
			});
		}
	}
}
