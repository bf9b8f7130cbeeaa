// Stand-in for the Unity engine, which is not rebuilt: only the members this project calls, and
// MonoBehaviour.RunFrame in place of Unity's player loop. Nothing is drawn: what the screen would
// show is printed.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using LitJson;

namespace UnityEngine
{
	public class Object
	{
		/// <summary>
		/// Only null gives false here; Unity also treats a destroyed object as false.
		/// </summary>
		public static implicit operator bool(Object o) { return o != null; }

		public static T FindObjectOfType<T>() where T : Object
		{
			return MonoBehaviour.scene.Where(c => c.gameObject.activeSelf).OfType<T>().FirstOrDefault();
		}
	}

	public class GameObject : Object
	{
		public string name;
		public bool activeSelf = true;

		public GameObject(string name) { this.name = name; }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this };
			MonoBehaviour.scene.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return MonoBehaviour.scene.Where(c => c.gameObject == this).OfType<T>().FirstOrDefault();
		}

		// No hierarchy here: the object itself is searched.
		public T GetComponentInChildren<T>() where T : Component { return GetComponent<T>(); }

		public void SetActive(bool value)
		{
			activeSelf = value;
			Console.WriteLine(name + (value ? " shown" : " hidden"));
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		internal static List<Component> scene = new List<Component>();
		static List<IEnumerator> running = new List<IEnumerator>();
		bool awake, started;

		public void StartCoroutine(IEnumerator routine)
		{
			if (Step(routine)) running.Add(routine);
		}

		// One frame: Awake and OnEnable, then Start, for the components added since the last frame; Update;
		// then one step of each coroutine started before this frame that waits on no unfinished WWW.
		// True while any coroutine still runs.
		public static bool RunFrame()
		{
			var stepping = running.ToList();
			for (var added = Unawoken(); added.Count > 0; added = Unawoken())
			{
				foreach (var b in added) { b.awake = true; b.Call("Awake"); if (b.enabled) b.Call("OnEnable"); }
				foreach (var b in added) if (b.enabled) { b.started = true; b.Call("Start"); }
			}
			foreach (var b in scene.OfType<MonoBehaviour>().Where(b => b.started && b.enabled).ToList()) b.Call("Update");
			foreach (var r in stepping)
				if (!(r.Current is WWW w && !w.isDone) && !Step(r)) running.Remove(r);
			return running.Count > 0;
		}

		// A new scene, for tests.
		public static void Clear() { scene.Clear(); running.Clear(); }

		static List<MonoBehaviour> Unawoken() { return scene.OfType<MonoBehaviour>().Where(b => !b.awake).ToList(); }

		static bool Step(IEnumerator r)
		{
			try { return r.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); return false; }
		}

		void Call(string method)
		{
			try { GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}

	public class WaitForEndOfFrame { }

	public class WWW
	{
		static HttpClient http = new HttpClient();
		Task<byte[]> load;

		public WWW(string url)
		{
			load = Task.Run(async () => url.StartsWith("file:") ? File.ReadAllBytes(new Uri(url).LocalPath) : await http.GetByteArrayAsync(url));
		}

		public bool isDone { get { return load.IsCompleted; } }
		public string error { get { return load.IsFaulted ? load.Exception.InnerException.Message : null; } }
		byte[] bytes { get { return load.IsCompletedSuccessfully ? load.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return new Texture2D { data = bytes }; } }
	}

	public class Texture2D : Object
	{
		internal byte[] data;
		public int width { get { return PngHeader(16); } }
		public int height { get { return PngHeader(20); } }
		/// <summary>
		/// Returns the downloaded bytes as they are, unlike Unity, which encodes the texture's
		/// pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return data; }

		int PngHeader(int at)
		{
			return data.Length >= 24 && Encoding.ASCII.GetString(data, 1, 3) == "PNG" ? BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(at)) : 0;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		/// <summary>
		/// The rect and pivot are ignored here, unlike Unity, which uses them to cut and place the
		/// sprite.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	/// <summary>
	/// The arguments are dropped, unlike Unity, whose Rect stores them.
	/// </summary>
	public struct Rect { public Rect(float x, float y, float width, float height) { } }

	public struct Vector2 { public Vector2(float x, float y) { } }

	public class TextAsset : Object { public string text; }

	public static class Resources
	{
		public static Object Load(string path)
		{
			// Any file matching path.* becomes a TextAsset here, unlike Unity, which gives an
			// image as a texture; a missing folder throws here.
			string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
			return file == null ? null : new TextAsset { text = File.ReadAllText(file) };
		}
	}

	// Kept in PlayerPrefs.json in the program's folder, so that a later run sees what this one stored.
	public static class PlayerPrefs
	{
		static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
		static Dictionary<string, string> prefs = File.Exists(file) ? JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

		public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static string GetString(string key) { return prefs.TryGetValue(key, out string v) ? v : ""; }

		public static void SetString(string key, string value)
		{
			prefs[key] = value;
			// Every set writes the whole file at once, while Unity saves on quit or on
			// PlayerPrefs.Save.
			File.WriteAllText(file, JsonMapper.ToJson(prefs));
		}

		public static void DeleteAll() { prefs.Clear(); File.Delete(file); }
	}

	public static class Application
	{
		public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistentData");
		/// <summary>
		/// Only prints the URL, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	public class UnityException : Exception { public UnityException(string message) : base(message) { } }

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}
}

// Game Center is a sign-in service and is not rebuilt: the local user authenticates with success,
// and what is reported is kept in memory and printed by the Show calls.
namespace UnityEngine.SocialPlatforms
{
	public class LocalUser
	{
		public bool authenticated;
		public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser();
		static Dictionary<string, long> scores = new Dictionary<string, long>();
		static Dictionary<string, double> progress = new Dictionary<string, double>();

		public static void ReportScore(long score, string board, Action<bool> callback) { scores[board] = score; callback(true); }
		public static void ReportProgress(string achievementID, double value, Action<bool> callback) { progress[achievementID] = value; callback(true); }
		public static void ShowLeaderboardUI() { Console.WriteLine("Leaderboard: " + string.Join(", ", scores)); }
		public static void ShowAchievementsUI() { Console.WriteLine("Achievements: " + string.Join(", ", progress)); }
	}
}

namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		Sprite shown;
		public Sprite sprite
		{
			get { return shown; }
			set { shown = value; Console.WriteLine(gameObject.name + " shows a " + value.texture.width + "x" + value.texture.height + " image"); }
		}
	}

	public class Button : MonoBehaviour
	{
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			List<Action> listeners = new List<Action>();
			public void AddListener(Action call) { listeners.Add(call); }

			public void Invoke()
			{
				foreach (Action call in listeners)
					try { call(); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
