/*
 * Shares a message, optionally with a screenshot, to Facebook or Twitter through the Prime31
 * plugins. It also provides the button styles and screen rectangles for the share buttons. ShareFB
 * and ShareTwitter store the text, the screenshot flag and a one-shot callback, then work through
 * login, the publish-permission request and waiting for the screenshot file. Each of those
 * asynchronous steps ends in an event handler that calls the share method again with the stored
 * values. The completion handlers clear postInProgress, save today's date on success, and call and
 * clear the callback; hasSharedToday compares that saved date with today.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Prime31;


public class SocialController : MonoBehaviour
{
	// Global constants
	public const string			appName="Adlib, a brand new 3D interactive musical game";
	public const string			appLink="https://store.example/apps/details?id=com.example.adlib";
	public const string			fbLink="https://social.example/appcenter/adlibgame";
	public const string			supportLink="https://social.example/adlibgame";
	
	// Local variables
	GUITexture					fbButton;
	GUITexture					twitterButton;
	
	GUIStyle					fbButtonStyle=new GUIStyle();
	GUIStyle					twitterButtonStyle=new GUIStyle();
	
	Rect						fbButtonPos;
	Rect						twitterButtonPos;
	
	public static string		screenshotFilename="AdlibScreenshot.png";
	
	public delegate void		Callback(bool result);
	Callback					ShareCallback;
	
	string						pathToImage;
	string						shareStr;
	bool						shareScreen;
	
	/// <summary>
	/// Set while a post request is pending and cleared by the completion handlers; both share
	/// methods ignore calls while it is set.
	/// </summary>
	bool						postInProgress;
	
	
	// Implementation
	void Start()
	{
		fbButton=GameObject.Find("FB Button").guiTexture;
		twitterButton=GameObject.Find ("Twitter Button").guiTexture;
		
		fbButtonStyle.normal.background=(Texture2D)fbButton.texture;
		twitterButtonStyle.normal.background=(Texture2D)twitterButton.texture;
		
		// Both button rectangles use the Facebook button's scale for size and are right-aligned to
		// the screen edge.
		float width=Screen.width*fbButton.transform.localScale.x;
		float height=Screen.height*fbButton.transform.localScale.y;
		
		float x=Screen.width-width;
		// GUITexture y counts from the bottom while GUI rectangles count from the top, so the y
		// value is flipped and centered. On a 1000x600 screen with scale 0.1 and y 0.8, the
		// rectangle is at (900, 90) with size 100x60.
		float y=Screen.height*(1.0f-fbButton.transform.position.y)-height/2.0f;
		
		fbButtonPos=new Rect(x,y,width,height);
		
		x=Screen.width-width;
		y=Screen.height*(1.0f-twitterButton.transform.position.y)-height/2.0f;
		
		twitterButtonPos=new Rect(x,y,width,height);
		
		// FB related preparation
		FacebookManager.sessionOpenedEvent+=sessionOpenedEvent;
		FacebookManager.loginFailedEvent+=loginFailedEvent;
		FacebookManager.dialogCompletedWithUrlEvent+=dialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent+=dialogFailedEvent;
		FacebookManager.graphRequestCompletedEvent+=graphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent+=facebookCustomRequestFailed;
		FacebookManager.facebookComposerCompletedEvent+=facebookComposerCompletedEvent;
		FacebookManager.reauthorizationFailedEvent+=reauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent+=reauthorizationSucceededEvent;
		
		FacebookManager.shareDialogFailedEvent+=shareDialogFailedEvent;
		FacebookManager.shareDialogSucceededEvent+=shareDialogSucceededEvent;
		
		Facebook.instance.debugRequests=false;
		FacebookCombo.init();
		
		// Twitter related preparation
		TwitterManager.loginSucceededEvent+=loginSucceeded;
		TwitterManager.loginFailedEvent+=loginFailed;
		TwitterManager.requestDidFinishEvent+=requestDidFinishEvent;
		TwitterManager.requestDidFailEvent+=requestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent+=tweetSheetCompletedEvent;
		
		TwitterCombo.init("YOUR_TWITTER_CONSUMER_KEY","YOUR_TWITTER_CONSUMER_SECRET");
		
		// Both share methods wait for a screenshot file at this path before posting an image.
		pathToImage=Application.persistentDataPath+"/"+screenshotFilename;
		ShareCallback=null;
		
		postInProgress=false;
	}
	
	const string shareDateKey="ShareDate";
	
	void SaveShareDate()
	{
		// Stored as "year,month,day," with a trailing comma, and each save also unlocks the poster
		// record.
		PlayerPrefs.SetString(shareDateKey,System.DateTime.Now.Year+","+System.DateTime.Now.Month+","+System.DateTime.Now.Day+",");
		PlayerPrefs.Save();
		
		RecordController.UnlockPoster();
	}
	
	public bool hasSharedToday
	{
		get {
			if(PlayerPrefs.HasKey(shareDateKey))
			{
				string s=PlayerPrefs.GetString(shareDateKey);
				// The trailing comma yields an empty fourth token, and only the first three tokens
				// are parsed.
				string[] token=s.Split(new char[]{','});
				
				int year=int.Parse(token[0]);
				int month=int.Parse(token[1]);
				int day=int.Parse(token[2]);
				
				if(year==System.DateTime.Now.Year && month==System.DateTime.Now.Month && day==System.DateTime.Now.Day)
					return true;
			}
			
			return false;
		}
	}
	
	public GUIStyle fbStyle
	{
		get {return fbButtonStyle;}
	}
	
	public GUIStyle twitterStyle
	{
		get {return twitterButtonStyle;}
	}
	
	public Rect fbPos
	{
		get {return fbButtonPos;}
	}
	
	public Rect twitterPos
	{
		get {return twitterButtonPos;}
	}
	
	void FBCompletionHandler(string error,object result)
	{
		Debug.Log("<FBCompletionHandler> error = "+error);
		postInProgress=false;
		
		if(error!=null && error!=string.Empty)
		{
			// On this error the method requests publish permissions and returns without calling
			// the callback, so a successful reauthorization retries ShareFB. postInProgress was
			// already cleared, so that retry is not blocked.
			if(error=="400: bad request")
			{
				string[] publishPermissions={"publish_actions","publish_stream"};
				
				Debug.Log("FB reauthorizeWithPublishPermissions");
				FacebookCombo.reauthorizeWithPublishPermissions(publishPermissions,FacebookSessionDefaultAudience.OnlyMe);
				return;
			}
		}
		else
		{
			Utils.logObject(result);
			SaveShareDate();
		}
		
		if(ShareCallback!=null)
		{
			// The callback receives true only when the error is null or empty, and then it is
			// dropped so it fires once.
			ShareCallback(error==null || error==string.Empty);
			ShareCallback=null;
		}
	}
	
	void sessionOpenedEvent()
	{
		Debug.Log("Successfully logged in to Facebook");
		// After login, the share is retried with the text, screenshot flag and callback stored by
		// the first call.
		ShareFB(shareStr,shareScreen,ShareCallback);
	}
	
	void loginFailedEvent(P31Error error)
	{
		Debug.Log("Facebook login failed: "+error);
		ShareCallback(false);
		ShareCallback=null;
	}
	
	void dialogCompletedWithUrlEvent(string url)
	{
		Debug.Log("dialogCompletedWithUrlEvent: "+url);		
	}
	
	void dialogFailedEvent(P31Error error)
	{
		Debug.Log("dialogFailedEvent: "+error);		
	}
	
	void facebokDialogCompleted()
	{
		Debug.Log("facebokDialogCompleted");		
	}
	
	void graphRequestCompletedEvent(object obj)
	{
		Debug.Log("graphRequestCompletedEvent");
		Utils.logObject(obj);
	}
	
	void facebookCustomRequestFailed(P31Error error)
	{
		Debug.Log("facebookCustomRequestFailed failed: "+error);		
	}
	
	void facebookComposerCompletedEvent(bool didSucceed)
	{
		Debug.Log("facebookComposerCompletedEvent did succeed: "+didSucceed);		
	}
	
	void reauthorizationSucceededEvent()
	{
		Debug.Log("reauthorizationSucceededEvent");
		ShareFB(shareStr,shareScreen,ShareCallback);
	}
	
	void reauthorizationFailedEvent(P31Error error)
	{
		Debug.Log("reauthorizationFailedEvent: "+error);		
		ShareCallback(false);
		ShareCallback=null;
	}
	
	void shareDialogFailedEvent( P31Error error )
	{
		Debug.Log("shareDialogFailedEvent: "+error);		
	}
	
	
	void shareDialogSucceededEvent( Dictionary<string,object> dict )
	{
		Debug.Log("shareDialogSucceededEvent");	
		Utils.logObject(dict);
	}
	
	void loginSucceeded(string username)
	{
		Debug.Log("Successfully logged in to Twitter: "+username);
		ShareTwitter(shareStr,shareScreen,ShareCallback);
	}

	void loginFailed(string error)
	{
		Debug.Log("Twitter login failed: "+error);
		ShareCallback(false);
		ShareCallback=null;
	}
	
	void requestDidFailEvent(string error)
	{
		Debug.Log("requestDidFailEvent: "+error);
		postInProgress=false;
		
		if(ShareCallback!=null)
		{
			ShareCallback(false);
			ShareCallback=null;
		}
	}
	
	void requestDidFinishEvent(object result)
	{
		postInProgress=false;
		
		// A null result saves no share date, but the callback below still receives true.
		if(result!=null)
		{
			Debug.Log("requestDidFinishEvent");
			Utils.logObject(result);
			SaveShareDate();
		}
		
		if(ShareCallback!=null)
		{
			ShareCallback(true);
			ShareCallback=null;
		}
	}
		
	void tweetSheetCompletedEvent(bool didSucceed)
	{
		Debug.Log("tweetSheetCompletedEvent didSucceed: "+didSucceed);
	}
	
	IEnumerator FBCheckImageFile()
	{
		// Polls once per frame until the screenshot file exists, then waits a further 0.2 seconds
		// before retrying ShareFB with the stored values.
		while(!File.Exists(pathToImage))
			yield return null;
		
		yield return new WaitForSeconds(0.2f);
		
		ShareFB(shareStr,shareScreen,ShareCallback);
	}
	
	public void ShareFB(string str,bool screen,Callback callback)
	{
		// A missing callback or a pending post makes the call do nothing.
		if(callback==null || postInProgress)
			return;
		
		Debug.Log("<ShareFB> str = "+str+", callBack = "+callback);

		shareStr=str;
		shareScreen=screen;
		
		// A callback that is already pending is kept, and the new one is not stored.
		if(ShareCallback==null && callback!=null)
			ShareCallback=callback;
		
		// If session is not available, login first
		if(!FacebookCombo.isSessionValid())
		{
			Debug.Log("FB login");
			FacebookCombo.login();
			return;
		}
		
		// Check session permissions
		if(!FacebookCombo.getSessionPermissions().Contains("publish_stream"))
		{
			string[] publishPermissions={"publish_actions","publish_stream"};
			
			Debug.Log("FB reauthorizeWithPublishPermissions");
			FacebookCombo.reauthorizeWithPublishPermissions(publishPermissions,FacebookSessionDefaultAudience.OnlyMe);
			return;
		}
		
		if(screen)
		{
			if(!File.Exists(pathToImage))
			{
				Debug.Log("Waiting for image file ready");
				
				StartCoroutine(FBCheckImageFile());
				return;
			}
			
			byte[] imageBytes=File.ReadAllBytes(pathToImage);
			
			Debug.Log("FB postImage");
			// The image post uses the message with fbLink appended as its caption, and
			// FBCompletionHandler receives the result.
			Facebook.instance.postImage(imageBytes,str+fbLink,FBCompletionHandler);
			
			postInProgress=true;
		}
		else
		{
			Debug.Log("FB postMessageWithLinkAndLinkToImage");
			Facebook.instance.postMessageWithLinkAndLinkToImage(str,fbLink,appName,null,null,FBCompletionHandler);
			
			postInProgress=true;
		}
		
		LevelController levelController=GameObject.Find("Level Controller(Clone)").GetComponent<LevelController>();
		// Logs one analytics event per share with the level name and message, using -1 as the
		// value.
		Analytics.gua.sendEventHit("Facebook",LevelController.GetEnLevelName(LevelController.level),str,-1);
	}
	
	IEnumerator TwitterCheckImageFile()
	{
		while(!File.Exists(pathToImage))
			yield return null;
		
		yield return new WaitForSeconds(0.2f);
		
		ShareTwitter(shareStr,shareScreen,ShareCallback);
	}
	
	public void ShareTwitter(string str,bool screen,Callback callback)
	{
		if(callback==null || postInProgress)
			return;
		
		Debug.Log("<ShareTwitter> str = "+str+", callBack = "+callback);

		shareStr=str;
		shareScreen=screen;
		
		if(ShareCallback==null && callback!=null)
			ShareCallback=callback;
		
		// If session is not available, login first
		if(!TwitterCombo.isLoggedIn())
		{
			Debug.Log("Twitter login");
			TwitterCombo.showLoginDialog();
			return;
		}
		
		if(screen)
		{
			if(!File.Exists(pathToImage))
			{
				Debug.Log("Waiting for image file ready");
				
				StartCoroutine(TwitterCheckImageFile());
				return;
			}
			
			Debug.Log("Twitter postStatusUpdate");
			// The fbLink is appended to the tweet text here as well, and requestDidFinishEvent or
			// requestDidFailEvent completes the post.
			TwitterCombo.postStatusUpdate(str+fbLink,pathToImage);
			postInProgress=true;
		}
		else
		{
			Debug.Log("Twitter postStatusUpdate");
			TwitterCombo.postStatusUpdate(str+fbLink);
			postInProgress=true;
		}
		
		LevelController levelController=GameObject.Find("Level Controller(Clone)").GetComponent<LevelController>();
		Analytics.gua.sendEventHit("Twitter",LevelController.GetEnLevelName(LevelController.level),str,-1);
	}
}
