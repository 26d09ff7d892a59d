// Stand-in for the Unity engine's services (time, input, screen, settings, web, json, scenes), as
// the client's scripts call them; the host sets the input and the screen.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {
	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { Space, Escape, UpArrow, DownArrow, RightArrow, LeftArrow }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>
	/// Keys and touches set by the host take effect at the next frame.
	/// </summary>
	public static class Input {
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static Dictionary<int, Touch> fingers = new Dictionary<int, Touch>();

		public static Touch[] touches { get; private set; } = new Touch[0];

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static void SetKey(KeyCode key, bool isDown) { (isDown ? nextDown : nextUp).Add(key); }

		/// <summary>
		/// Down at the next frame and up at the one after.
		/// </summary>
		public static void PressKey(KeyCode key) {
			nextDown.Add(key);
			pressed.Add(key);
		}

		/// <summary>
		/// Puts a finger down, or moves it.
		/// </summary>
		public static void SetTouch(int finger, Vector2 position) {
			Touch touch;
			bool known = fingers.TryGetValue(finger, out touch);
			touch.fingerId = finger;
			touch.phase = known ? TouchPhase.Moved : TouchPhase.Began;
			touch.position = position;
			fingers[finger] = touch;
		}

		public static void EndTouch(int finger) {
			Touch touch;
			if (fingers.TryGetValue(finger, out touch)) {
				touch.phase = TouchPhase.Ended;
				fingers[finger] = touch;
			}
		}

		internal static void NewFrame() {
			down = nextDown;
			up = nextUp;
			nextDown = new HashSet<KeyCode>();
			nextUp = new HashSet<KeyCode>(pressed);
			pressed.Clear();
			touches = new List<Touch>(fingers.Values).ToArray();
			foreach (Touch touch in touches) {
				if (touch.phase == TouchPhase.Ended) {
					fingers.Remove(touch.fingerId);
				} else {
					Touch still = touch;
					still.phase = TouchPhase.Stationary;
					fingers[touch.fingerId] = still;
				}
			}
		}
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
		public static float dpi;
	}

	public static class PlayerPrefs {
		static Dictionary<string, string> strings = new Dictionary<string, string>();
		public static string GetString(string key) {
			string value;
			return strings.TryGetValue(key, out value) ? value : string.Empty;
		}
		public static void SetString(string key, string value) { strings[key] = value; }
	}

	public static class Application {
		public static void Quit() { Engine.quitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("open url: " + url); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>
	/// An HTTP GET in the background; text is empty when it failed.
	/// </summary>
	public class WWW {
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		Task<string> request;

		public WWW(string url) {
			request = Task.Run(async () => {
				try {
					return await client.GetStringAsync(url);
				} catch (Exception) {
					return string.Empty;
				}
			});
		}
		public bool isDone { get { return request.IsCompleted; } }
		public string text { get { return request.Result; } }
	}

	public static class JsonUtility {
		static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		/// <summary>
		/// Fills the public fields; empty text gives null.
		/// </summary>
		public static T FromJson<T>(string json) {
			if (string.IsNullOrEmpty(json)) return default(T);
			return JsonSerializer.Deserialize<T>(json, options);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class RequireComponent : Attribute {
		public RequireComponent(Type type) { }
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void LoadScene(string sceneName) { Engine.sceneToLoad = sceneName; }
	}
}
