// Stand-in for the Twitter plugin: TwitterCombo and TwitterManager (its events), as
// SocialController calls them. The login dialog always signs in the local user
// (TwitterCombo.userName). A status update, with or without an image file, is appended as one line
// to feed.txt under the device's storage (Engine.dataPath) and answered as done on a later frame
// (Engine.Later). A test may set TwitterCombo.failNextPost to make the next update fail instead.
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
		// The local Twitter user who signs in.
		public static string userName = "player1";
		// Set by a test only: the error the next update fails with (then cleared); nothing is written.
		public static string failNextPost;

		// What init was given (recorded only).
		public static string consumerKey;
		public static string consumerSecret;

		static string loggedInUser;

		public static void init(string key, string secret) {
			consumerKey = key;
			consumerSecret = secret;
		}

		public static bool isLoggedIn() {
			return loggedInUser != null;
		}

		public static void showLoginDialog() {
			string name = userName;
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
		// and answers with its id, its line number in the feed; or fails with an error.
		static void Post(string status, string imagePath) {
			string error = failNextPost;
			failNextPost = null;
			if (error == null && !isLoggedIn()) {
				error = "not logged in";
			} else if (error == null && imagePath != null && !File.Exists(imagePath)) {
				error = "no image file " + imagePath;
			}
			Dictionary<string, object> result = null;
			if (error == null) {
				string image = imagePath == null ? string.Empty : Path.GetFileName(imagePath);
				long size = imagePath == null ? 0 : new FileInfo(imagePath).Length;
				DataFile.Append("feed.txt", "Twitter", status, string.Empty, image, size.ToString());
				result = new Dictionary<string, object>();
				result["id"] = DataFile.LineCount("feed.txt").ToString();
				result["user"] = loggedInUser;
				result["text"] = status;
			}
			Engine.Later(() => {
				if (error != null) {
					if (TwitterManager.requestDidFailEvent != null) {
						TwitterManager.requestDidFailEvent(error);
					}
				} else if (TwitterManager.requestDidFinishEvent != null) {
					TwitterManager.requestDidFinishEvent(result);
				}
			});
		}
	}
}
