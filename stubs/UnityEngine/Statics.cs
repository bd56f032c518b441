// Stand-in for the Unity 4 engine (UnityEngine.dll): the static services (Application, Screen, Time, Input, Debug,
// PlayerPrefs, GUI, WWW) and the Android locale, as a headless device answers them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool genuine { get { return true; } }
		public static string persistentDataPath { get { return Folder("files"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		/// <summary>There is no renderer: writes a blank PNG of the screen's size.</summary>
		public static void CaptureScreenshot(string file, int superSize)
		{
			int scale = Math.Max(1, superSize);
			File.WriteAllBytes(Path.Combine(persistentDataPath, file), Image.Blank(Screen.width * scale, Screen.height * scale));
		}

		static string Folder(string name)
		{
			string path = Path.GetFullPath(Path.Combine(Engine.dataPath, name));
			Directory.CreateDirectory(path);
			return path;
		}
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static float dpi = 132f;
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.inFixedStep ? 0.02f : Engine.frameTime; } }
		public static float realtimeSinceStartup { get { return Engine.time; } }
		public static int frameCount { get { return Engine.frame; } }
	}

	public struct Touch
	{
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public sealed class Compass { public bool enabled; }
	public sealed class Gyroscope { public bool enabled; }

	public static class Input
	{
		static bool down;
		static Vector2 at, last, pressedAt;
		static Touch[] current = new Touch[0];
		internal static bool touchBegan { get { return current.Length > 0 && current[0].phase == TouchPhase.Began; } }
		internal static Vector2 clickFrom;
		public static bool multiTouchEnabled;
		public static readonly Compass compass = new Compass();
		public static readonly Gyroscope gyro = new Gyroscope();

		/// <summary>The host's finger: touching or not, at screen fractions from the bottom left.</summary>
		public static void SetTouch(bool touching, float x, float y)
		{
			down = touching;
			if (touching)
				at = new Vector2(x * Screen.width, y * Screen.height);
		}

		internal static void NextFrame()
		{
			bool held = current.Length > 0 && current[0].phase != TouchPhase.Ended;
			if (down)
			{
				TouchPhase phase = !held ? TouchPhase.Began : at.x != last.x || at.y != last.y ? TouchPhase.Moved : TouchPhase.Stationary;
				if (phase == TouchPhase.Began)
					pressedAt = at;
				current = new[] { new Touch { position = at, phase = phase } };
				last = at;
			}
			else
				current = held ? new[] { new Touch { position = last, phase = TouchPhase.Ended } } : new Touch[0];
			clickFrom = pressedAt;
		}

		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return current; } }
		public static Vector3 mousePosition { get { return new Vector3(last.x, last.y, 0f); } }
		public static bool GetMouseButtonDown(int button) { return current.Length > 0 && current[0].phase == TouchPhase.Began; }
		public static bool GetMouseButton(int button) { return current.Length > 0 && current[0].phase != TouchPhase.Ended; }
		public static bool GetMouseButtonUp(int button) { return current.Length > 0 && current[0].phase == TouchPhase.Ended; }
		/// <summary>The device has no keys held down (keys are read only on editor platforms).</summary>
		public static bool GetKey(KeyCode key) { return false; }

		/// <summary>Whether the touch lands on an object's GUITexture or GUIText (for OnMouseDown).</summary>
		internal static bool Hits(GameObject go)
		{
			Vector3 p = go.transform.position;
			float x = p.x * Screen.width, y = p.y * Screen.height;
			GUITexture texture = go.GetComponent<GUITexture>();
			if (texture != null && texture.enabled)
			{
				Vector3 s = go.transform.localScale;
				Rect r = texture.pixelInset;
				Rect box = new Rect(x - s.x * Screen.width / 2 + r.x, y - s.y * Screen.height / 2 + r.y, s.x * Screen.width + r.width, s.y * Screen.height + r.height);
				return box.Contains(last);
			}
			GUIText text = go.GetComponent<GUIText>();
			if (text == null || !text.enabled || text.text.Length == 0)
				return false;
			float size = text.fontSize > 0 ? text.fontSize : 16, w = size * 0.6f * text.text.Length;
			int anchor = (int)text.anchor;
			float left = x - w * (anchor % 3) / 2f, bottom = y - size * (2 - anchor / 3) / 2f;
			return new Rect(left, bottom, w, size).Contains(last);
		}
	}

	public static class Debug
	{
		static string Stamp(object message) { return "[" + Engine.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + message; }
		public static void Log(object message) { Console.Out.WriteLine(Stamp(message)); }
		public static void LogError(object message) { Console.Error.WriteLine(Stamp(message)); }
		public static void LogException(Exception e) { Console.Error.WriteLine(Stamp(e)); }
		public static void Break() { Log("Debug.Break"); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string File { get { return Path.Combine(Engine.dataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (System.IO.File.Exists(File))
						foreach (string line in System.IO.File.ReadAllLines(File))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}

		/// <summary>Forgets what was read, so the next use reads the file again (a new start of the device).</summary>
		public static void Reload() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : ""; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static int GetInt(string key) { int v; return int.TryParse(GetString(key), out v) ? v : 0; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			Directory.CreateDirectory(Engine.dataPath);
			System.IO.File.WriteAllLines(File, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless " + Application.platform; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		/// <summary>What one GUI call drew on a frame, in screen pixels from the top left.</summary>
		public sealed class Record
		{
			public string kind, text;
			public Rect rect;
			public override string ToString()
			{
				return kind + " \"" + text + "\" at (" + (int)rect.x + ", " + (int)rect.y + ", " + (int)rect.width + "x" + (int)rect.height + ")";
			}
		}

		static List<Record> drawn = new List<Record>();
		static Vector2 offset, click, from;
		static bool clicked, modalNow, modalBefore, inModal;

		internal static void BeginFrame()
		{
			drawn = new List<Record>();
			modalBefore = modalNow;
			modalNow = false;
			clicked = Input.GetMouseButtonUp(0);
			click = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			from = new Vector2(Input.clickFrom.x, Screen.height - Input.clickFrom.y);
		}

		internal static List<Record> EndFrame() { return drawn; }

		static Rect Draw(string kind, Rect rect, string text)
		{
			Rect at = new Rect(rect.x + offset.x, rect.y + offset.y, rect.width, rect.height);
			drawn.Add(new Record { kind = kind, text = text, rect = at });
			return at;
		}

		public static bool Button(Rect rect, string text, GUIStyle style)
		{
			Rect at = Draw("button", rect, text);
			if (!clicked || (modalBefore || modalNow) && !inModal || !at.Contains(click) || !at.Contains(from))
				return false;
			clicked = false;
			return true;
		}

		public static void Label(Rect rect, string text, GUIStyle style) { Draw("label", rect, text); }

		public static Rect Window(int id, Rect rect, WindowFunction func, string text, GUIStyle style) { return Show("window", id, rect, func, text); }

		public static Rect ModalWindow(int id, Rect rect, WindowFunction func, string text, GUIStyle style)
		{
			modalNow = true;
			inModal = true;
			try { return Show("modal window", id, rect, func, text); }
			finally { inModal = false; }
		}

		static Rect Show(string kind, int id, Rect rect, WindowFunction func, string text)
		{
			Rect at = Draw(kind, rect, text);
			Vector2 outer = offset;
			offset = new Vector2(at.x, at.y);
			try { func(id); }
			finally { offset = outer; }
			return rect;
		}
	}

	public sealed class WWW
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public bool isDone { get { return true; } }

		/// <summary>A real GET for http addresses, a file read for file://; done at once (the frame waits for it), so that
		/// every run gives the same frames.</summary>
		public WWW(string url)
		{
			try
			{
				if (url.StartsWith("file://"))
					bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				else
				{
					HttpResponseMessage response = http.GetAsync(url).GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					else
						bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
			texture.data = bytes;
			Image.Size(bytes, out texture.width, out texture.height);
		}
	}

	/// <summary>PNG sizes and blank PNGs, for placeholder pictures and screenshots.</summary>
	internal static class Image
	{
		internal static Texture2D Load(byte[] bytes)
		{
			Texture2D texture = new Texture2D(0, 0) { data = bytes };
			Size(bytes, out texture.width, out texture.height);
			return texture;
		}

		internal static void Size(byte[] bytes, out int width, out int height)
		{
			bool png = bytes != null && bytes.Length > 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
			width = png ? bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19] : 0;
			height = png ? bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23] : 0;
		}

		internal static byte[] Blank(int width, int height)
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++)
					z.Write(row, 0, row.Length);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 2, 0, 0, 0 });
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = Encoding.ASCII.GetBytes(type);
			Big(s, (uint)data.Length);
			s.Write(head, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Concat(data))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			Big(s, ~crc);
		}

		static void Big(Stream s, uint v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }
	}

	/// <summary>The Android Java bridge: answers only java.util.Locale.getDefault().toString(), from LANG.</summary>
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }

		public T Call<T>(string method, params object[] args)
		{
			if (className != "java.util.Locale" || method != "toString")
				throw new InvalidOperationException("No Java here for " + className + "." + method);
			string lang = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('.', '@')[0];
			return (T)(object)(lang.Length == 0 || lang == "C" || lang == "POSIX" ? "en_US" : lang);
		}

		public void Dispose() { }
	}

	public sealed class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T CallStatic<T>(string method, params object[] args)
		{
			if (className != "java.util.Locale" || method != "getDefault")
				throw new InvalidOperationException("No Java here for " + className + "." + method);
			return (T)(object)new AndroidJavaObject(className);
		}
	}
}
