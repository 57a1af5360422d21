// Stand-in for the Unity engine's frames, input, levels, prefs and local social platform (4.x API): only the
// members that this project's code calls, and Application.Frame, which runs a frame as the host would.
// Input, the screen size and the mouse click are set by whoever runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Time {
		internal static int frames;
		internal static int levelFrames;

		public const float deltaTime = 0.02f;
		public static float time { get { return frames * deltaTime; } }
		public static float timeSinceLevelLoad { get { return levelFrames * deltaTime; } }
	}

	public struct Touch {
		public Vector2 position; // in pixels from the bottom left
	}

	public static class Input {
		public static HashSet<string> held = new HashSet<string>();    // keys held down
		public static HashSet<string> pressed = new HashSet<string>(); // keys pressed this frame; "mouse 0" clicks at mousePosition
		public static Vector3 mousePosition;                           // in pixels from the bottom left
		public static Touch[] touches = new Touch[0];

		public static int touchCount { get { return touches.Length; } }
		public static bool GetKey(string name){ return held.Contains(name); }
		public static bool GetKeyDown(string name){ return pressed.Contains(name); }
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
	}

	public static class GUI {
		// True when this frame's click is inside the rect (GUI coordinates, from the top left).
		public static bool Button(Rect position, string text){
			return Input.GetKeyDown("mouse 0") && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}

		public static void DrawTexture(Rect position, Texture image){
			// nothing is drawn
		}
	}

	public static class Shader {
		static Dictionary<string, float> globals = new Dictionary<string, float>();

		public static void SetGlobalFloat(string name, float value){ globals[name] = value; }
	}

	public static class Application {
		public static List<string> loaded = new List<string>(); // every level loaded, in order
		static string next;

		// Takes effect after the frame.
		public static void LoadLevel(string name){ next = name; }

		public static void LoadLevelAdditive(string name){ loaded.Add(name); }

		// One frame: Start where a behaviour has not started yet, then FixedUpdate, Update and OnGUI; 0.02 s of game time.
		public static void Frame(){
			List<MonoBehaviour> behaviours = GameObject.Active().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started)) {
				b.started = true;
				b.Call("Start");
			}
			foreach (string message in new[] { "FixedUpdate", "Update", "OnGUI" }) {
				foreach (MonoBehaviour b in behaviours.Where(b => b && b.gameObject.activeSelf)) b.Call(message);
			}
			Time.frames++;
			Time.levelFrames++;
			Input.pressed.Clear();
			if (next == null) return;
			string level = next;
			next = null;
			foreach (GameObject g in GameObject.scene) g.Kill();
			GameObject.scene.Clear();
			Time.levelFrames = 0;
			loaded.Add(level);
			if (level == "ingame") ingame.Build();
		}
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object>(); // in memory for the run

		public static bool HasKey(string key){ return prefs.ContainsKey(key); }
		public static int GetInt(string key){ object v; prefs.TryGetValue(key, out v); return v is int ? (int)v : 0; }
		public static string GetString(string key){ object v; prefs.TryGetValue(key, out v); return v as string ?? ""; }
		public static void SetInt(string key, int value){ prefs[key] = value; }
		public static void SetString(string key, string value){ prefs[key] = value; }
		public static void DeleteAll(){ prefs.Clear(); }
	}

	public class LocalUser {
		public bool authenticated;

		public void Authenticate(Action<bool> callback){
			authenticated = true;
			callback(true);
		}
	}

	// Unity's own local platform, not a server: the local user signs in, and what is reported is kept.
	public static class Social {
		public static LocalUser localUser = new LocalUser();
		public static List<KeyValuePair<string, double>> reported = new List<KeyValuePair<string, double>>(); // leaderboard or achievement, value; in order

		public static void ReportScore(long score, string board, Action<bool> callback){
			reported.Add(new KeyValuePair<string, double>(board, score));
			callback(true);
		}

		public static void ReportProgress(string achievement, double progress, Action<bool> callback){
			reported.Add(new KeyValuePair<string, double>(achievement, progress));
			callback(true);
		}
	}

	// The assets come from the placeholders in stubs/ingame.cs; they are not in the scene.
	public static class Resources {
		static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path){
			if (!assets.ContainsKey(path)) {
				Object asset = ingame.Asset(path);
				if (asset is GameObject) GameObject.scene.Remove((GameObject)asset);
				assets[path] = asset;
			}
			return assets[path];
		}
	}
}
