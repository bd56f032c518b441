// Stand-in for the Facebook plugin: FacebookCombo, Facebook, FacebookManager (its events),
// FacebookSessionDefaultAudience and P31Error, as SocialController calls them. Login always
// succeeds for the local user and opens a session with no publish permission; asking for publish
// permissions grants them. A post is appended as one line to feed.txt under the device's storage
// (Engine.dataPath) and answered as done on a later frame (Engine.Later). A test may set
// Facebook.failNextPost to make the next post fail with that error instead.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
	public enum FacebookSessionDefaultAudience {
		OnlyMe
	}

	// An error of the plugin; the game only prints it.
	public class P31Error {
		public string message;

		public P31Error(string message) {
			this.message = message;
		}

		public override string ToString() {
			return message;
		}
	}

	// The plugin's events. Plain static delegates, so the stand-in can send them and a host
	// starting the game afresh in the same process can clear them (set to null).
	public static class FacebookManager {
		public static Action sessionOpenedEvent;
		public static Action<P31Error> loginFailedEvent;
		public static Action<string> dialogCompletedWithUrlEvent;
		public static Action<P31Error> dialogFailedEvent;
		public static Action<object> graphRequestCompletedEvent;
		public static Action<P31Error> graphRequestFailedEvent;
		public static Action<bool> facebookComposerCompletedEvent;
		public static Action<P31Error> reauthorizationFailedEvent;
		public static Action reauthorizationSucceededEvent;
		public static Action<P31Error> shareDialogFailedEvent;
		public static Action<Dictionary<string, object>> shareDialogSucceededEvent;
	}

	public static class FacebookCombo {
		static bool sessionOpen;
		static List<string> permissions = new List<string>();

		public static void init() {
		}

		public static bool isSessionValid() {
			return sessionOpen;
		}

		public static void login() {
			Engine.Later(() => {
				sessionOpen = true;
				if (FacebookManager.sessionOpenedEvent != null) {
					FacebookManager.sessionOpenedEvent();
				}
			});
		}

		public static void reauthorizeWithPublishPermissions(string[] asked, FacebookSessionDefaultAudience audience) {
			Engine.Later(() => {
				foreach (string permission in asked) {
					if (!permissions.Contains(permission)) {
						permissions.Add(permission);
					}
				}
				if (FacebookManager.reauthorizationSucceededEvent != null) {
					FacebookManager.reauthorizationSucceededEvent();
				}
			});
		}

		// The permissions granted so far (a copy).
		public static List<string> getSessionPermissions() {
			return new List<string>(permissions);
		}
	}

	public class Facebook {
		// Set by a test only: the error the next post answers with (then cleared); the post is
		// not written. SocialController asks for publish permissions again on "400: bad request".
		public static string failNextPost;

		static Facebook theInstance = new Facebook();
		public static Facebook instance {
			get { return theInstance; }
		}

		public bool debugRequests;

		public void postImage(byte[] image, string message, Action<string, object> completionHandler) {
			Post(message, string.Empty, string.Empty, image == null ? 0 : image.Length, completionHandler);
		}

		public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler) {
			Post(message, link, linkToImage, 0, completionHandler);
		}

		// Appends the post to feed.txt (Facebook, message, link, image, image size) and answers
		// with the post's id, its line number in the feed; or fails as failNextPost says.
		void Post(string message, string link, string image, long imageSize, Action<string, object> completionHandler) {
			string error = failNextPost;
			failNextPost = null;
			Dictionary<string, object> result = null;
			if (error == null) {
				DataFile.Append("feed.txt", "Facebook", message, link, image, imageSize.ToString());
				result = new Dictionary<string, object>();
				result["id"] = DataFile.LineCount("feed.txt").ToString();
			}
			Engine.Later(() => {
				if (completionHandler != null) {
					completionHandler(error, result);
				}
			});
		}
	}
}
