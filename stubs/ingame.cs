// Placeholder for the Unity scene "ingame" and for the Resources assets that gamelogic loads: blank objects,
// built in code, with the components that the game's code uses on them. No art.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class ingame {
	static readonly string[] tracks = { "Shanghai", "NewYork", "Munich", "Dubai", "Cancun" };

	public static void Build(){
		GameObject logic = new GameObject("logic");
		logic.AddComponent<data>();
		gamelogic g = logic.AddComponent<gamelogic>();
		g.fingerL = new GameObject("fingerL");
		g.fingerR = new GameObject("fingerR");
		g.arrowL = new GameObject("arrowL");
		g.arrowR = new GameObject("arrowR");
		g.timeScaler = new GameObject("timeScaler");
		g.scoreScaler = new GameObject("scoreScaler");
		g.timeScalerBar = Painted("timeScalerBar", null);
		g.scoreScaleBar = Painted("scoreScaleBar", null);
		g.fader = Painted("fader", null);
		g.cameraControl = new GameObject("cameraControl");
		g.cameraShakeNode = new GameObject("cameraShakeNode");
		g.gaugecenter = new GameObject("gaugecenter");
		g.nitroBar = new GameObject("nitroBar");
		g.psSparks = new GameObject("psSparks");
		g.psNitro = new GameObject("psNitro").AddComponent<ParticleSystem>();
		for (int i = 0; i < g.road.Length; i++) g.road[i] = Painted("road" + i, null);
		g.soundCrash = Sound("soundCrash");
		g.soundDrift = Sound("soundDrift");
		g.soundNitro = Sound("soundNitro");
		g.soundTick = Sound("soundTick");
		g.txTutorial = Text("txTutorial");
		g.txStageNew = Text("txStageNew");
		g.txNewTime = Text("txNewTime");
		g.txResultsUnlock = Text("txResultsUnlock");
		g.txResults = Text("txResults");
		g.txResults1 = Text("txResults1");
		g.txResults3 = Text("txResults3");
		g.txGoal = Text("txGoal");
		g.txPoints = Text("txPoints");
		g.txStageClear = Text("txStageClear");
		g.txGameOver = Text("txGameOver");
		g.btnTexture = new Texture[] { new Texture { name = "btnRetry" }, new Texture { name = "btnMenu" } };
	}

	// Cars/car00..car03, Cars/_General/paint0..3 and wheel0..3, Tracks/<track>; null for any other path, as Unity gives.
	public static Object Asset(string path){
		string name = path.Split('/').Last();
		if (Regex.IsMatch(path, "^Cars/_General/(paint|wheel)[0-3]$")) return new Texture { name = name };
		if (Regex.IsMatch(path, "^Cars/car0[0-3]$")) return Car(name);
		if (path == "Tracks/" + name && tracks.Contains(name)) {
			GameObject root = new GameObject(name);
			for (int i = 0; i < 3; i++) Child("building" + i, root);
			return root;
		}
		return null;
	}

	// root (Rigidbody, AudioSource, carSetup) > nitroGo1, nitroGo2, smoke1, smoke2, body (Animation "car01body") > body1, body2, carLight, ao, wheels > eight wheels
	static GameObject Car(string name){
		GameObject root = new GameObject(name);
		root.AddComponent<Rigidbody>();
		root.AddComponent<AudioSource>();
		carSetup setup = root.AddComponent<carSetup>();
		foreach (string child in new[] { "nitroGo1", "nitroGo2", "smoke1", "smoke2" }) Child(child, root);
		GameObject body = Child("body", root);
		body.AddComponent<Animation>().states["car01body"] = new AnimationState();
		setup.body1 = Painted("body1", body);
		setup.body2 = Painted("body2", body);
		setup.carLight = Painted("carLight", body);
		setup.ao = Child("ao", body);
		GameObject wheels = Child("wheels", body);
		setup.wheel = new GameObject[8];
		for (int i = 0; i < 8; i++) {
			setup.wheel[i] = Painted("wheel" + i, wheels);
			setup.wheel[i].tag = "Wheel";
			setup.wheel[i].transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 4 ? 1.3f : -1.3f);
		}
		return root;
	}

	static GameObject Child(string name, GameObject parent){
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject Painted(string name, GameObject parent){
		GameObject go = parent == null ? new GameObject(name) : Child(name, parent);
		go.AddComponent<Renderer>();
		return go;
	}

	static GameObject Sound(string name){
		GameObject go = new GameObject(name);
		go.AddComponent<AudioSource>();
		return go;
	}

	static TextMesh Text(string name){
		return new GameObject(name).AddComponent<TextMesh>();
	}
}
