/*
 * Exercises the game's data component and its "ingame" scene through a test host. Each test starts
 * from the state the constructor clears, then either adds a fresh data component (a launch) or
 * loads the race. It then drives frames with held keys, touches, clicks and collisions, and checks
 * saved prefs, store balances, scene objects, UI text and reported scores. The prefs, store, input
 * and scene are static and shared, so tests run one at a time. ToStage2 and ToGameOver run the
 * game in frame loops with an upper bound, and Start runs the example program's Main against a
 * script fed in as console input.
 */
using System;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each job, then the rules that they rest on: through data's public calls and the
// scene "ingame" loaded and run frame by frame, as the host runs it.
public class GameTests {
	// Shared state is reset before each test: the scene, prefs, store balances, input and what was reported.
	public GameTests(){
		Application.LoadLevel("menu");
		Application.Frame();
		PlayerPrefs.DeleteAll();
		SoomlaStore.Initialize(new HTNAssets());
		// Each balance is zeroed by giving its negative: a balance of 250 gets -250. This avoids
		// assuming any store reset call.
		foreach (string id in new[] { "htn_coins", "htn_money", "unlock_all" }) StoreInventory.GiveItem(id, -StoreInventory.GetItemBalance(id));
		Input.held.Clear();
		Input.touches = new Touch[0];
		Social.reported.Clear();
		Social.localUser.authenticated = false;
	}

	// A launch: the menu's data wakes, as in the menu scene.
	static data Launch(){
		// Each call adds a new component, so its wake reads the prefs again. A second Launch sees
		// what an earlier one or the test saved.
		return new GameObject("menu").AddComponent<data>();
	}

	// Loads "ingame" and runs its first frame, where the race starts.
	static gamelogic Race(){
		Application.LoadLevel("ingame");
		Application.Frame();
		Application.Frame();
		return UnityEngine.Object.FindObjectOfType<gamelogic>();
	}

	static gamelogic RaceWithoutTutorial(){
		// -1 is the state a finished tutorial leaves (checked after the tutorial test's second
		// race). Setting it skips the tutorial.
		PlayerPrefs.SetInt("tutorialState", -1);
		return Race();
	}

	static void Frames(int n, params string[] keys){
		// Keys are added to whatever is already held. The set is cleared afterwards, so held keys
		// never leak into the next call.
		Input.held.UnionWith(keys);
		for (int i = 0; i < n; i++) Application.Frame();
		Input.held.Clear();
	}

	static void Touching(float x, float y){
		// x and y are fractions of the screen, so 0.5 is always the horizontal middle whatever the
		// screen size. The touch lasts exactly one frame.
		Input.touches = new[] { new Touch { position = new Vector2(x * Screen.width, y * Screen.height) } };
		Frames(1);
		Input.touches = new Touch[0];
	}

	static void Click(float x, float y){
		Input.mousePosition = new Vector3(x * Screen.width, y * Screen.height, 0f);
		Input.pressed.Add("mouse 0");
		Application.Frame();
	}

	// The collision that Unity's physics would report to the player's car.
	static void Collide(gamelogic g, GameObject other, Vector3 point){
		// SendMessage reaches the car's own handler as physics would. The single contact point is
		// where the sparks are placed, as the rival-hit test checks at x 3.
		g.playerGO.SendMessage("OnCollisionEnter", new Collision { gameObject = other, contacts = new[] { new ContactPoint { point = point } } });
	}

	static void ToStage2(gamelogic g){
		Frames(3, "left"); // steering drops the penalty
		// Stops as soon as the stage changes. After 600 frames the assert fails instead of looping
		// forever.
		for (int i = 0; i < 600 && g.stage == 1; i++) Application.Frame();
		Assert.Equal(2, g.stage);
	}

	// Runs until the game is over and its results have finished counting.
	static void ToGameOver(gamelogic g){
		int frames = 0;
		// The do-while runs at least one frame. It stops once the game-over text is shown and
		// neither results line still holds "(+", which means bonus counting has ended. The cap is
		// 5000 frames.
		do Application.Frame(); while (++frames < 5000 && !(g.txGameOver.gameObject.activeSelf && !(g.txResults.text + g.txResults1.text).Contains("(+")));
		Assert.True(g.txGameOver.gameObject.activeSelf);
	}

	static int[] Locks(data d){
		// Every matching field must be an int or the cast throws. Tests only check counts and
		// values, so the order GetFields returns does not matter.
		return typeof(data).GetFields().Where(f => f.Name.EndsWith("unlocked") && f.Name != "track5unlocked").Select(f => (int)f.GetValue(d)).ToArray();
	}

	[Fact]
	public void FirstLaunchSavesTheDefaultsAndLaterLaunchesReadThemBack(){
		data d = Launch();
		// The first launch writes its defaults into the encrypted prefs.
		Assert.Equal("Shanghai", EncryptedPlayerPrefs.GetString("track"));
		Assert.Equal(0, EncryptedPlayerPrefs.GetInt("girl"));
		Assert.True(EncryptedPlayerPrefs.HasKey("car") && EncryptedPlayerPrefs.HasKey("car3unlocked") && EncryptedPlayerPrefs.HasKey("light3unlocked"));
		Assert.All(Locks(d), l => Assert.Equal(0, l));
		Assert.True(Social.localUser.authenticated);
		EncryptedPlayerPrefs.SetString("track", "Dubai");
		EncryptedPlayerPrefs.SetInt("girl", 3);
		EncryptedPlayerPrefs.SetInt("car2unlocked", 1);
		StoreInventory.GiveItem("htn_coins", 7);
		StoreInventory.GiveItem("htn_money", 250);
		// The relaunch must read back prefs and both store balances, not keep defaults.
		d = Launch();
		Assert.Equal("Dubai", d.track);
		Assert.Equal(3, d.girl);
		Assert.Equal(1, d.car2unlocked);
		Assert.Equal(7, d.coins);
		Assert.Equal(250, d.moneys);
	}

	[Fact]
	public void TheDailyRewardGivesOneCoinOnceADay(){
		data d = Launch();
		Assert.True(d.dailyRewardAvailable);
		d.GetReward();
		Assert.Equal(1, d.coins);
		Assert.False(d.dailyRewardAvailable);
		// A fresh launch still sees the reward taken, so the claim is saved and not only held in
		// memory.
		Assert.False(Launch().dailyRewardAvailable);
	}

	[Fact]
	public void ThreeDifferentDailyTasksAreKeptForTheDayCountedByTheRaceAndPaidOnce(){
		data d = Launch();
		Assert.Equal(3, new[] { d.dailyTask1, d.dailyTask2, d.dailyTask3 }.Distinct().Count());
		// Task kind 2 with value 9 is one short of its goal of 10. One rival hit raises it to 10,
		// and the first DailyTask call pays 3 coins. The second call pays nothing, as the saved
		// values on the later launch confirm.
		EncryptedPlayerPrefs.SetInt("dailyTask1", 2);
		EncryptedPlayerPrefs.SetInt("dailyTask1Value", 9);
		gamelogic g = RaceWithoutTutorial();
		d = g.GetComponent<data>();
		Collide(g, GameObject.FindGameObjectsWithTag("ai")[0], new Vector3(0f, 0f, 2f));
		d.DailyTask(0);
		d.DailyTask(0);
		Assert.Equal(1, d.dailyTask1Done);
		Assert.Equal(3, d.coins);
		data later = Launch();
		Assert.Equal(new[] { 2, d.dailyTask2, d.dailyTask3, 10, 1 }, new[] { later.dailyTask1, later.dailyTask2, later.dailyTask3, later.dailyTask1Value, later.dailyTask1Done });
	}

	[Fact]
	public void CarUpdateSavesTheChosenCarsTuningAndLookAndLoadCarDataLoadsThem(){
		data d = Launch();
		d.car = 2;
		d.car2engine = 3;
		d.car2brakes = 1;
		d.carcolor = 4;
		d.paint = 2;
		d.playerwheel = 1;
		d.carUnderlight = 3;
		// CarUpdate copies the chosen car's per-car parts into engine, brakes and the rest and
		// derives the costs. Car 2 with engine level 3 costs 19 coins.
		d.CarUpdate();
		Assert.Equal(3, d.engine);
		Assert.Equal(19, d.engineCCost);
		// LoadCarData picks the car from the saved "car" pref. The relaunch therefore gets car 2's
		// tuning and look saved by CarUpdate.
		EncryptedPlayerPrefs.SetInt("car", 2);
		d = Launch();
		d.LoadCarData();
		Assert.Equal(new[] { 3, 1, 4, 2, 1, 3 }, new[] { d.engine, d.brakes, d.carcolor, d.paint, d.playerwheel, d.carUnderlight });
	}

	[Fact]
	public void TheWalletAddsAndPaysCoinsAndMoneyThroughTheStore(){
		data d = Launch();
		d.AddCoin(10);
		d.PayCoin(4);
		d.AddMoney(500);
		d.PayMoney(120);
		// 10 - 4 = 6 coins and 500 - 120 = 380 money. The store's own balance must match.
		Assert.Equal(6, d.coins);
		Assert.Equal(380, d.moneys);
		Assert.Equal(380, StoreInventory.GetItemBalance("htn_money"));
		// Another launch adds 2 coins in the store. d still holds 6 until CoinUpdate reads the
		// store again, giving 8.
		Launch().AddCoin(2);
		d.CoinUpdate();
		Assert.Equal(8, d.coins);
	}

	[Fact]
	public void UnlockUnlockAllAndResetAllAreSaved(){
		data d = Launch();
		Assert.Equal("New Color Unlocked!", d.Unlock(3));
		Assert.Equal(1, Launch().color2unlocked);
		d.UnlockAll();
		Assert.All(Locks(Launch()), l => Assert.Equal(1, l));
		d.AddMoney(50);
		// ResetAll clears money as well as every lock.
		d.ResetAll();
		Assert.Equal(0, d.moneys);
		Assert.All(Locks(Launch()), l => Assert.Equal(0, l));
	}

	[Fact]
	public void TheRaceStartsWithTheSavedCarOnTheSavedTrack(){
		Launch();
		EncryptedPlayerPrefs.SetInt("car", 2);
		EncryptedPlayerPrefs.SetInt("paint", 1);
		EncryptedPlayerPrefs.SetInt("playerwheel", 3);
		EncryptedPlayerPrefs.SetInt("carcolor", 5);
		EncryptedPlayerPrefs.SetInt("carUnderlight", 2);
		EncryptedPlayerPrefs.SetString("track", "NewYork");
		gamelogic g = Race();
		data d = g.GetComponent<data>();
		carSetup car = g.playerGO.GetComponent<carSetup>();
		// Car 2 spawns the car02 prefab. Its body sits two levels under the player object, and
		// paint, wheel, colour and underlight come from the saved indices.
		Assert.Equal("car02(Clone)", g.playerGO.name);
		Assert.Same(g.playerGO.transform, car.body1.transform.parent.parent);
		Assert.Equal(d.colors[5], car.body1.renderer.material.GetColor("_Color"));
		Assert.Same(Resources.Load("Cars/_General/paint1"), car.body2.renderer.material.GetTexture("_MainTex"));
		Assert.Same(Resources.Load("Cars/_General/wheel3"), car.wheel[7].renderer.material.GetTexture("_MainTex"));
		Assert.Equal(d.underlights[2], car.carLight.renderer.material.GetColor("_TintColor"));
		Assert.True(car.carLight.activeSelf && !car.ao.activeSelf);
		GameObject[] rivals = GameObject.FindGameObjectsWithTag("ai");
		// NewYork races with two rivals, as in the per-track table further down.
		Assert.Equal(2, rivals.Length);
		Assert.All(rivals, r => Assert.NotNull(r.GetComponent<ai>()));
		Assert.All(rivals, r => Assert.Matches("^wheel[0-2]$", Assert.Single(r.GetComponent<carSetup>().wheel.Select(w => w.renderer.material.GetTexture("_MainTex")).Distinct()).name)); // a random wheel of its own
		Assert.Equal("NewYork(Clone)", g.buildingRepositoryRoot.name);
		Assert.Equal(3 + 14, g.buildingRepositoryRoot.transform.Cast<Transform>().Count());
		// With music not muted, the soundtrack is the last thing loaded.
		Assert.Equal("soundtrack", Application.loaded.Last());
		Assert.True(g.playerGO.audio.isPlaying);
	}

	[Fact]
	public void TheTutorialStepsThroughAndTheNextRaceSkipsIt(){
		// No tutorialState is saved here, so the tutorial runs.
		gamelogic g = Race();
		Assert.Equal("Tap to steer", g.txTutorial.text);
		Frames(3, "left");
		Assert.Equal("Tap\n+tap on OUTER side\nto DRIFT!", g.txTutorial.text);
		// The drift step wants the outer side held too. The first curve goes left, so that is
		// right.
		Frames(3, "left", "right"); // the first curve goes left
		Assert.Equal("Tap on CAR\nto NITRO!", g.txTutorial.text);
		Frames(1, "down");
		Assert.Equal("Drive on inner side\nfor BONUS points!", g.txTutorial.text);
		Frames(1, "right");
		Assert.False(g.txTutorial.gameObject.activeSelf);
		Assert.True(g.txPoints.gameObject.activeSelf);
		// The second race reads the state saved when the last step ended.
		g = Race();
		Assert.Equal(-1, g.tutorialState);
		Assert.False(g.txTutorial.gameObject.activeSelf);
	}

	[Fact]
	public void KeysSteerDriftAndBoostAndPointsPastTheGoalClearAStage(){
		Launch();
		// Default brakes steer with ±40000, as the touch test shows. Brakes level 2 gives ±40200.
		EncryptedPlayerPrefs.SetInt("brakes", 2); // steers harder to either side
		gamelogic g = RaceWithoutTutorial();
		Rigidbody body = g.playerGO.rigidbody;
		Frames(20, "left");
		Assert.Contains(new Vector3(-40200f, 0f, 0f), body.forces);
		// A yaw between 300 and 359 degrees is a turn to the left, wrapped below 360.
		Assert.InRange(g.playerGO.transform.eulerAngles.y, 300f, 359f);
		Assert.InRange(g.speed, 100f, 150f);
		// Holding both sides at once is a drift.
		Frames(3, "left", "right");
		Assert.True(g.smoke1.activeSelf && g.soundDrift.audio.isPlaying);
		Frames(1, "right");
		Assert.Contains(new Vector3(40200f, 0f, 0f), body.forces);
		float nitro = g.nitroPercent;
		Frames(1, "down");
		Assert.True(g.nitro && g.nitroGo1.activeSelf);
		Assert.True(g.nitroPercent < nitro);
		// The last building child is moved back after the stage clear, so its z drops.
		Transform building = g.buildingRepositoryRoot.transform.Cast<Transform>().Last();
		float z = building.position.z;
		ToStage2(g);
		Assert.True(building.position.z < z);
		Assert.Equal("Stage 2", g.txStageNew.text);
		Assert.True(g.txStageClear.gameObject.activeSelf);
		// Shanghai's stage 2 goal is 124 points.
		Assert.Equal("124p", g.txGoal.text);
		Assert.True(g.timeBonus > 0);
		// The boost and the stage reward both change nitro. The test expects the pre-boost value
		// less 0.0025 plus 0.1, to three decimals.
		Assert.Equal(nitro - 0.0025f + 0.1f, g.nitroPercent, 3);
	}

	[Fact]
	public void HittingARivalCountsShakesSlowsAndSparks(){
		gamelogic g = RaceWithoutTutorial();
		data d = g.GetComponent<data>();
		// Kind 2 is the task counted by rival hits.
		d.dailyTask1 = 2;
		Vector3 camera = g.cameraShakeNode.transform.localPosition;
		Collide(g, GameObject.FindGameObjectsWithTag("ai")[0], new Vector3(3f, 0f, 2f));
		Assert.Equal(1, d.achievement3);
		Assert.Equal(1, EncryptedPlayerPrefs.GetInt("achievement3"));
		Assert.Equal(1, d.dailyTask1Value);
		// The sparks are placed at the contact point's x.
		Assert.Equal(3f, g.psSparks.transform.position.x);
		Assert.True(g.soundCrash.audio.isPlaying);
		Frames(1);
		Assert.NotEqual(camera, g.cameraShakeNode.transform.localPosition);
		Assert.True(g.speed < 130f);
		// The fader is not tagged "ai", so it counts nothing and moves no sparks.
		Collide(g, g.fader, new Vector3(-3f, 0f, 2f)); // not a rival
		Assert.Equal(1, d.achievement3);
		Assert.Equal(3f, g.psSparks.transform.position.x);
	}

	[Fact]
	public void RivalsArePushedBackToTheirLanes(){
		Race();
		Frames(1);
		GameObject rival = GameObject.FindGameObjectsWithTag("ai")[0]; // placed at x 6
		// x 2 is left of the rival's lane at 6, so it must be pushed toward +x. At x 9 the push is
		// toward -x.
		rival.transform.position = new Vector3(2f, 0f, 5f);
		Frames(1);
		Assert.True(rival.rigidbody.forces.Last().x > 0f);
		rival.transform.position = new Vector3(9f, 0f, 5f);
		Frames(1);
		Assert.True(rival.rigidbody.forces.Last().x < 0f);
	}

	[Fact]
	public void GameOverCountsTheBonusesPaysAndReports(){
		Launch();
		EncryptedPlayerPrefs.SetString("track", "Munich");
		EncryptedPlayerPrefs.SetInt("girl", 4);
		// Kind 0 has a goal of 1000. Starting at 990, the race's points are expected to reach it
		// and pay 3 coins at game over.
		EncryptedPlayerPrefs.SetInt("dailyTask1", 0);
		EncryptedPlayerPrefs.SetInt("dailyTask1Value", 990);
		gamelogic g = RaceWithoutTutorial();
		data d = g.GetComponent<data>();
		// Stage 3 reached at game over yields exactly one unlock, a colour.
		g.stage = 3; // as if two stages were cleared
		ToGameOver(g);
		Assert.Equal("New Color Unlocked!", g.txResultsUnlock.text);
		Assert.Single(Locks(d), l => l == 1);
		int final = int.Parse(g.txResults3.text.Replace("Final Score: ", ""));
		// The base score is the final score less both bonuses. The girl bonus is a quarter of it,
		// truncated: a score of 401 gives 100.
		int score = final - g.timeBonusOri - g.girlBonusOri;
		Assert.True(score > 0);
		Assert.Equal((int)(score * 0.25f), g.girlBonusOri);
		Assert.Equal("Girl Bonus: " + g.girlBonusOri, g.txResults1.text);
		Assert.Equal("Time Bonus: " + g.timeBonusOri, g.txResults.text);
		// Money starts at zero, so it ends equal to the final score.
		Assert.Equal(final, d.moneys);
		Assert.Equal(1, d.dailyTask1Done);
		Assert.Equal(3, d.coins);
		// The overall board is reported first, then the track's own board.
		Assert.Equal(new[] { "LEADERBOARD_ID_OVERALL " + final, "LEADERBOARD_ID_MUNICH " + final }, Social.reported.Select(r => r.Key + " " + r.Value));
	}

	[Fact]
	public void RetryAndMenuAfterTheGameOverAndEscapeLeave(){
		gamelogic g = RaceWithoutTutorial();
		// (0.375, 0.07) is where Retry is pressed after game over. During the race it must do
		// nothing.
		Click(0.375f, 0.07f); // no buttons while racing
		Assert.Same(g, UnityEngine.Object.FindObjectOfType<gamelogic>());
		ToGameOver(g);
		// A click away from both buttons after game over changes nothing.
		Click(0.5f, 0.5f);
		Assert.Same(g, UnityEngine.Object.FindObjectOfType<gamelogic>());
		Click(0.375f, 0.07f);
		gamelogic retry = UnityEngine.Object.FindObjectOfType<gamelogic>();
		Assert.True(retry != null && retry != g);
		ToGameOver(retry);
		// (0.625, 0.07) leads back to the menu.
		Click(0.625f, 0.07f);
		Assert.Equal("menu", Application.loaded.Last());
		Race();
		// Escape during a race also returns to the menu.
		Input.pressed.Add("escape");
		Frames(1);
		Assert.Equal("menu", Application.loaded.Last());
	}

	[Fact]
	public void TheDailyRewardAndTasksRenewOnlyWhenTheLastIsADayOld(){
		data d = Launch();
		int[] tasks = { d.dailyTask1, d.dailyTask2, d.dailyTask3 };
		EncryptedPlayerPrefs.SetInt("dailyTask1Value", 7);
		// At 23.9 hours old nothing renews: the reward stays taken and the tasks and progress are
		// kept.
		EncryptedPlayerPrefs.SetString("dailyRewardAvailable", DateTime.Now.AddHours(-23.9).ToString());
		EncryptedPlayerPrefs.SetString("dailyTask", DateTime.Now.AddHours(-23.9).ToString());
		d = Launch();
		Assert.False(d.dailyRewardAvailable);
		Assert.Equal(tasks, new[] { d.dailyTask1, d.dailyTask2, d.dailyTask3 });
		Assert.Equal(7, d.dailyTask1Value);
		// At a full day old the reward is offered again and task progress restarts at 0.
		EncryptedPlayerPrefs.SetString("dailyRewardAvailable", DateTime.Now.AddDays(-1).ToString());
		EncryptedPlayerPrefs.SetString("dailyTask", DateTime.Now.AddDays(-1).ToString());
		d = Launch();
		Assert.True(d.dailyRewardAvailable);
		Assert.Equal(0, d.dailyTask1Value);
	}

	[Fact]
	public void EachTaskKindInEachSlotIsPaidOnceAtItsGoal(){
		data d = Launch();
		// Goals are indexed by task kind, 0 to 6.
		int[] goals = { 1000, 20, 10, 10, 1, 1, 1 };
		int paid = 0;
		for (int slot = 1; slot <= 3; slot++) {
			for (int kind = 0; kind < goals.Length; kind++) {
				// Only the slot under test is left undone, so no other slot can pay.
				foreach (int s in new[] { 1, 2, 3 }) typeof(data).GetField("dailyTask" + s + "Done").SetValue(d, s == slot ? 0 : 1);
				typeof(data).GetField("dailyTask" + slot).SetValue(d, kind);
				// One below the goal pays nothing. At the goal the first call pays 3 coins and the
				// second none. Seven kinds in each of three slots gives 21 payments, 63 coins.
				typeof(data).GetField("dailyTask" + slot + "Value").SetValue(d, goals[kind] - 1);
				d.DailyTask(0);
				Assert.Equal(3 * paid, d.coins);
				typeof(data).GetField("dailyTask" + slot + "Value").SetValue(d, goals[kind]);
				d.DailyTask(0);
				d.DailyTask(0);
				Assert.Equal(3 * ++paid, d.coins);
			}
		}
	}

	[Fact]
	public void UnlockGivesOneItemAtATimeInTheOrderOfTheStageReached(){
		data d = Launch();
		// Stage 2 unlocks nothing.
		Assert.Equal("", d.Unlock(2));
		Assert.Equal("New Wheel Unlocked!", d.Unlock(5));
		Assert.Equal("New Light Unlocked!", d.Unlock(10));
		string[] expected = Enumerable.Repeat("New Track Unlocked!", 3).Concat(Enumerable.Repeat("New Girl!", 4))
			.Concat(Enumerable.Repeat("New Car Unlocked!", 3)).Concat(Enumerable.Repeat("New Light Unlocked!", 2))
			.Concat(Enumerable.Repeat("New Vinyl Unlocked!", 3)).Concat(Enumerable.Repeat("New Wheel Unlocked!", 2))
			.Concat(Enumerable.Repeat("New Color Unlocked!", 6)).Append("").ToArray();
		// After the wheel and light taken at stages 5 and 10, repeated stage-21 unlocks give 23
		// items in this order. Once none are left the result is "".
		Assert.Equal(expected, expected.Select(e => d.Unlock(21)).ToArray());
	}

	[Fact]
	public void EachTrackSetsItsDifficultyRivalsAndGirlBonusForItsOwnGirlOnly(){
		// Each row gives the track, the girl whose bonus it grants, its rival count and its
		// stage-2 goal. Cancun's multiplier stays 0 even with its girl.
		foreach (var (track, girl, rivals, goal) in new[] { ("Shanghai", 2, 1, "124p"), ("NewYork", 1, 2, "124p"), ("Munich", 4, 3, "133p"), ("Dubai", 3, 4, "144p"), ("Cancun", 5, 1, "124p") }) {
			Launch();
			EncryptedPlayerPrefs.SetString("track", track);
			EncryptedPlayerPrefs.SetInt("girl", girl);
			gamelogic g = RaceWithoutTutorial();
			Assert.Equal(rivals, GameObject.FindGameObjectsWithTag("ai").Length);
			Assert.Equal(track == "Cancun" ? 0f : 0.25f, g.girlMultiplier);
			ToStage2(g);
			Assert.Equal(goal, g.txGoal.text);
		}
		Launch();
		EncryptedPlayerPrefs.SetString("track", "Munich");
		// Girl 2 is not Munich's girl 4, so no bonus is counted or shown.
		EncryptedPlayerPrefs.SetInt("girl", 2);
		gamelogic other = RaceWithoutTutorial();
		Assert.Equal(0f, other.girlMultiplier);
		ToGameOver(other);
		Assert.Equal(0, other.girlBonusOri);
		Assert.Equal("", other.txResults1.text);
	}

	[Fact]
	public void UpgradeCostsFollowEachPartsLevel(){
		data d = Launch();
		d.CarUpdate();
		// These are the costs with car 0's parts all at level 0.
		Assert.Equal(new[] { 11, 9, 6, 7, 506, 414, 276, 322 }, new[] { d.engineCCost, d.gearboxCCost, d.suspensionCCost, d.brakesCCost, d.enginePCost, d.gearboxPCost, d.suspensionPCost, d.brakesPCost });
		d.car0engine = 1;
		d.car0gearbox = 2;
		d.car0suspension = 4;
		d.car0brakes = 8;
		d.CarUpdate();
		// With levels 1, 2, 4 and 8, the engine money cost rises from 506 to 552 and brakes at
		// level 8 reach 20552.
		Assert.Equal(new[] { 12, 12, 25, 446, 552, 552, 1152, 20552 }, new[] { d.engineCCost, d.gearboxCCost, d.suspensionCCost, d.brakesCCost, d.enginePCost, d.gearboxPCost, d.suspensionPCost, d.brakesPCost });
	}

	[Fact]
	public void UnlockAllIsUnpaidUnlessGiven(){
		Assert.All(Locks(Launch()), l => Assert.Equal(0, l));
		// Owning the store's unlock_all item unlocks everything on the next launch.
		StoreInventory.GiveItem("unlock_all", 1);
		Assert.All(Locks(Launch()), l => Assert.Equal(1, l));
	}

	[Fact]
	public void MutedMusicAndSoundAreNotPlayed(){
		Launch();
		EncryptedPlayerPrefs.SetInt("musicMute", 1);
		EncryptedPlayerPrefs.SetInt("soundMute", 1);
		EncryptedPlayerPrefs.SetString("track", "Dubai");
		gamelogic g = Race();
		// Muted music means no soundtrack, so "ingame" stays the last load.
		Assert.Equal("ingame", Application.loaded.Last());
		Assert.All(new[] { g.soundTick, g.soundCrash, g.soundDrift, g.soundNitro, g.playerGO }.Concat(GameObject.FindGameObjectsWithTag("ai")), s => Assert.Equal(0f, s.audio.volume));
		Assert.False(g.playerGO.audio.isPlaying);
		Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("ai"), r => r.audio.isPlaying);
	}

	[Fact]
	public void ATamperedSavedValueUnlocksNothing(){
		Launch();
		// Values written with plain PlayerPrefs rather than EncryptedPlayerPrefs are not taken as
		// unlocks.
		PlayerPrefs.SetInt("car3unlocked", 1);
		PlayerPrefs.SetInt("track1unlocked", 1);
		data d = Launch();
		Assert.Equal(0, d.car3unlocked);
		Assert.Equal(0, d.track1unlocked);
	}

	[Fact]
	public void TouchesInTheLowerHalfSteerAtTheSidesAndBoostInTheMiddle(){
		gamelogic g = RaceWithoutTutorial();
		Rigidbody body = g.playerGO.rigidbody;
		Touching(0.9f, 0.2f);
		// Right side of the lower half steers +40000 and the left side -40000, seen in the frame's
		// second-to-last force.
		Assert.Equal(new Vector3(40000f, 0f, 0f), body.forces[body.forces.Count - 2]);
		Touching(0.1f, 0.2f);
		Assert.Equal(new Vector3(-40000f, 0f, 0f), body.forces[body.forces.Count - 2]);
		Touching(0.5f, 0.2f);
		Assert.True(g.nitro);
		int forces = body.forces.Count;
		// Upper-half touches neither steer nor boost. The two frames add only two forces, and
		// nitro is off again.
		Touching(0.9f, 0.8f);
		Touching(0.5f, 0.8f);
		Assert.False(g.nitro);
		Assert.Equal(forces + 2, body.forces.Count);
	}

	// The start (example/): runs the script, then on until the game is over and counted, with fractions read alike in every locale.
	static void Start(string script, params string[] args){
		// The script becomes console input, one command per line.
		Console.SetIn(new System.IO.StringReader(script));
		// Main is static and non-public, so it is found by reflection and given the args as its
		// string array.
		System.Reflection.Assembly.Load("example").GetType("Program").GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { args });
	}

	[Fact]
	public void TheStartRunsTheScriptThenOnToTheGameOver(){
		System.IO.TextWriter output = Console.Out;
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// Output is discarded. Both it and the culture are restored in finally, even if an assert
		// fails.
		Console.SetOut(System.IO.TextWriter.Null);
		try {
			Start("hit\n", "tutorialState=-1"); // the race has started when the script goes on
			Assert.Contains("LEADERBOARD_ID_OVERALL", Social.reported.Select(r => r.Key));
			int loads = Application.loaded.Count;
			// de-DE writes decimals with a comma. The click fractions below must still read as
			// 0.375 and 0.07.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			// Two "ingame" loads after this point mean the first race plus the one Retry started.
			Start("1500\nclick 0.375 0.07\n", "tutorialState=-1");
			Assert.Equal(2, Application.loaded.Skip(loads).Count(l => l == "ingame")); // Retry clicked
			// An unfinished tutorial never reaches game over. The run goes on a task with a
			// 30-second limit so it cannot hang the test, and it must end within it.
			Assert.True(System.Threading.Tasks.Task.Run(() => Start("1\n", "tutorialState=0")).Wait(TimeSpan.FromSeconds(30))); // an unfinished tutorial has no game over
		} finally {
			Console.SetOut(output);
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}
}
