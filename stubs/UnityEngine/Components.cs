// Stand-in for the Unity 4 engine (UnityEngine.dll): built-in components and assets. Nothing is drawn or heard:
// they hold their state, audio plays in game time and physics moves boxes under gravity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public sealed class GUIText : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor anchor;
	}

	public sealed class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = { new Material() };
		/// <summary>
		/// Getting material here gives materials[0] itself, shared with anyone holding it, unlike
		/// Unity, which gives the renderer its own copy of the material.
		/// </summary>
		public Material material { get { return materials[0]; } set { materials[0] = value; } }
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class Material : Object
	{
		public Color color = Color.white;
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public sealed class Light : Behaviour
	{
		public float intensity = 0.5f;
	}

	public sealed class Camera : Behaviour
	{
		public Color backgroundColor;
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying;
		/// <summary>
		/// withChildren is ignored in this stub; in Unity, true also plays the child particle
		/// systems.
		/// </summary>
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class ParticleAnimator : Component
	{
		public Color[] colorAnimation = new Color[5];
	}

	public sealed class Rigidbody : Component
	{
		public bool useGravity = true;
		public Vector3 velocity;
	}

	/// <summary>A box of <c>size</c> centred on its object's world position.</summary>
	public sealed class Collider : Component
	{
		public Vector3 size = new Vector3(1f, 1f, 1f);
		public bool isTrigger;

		internal bool Overlaps(Collider other)
		{
			Vector3 a = transform.position, b = other.transform.position;
			return Math.Abs(a.x - b.x) * 2 < size.x + other.size.x && Math.Abs(a.y - b.y) * 2 < size.y + other.size.y && Math.Abs(a.z - b.z) * 2 < size.z + other.size.z;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>Moves each rigidbody of an active object, then sends trigger enter and exit for its box.</summary>
		internal static void Simulate(float dt, HashSet<(Collider, Collider)> contacts)
		{
			List<Rigidbody> bodies = Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null).ToList();
			foreach (Rigidbody body in bodies)
			{
				if (body.useGravity)
					body.velocity = body.velocity + gravity * dt;
				body.transform.position = body.transform.position + body.velocity * dt;
			}
			List<Collider> colliders = Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Collider>()).Where(c => c != null).ToList();
			foreach ((Collider, Collider) pair in contacts.ToList())
				if (!pair.Item1.gameObject.activeInHierarchy || !pair.Item2.gameObject.activeInHierarchy || pair.Item1.destroyed || pair.Item2.destroyed)
					contacts.Remove(pair);
			foreach (Rigidbody body in bodies)
			{
				Collider mine = body.GetComponent<Collider>();
				if (mine == null)
					continue;
				foreach (Collider other in colliders)
				{
					if (other == mine || !(mine.isTrigger || other.isTrigger))
						continue;
					bool touching = mine.Overlaps(other), was = contacts.Contains((mine, other));
					if (touching == was)
						continue;
					if (touching)
						contacts.Add((mine, other));
					else
						contacts.Remove((mine, other));
					// Only enter and exit are sent, never OnTriggerStay, which Unity sends on each
					// physics step while the boxes keep touching.
					string message = touching ? "OnTriggerEnter" : "OnTriggerExit";
					Tell(mine.gameObject, message, other);
					Tell(other.gameObject, message, mine);
				}
			}
		}

		static void Tell(GameObject go, string message, Collider other)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour m && m.awoken)
					Engine.Send(m, message, other);
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		public float volume = 1f, pitch = 1f, time;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			time = 0f;
			isPlaying = clip != null;
		}
		public void Stop() { isPlaying = false; time = 0f; }
		public void Pause() { isPlaying = false; }

		internal void Advance(float dt)
		{
			if (!isPlaying)
				return;
			time += dt * Math.Abs(pitch);
			if (time < clip.length)
				return;
			if (loop && clip.length > 0f)
				time %= clip.length;
			else
				Stop();
		}
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public sealed class Texture2D : Texture
	{
		internal byte[] data;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Format and mipmap are ignored in this stub, unlike Unity, which uses them to set up the
		/// texture's storage.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
	}

	public sealed class Font : Object
	{
		public Font(string name) { this.name = name; }
	}

	public sealed class TextAsset : Object
	{
		public byte[] bytes;
	}

	public sealed class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public sealed class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public Vector2 contentOffset;
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle window = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle();
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>Resources/PATH.* next to the game assembly: .bytes as TextAsset, .png/.jpg as Texture2D; null if none.</summary>
		public static Object Load(string path)
		{
			Object asset;
			if (loaded.TryGetValue(path, out asset))
				return asset;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
			if (file == null)
				return null;
			byte[] bytes = File.ReadAllBytes(file);
			if (file.EndsWith(".bytes"))
				asset = new TextAsset { bytes = bytes };
			else
				asset = Image.Load(bytes);
			asset.name = Path.GetFileName(path);
			return loaded[path] = asset;
		}

		/// <summary>
		/// This stub clears the whole cache and returns nothing; Unity frees only the assets that
		/// nothing references and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { loaded.Clear(); }
	}
}
