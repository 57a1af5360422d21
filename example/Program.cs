// The host's part and no more: saves the menu's and garage's choices (name=value arguments), loads "ingame",
// runs its frames from an input script on standard input, and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Soomla.Store;
using UnityEngine;

static class Program {
	static gamelogic race;
	static data saved;
	static string shown = "";
	static float nextPrint;
	static int levelsPrinted;

	static void Main(string[] args){
		new GameObject("menu").AddComponent<data>(); // as in the menu scene, a data is awake: its keys are set
		foreach (string arg in args) {
			// Splits at the first '=' only; an argument without '=' throws, and every key but
			// "track" must parse as an int.
			string[] pair = arg.Split('=', 2);
			if (pair[0] == "track") EncryptedPlayerPrefs.SetString(pair[0], pair[1]);
			else EncryptedPlayerPrefs.SetInt(pair[0], int.Parse(pair[1]));
		}
		Application.LoadLevel("ingame");
		// The level's first frame runs before any script line, so the race has started and race is
		// set.
		Frame();
		string line;
		while (!AtMenu() && (line = Console.ReadLine()) != null) {
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			if (w[0] == "touch") {
				// x and y are fractions of the screen, read in the invariant culture so "0.5" is a
				// half in every locale.
				Input.touches = new[] { new Touch { position = new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture) * Screen.width, float.Parse(w[3], CultureInfo.InvariantCulture) * Screen.height) } };
				Frames(int.Parse(w[1]));
				Input.touches = new Touch[0];
			} else if (w[0] == "hit") {
				GameObject rival = GameObject.FindGameObjectsWithTag("ai")[0];
				// Midway between the two cars: a rival at (6,0,10) and the player at (0,0,0) give
				// (3,0,5).
				Vector3 contact = (rival.transform.position + race.playerGO.transform.position) * 0.5f;
				race.playerGO.SendMessage("OnCollisionEnter", new Collision { gameObject = rival, contacts = new[] { new ContactPoint { point = contact } } });
			} else if (w[0] == "click") {
				Input.mousePosition = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture) * Screen.width, float.Parse(w[2], CultureInfo.InvariantCulture) * Screen.height, 0f);
				Input.pressed.Add("mouse 0");
				Frame();
			} else if (w[0] == "escape") {
				Input.pressed.Add("escape");
				Frame();
			} else {
				Input.held.UnionWith(w.Skip(1));
				Frames(int.Parse(w[0]));
				Input.held.Clear();
			}
		}
		// until the results have finished counting; an unfinished tutorial has no game over, so the run ends there
		while (!AtMenu() && race.tutorialState == -1 && !(race.txGameOver.gameObject.activeSelf && !Texts().Contains("(+"))) Frame();
		Console.WriteLine("wallet: coins " + StoreInventory.GetItemBalance("htn_coins") + ", money " + StoreInventory.GetItemBalance("htn_money"));
		Console.WriteLine("daily tasks: " + saved.dailyTask1Info + " " + saved.dailyTask1Value + (saved.dailyTask1Done == 1 ? " done" : "")
			+ " | " + saved.dailyTask2Info + " " + saved.dailyTask2Value + (saved.dailyTask2Done == 1 ? " done" : "")
			+ " | " + saved.dailyTask3Info + " " + saved.dailyTask3Value + (saved.dailyTask3Done == 1 ? " done" : ""));
		Console.WriteLine("reported: " + string.Join(", ", Social.reported.Select(r => r.Key + " " + r.Value)));
	}

	static bool AtMenu(){
		return Application.loaded.Last() == "menu";
	}

	static void Frames(int n){
		for (int i = 0; i < n && !AtMenu(); i++) Frame();
	}

	// Runs a frame, and the first frame of a level that it loads, so that the race has started before the script goes on; then prints
	// each level loaded, and the texts shown once a game second and whenever more than a number in them changes.
	static void Frame(){
		Application.Frame();
		if (Time.timeSinceLevelLoad == 0f && !AtMenu()) Application.Frame();
		while (levelsPrinted < Application.loaded.Count) Console.WriteLine("level " + Application.loaded[levelsPrinted++]);
		// Keeps the last race and data once none is active, so the end of Main can still read
		// them.
		race = UnityEngine.Object.FindObjectOfType<gamelogic>() ?? race;
		saved = UnityEngine.Object.FindObjectOfType<data>() ?? saved;
		if (race == null || Time.timeSinceLevelLoad == 0f) return;
		string texts = Texts();
		// Also prints at once when the texts change in more than digits; "120p" to "125p" waits
		// for the next whole second.
		if (Time.time >= nextPrint || Regex.Replace(texts, "[0-9]", "") != Regex.Replace(shown, "[0-9]", "")) {
			Print();
			nextPrint = (float)Math.Floor(Time.time) + 1f;
		}
		shown = texts;
	}

	static string Texts(){
		// Only active TextMesh fields are listed; a field left null would throw.
		return string.Join(" | ", typeof(gamelogic).GetFields().Where(f => f.FieldType == typeof(TextMesh)).Select(f => (TextMesh)f.GetValue(race))
			.Where(t => t.gameObject.activeSelf).Select(t => t.name + (t.text == "" ? "" : ": " + t.text.Replace("\n", " "))));
	}

	static void Print(){
		Console.WriteLine(Time.time.ToString("0.00") + "s  " + Texts());
	}
}
