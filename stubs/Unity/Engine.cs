// Stand-in for the rest of the Unity engine the game calls: Debug, Time, Application, Input,
// PlayerPrefs (a JSON file in Host.DataPath, or memory), JsonUtility (handed to Newtonsoft.Json),
// renderers, sprites, textures, camera, particles and audio sources. No rendering and no sound:
// each keeps the state the scripts read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
		public static void LogError(object message) => Console.Error.WriteLine("[error] " + message);
		public static void LogException(Exception e) => Console.Error.WriteLine("[exception] " + e);
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Setting this has no effect here, because Host always runs fixed steps of Host.FrameTime;
		/// in Unity it sets the fixed step length.
		/// </summary>
		public static float fixedDeltaTime { get; set; } = Host.FrameTime;
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float frame)
		{
			unscaledDeltaTime = frame;
			unscaledTime += frame;
			deltaTime = frame * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	/// <summary>The host sets what the player would report (device or editor).</summary>
	public static class Application
	{
		public static bool isEditor { get; set; }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static string productName { get; set; } = "Game";
		public static int targetFrameRate { get; set; } = -1;
	}

	public static class Input
	{
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; set; }
	}

	/// <summary>Key-value store, saved as JSON in Host.DataPath/playerprefs.json (memory when null).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath => Host.DataPath == null ? null : Path.Combine(Host.DataPath, "playerprefs.json");

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null && loadedFrom == FilePath) return values;
				loadedFrom = FilePath;
				values = new Dictionary<string, object>();
				if (loadedFrom != null && File.Exists(loadedFrom))
				{
					foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom)))
					{
						values[pair.Key] = pair.Value is long l ? (int)l : pair.Value is double d ? (float)d : pair.Value;
					}
				}
				return values;
			}
		}

		internal static void Reload() => values = null;

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => Values[key] = value;
		public static void SetString(string key, string value) => Values[key] = value;
		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void Save()
		{
			if (FilePath == null) return;
			Directory.CreateDirectory(Host.DataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
	}

	/// <summary>Unity's JSON rules (public and [SerializeField] fields, enums as numbers) on Newtonsoft.Json.</summary>
	public static class JsonUtility
	{
		/// <summary>
		/// Only object contracts pass through this resolver, so Newtonsoft.Json still writes and
		/// reads dictionaries its own way, where Unity's JsonUtility skips them.
		/// </summary>
		sealed class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type type)
			{
				var fields = new List<MemberInfo>();
				for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				{
					fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
				}
				return fields;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var contract = base.CreateObjectContract(objectType);
				if (objectType.GetConstructor(Type.EmptyTypes) == null)
				{
					contract.OverrideCreator = null;
					contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
				}
				return contract;
			}
		}

		static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		public static string ToJson(object obj, bool prettyPrint = false) =>
			obj == null ? string.Empty : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);

		public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, Settings);

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
		}
	}

	public static class LayerMask
	{
		/// <summary>
		/// Only these two layers are known until the host calls Define, so a name such as "Water"
		/// gives -1 here but 4 in Unity, which has other built-in layers.
		/// </summary>
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "UI", 5 } };

		/// <summary>Host call: names a layer as the project's tag manager would.</summary>
		public static void Define(int layer, string name) => layers[name] = layer;
		public static int NameToLayer(string name) => layers.TryGetValue(name, out var l) ? l : -1;
	}

	public class Renderer : Component
	{
		public Material material;
		public int sortingOrder;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		/// <summary>Centred on the object; the size is the sprite's size in world units.</summary>
		public override Bounds bounds => new Bounds(transform.position, sprite ? (Vector3)sprite.size : Vector3.zero);
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader of that name, where Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; name = shader?.name; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Reads the image's size from a PNG header; false for anything else.</summary>
		public bool LoadImage(byte[] data)
		{
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			// Unity also loads JPG data and fills in the pixels; here only the size is kept.
			if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public float pixelsPerUnit = 100f;
		public Vector2 size => new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);

		/// <summary>
		/// pivot is ignored here; in Unity it places the sprite around the object and so moves its
		/// bounds.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture?.name };
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// A fixed value unless set; a Unity camera derives it from the screen or target size.
		/// </summary>
		public float aspect = 9f / 16f;
		public float fieldOfView = 60f;

		public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

		/// <summary>World units to pixels from the camera's position, 100 pixels a unit.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p) =>
			new Vector3((p.x - transform.position.x) * 100f, (p.y - transform.position.y) * 100f, p.z);
	}

	public class ParticleSystem : Component
	{
		public struct MainModule
		{
			internal ParticleSystem system;
			public float duration { get => system.duration; set => system.duration = value; }
			public float startLifetimeMultiplier { get => system.startLifetime; set => system.startLifetime = value; }
		}

		public float duration = 1f;
		public float startLifetime = 1f;
		[NonSerialized] internal float playedAt = -1f;

		public MainModule main => new MainModule { system = this };
		public void Play() => playedAt = Time.time;
	}

	public class AudioClip : Object
	{
		public float length;
		public int samples, channels, frequency;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		[NonSerialized] internal float startedAt = -1f;

		public void Play() => startedAt = Time.unscaledTime;
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		/// <summary>Loads at the end of the frame through the scene builder the host registered.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Host.QueueScene(sceneName, mode);
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On }
}
