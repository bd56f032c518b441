/*
 * Shows a modal news popup whose picture and tap-through link come from a per-language server
 * folder, and keeps a local copy of the picture. Start loads the cached picture and then, if the
 * device is online, fetches the remote id. A changed id or a missing texture downloads the
 * picture, shows the window, fetches the link and caches the picture bytes. The id and link go to
 * PlayerPrefs only once the link request finishes. The component stays disabled except while the
 * window is up, and Show and the close button switch it together with HomeController.UIEnabled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
public class NewsWindow : MonoBehaviour
{
	public GUISkin guiSkin;
	public Texture2D closeButtonTexture;
	/// <summary>
	/// Start appends the language code and a slash, so this base must end with its own separator.
	/// </summary>
	public string serverPath = "http://203.0.113.10/apps/Adlib/Android/";
	private const string
		newsIdFilename = "NewsId.txt",
		newsLinkFilename = "NewsLink.txt",
		newsImageFilename = "News.jpg",
		newsIdKey = "newsId",
		newsLinkKey = "NewsLink";
	const float 
		windowHeight 	= 0.8f,
		buttonWidth 	= 0.09f,
		buttonHeight 	= 0.12f;
	/// <summary>
	/// Not const because Awake divides it by Device.screenFactor before building the rects.
	/// </summary>
	private float windowWidth = 0.8f;
	const int imageSize = 1024;
	/// <summary>
	/// Stored when no link is known, and DoWindow ignores taps on the picture while newsLink equals
	/// it.
	/// </summary>
	const string nullLink = "null";
	
	//	Runtime values
	private string newsId;
	private string newsLink;
	private WWW wwwId, wwwLink, wwwImage;
	private Texture2D newsTexture;
	private Rect 
		windowPos,
		imagePos,
		closeButtonPos;
	GUIStyle newsImageStyle 	= new GUIStyle(),
			 closeButtonStyle 	= new GUIStyle();
	
	/// <summary>
	/// Starts true in Awake, so Show does nothing until an id check clears it.
	/// </summary>
	private bool newsHasBeenShown;
	/// <summary>
	/// Lets an unchanged id with a cached picture still show the window once per session.
	/// </summary>
	private bool isFirstLaunch;
	
	void Awake()
	{
		if(PlayerPrefs.HasKey(newsIdKey))
			newsId = PlayerPrefs.GetString(newsIdKey);
		else
			newsId = null;
		
		if(PlayerPrefs.HasKey(newsLinkKey))
			newsLink = PlayerPrefs.GetString(newsLinkKey);
		else
			newsLink = NewsWindow.nullLink;
		
		windowWidth /= Device.screenFactor;
		// With screenFactor 1, a width of 0.8 gives a left edge at 0.5 - 0.4 = 0.1 of the screen,
		// which centers the window.
		windowPos	= new Rect((Screen.width * (0.5f - windowWidth / 2)) , Screen.height * 0.1f , Screen.width * windowWidth , Screen.height * NewsWindow.windowHeight);
		// The image and close-button rects are relative to the window, because GUI.ModalWindow
		// draws its contents in window coordinates.
		imagePos	= new Rect(Screen.width * (windowWidth * 0.01f),  
							   Screen.height * 0.088f,  
							   Screen.width * windowWidth * 0.98f, 
							   Screen.height * NewsWindow.windowHeight * 0.9f * 0.98f);
		
		// The negative y lifts the close button slightly above the window's top edge.
		closeButtonPos	= new Rect(Screen.width * (windowWidth * 0.003f), 
								   Screen.height * -0.0064f, 
								   Screen.width * windowWidth * NewsWindow.buttonWidth, 
								   Screen.height * NewsWindow.windowHeight * NewsWindow.buttonHeight);
		
		newsTexture = null;
		
		newsHasBeenShown = true;
		isFirstLaunch = true;
	}
	
	void Start()
	{
		serverPath = serverPath+LanguageController.language+"/";
		StartCoroutine(GetCachedNewsImage());
		// Keeps OnGUI from drawing until Show enables the component.
		enabled = false;
	}
	
	void OnApplicationPause(bool paused)
	{
		if(!paused)
			CheckNews();
	}
	
	IEnumerator GetCachedNewsImage()
	{
		string filePath = Application.temporaryCachePath + "/"+NewsWindow.newsImageFilename;
		if (Application.platform == RuntimePlatform.WindowsEditor)
			filePath = filePath.Replace("/","\\");
		filePath = "file://" + filePath;
		
		wwwImage = new WWW(filePath);
		yield return wwwImage;
		
		// A missing cache file leaves newsTexture null, which later forces GetNewsId to download
		// the picture.
		if(string.IsNullOrEmpty(wwwImage.error))
		{
			Debug.Log("Cached news image has been loaded");
			newsTexture = new Texture2D(NewsWindow.imageSize, NewsWindow.imageSize, TextureFormat.RGB24, false);
			wwwImage.LoadImageIntoTexture(newsTexture);
		}
		else
		{
			Debug.Log("Cached news image is not available");
		}
		
		// The remote check runs only after the cache attempt, so the texture test in GetNewsId
		// sees the cached result.
		if(Application.internetReachability == NetworkReachability.NotReachable)
			Debug.Log("Internet is not reachable");
		else
			StartCoroutine(GetNewsId());
	}
	
	IEnumerator GetNewsId()
	{
		// The tick count makes each URL unique, so no HTTP cache can answer with an old id.
		string filePath = serverPath + NewsWindow.newsIdFilename + "?p=" + DateTime.Now.Ticks;
		Debug.Log("Fetching NewsId");
		wwwId = new WWW(filePath);
		yield return wwwId;
		
		if(string.IsNullOrEmpty(wwwId.error))
		{
			Debug.Log("NewsId has been fetched = " + wwwId.text);
			// Downloads when the server id differs from the stored one, or when no picture was
			// cached even though the id matches.
			if(wwwId.text != newsId || !newsTexture)
			{
				Debug.Log("Update NewsId");
				newsId = wwwId.text;
				newsHasBeenShown = false;
				StartCoroutine(GetNewsImage());	
			}
			else if(isFirstLaunch)
			{
				isFirstLaunch = false;
				newsHasBeenShown = false;
			}
		}
		else
		{
			Debug.Log("Get NewsId fail, error = " + wwwId.error);
		}
	}
	
	IEnumerator GetNewsImage()
	{
		string filePath = serverPath + NewsWindow.newsImageFilename + "?p=" + DateTime.Now.Ticks;
		Debug.Log("Fetching NewsImage");
		wwwImage = new WWW(filePath);
		yield return wwwImage;
		
		if(string.IsNullOrEmpty(wwwImage.error))
		{
			Debug.Log("Update NewsImage");
			
			// Reuses the cached texture when one exists, and LoadImageIntoTexture replaces its
			// contents.
			if(newsTexture == null)
				newsTexture = new Texture2D(512, 512, TextureFormat.RGB24, false);
			
			wwwImage.LoadImageIntoTexture(newsTexture);
			newsHasBeenShown = false;
			// The window can open before GetNewsLink returns, so newsLink may still hold the
			// previous link for a moment.
			Show();
			
			StartCoroutine(GetNewsLink());
			
			//	Cache image
			filePath = Application.temporaryCachePath + "/"+NewsWindow.newsImageFilename;
			
			// Writes the raw downloaded bytes to the path that GetCachedNewsImage reads on the
			// next launch.
			FileStream file = File.Open(filePath, FileMode.Create);
			BinaryWriter binary = new BinaryWriter(file);
			binary.Write(wwwImage.bytes);
			file.Close();
		}
		else
		{
			Debug.Log("Get NewsImage fail, error = " + wwwImage.error);
			// Back to the saved id, so the next check fetches the picture again.
			newsId = PlayerPrefs.GetString(NewsWindow.newsIdKey);
		}
	}
	
	IEnumerator GetNewsLink()
	{
		string filePath = serverPath + NewsWindow.newsLinkFilename + "?p=" + DateTime.Now.Ticks;
		Debug.Log("Fetching NewsLink");
		wwwLink = new WWW(filePath);
		yield return wwwLink;
		
		if(string.IsNullOrEmpty(wwwLink.error))
		{
			Debug.Log("Update NewsLink");
			
			newsLink = wwwLink.text;
		}
		else
		{
			Debug.Log("Get NewsLink fail, error = " + wwwLink.error);
			newsLink = NewsWindow.nullLink;
		}
		
		// The id is persisted only here, after both the picture and the link requests have
		// completed.
		PlayerPrefs.SetString(NewsWindow.newsLinkKey, newsLink);
		PlayerPrefs.SetString(NewsWindow.newsIdKey, newsId);
		PlayerPrefs.Save();
	}
	
	void OnGUI()
	{
		GUI.ModalWindow(0,windowPos, DoWindow,LanguageController.newsString,guiSkin.window);
	}
	
	private void DoWindow(int id)
	{			
		// The picture is reassigned each GUI pass, so a texture loaded after the window opens
		// shows up.
		newsImageStyle.normal.background = newsTexture;
		if(GUI.Button(imagePos,string.Empty,newsImageStyle)&&newsLink!=NewsWindow.nullLink)
		{
			if(IsWebLink(newsLink))
				Application.OpenURL(newsLink);
			else
				Debug.Log("NewsLink is not a web link");
		}
		
		// Closing gives input back to the home screen and stops OnGUI by disabling the component.
		if(GUI.Button(closeButtonPos, string.Empty, closeButtonStyle))
		{
			HomeController.UIEnabled = true;
			enabled = false;
		}
	}
	
	private static bool IsWebLink(string link)
	{
		Uri uri;
		if(string.IsNullOrEmpty(link) || !Uri.TryCreate(link.Trim(), UriKind.Absolute, out uri))
			return false;
		return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
	}
	
	public void Show()
	{
		// Looks up HomeController on each call, and returns without effect if the news was already
		// shown, no picture is loaded, or the controller is absent.
		GameObject gameController = GameObject.Find("Game Controller");
		HomeController homeController = gameController ? gameController.GetComponent<HomeController>() : null;
		if(newsHasBeenShown || !newsTexture || !homeController)
			return;
		
		GUIStyle homeButtonStyle = homeController.buttonStyle;
		guiSkin.window.font = homeButtonStyle.font;
		// The font size follows the home button style, scaled down by the same screen factor as
		// the window width.
		guiSkin.window.fontSize = (int)(homeButtonStyle.fontSize / Device.screenFactor);
		
		closeButtonStyle.normal.background = closeButtonTexture;
		HomeController.UIEnabled = false;
		newsHasBeenShown = true;
		enabled = true;
	}
	
	/// <summary>
	/// Repeats the startup reachability check but skips reloading the cached picture.
	/// </summary>
	public void CheckNews()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
			Debug.Log("Internet is not reachable");
		else
			StartCoroutine(GetNewsId());
	}
}
