/*
 * Keeps the player's saved state for a Unity scene: prices, unlock flags, the chosen car and its
 * upgrade levels, per-car styling, the daily reward, three daily tasks, and the coin and money
 * balances. Awake first sets constants and colour lists. It then loads each saved value through
 * EncryptedPlayerPrefs, writing 0 for absent keys, and decides whether the daily reward and a new
 * set of tasks are due. Last, it initializes the Soomla store when needed and reads both currency
 * balances. Other code changes the public fields and calls DataSave, CarUpdate, LoadCarData or
 * DailyTask to write them back. Currency changes go through StoreInventory and are then re-read,
 * so coins and moneys mirror the store balance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

/// <summary>
/// Flags named ...unlocked use 0 for locked and 1 for unlocked: Unlock and UnlockAll only test for
/// a value below 1 and then set exactly 1.
/// </summary>
public class data : MonoBehaviour {
	public float iapUSDCost100C;
	public float iapUSDCost1000C;
	public float iapUSDCostUnlockAll;

	/// <summary>
	/// Assigned 20 in Awake on every start, so any value set in the inspector is replaced.
	/// </summary>
	public int unlockCostC;
	/// <summary>
	/// Divisor that turns a coin cost into a money cost in CarUpdate. For example, 11 coins /
	/// 0.0217 ≈ 506.9, which truncates to 506.
	/// </summary>
	public float ratioCandP;
	/// <summary>
	/// Scales the upgrade level in the exponent of the CarUpdate cost formula, 2^(tuningPOW *
	/// level).
	/// </summary>
	public float tuningPOW;
	/// <summary>
	/// Loaded in Awake only when the key exists; otherwise each keeps its current value and nothing
	/// is written.
	/// </summary>
	public int achievement1;
	public int achievement2;
	public int achievement3;
	public int achievement4;
	public int achievement5;

	/// <summary>
	/// Assigned in Awake. track0name is also the fallback stored under "track" when no track has
	/// been saved yet.
	/// </summary>
	public string track0name;
	public string track1name;
	public string track2name;
	public string track3name;
	public string track4name;
	
	/// <summary>
	/// Display names assigned in Awake, indexed by position to match girl0unlocked through
	/// girl5unlocked.
	/// </summary>
	public string girl0name;
	public string girl1name;
	public string girl2name;
	public string girl3name;
	public string girl4name;
	public string girl5name;

	public string car0name;
	public string car1name;
	public string car2name;
	public string car3name;

	//\/\/\/\/ DAILY REWARD AVAILABILITY TIMER \/\/\/\/\/
	private DateTime oldDate;
	/// <summary>
	/// Together with oldDate, filled in Awake from the saved reward timestamp and the current local
	/// time to decide dailyRewardAvailable.
	/// </summary>
	private DateTime currentDate;
	private int hours;

	/// <summary>
	/// Same role as oldDate and currentDate, but for the timestamp written when DailyTask rolls a
	/// new set of tasks.
	/// </summary>
	private DateTime oldDateTasks;
	private DateTime currentDateTasks;
	private int hoursTasks;

	/// <summary>
	/// Each holds an index into the tasks array inside DailyTask, so the valid range is 0 to 6. A
	/// fresh roll keeps all three distinct.
	/// </summary>
	public int dailyTask1;
	public int dailyTask2;
	public int dailyTask3;
	/// <summary>
	/// Text copied from that array by DailyTask, for display.
	/// </summary>
	public string dailyTask1Info;
	public string dailyTask2Info;
	public string dailyTask3Info;
	/// <summary>
	/// Progress counters that DailyTask compares against a per-task threshold. They are set to 0
	/// whenever new tasks are rolled.
	/// </summary>
	public int dailyTask1Value;
	public int dailyTask2Value;
	public int dailyTask3Value;
	/// <summary>
	/// Set to 0 on a roll and to 1 once the reward is paid, so each task pays at most once per
	/// roll.
	/// </summary>
	public int dailyTask1Done;
	public int dailyTask2Done;
	public int dailyTask3Done;
	/// <summary>
	/// Coins granted by DailyTask for each task completed; set to 3 in Awake.
	/// </summary>
	public int dailyTaskRewardCoins;

	//\/\/\/\/ MAIN MENU \/\/\/\/
	public int moneys;
	/// <summary>
	/// Together with moneys, this is a copy of the Soomla balance of "htn_coins" (and "htn_money"),
	/// refreshed after every currency call in this class.
	/// </summary>
	public int coins;
	/// <summary>
	/// Name string of the selected track, persisted under the key "track". Inside Unlock, a local
	/// bool of the same name hides this field.
	/// </summary>
	public string track;

	/// <summary>
	/// Loaded in Awake, set by Unlock and UnlockAll, zeroed by ResetAll, and written by DataSave.
	/// </summary>
	public int girl0unlocked;
	public int girl1unlocked;
	public int girl2unlocked;
	public int girl3unlocked;
	public int girl4unlocked;
	public int girl5unlocked;

	/// <summary>
	/// Unlock only sets the first three of these; UnlockAll sets the first four.
	/// </summary>
	public int track1unlocked;
	public int track2unlocked;
	public int track3unlocked;
	public int track4unlocked;
	public int track5unlocked;

	//\/\/\/\/ GARAGE \/\/\/\/
	public int girl;
	/// <summary>
	/// Index of the selected car. LoadCarData and CarUpdate switch on it, and any value other than
	/// 1, 2 or 3 is treated as car 0.
	/// </summary>
	public int car;
	/// <summary>
	/// Together with gearbox, suspension and brakes, holds the upgrade levels of the selected car.
	/// They are copied from the matching car&lt;N&gt; fields by LoadCarData and CarUpdate.
	/// </summary>
	public int engine;
	public int gearbox;
	public int suspension;
	public int brakes;
	/// <summary>
	/// Coin prices of the next upgrade, recomputed only by CarUpdate from the current levels.
	/// </summary>
	public int engineCCost;
	public int gearboxCCost;
	public int suspensionCCost;
	public int brakesCCost;
	/// <summary>
	/// Money prices derived from the coin prices by dividing by ratioCandP.
	/// </summary>
	public int enginePCost;
	public int gearboxPCost;
	public int suspensionPCost;
	public int brakesPCost;

	/// <summary>
	/// Car 0 has no flag; cars 1 to 3 do.
	/// </summary>
	public int car1unlocked;
	public int car2unlocked;
	public int car3unlocked;

	//Paint
	public int paint;
	/// <summary>
	/// Vinyl unlock flags; the message Unlock shows for them is "New Vinyl Unlocked!".
	/// </summary>
	public int paint1unlocked;
	public int paint2unlocked;
	public int paint3unlocked;

	//Color
	public int carcolor;
	/// <summary>
	/// Colours 0 and 1 have no flag; Unlock opens 2 to 7 in order.
	/// </summary>
	public int color2unlocked;
	public int color3unlocked;
	public int color4unlocked;
	public int color5unlocked;
	public int color6unlocked;
	public int color7unlocked;

	//Wheel
	public int playerwheel;
	/// <summary>
	/// Wheel 0 has no flag; wheels 1 to 3 are unlocked by Unlock and UnlockAll.
	/// </summary>
	public int wheel1unlocked;
	public int wheel2unlocked;
	public int wheel3unlocked;

	//Underlight
	public int carUnderlight;
	/// <summary>
	/// Underlight 0 has no flag; lights 1 to 3 are unlocked by Unlock and UnlockAll.
	/// </summary>
	public int light1unlocked;
	public int light2unlocked;
	public int light3unlocked;
	public Color carUnderlight1;
	public Color carUnderlight2;
	public Color carUnderlight3;

	/// <summary>
	/// Replaced in every Awake by a new list of eight colours, so list contents set in the
	/// inspector do not survive.
	/// </summary>
	public List<Color> colors;
	/// <summary>
	/// Rebuilt in Awake with four entries: black first, then pure red, green and blue each scaled
	/// to a quarter. For example, 1f * 0.25f gives 0.25.
	/// </summary>
	public List<Color> underlights;

	/// <summary>
	/// Per-car saved state. Awake loads only the four upgrade levels of each car; colour, paint,
	/// wheel and light are read only by LoadCarData.
	/// </summary>
	public int car0engine;
	public int car0suspension;
	public int car0gearbox;
	public int car0brakes;
	public int car0color;
	public int car0paint;
	public int car0wheel;
	public int car0light;

	public int car1engine;
	public int car1suspension;
	public int car1gearbox;
	public int car1brakes;
	public int car1color;
	public int car1paint;
	public int car1wheel;
	public int car1light;

	public int car2engine;
	public int car2suspension;
	public int car2gearbox;
	public int car2brakes;
	public int car2color;
	public int car2paint;
	public int car2wheel;
	public int car2light;

	public int car3engine;
	public int car3suspension;
	public int car3gearbox;
	public int car3brakes;
	public int car3color;
	public int car3paint;
	public int car3wheel;
	public int car3light;
	public Color carColor0;
	public Color carColor1;
	public Color carColor2;
	public Color carColor3;
	public Color carColor4;
	public Color carColor5;
	public Color carColor6;
	public Color carColor7;

	/// <summary>
	/// True on first run, or when at least one whole day has passed since the saved timestamp.
	/// GetReward clears it.
	/// </summary>
	public bool dailyRewardAvailable;
	
	//\/\/\/\/ SOOMLA INVENTORY \/\/\/\/
	VirtualCurrency coin;
	/// <summary>
	/// Soomla currency objects, looked up again by id after each balance change.
	/// </summary>
	VirtualCurrency money;
	Reward firstLaunchReward;

	/// <summary>
	/// Runs before any Start. The order matters: constants and lists come first, then the
	/// encryption keys, then every read, and the store is initialized before the balances are
	/// queried.
	/// </summary>
	void Awake () {
		// Fixed prices in US dollars, overwritten on each start.
		iapUSDCost100C=0.99f;
		iapUSDCost1000C=4.99f;
		iapUSDCostUnlockAll=4.99f;

		unlockCostC=20;
		// Conversion ratio used by CarUpdate; changing it rescales every money price.
		ratioCandP = 0.0217f;

		// With 1.0977, each level multiplies the exponential part of the cost by about 2.14, since
		// 2^1.0977 ≈ 2.14.
		tuningPOW = 1.0977f;

		dailyTaskRewardCoins = 3;

		girl0name="Ann";
		girl1name="Sharon";
		girl2name="Svetlana";
		girl3name="Yvette";
		girl4name="Zsani";
		girl5name="Adriana";

		track0name = "Shanghai";
		track1name = "NewYork";
		track2name = "Munich";
		track3name = "Dubai";
		track4name = "Cancun";

		car0name="Cammo 3000i";
		car1name="Shelly Monster";
		car2name="Bimmer M";
		car3name="Posse 9-1-1";
		
		//Colors that can be used in the game
		colors = new List<Color>();
		// Eight colours added in a fixed order; code that picks a colour by index depends on this
		// order.
		colors.Add(new Color(1f, 1f, 0f));
		colors.Add(new Color(0.2f, 0.2f, 0.2f));
		colors.Add(new Color(1f, 0f, 0f));
		colors.Add(new Color(0f, 1f, 0f));
		colors.Add(new Color(1f, 1f, 1f));
		colors.Add(new Color(0f, 0f, 1f));
		colors.Add(new Color(0.6f, 0.6f, 0.6f));
		colors.Add(new Color(1f, 0f, 1f));

		underlights = new List<Color>();
		// Entry 0 is black, so underlight 0 emits no visible colour.
		underlights.Add(new Color(0f, 0f, 0f));
		underlights.Add(new Color(1f * 0.25f, 0f * 0.25f, 0f * 0.25f));
		underlights.Add(new Color(0f * 0.25f, 1f * 0.25f, 0f * 0.25f));
		underlights.Add(new Color(0f * 0.25f, 0f * 0.25f, 1f * 0.25f));

		// Assigned before the first EncryptedPlayerPrefs call below, so every read and write in
		// this class happens after the keys are in place.
		EncryptedPlayerPrefs.keys = new string[] {"KEY_PLACEHOLDER_1","KEY_PLACEHOLDER_2", "KEY_PLACEHOLDER_3","KEY_PLACEHOLDER_4","KEY_PLACEHOLDER_5"};

		// Absent achievement keys are neither created nor reset; the fields keep whatever they
		// already held.
		if (EncryptedPlayerPrefs.HasKey ("achievement1"))
		{
			achievement1 = EncryptedPlayerPrefs.GetInt ("achievement1");
		}
		if (EncryptedPlayerPrefs.HasKey ("achievement2"))
		{
			achievement2 = EncryptedPlayerPrefs.GetInt ("achievement2");
		}
		if (EncryptedPlayerPrefs.HasKey ("achievement3"))
		{
			achievement3 = EncryptedPlayerPrefs.GetInt ("achievement3");
		}
		if (EncryptedPlayerPrefs.HasKey ("achievement4"))
		{
			achievement4 = EncryptedPlayerPrefs.GetInt ("achievement4");
		}
		if (EncryptedPlayerPrefs.HasKey ("achievement5"))
		{
			achievement5 = EncryptedPlayerPrefs.GetInt ("achievement5");
		}
														
		if (EncryptedPlayerPrefs.HasKey ("dailyRewardAvailable"))
		{
			// DateTime.TryParse sets oldDate to DateTime.MinValue when parsing fails. The
			// difference then spans many days, so the reward becomes available.
			DateTime.TryParse(PlayerPrefs.GetString("dailyRewardAvailable"), out oldDate);
			currentDate = System.DateTime.Now;
			// TimeSpan.Days counts whole days only, so this means at least 24 hours. After 23h59m
			// Days is 0 and the reward stays locked; after 24h01m Days is 1 and it unlocks.
			if((currentDate - oldDate).Days > 0.99f){
				dailyRewardAvailable = true;
			}
		}
		else
		{
			// No timestamp means the reward has never been claimed, so it is offered at once.
			dailyRewardAvailable = true;
		}

		// Decides which mode DailyTask runs in: roll a new set (1) or keep and re-check the saved
		// set (0).
		bool newTasks = false;
		if (EncryptedPlayerPrefs.HasKey ("dailyTask"))
		{
			DateTime.TryParse(PlayerPrefs.GetString("dailyTask"), out oldDateTasks);
			currentDateTasks = System.DateTime.Now;
			// The same whole-day rule as the daily reward, measured from the moment the current
			// tasks were rolled.
			if((currentDateTasks - oldDateTasks).Days > 0.99f){
				newTasks = true;
			}
			else{
				// Any missing task, progress or done key forces a full re-roll, so a partly saved
				// set is never mixed with defaults.
				if (EncryptedPlayerPrefs.HasKey ("dailyTask1")) dailyTask1 = EncryptedPlayerPrefs.GetInt ("dailyTask1"); else newTasks = true;
				if (EncryptedPlayerPrefs.HasKey ("dailyTask2")) dailyTask2 = EncryptedPlayerPrefs.GetInt ("dailyTask2"); else newTasks = true;
				if (EncryptedPlayerPrefs.HasKey ("dailyTask3")) dailyTask3 = EncryptedPlayerPrefs.GetInt ("dailyTask3"); else newTasks = true;
				
				if (EncryptedPlayerPrefs.HasKey ("dailyTask1Value")) dailyTask1Value = EncryptedPlayerPrefs.GetInt ("dailyTask1Value"); else newTasks = true;
				if (EncryptedPlayerPrefs.HasKey ("dailyTask2Value")) dailyTask2Value = EncryptedPlayerPrefs.GetInt ("dailyTask2Value"); else newTasks = true;
				if (EncryptedPlayerPrefs.HasKey ("dailyTask3Value")) dailyTask3Value = EncryptedPlayerPrefs.GetInt ("dailyTask3Value"); else newTasks = true;

				if (EncryptedPlayerPrefs.HasKey ("dailyTask1Done")) dailyTask1Done = EncryptedPlayerPrefs.GetInt ("dailyTask1Done"); else newTasks = true;
				if (EncryptedPlayerPrefs.HasKey ("dailyTask2Done")) dailyTask2Done = EncryptedPlayerPrefs.GetInt ("dailyTask2Done"); else newTasks = true;
				if (EncryptedPlayerPrefs.HasKey ("dailyTask3Done")) dailyTask3Done = EncryptedPlayerPrefs.GetInt ("dailyTask3Done"); else newTasks = true;
			}
		}
		else
		{
			// No roll timestamp at all, as on first launch, so a first set is rolled.
			newTasks = true;
		}

		// Both modes first pay out any finished tasks and then save all nine task values; mode 1
		// also rolls new tasks and stamps the time.
		if(newTasks) DailyTask(1);
		else DailyTask(0);

		// Each flag follows one pattern: an existing key is loaded into the field, and an absent
		// key gets 0 written to storage while the field keeps its current value.
		if (EncryptedPlayerPrefs.HasKey ("track1unlocked"))
		{
			track1unlocked = EncryptedPlayerPrefs.GetInt ("track1unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("track1unlocked", 0);
		}
		if (EncryptedPlayerPrefs.HasKey ("track2unlocked"))
		{
			track2unlocked = EncryptedPlayerPrefs.GetInt ("track2unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("track2unlocked", 0);
		}
		if (EncryptedPlayerPrefs.HasKey ("track3unlocked"))
		{
			track3unlocked = EncryptedPlayerPrefs.GetInt ("track3unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("track3unlocked", 0);
		}
		if (EncryptedPlayerPrefs.HasKey ("track4unlocked"))
		{
			track4unlocked = EncryptedPlayerPrefs.GetInt ("track4unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("track4unlocked", 0);
		}
		
		// A missing track selection defaults both storage and field to track0name.
		if (EncryptedPlayerPrefs.HasKey ("track"))
		{
			track = EncryptedPlayerPrefs.GetString ("track");
		}
		else{
			EncryptedPlayerPrefs.SetString ("track", track0name);
			track = track0name;
		}
	
		if (EncryptedPlayerPrefs.HasKey ("girl0unlocked"))
		{
			girl0unlocked = EncryptedPlayerPrefs.GetInt ("girl0unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("girl0unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("girl1unlocked"))
		{
			girl1unlocked = EncryptedPlayerPrefs.GetInt ("girl1unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("girl1unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("girl2unlocked"))
		{
			girl2unlocked = EncryptedPlayerPrefs.GetInt ("girl2unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("girl2unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("girl3unlocked"))
		{
			girl3unlocked = EncryptedPlayerPrefs.GetInt ("girl3unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("girl3unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("girl4unlocked"))
		{
			girl4unlocked = EncryptedPlayerPrefs.GetInt ("girl4unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("girl4unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("girl5unlocked"))
		{
			girl5unlocked = EncryptedPlayerPrefs.GetInt ("girl5unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("girl5unlocked", 0);
		}
		
		// Unlike most entries, a missing "girl" key resets the field to 0 as well as the stored
		// value.
		if (EncryptedPlayerPrefs.HasKey ("girl"))
		{
			girl = EncryptedPlayerPrefs.GetInt ("girl");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("girl", 0);
			girl = 0;
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car"))
		{
			car = EncryptedPlayerPrefs.GetInt ("car");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car", 0);
		}
		
		// The shared level keys hold the selected car's levels as last written by LoadCarData or
		// CarUpdate.
		if (EncryptedPlayerPrefs.HasKey ("engine"))
		{
			engine = EncryptedPlayerPrefs.GetInt ("engine");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("engine", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("gearbox"))
		{
			gearbox = EncryptedPlayerPrefs.GetInt ("gearbox");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("gearbox", 0);
		}

		if (EncryptedPlayerPrefs.HasKey ("suspension"))
		{
			suspension = EncryptedPlayerPrefs.GetInt ("suspension");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("suspension", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("brakes"))
		{
			brakes = EncryptedPlayerPrefs.GetInt ("brakes");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("brakes", 0);
		}

		if (EncryptedPlayerPrefs.HasKey ("car1unlocked"))
		{
			car1unlocked = EncryptedPlayerPrefs.GetInt ("car1unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car1unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car2unlocked"))
		{
			car2unlocked = EncryptedPlayerPrefs.GetInt ("car2unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car2unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car3unlocked"))
		{
			car3unlocked = EncryptedPlayerPrefs.GetInt ("car3unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car3unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("paint"))
		{
			paint = EncryptedPlayerPrefs.GetInt ("paint");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("paint", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("paint1unlocked"))
		{
			paint1unlocked = EncryptedPlayerPrefs.GetInt ("paint1unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("paint1unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("paint2unlocked"))
		{
			paint2unlocked = EncryptedPlayerPrefs.GetInt ("paint2unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("paint2unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("paint3unlocked"))
		{
			paint3unlocked = EncryptedPlayerPrefs.GetInt ("paint3unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("paint3unlocked", 0);
		}
		
		// Appearance selections of the current car follow the same load-or-write-0 pattern.
		if (EncryptedPlayerPrefs.HasKey ("carcolor"))
		{
			carcolor = EncryptedPlayerPrefs.GetInt ("carcolor");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("carcolor", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("color2unlocked"))
		{
			color2unlocked = EncryptedPlayerPrefs.GetInt ("color2unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("color2unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("color3unlocked"))
		{
			color3unlocked = EncryptedPlayerPrefs.GetInt ("color3unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("color3unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("color4unlocked"))
		{
			color4unlocked = EncryptedPlayerPrefs.GetInt ("color4unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("color4unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("color5unlocked"))
		{
			color5unlocked = EncryptedPlayerPrefs.GetInt ("color5unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("color5unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("color6unlocked"))
		{
			color6unlocked = EncryptedPlayerPrefs.GetInt ("color6unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("color6unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("color7unlocked"))
		{
			color7unlocked = EncryptedPlayerPrefs.GetInt ("color7unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("color7unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("playerwheel"))
		{
			playerwheel = EncryptedPlayerPrefs.GetInt ("playerwheel");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("playerwheel", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("wheel1unlocked"))
		{
			wheel1unlocked = EncryptedPlayerPrefs.GetInt ("wheel1unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("wheel1unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("wheel2unlocked"))
		{
			wheel2unlocked = EncryptedPlayerPrefs.GetInt ("wheel2unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("wheel2unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("wheel3unlocked"))
		{
			wheel3unlocked = EncryptedPlayerPrefs.GetInt ("wheel3unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("wheel3unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("carUnderlight"))
		{
			carUnderlight = EncryptedPlayerPrefs.GetInt ("carUnderlight");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("carUnderlight", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("light1unlocked"))
		{
			light1unlocked = EncryptedPlayerPrefs.GetInt ("light1unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("light1unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("light2unlocked"))
		{
			light2unlocked = EncryptedPlayerPrefs.GetInt ("light2unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("light2unlocked", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("light3unlocked"))
		{
			light3unlocked = EncryptedPlayerPrefs.GetInt ("light3unlocked");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("light3unlocked", 0);
		}
		
		// Only the four upgrade levels per car are restored here; per-car colour, paint, wheel and
		// light keys are read only in LoadCarData.
		if (EncryptedPlayerPrefs.HasKey ("car0engine"))
		{
			car0engine = EncryptedPlayerPrefs.GetInt ("car0engine");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car0engine", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car0suspension"))
		{
			car0suspension = EncryptedPlayerPrefs.GetInt ("car0suspension");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car0suspension", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car0gearbox"))
		{
			car0gearbox = EncryptedPlayerPrefs.GetInt ("car0gearbox");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car0gearbox", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car0brakes"))
		{
			car0brakes = EncryptedPlayerPrefs.GetInt ("car0brakes");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car0brakes", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car1engine"))
		{
			car1engine = EncryptedPlayerPrefs.GetInt ("car1engine");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car1engine", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car1suspension"))
		{
			car1suspension = EncryptedPlayerPrefs.GetInt ("car1suspension");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car1suspension", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car1gearbox"))
		{
			car1gearbox = EncryptedPlayerPrefs.GetInt ("car1gearbox");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car1gearbox", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car1brakes"))
		{
			car1brakes = EncryptedPlayerPrefs.GetInt ("car1brakes");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car1brakes", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car2engine"))
		{
			car2engine = EncryptedPlayerPrefs.GetInt ("car2engine");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car2engine", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car2suspension"))
		{
			car2suspension = EncryptedPlayerPrefs.GetInt ("car2suspension");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car2suspension", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car2gearbox"))
		{
			car2gearbox = EncryptedPlayerPrefs.GetInt ("car2gearbox");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car2gearbox", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car2brakes"))
		{
			car2brakes = EncryptedPlayerPrefs.GetInt ("car2brakes");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car2brakes", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car3engine"))
		{
			car3engine = EncryptedPlayerPrefs.GetInt ("car3engine");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car3engine", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car3suspension"))
		{
			car3suspension = EncryptedPlayerPrefs.GetInt ("car3suspension");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car3suspension", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car3gearbox"))
		{
			car3gearbox = EncryptedPlayerPrefs.GetInt ("car3gearbox");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car3gearbox", 0);
		}
		
		if (EncryptedPlayerPrefs.HasKey ("car3brakes"))
		{
			car3brakes = EncryptedPlayerPrefs.GetInt ("car3brakes");
		}
		else{
			EncryptedPlayerPrefs.SetInt ("car3brakes", 0);
		}

		// The callback ignores the result, so a failed sign-in does not change anything here.
		Social.localUser.Authenticate(success => {});

		//\/\/\/\/ SOOMLA INIT \/\/\/\/

		GameObject core = GameObject.Find("CoreEvents");
		// The store is initialized with HTNAssets only when no object named "CoreEvents" exists in
		// the scene.
		if (!core) {
			SoomlaStore.Initialize (new HTNAssets());
		}

		// An owned "unlock_all" item re-applies UnlockAll on every start, and that also saves all
		// flags.
		if (StoreInventory.GetItemBalance("unlock_all") >=1) {
			UnlockAll();
		}

		// The lookup result is cast with as, and the balance is then read into coins; the same is
		// done for moneys below.
		coin = StoreInfo.GetItemByItemId ("htn_coins") as VirtualCurrency;
		coins = coin.GetBalance ();

		money = StoreInfo.GetItemByItemId ("htn_money") as VirtualCurrency;
		moneys = money.GetBalance ();

	}//end of awake

	/// <summary>
	/// Sets moneys to 0 in the field only and deletes every PlayerPrefs entry. It then calls
	/// StoreInventory.GiveItem for "htn_coins" with the current coins value, zeroes the unlock
	/// flags, styling and levels, and writes them back with DataSave. Fields such as car, track,
	/// paint and carcolor are left unchanged.
	/// </summary>
	public void ResetAll (){
		moneys = 0;
		PlayerPrefs.DeleteAll ();
		StoreInventory.GiveItem("htn_coins", coins);

		girl0unlocked = 0;
		girl1unlocked = 0;
		girl2unlocked = 0;
		girl3unlocked = 0;
		girl4unlocked = 0;
		girl5unlocked = 0;

		car1unlocked = 0;
		car2unlocked = 0;
		car3unlocked = 0;

		paint1unlocked = 0;
		paint2unlocked = 0;
		paint3unlocked = 0;

		color2unlocked = 0;
		color3unlocked = 0;
		color4unlocked = 0;
		color5unlocked = 0;
		color6unlocked = 0;
		color7unlocked = 0;

		playerwheel = 0;
		wheel1unlocked = 0;
		wheel2unlocked = 0;
		wheel3unlocked = 0;

		carUnderlight = 0;
		light1unlocked = 0;
		light2unlocked = 0;
		light3unlocked = 0;

		car0engine=0;
		car0suspension=0;
		car0gearbox=0;
		car0brakes=0;
		
		car1engine=0;
		car1suspension=0;
		car1gearbox=0;
		car1brakes=0;
		
		car2engine=0;
		car2suspension=0;
		car2gearbox=0;
		car2brakes=0;
		
		car3engine=0;
		car3suspension=0;
		car3gearbox=0;
		car3brakes=0;

		girl=0;
		track1unlocked = 0;
		track2unlocked = 0;
		track3unlocked = 0;
		track4unlocked = 0;
		track5unlocked = 0;

		// Re-creates the zeroed flag and level keys after DeleteAll, so Awake finds them on the
		// next start.
		DataSave();
	}

	/// <summary>
	/// Raises every flag it covers to 1 and leaves values of 1 or more as they are; calling it
	/// again changes nothing. It saves at the end.
	/// </summary>
	public void UnlockAll(){
		if(track1unlocked<1) track1unlocked = 1;
		if(track2unlocked<1) track2unlocked = 1;
		if(track3unlocked<1) track3unlocked = 1;
		if(track4unlocked<1) track4unlocked = 1;
		
		if(girl0unlocked<1) girl0unlocked = 1;
		if(girl1unlocked<1) girl1unlocked = 1;
		if(girl2unlocked<1) girl2unlocked = 1;
		if(girl3unlocked<1) girl3unlocked = 1;
		if(girl4unlocked<1) girl4unlocked = 1;
		if(girl5unlocked<1) girl5unlocked = 1;
		
		if(car1unlocked<1) car1unlocked = 1;
		if(car2unlocked<1) car2unlocked = 1;
		if(car3unlocked<1) car3unlocked = 1;
		
		if(paint1unlocked<1) paint1unlocked = 1;
		if(paint2unlocked<1) paint2unlocked = 1;
		if(paint3unlocked<1) paint3unlocked = 1;
		
		if(color2unlocked<1) color2unlocked = 1;
		if(color3unlocked<1) color3unlocked = 1;
		if(color4unlocked<1) color4unlocked = 1;
		if(color5unlocked<1) color5unlocked = 1;
		if(color6unlocked<1) color6unlocked = 1;
		if(color7unlocked<1) color7unlocked = 1;
		
		if(wheel1unlocked<1) wheel1unlocked = 1;
		if(wheel2unlocked<1) wheel2unlocked = 1;
		if(wheel3unlocked<1) wheel3unlocked = 1;
		
		if(light1unlocked<1) light1unlocked = 1;
		if(light2unlocked<1) light2unlocked = 1;
		if(light3unlocked<1) light3unlocked = 1;
		DataSave();
	}

	/// <summary>
	/// Writes unlock flags, the wheel selection, all per-car upgrade levels and the selected girl.
	/// Car and track selection, shared levels, per-car styling and daily data are saved by other
	/// methods.
	/// </summary>
	public void DataSave(){
		EncryptedPlayerPrefs.SetInt("girl0unlocked", girl0unlocked);
		EncryptedPlayerPrefs.SetInt("girl1unlocked", girl1unlocked);
		EncryptedPlayerPrefs.SetInt("girl2unlocked", girl2unlocked);
		EncryptedPlayerPrefs.SetInt("girl3unlocked", girl3unlocked);
		EncryptedPlayerPrefs.SetInt("girl4unlocked", girl4unlocked);
		EncryptedPlayerPrefs.SetInt("girl5unlocked", girl5unlocked);

		EncryptedPlayerPrefs.SetInt("car1unlocked", car1unlocked);
		EncryptedPlayerPrefs.SetInt("car2unlocked", car2unlocked);
		EncryptedPlayerPrefs.SetInt("car3unlocked", car3unlocked);

		EncryptedPlayerPrefs.SetInt("paint1unlocked", paint1unlocked);
		EncryptedPlayerPrefs.SetInt("paint2unlocked", paint2unlocked);
		EncryptedPlayerPrefs.SetInt("paint3unlocked", paint3unlocked);

		EncryptedPlayerPrefs.SetInt("color2unlocked", color2unlocked);
		EncryptedPlayerPrefs.SetInt("color3unlocked", color3unlocked);
		EncryptedPlayerPrefs.SetInt("color4unlocked", color4unlocked);
		EncryptedPlayerPrefs.SetInt("color5unlocked", color5unlocked);
		EncryptedPlayerPrefs.SetInt("color6unlocked", color6unlocked);
		EncryptedPlayerPrefs.SetInt("color7unlocked", color7unlocked);

		EncryptedPlayerPrefs.SetInt("playerwheel", playerwheel);
		EncryptedPlayerPrefs.SetInt("wheel1unlocked", wheel1unlocked);
		EncryptedPlayerPrefs.SetInt("wheel2unlocked", wheel2unlocked);
		EncryptedPlayerPrefs.SetInt("wheel3unlocked", wheel3unlocked);

		EncryptedPlayerPrefs.SetInt("light1unlocked", light1unlocked);
		EncryptedPlayerPrefs.SetInt("light2unlocked", light2unlocked);
		EncryptedPlayerPrefs.SetInt("light3unlocked", light3unlocked);

		EncryptedPlayerPrefs.SetInt("car0engine", car0engine);
		EncryptedPlayerPrefs.SetInt("car0suspension", car0suspension);
		EncryptedPlayerPrefs.SetInt("car0gearbox", car0gearbox);
		EncryptedPlayerPrefs.SetInt("car0brakes", car0brakes);
		
		EncryptedPlayerPrefs.SetInt("car1engine", car1engine);
		EncryptedPlayerPrefs.SetInt("car1suspension", car1suspension);
		EncryptedPlayerPrefs.SetInt("car1gearbox", car1gearbox);
		EncryptedPlayerPrefs.SetInt("car1brakes", car1brakes);
		
		EncryptedPlayerPrefs.SetInt("car2engine", car2engine);
		EncryptedPlayerPrefs.SetInt("car2suspension", car2suspension);
		EncryptedPlayerPrefs.SetInt("car2gearbox", car2gearbox);
		EncryptedPlayerPrefs.SetInt("car2brakes", car2brakes);
		
		EncryptedPlayerPrefs.SetInt("car3engine", car3engine);
		EncryptedPlayerPrefs.SetInt("car3suspension", car3suspension);
		EncryptedPlayerPrefs.SetInt("car3gearbox", car3gearbox);
		EncryptedPlayerPrefs.SetInt("car3brakes", car3brakes);

		EncryptedPlayerPrefs.SetInt("girl", girl);
		EncryptedPlayerPrefs.SetInt("track1unlocked", track1unlocked);
		EncryptedPlayerPrefs.SetInt("track2unlocked", track2unlocked);
		EncryptedPlayerPrefs.SetInt("track3unlocked", track3unlocked);
		EncryptedPlayerPrefs.SetInt("track4unlocked", track4unlocked);
		EncryptedPlayerPrefs.SetInt("track5unlocked", track4unlocked);
	}

	/// <summary>
	/// Moves data from storage into fields for the selected car. It reads that car's eight keys
	/// into its car&lt;N&gt; fields, copies styling into the shared carcolor, paint, playerwheel
	/// and carUnderlight, copies the levels into engine, gearbox, suspension and brakes, and then
	/// saves those four under the shared keys. The other cars' fields are left alone.
	/// </summary>
	public void LoadCarData(){
		switch (car) 
		{
		case 1:
			car1engine = EncryptedPlayerPrefs.GetInt("car1engine");
			car1suspension = EncryptedPlayerPrefs.GetInt("car1suspension");
			car1gearbox = EncryptedPlayerPrefs.GetInt("car1gearbox");
			car1brakes = EncryptedPlayerPrefs.GetInt("car1brakes");
			car1color = EncryptedPlayerPrefs.GetInt("car1color");
			car1paint = EncryptedPlayerPrefs.GetInt("car1paint");
			car1wheel = EncryptedPlayerPrefs.GetInt("car1wheel");
			car1light = EncryptedPlayerPrefs.GetInt("car1light");
			carcolor = car1color;
			paint = car1paint;
			playerwheel = car1wheel;
			carUnderlight =car1light;

			engine = car1engine;
			gearbox = car1gearbox;
			suspension = car1suspension;
			brakes = car1brakes;
			break;
			
		case 2:
			car2engine = EncryptedPlayerPrefs.GetInt("car2engine");
			car2suspension = EncryptedPlayerPrefs.GetInt("car2suspension");
			car2gearbox = EncryptedPlayerPrefs.GetInt("car2gearbox");
			car2brakes = EncryptedPlayerPrefs.GetInt("car2brakes");
			car2color = EncryptedPlayerPrefs.GetInt("car2color");
			car2paint = EncryptedPlayerPrefs.GetInt("car2paint");
			car2wheel = EncryptedPlayerPrefs.GetInt("car2wheel");
			car2light = EncryptedPlayerPrefs.GetInt("car2light");
			carcolor = car2color;
			paint = car2paint;
			playerwheel = car2wheel;
			carUnderlight =car2light;

			engine = car2engine;
			gearbox = car2gearbox;
			suspension = car2suspension;
			brakes = car2brakes;
			break;
			
		case 3:
			car3engine = EncryptedPlayerPrefs.GetInt("car3engine");
			car3suspension = EncryptedPlayerPrefs.GetInt("car3suspension");
			car3gearbox = EncryptedPlayerPrefs.GetInt("car3gearbox");
			car3brakes = EncryptedPlayerPrefs.GetInt("car3brakes");
			car3color = EncryptedPlayerPrefs.GetInt("car3color");
			car3paint = EncryptedPlayerPrefs.GetInt("car3paint");
			car3wheel = EncryptedPlayerPrefs.GetInt("car3wheel");
			car3light = EncryptedPlayerPrefs.GetInt("car3light");
			carcolor = car3color;
			paint = car3paint;
			playerwheel = car3wheel;
			carUnderlight =car3light;

			engine = car3engine;
			gearbox = car3gearbox;
			suspension = car3suspension;
			brakes = car3brakes;
			break;
			
		// Covers car 0 and any value outside 1 to 3.
		default: 
			car0engine = EncryptedPlayerPrefs.GetInt("car0engine");
			car0suspension = EncryptedPlayerPrefs.GetInt("car0suspension");
			car0gearbox = EncryptedPlayerPrefs.GetInt("car0gearbox");
			car0brakes = EncryptedPlayerPrefs.GetInt("car0brakes");
			car0color = EncryptedPlayerPrefs.GetInt("car0color");
			car0paint = EncryptedPlayerPrefs.GetInt("car0paint");
			car0wheel = EncryptedPlayerPrefs.GetInt("car0wheel");
			car0light = EncryptedPlayerPrefs.GetInt("car0light");
			carcolor = car0color;
			paint = car0paint;
			playerwheel = car0wheel;
			carUnderlight =car0light;
				
			engine = car0engine;
			gearbox = car0gearbox;
			suspension = car0suspension;
			brakes = car0brakes;
			break; 
		}//end of switch
		// Persisting the shared levels lets Awake restore the selected car's levels without
		// knowing which car is chosen.
		EncryptedPlayerPrefs.SetInt("engine", engine);
		EncryptedPlayerPrefs.SetInt("gearbox", gearbox);
		EncryptedPlayerPrefs.SetInt("suspension", suspension);
		EncryptedPlayerPrefs.SetInt("brakes", brakes);
	}//end of loadcardata

	public void CarUpdate(){ //currently selected car & stats saved to corresponding player prefs.
		
		// Works in the reverse direction from LoadCarData. The car<N> level fields and the shared
		// styling fields are written into the selected car's keys, so styling changes must be made
		// on the shared fields before this call.
		switch (car) 
		{
		case 1:
			EncryptedPlayerPrefs.SetInt("car1engine", car1engine);
			EncryptedPlayerPrefs.SetInt("car1suspension", car1suspension);
			EncryptedPlayerPrefs.SetInt("car1gearbox", car1gearbox);
			EncryptedPlayerPrefs.SetInt("car1brakes", car1brakes);
			EncryptedPlayerPrefs.SetInt("car1color", carcolor);
			EncryptedPlayerPrefs.SetInt("car1paint", paint);
			EncryptedPlayerPrefs.SetInt("car1wheel", playerwheel);
			EncryptedPlayerPrefs.SetInt("car1light", carUnderlight);

			engine = car1engine;
			gearbox = car1gearbox;
			suspension = car1suspension;
			brakes = car1brakes;
			break;
			
		case 2:
			EncryptedPlayerPrefs.SetInt("car2engine", car2engine);
			EncryptedPlayerPrefs.SetInt("car2suspension", car2suspension);
			EncryptedPlayerPrefs.SetInt("car2gearbox", car2gearbox);
			EncryptedPlayerPrefs.SetInt("car2brakes", car2brakes);
			EncryptedPlayerPrefs.SetInt("car2color", carcolor);
			EncryptedPlayerPrefs.SetInt("car2paint", paint);
			EncryptedPlayerPrefs.SetInt("car2wheel", playerwheel);
			EncryptedPlayerPrefs.SetInt("car2light", carUnderlight);

			engine = car2engine;
			gearbox = car2gearbox;
			suspension = car2suspension;
			brakes = car2brakes;
			break;
			
		case 3:
			EncryptedPlayerPrefs.SetInt("car3engine", car3engine);
			EncryptedPlayerPrefs.SetInt("car3suspension", car3suspension);
			EncryptedPlayerPrefs.SetInt("car3gearbox", car3gearbox);
			EncryptedPlayerPrefs.SetInt("car3brakes", car3brakes);
			EncryptedPlayerPrefs.SetInt("car3color", carcolor);
			EncryptedPlayerPrefs.SetInt("car3paint", paint);
			EncryptedPlayerPrefs.SetInt("car3wheel", playerwheel);
			EncryptedPlayerPrefs.SetInt("car3light", carUnderlight);

			engine = car3engine;
			gearbox = car3gearbox;
			suspension = car3suspension;
			brakes = car3brakes;
			break;
			
		default: 
			EncryptedPlayerPrefs.SetInt("car0engine", car0engine);
			EncryptedPlayerPrefs.SetInt("car0suspension", car0suspension);
			EncryptedPlayerPrefs.SetInt("car0gearbox", car0gearbox);
			EncryptedPlayerPrefs.SetInt("car0brakes", car0brakes);
			EncryptedPlayerPrefs.SetInt("car0color", carcolor);
			EncryptedPlayerPrefs.SetInt("car0paint", paint);
			EncryptedPlayerPrefs.SetInt("car0wheel", playerwheel);
			EncryptedPlayerPrefs.SetInt("car0light", carUnderlight);

			engine = car0engine;
			gearbox = car0gearbox;
			suspension = car0suspension;
			brakes = car0brakes;
			break; 
		}//end of switch
		// Shared level keys are written after the switch so they always match the car that was
		// just saved.
		EncryptedPlayerPrefs.SetInt("engine", engine);
		EncryptedPlayerPrefs.SetInt("gearbox", gearbox);
		EncryptedPlayerPrefs.SetInt("suspension", suspension);
		EncryptedPlayerPrefs.SetInt("brakes", brakes);

		//set upgrade button values.
		engineCCost = (int) (Mathf.Pow(2, tuningPOW*engine)+10);
		gearboxCCost = (int) (Mathf.Pow(2, tuningPOW*gearbox)+8);
		suspensionCCost = (int) (Mathf.Pow(2, tuningPOW*suspension)+5);
		brakesCCost = (int) (Mathf.Pow(2, tuningPOW*brakes)+6);

		// For example, 19 / 0.0217 ≈ 875.6, which becomes 875 money. A ratioCandP of 0 would
		// divide by zero.
		enginePCost = (int)(engineCCost/ratioCandP);
		gearboxPCost = (int)(gearboxCCost/ratioCandP);
		suspensionPCost = (int)(suspensionCCost/ratioCandP);
		brakesPCost = (int)(brakesCCost/ratioCandP);
	}//end of carupdate

	/// <summary>
	/// Writes the current local time as the new reward timestamp, adds one coin through the store,
	/// and then refreshes coins from the store balance.
	/// </summary>
	public void GetReward()
	{
		dailyRewardAvailable = false;
		EncryptedPlayerPrefs.SetString("dailyRewardAvailable", System.DateTime.Now.ToString());
		
		StoreInventory.GiveItem ("htn_coins", 1);
		coin = StoreInfo.GetItemByItemId ("htn_coins") as VirtualCurrency;
		coins = coin.GetBalance ();
	}

	/// <summary>
	/// Subtracts by passing a negative amount to GiveItem. No balance check happens here, so
	/// callers must confirm the player can afford the value.
	/// </summary>
	public void PayCoin(int value)
	{
		StoreInventory.GiveItem ("htn_coins", -1*value);
		coin = StoreInfo.GetItemByItemId ("htn_coins") as VirtualCurrency;
		coins = coin.GetBalance ();
	}

	/// <summary>
	/// The amount goes straight to the store; coins is then re-read rather than added to locally.
	/// </summary>
	public void AddCoin(int value)
	{
		StoreInventory.GiveItem ("htn_coins", value);
		coin = StoreInfo.GetItemByItemId ("htn_coins") as VirtualCurrency;
		coins = coin.GetBalance ();
	}

	/// <summary>
	/// Same as PayCoin but for "htn_money"; moneys is refreshed afterwards.
	/// </summary>
	public void PayMoney(int value)
	{
		StoreInventory.GiveItem ("htn_money", -1*value);
		money = StoreInfo.GetItemByItemId ("htn_money") as VirtualCurrency;
		moneys = money.GetBalance ();
	}

	/// <summary>
	/// Adds value to "htn_money" and re-reads the balance into moneys.
	/// </summary>
	public void AddMoney(int value)
	{
		StoreInventory.GiveItem ("htn_money", value);
		money = StoreInfo.GetItemByItemId ("htn_money") as VirtualCurrency;
		moneys = money.GetBalance ();
	}

	/// <summary>
	/// Re-syncs coins with the store when the balance may have changed elsewhere.
	/// </summary>
	public void CoinUpdate()
	{
		coin = StoreInfo.GetItemByItemId ("htn_coins") as VirtualCurrency;
		coins = coin.GetBalance ();
	}

	public void DailyTask(int function){ //function=1 -> roll a new task. function=0 -> we come back from game.
		// The position of each string is the task type stored in dailyTask1 through dailyTask3.
		// Reordering the array changes the meaning of saved tasks and of the thresholds below.
		string[] tasks = new string[]{"Collect 1000 points", "Reach 20 stages","Hit rival car 10 times","Drift 10 times","Upgrade a part","Change style","Unlock anything"};

		//we come back from game, so we check if we have done these tasks and give reward accordingly.
		if(dailyTask1==0 && dailyTask1Value>999 && dailyTask1Done==0){ dailyTask1Done = 1; AddCoin (dailyTaskRewardCoins); }
		// Type 0 needs a value of at least 1000; each slot pays dailyTaskRewardCoins once and sets
		// its done flag.
		if(dailyTask2==0 && dailyTask2Value>999 && dailyTask2Done==0){ dailyTask2Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask3==0 && dailyTask3Value>999 && dailyTask3Done==0){ dailyTask3Done = 1; AddCoin (dailyTaskRewardCoins); }

		// Type 1 needs at least 20.
		if(dailyTask1==1 && dailyTask1Value>19 && dailyTask1Done==0){ dailyTask1Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask2==1 && dailyTask2Value>19 && dailyTask2Done==0){ dailyTask2Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask3==1 && dailyTask3Value>19 && dailyTask3Done==0){ dailyTask3Done = 1; AddCoin (dailyTaskRewardCoins); }

		// Types 2 and 3 need at least 10.
		if(dailyTask1==2 && dailyTask1Value>9 && dailyTask1Done==0){ dailyTask1Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask2==2 && dailyTask2Value>9 && dailyTask2Done==0){ dailyTask2Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask3==2 && dailyTask3Value>9 && dailyTask3Done==0){ dailyTask3Done = 1; AddCoin (dailyTaskRewardCoins); }

		if(dailyTask1==3 && dailyTask1Value>9 && dailyTask1Done==0){ dailyTask1Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask2==3 && dailyTask2Value>9 && dailyTask2Done==0){ dailyTask2Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask3==3 && dailyTask3Value>9 && dailyTask3Done==0){ dailyTask3Done = 1; AddCoin (dailyTaskRewardCoins); }

		// Types 4, 5 and 6 need any positive value, which means done once.
		if(dailyTask1==4 && dailyTask1Value>0 && dailyTask1Done==0){ dailyTask1Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask2==4 && dailyTask2Value>0 && dailyTask2Done==0){ dailyTask2Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask3==4 && dailyTask3Value>0 && dailyTask3Done==0){ dailyTask3Done = 1; AddCoin (dailyTaskRewardCoins); }

		if(dailyTask1==5 && dailyTask1Value>0 && dailyTask1Done==0){ dailyTask1Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask2==5 && dailyTask2Value>0 && dailyTask2Done==0){ dailyTask2Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask3==5 && dailyTask3Value>0 && dailyTask3Done==0){ dailyTask3Done = 1; AddCoin (dailyTaskRewardCoins); }

		if(dailyTask1==6 && dailyTask1Value>0 && dailyTask1Done==0){ dailyTask1Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask2==6 && dailyTask2Value>0 && dailyTask2Done==0){ dailyTask2Done = 1; AddCoin (dailyTaskRewardCoins); }
		if(dailyTask3==6 && dailyTask3Value>0 && dailyTask3Done==0){ dailyTask3Done = 1; AddCoin (dailyTaskRewardCoins); }

		//roll new tasks. and save everything.
		if(function == 1){ //we roll new tasks.
			// The integer Random.Range excludes its upper bound, so the result is 0 to 6.
			dailyTask1 = UnityEngine.Random.Range(0,tasks.Length);
			//avoid repitition.
			do{dailyTask2 = UnityEngine.Random.Range(0,tasks.Length);}while (dailyTask1==dailyTask2);					//2 is distinct from 1
			// The non-short-circuit | on two bools gives the same result as ||; the loop repeats
			// while task 3 matches either earlier task.
			do{dailyTask3 = UnityEngine.Random.Range(0,tasks.Length);}while ((dailyTask1==dailyTask3)|(dailyTask2==dailyTask3));			//3 is distinct from 1 and 2

			dailyTask1Value = 0;
			dailyTask2Value = 0;
			dailyTask3Value = 0;

			dailyTask1Done = 0;
			dailyTask2Done = 0;
			dailyTask3Done = 0;
			// Stamped only on a roll, so the one-day window runs from the roll time and not from
			// later calls in mode 0.
			EncryptedPlayerPrefs.SetString("dailyTask", System.DateTime.Now.ToString()); //time stamp of task rollage. will be renewed tomorrow.
		}
		// Each index must be in 0 to 6; any other saved value throws IndexOutOfRangeException
		// here.
		dailyTask1Info = tasks[dailyTask1];																	//copying corresponding task details.
		dailyTask2Info = tasks[dailyTask2];
		dailyTask3Info = tasks[dailyTask3];

		// Saved in both modes, so newly earned done flags persist right after payout.
		EncryptedPlayerPrefs.SetInt("dailyTask1",dailyTask1);
		EncryptedPlayerPrefs.SetInt("dailyTask2",dailyTask2);
		EncryptedPlayerPrefs.SetInt("dailyTask3",dailyTask3);
		
		EncryptedPlayerPrefs.SetInt("dailyTask1Value",dailyTask1Value);
		EncryptedPlayerPrefs.SetInt("dailyTask2Value",dailyTask2Value);
		EncryptedPlayerPrefs.SetInt("dailyTask3Value",dailyTask3Value);
		
		EncryptedPlayerPrefs.SetInt("dailyTask1Done",dailyTask1Done);
		EncryptedPlayerPrefs.SetInt("dailyTask2Done",dailyTask2Done);
		EncryptedPlayerPrefs.SetInt("dailyTask3Done",dailyTask3Done);
	}//end of dailytask

	/// <summary>
	/// Grants at most one item per call, based on the stage reached. Categories are checked from
	/// the highest threshold down: tracks, girls, cars, lights, vinyls, wheels, then colours. The
	/// first locked item in an eligible category is opened and its message returned. If nothing
	/// qualifies, the result is an empty string, but DataSave still runs.
	/// </summary>
	public string Unlock(int stage){
		string temp="";
		bool canbreak = false;
		// The locals track, girl, car and paint hide the fields with the same names, so these
		// names refer to the bools inside this method.
		bool track=false;
		bool girl=false;
		bool car=false;
		bool light=false;
		bool paint=false;
		bool wheel=false;
		bool color=false;
		// Thresholds are strict. Stage 13 makes cars, lights, vinyls, wheels and colours eligible
		// but not girls or tracks; stage 2 or lower makes nothing eligible.
		if(stage>20) track = true;
		if(stage>16) girl = true;
		if(stage>12) car = true;
		if(stage>9) light = true;
		if(stage>6) paint = true;
		if(stage>4) wheel = true;
		if(stage>2) color = true;
		
		// canbreak stops further grants once one item is opened. Only tracks 1 to 3 and girls 0 to
		// 3 can be opened here.
		if(!canbreak && track && track1unlocked<1) {track1unlocked=1;canbreak=true; temp = "New Track Unlocked!";}
		if(!canbreak && track && track2unlocked<1) {track2unlocked=1;canbreak=true; temp = "New Track Unlocked!";}
		if(!canbreak && track && track3unlocked<1) {track3unlocked=1;canbreak=true; temp = "New Track Unlocked!";}
		
		if(!canbreak && girl && girl0unlocked<1) {girl0unlocked=1;canbreak=true; temp = "New Girl!";}
		if(!canbreak && girl && girl1unlocked<1) {girl1unlocked=1;canbreak=true; temp = "New Girl!";}
		if(!canbreak && girl && girl2unlocked<1) {girl2unlocked=1;canbreak=true; temp = "New Girl!";}
		if(!canbreak && girl && girl3unlocked<1) {girl3unlocked=1;canbreak=true; temp = "New Girl!";}
		
		if(!canbreak && car && car1unlocked<1) {car1unlocked=1;canbreak=true; temp = "New Car Unlocked!";}
		if(!canbreak && car && car2unlocked<1) {car2unlocked=1;canbreak=true; temp = "New Car Unlocked!";}
		if(!canbreak && car && car3unlocked<1) {car3unlocked=1;canbreak=true; temp = "New Car Unlocked!";}
		
		if(!canbreak && light && light1unlocked<1) {light1unlocked=1;canbreak=true; temp = "New Light Unlocked!";}
		if(!canbreak && light && light2unlocked<1) {light2unlocked=1;canbreak=true; temp = "New Light Unlocked!";}
		if(!canbreak && light && light3unlocked<1) {light3unlocked=1;canbreak=true; temp = "New Light Unlocked!";}
		
		if(!canbreak && paint && paint1unlocked<1) {paint1unlocked=1;canbreak=true; temp = "New Vinyl Unlocked!";}
		if(!canbreak && paint && paint2unlocked<1) {paint2unlocked=1;canbreak=true; temp = "New Vinyl Unlocked!";}
		if(!canbreak && paint && paint3unlocked<1) {paint3unlocked=1;canbreak=true; temp = "New Vinyl Unlocked!";}
		
		if(!canbreak && wheel && wheel1unlocked<1) {wheel1unlocked=1;canbreak=true; temp = "New Wheel Unlocked!";}
		if(!canbreak && wheel && wheel2unlocked<1) {wheel2unlocked=1;canbreak=true; temp = "New Wheel Unlocked!";}
		if(!canbreak && wheel && wheel3unlocked<1) {wheel3unlocked=1;canbreak=true; temp = "New Wheel Unlocked!";}
		
		// Colours are the last fallback, so they open one per qualifying call only after the
		// higher categories are fully unlocked.
		if(!canbreak && color && color2unlocked<1) {color2unlocked=1;canbreak=true; temp = "New Color Unlocked!";}
		if(!canbreak && color && color3unlocked<1) {color3unlocked=1;canbreak=true; temp = "New Color Unlocked!";}
		if(!canbreak && color && color4unlocked<1) {color4unlocked=1;canbreak=true; temp = "New Color Unlocked!";}
		if(!canbreak && color && color5unlocked<1) {color5unlocked=1;canbreak=true; temp = "New Color Unlocked!";}
		if(!canbreak && color && color6unlocked<1) {color6unlocked=1;canbreak=true; temp = "New Color Unlocked!";}
		if(!canbreak && color && color7unlocked<1) {color7unlocked=1;canbreak=true; temp = "New Color Unlocked!";}

		// Saves the flags every call, including calls that unlock nothing.
		DataSave();
		return temp;
	}
}//end of class
