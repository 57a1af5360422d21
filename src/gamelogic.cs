/*
 * Runs one race session for the player's car. Start builds the player car from the `data`
 * component's saved choices and spawns AI cars, building copies and audio settings. Each frame,
 * Update runs the stage timer, the goal checks and the speed and points maths, plus camera shake
 * and a random road bend sent to shaders. FixedUpdate turns keyboard and touch input into turn,
 * drift and nitro flags, steps the tutorial, pushes the car sideways and scrolls the buildings and
 * road. Update reads the flags that FixedUpdate last set. After `gameOver`, Update counts the
 * bonuses into the score and OnGUI shows the retry and menu buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;

public class gamelogic : MonoBehaviour {
	/// <summary>
	/// Taken from the same GameObject in Awake, so it is ready before Start copies the car setup,
	/// colour tables and task and achievement counters out of it.
	/// </summary>
	data d;
	int musicMute;
	int soundMute;
	/// <summary>
	/// 0 to 3 are tutorial steps and -1 means the tutorial is finished. Points grow and the stage
	/// timer runs only at -1.
	/// </summary>
	public int tutorialState;
	/// <summary>
	/// Added to timeOut so the first stage's ten seconds count from the end of the tutorial. It is
	/// set to 0 after a stage clear, because timeOut then holds an absolute time.
	/// </summary>
	float tutorialEndTime;
	public GameObject fingerL;
	public GameObject fingerR;
	public GameObject arrowL;
	public GameObject arrowR;
	public TextMesh txTutorial;
	public GameObject timeScaler;
	public GameObject scoreScaler;
	public GameObject timeScalerBar;
	public GameObject scoreScaleBar;
	public int scoreSc;
	/// <summary>
	/// Points needed inside the current stage. It divides scoreSc to size and colour the score bar.
	/// </summary>
	public int goaldiff;
	public TextMesh txStageNew;
	public TextMesh txNewTime;
	public TextMesh txResultsUnlock;
	public int car;
	public int carcolor;
	public int paint;
	public int playerwheel;
	public int carUnderlight;
	public int girl;
	public int engine;
	public int gearbox;
	public int suspension;
	public int brakes;
	int maxspeed;
	List<GameObject> goWheels;
	int score;
	int scoreFinal;
	public int timeBonus;
	public int girlBonus;
	public int timeBonusOri;
	public int girlBonusOri;
	/// <summary>
	/// Stays 0, meaning no girl bonus, unless the track and girl pair in Start matches.
	/// </summary>
	public float girlMultiplier;
	public TextMesh txResults;
	public TextMesh txResults1;
	public TextMesh txResults3;
	public TextMesh txGoal;
	public int stage;
	float difficulty;
	int goal;
	int timeOut;
	int timeDiff;
	bool gameOver;
	public GameObject fader;
	float faderAlpha;
	public float multiplier;
	/// <summary>
	/// Negative speed offset. DoShake sets it to -30 and Update recovers it by 0.5 plus suspension
	/// each frame.
	/// </summary>
	float spdMinus;
	float turn;
	bool turnLeft;
	bool turnRight;
	public bool nitro;
	bool drift;
	bool drifting;
	public GameObject cameraControl;
	public GameObject cameraShakeNode;
	bool Shaking;
	float ShakeDecay;
	float ShakeIntensity;
	Vector3 OriginalPos;
	Quaternion OriginalRot;
	public float speed;
	/// <summary>
	/// Scales the 0.1 per-frame cut to the points increment when not drifting. Steering, a nitro
	/// touch or a drift sets it to 0, and only a stage clear sets it back to 1.
	/// </summary>
	public float penalty;
	public float increment;
	public float speedPercent;
	float curvePercent;
	public float curveLoss;
	float points;
	/// <summary>
	/// Points total at the last stage clear. It is subtracted so the score bar shows progress in
	/// the current stage only.
	/// </summary>
	int laststagePoints;
	float distance;
	public GameObject gaugecenter;
	public TextMesh txPoints;
	public TextMesh txStageClear;
	float timeToHideStageClear;
	public TextMesh txGameOver;
	public GameObject[] road = new GameObject[5];
	public GameObject buildingRepositoryRoot;
	List<GameObject> buildingRepository;
	List<GameObject> buildings;
	/// <summary>
	/// Current sideways and vertical road bend. Each eases from its Old value to its New value and
	/// then holds until its Length in seconds runs out.
	/// </summary>
	float curveX;
	float curveY;
	float curveXLastChangeTime;
	float curveYLastChangeTime;
	float curveXOld;
	float curveYOld;
	float curveXNew;
	float curveYNew;
	float curveXMax;
	float curveYMax;
	float curveXLength;
	float curveYLength;
	int playerEngineStageLoad;
	public GameObject playerGO;
	public GameObject playerGOMirror;
	public GameObject nitroGo1;
	public GameObject nitroGo2;
	public GameObject smoke1;
	public GameObject smoke2;
	int aiCount;
	List<GameObject> aiGO;
	public GameObject soundCrash;
	public GameObject soundDrift;
	public GameObject soundNitro;
	public GameObject soundTick;
	bool countdown3;
	bool countdown2;
	bool countdown1;
	public ParticleSystem psNitro;
	public GameObject nitroBar;
	public float nitroPercent;
	public GameObject psSparks;
	public Texture[] btnTexture;
	float btnWidth;
	float btnHeight;
	Rect rectan;
	string track;
	VirtualCurrency money;

	void Awake (){
		d = GetComponent<data>();
	}

	void Start () {
		// The keys are set before any EncryptedPlayerPrefs read or write, such as the track lookup
		// below and the saves in Hit and FixedUpdate.
		EncryptedPlayerPrefs.keys = new string[5];
		EncryptedPlayerPrefs.keys[0] = "KEY_PLACEHOLDER_1";
		EncryptedPlayerPrefs.keys[1] = "KEY_PLACEHOLDER_2";
		EncryptedPlayerPrefs.keys[2] = "KEY_PLACEHOLDER_3";
		EncryptedPlayerPrefs.keys[3] = "KEY_PLACEHOLDER_4";
		EncryptedPlayerPrefs.keys[4] = "KEY_PLACEHOLDER_5";

		engine = d.engine;
		gearbox = d.gearbox;
		suspension = d.suspension;
		brakes = d.brakes;
		car = d.car;
		carcolor = d.carcolor;
		paint = d.paint;
		playerwheel = d.playerwheel;
		carUnderlight = d.carUnderlight;
		
		// Prefab names use two digits, so car 3 loads "Cars/car03" and car 12 loads "Cars/car12".
		if(car<10){
			playerGO = Instantiate(Resources.Load("Cars/car0"+car), new Vector3(0f,0f,0f), Quaternion.identity) as GameObject;
		}else{
			playerGO = Instantiate(Resources.Load("Cars/car"+car), new Vector3(0f,0f,0f), Quaternion.identity) as GameObject;
		}
		
		playerGO.AddComponent<player>();

		playerGO.GetComponent<carSetup>().body1.renderer.material.SetTexture("_MainTex", Resources.Load("Cars/_General/paint"+paint) as Texture);
		playerGO.GetComponent<carSetup>().body2.renderer.material.SetTexture("_MainTex", Resources.Load("Cars/_General/paint"+paint) as Texture);
		
		playerGO.GetComponent<carSetup>().wheel[0].renderer.material.SetTexture("_MainTex", Resources.Load("Cars/_General/wheel"+playerwheel) as Texture);
		// Wheels 1 to 7 reuse wheel 0's material, so all eight show the same texture. This needs
		// carSetup.wheel to hold at least eight entries.
		for (int i = 1;i<8;i++){
			playerGO.GetComponent<carSetup>().wheel[i].renderer.material = playerGO.GetComponent<carSetup>().wheel[0].renderer.material;
		}
		
		Color col = d.colors[carcolor];
		playerGO.GetComponent<carSetup>().body1.renderer.material.SetColor("_Color", col);
		playerGO.GetComponent<carSetup>().body2.renderer.material.SetColor("_Color", col);
		
		playerGO.GetComponent<carSetup>().carLight.renderer.material.SetColor("_TintColor", d.underlights[carUnderlight]);
		// Underlight 0 means no glow: the ambient-occlusion shadow is shown in place of the light.
		if(carUnderlight==0){
			playerGO.GetComponent<carSetup>().ao.SetActive(true);
			playerGO.GetComponent<carSetup>().carLight.SetActive(false);
		}else{
			playerGO.GetComponent<carSetup>().carLight.SetActive(true);
			playerGO.GetComponent<carSetup>().ao.SetActive(false);
		}
		
		// Only direct children are searched. nitroGo2 may stay null, which FixedUpdate checks,
		// while the other three are used unchecked.
		foreach (Transform child in playerGO.transform) {
			if(child.name=="nitroGo1"){
				nitroGo1 = child.gameObject;
			}
			if(child.name=="nitroGo2"){
				nitroGo2 = child.gameObject;
			}
			if(child.name=="smoke1"){
				smoke1 = child.gameObject;
			}
			if(child.name=="smoke2"){
				smoke2 = child.gameObject;
			}
		}
		
		// Defaults for a run. The track checks below can replace difficulty and aiCount, and
		// Shanghai keeps 1.2 and one AI car.
		penalty = 1f;
		maxspeed = 150;
		curveXMax = 15;
		stage = 1;
		difficulty = 1.2f;
		goal = 50;
		goaldiff = goal;
		timeOut = 10;
		aiCount = 1;
		girl = d.girl;
		track = EncryptedPlayerPrefs.GetString("track");

		if(track=="Shanghai" && girl==2){
			girlMultiplier = 0.25f;
		}

		if(track=="NewYork"){
			if(girl==1){
				girlMultiplier = 0.25f;
			}

			difficulty = 1.2f;
			aiCount = 2;
		}

		if(track=="Munich"){
			if(girl==4){
				girlMultiplier = 0.25f;
			}

			difficulty = 1.3f;
			aiCount = 3;
		}

		if(track=="Dubai"){
			if(girl==3){
				girlMultiplier = 0.25f;
			}

			difficulty = 1.4f;
			aiCount = 4;
		}

		//load ai

		aiGO = new List<GameObject>();

		// Spawn spots by index: 0 at (6,0,5), 1 at (-6,0,5), 2 at (6,0,16) and 3 at (-6,0,16),
		// alternating sides of the road.
		for (int i = 0; i < aiCount; i++) {
			Vector3 pos = new Vector3(6f, 0f, 0f);
			switch (i) {
				case 1:
					pos = new Vector3(-6f, 0f, 5f);
					break;
				case 2:
					pos = new Vector3(6f, 0f, 16f);
					break;
				case 3:
					pos = new Vector3(-6f, 0f, 16f);
					break;
				default:
					pos = new Vector3(6f, 0f, 5f);
					break;
			}
			
			// The integer Random.Range excludes its upper bound, so rnd is 0 to 3 and picks one of
			// four prefabs.
			int rnd = Random.Range(0,4);
			switch (rnd) {
				case 1:
					aiGO.Add(Instantiate(Resources.Load("Cars/car01"), pos, Quaternion.identity) as GameObject);
					break;
				case 2:
					aiGO.Add(Instantiate(Resources.Load("Cars/car02"), pos, Quaternion.identity) as GameObject);
					break;
				case 3:
					aiGO.Add(Instantiate(Resources.Load("Cars/car03"), pos, Quaternion.identity) as GameObject);
					break;
				default:
					aiGO.Add(Instantiate(Resources.Load("Cars/car00"), pos, Quaternion.identity) as GameObject);
					break;

			}

			// The "ai" tag is what FixedUpdate's wheel loop checks to tell AI wheels from the
			// player's. Frozen Y, Z and rotation leave AI cars free to slide sideways only.
			aiGO[aiGO.Count-1].tag = "ai";
			aiGO[aiGO.Count-1].rigidbody.mass = 300f;
			aiGO[aiGO.Count-1].rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionY;
			aiGO[aiGO.Count-1].AddComponent<ai>();
			
			Color col2 = d.colors[Random.Range(0,d.colors.Count)];
			col2 = new Color(Random.Range(0.1f,1f),Random.Range(0.1f,1f),Random.Range(0.1f,1f));
			aiGO[aiGO.Count-1].GetComponent<carSetup>().body1.renderer.material.SetColor("_Color", col2);
			aiGO[aiGO.Count-1].GetComponent<carSetup>().body2.renderer.material.SetColor("_Color", col2);
			
			// Range(0,3) gives 0 to 2, so AI cars draw only from the first three paints, wheels
			// and underlights. Underlight 0 shows the shadow, as for the player.
			int rndm = Random.Range(0,3);
			aiGO[aiGO.Count-1].GetComponent<carSetup>().body1.renderer.material.SetTexture("_MainTex", Resources.Load("Cars/_General/paint"+rndm) as Texture);
			aiGO[aiGO.Count-1].GetComponent<carSetup>().body2.renderer.material.SetTexture("_MainTex", Resources.Load("Cars/_General/paint"+rndm) as Texture);
			
			rndm = Random.Range(0,3);
			aiGO[aiGO.Count-1].GetComponent<carSetup>().wheel[0].renderer.material.SetTexture("_MainTex", Resources.Load("Cars/_General/wheel"+rndm) as Texture);
			for (int j = 1;j<8;j++){
				aiGO[aiGO.Count-1].GetComponent<carSetup>().wheel[j].renderer.material = aiGO[aiGO.Count-1].GetComponent<carSetup>().wheel[0].renderer.material;
			}
			
			rndm = Random.Range(0,3);
			aiGO[aiGO.Count-1].GetComponent<carSetup>().carLight.renderer.material.SetColor("_TintColor", d.underlights[rndm]);
			if(rndm==0){
				aiGO[aiGO.Count-1].GetComponent<carSetup>().ao.SetActive(true);
				aiGO[aiGO.Count-1].GetComponent<carSetup>().carLight.SetActive(false);
			}else{
				aiGO[aiGO.Count-1].GetComponent<carSetup>().carLight.SetActive(true);
				aiGO[aiGO.Count-1].GetComponent<carSetup>().ao.SetActive(false);
			}
			
			float rndAnim = Random.Range(1,2);
			aiGO[aiGO.Count-1].GetComponent<carSetup>().body1.transform.parent.gameObject.animation["car01body"].time = rndAnim;
			aiGO[aiGO.Count-1].GetComponent<carSetup>().body2.transform.parent.gameObject.animation["car01body"].time = rndAnim;
		}

		txResultsUnlock.gameObject.SetActive(false);
		txResults.gameObject.SetActive(false);
		txResults1.gameObject.SetActive(false);
		txResults3.gameObject.SetActive(false);
		txStageClear.gameObject.SetActive(false);
		txGameOver.gameObject.SetActive(false);

		goWheels = new List<GameObject>();
		// This runs after every car is spawned, so the list holds the wheels of the player and all
		// AI cars.
		foreach (GameObject i in GameObject.FindGameObjectsWithTag("Wheel")) {
			goWheels.Add(i);
		}

		// The saved track name picks the prefab. Its children become the templates that buildings
		// are copied from.
		buildingRepositoryRoot = Instantiate(Resources.Load("Tracks/"+track), new Vector3(0f,0f,0f), Quaternion.identity) as GameObject;
		buildingRepository = new List<GameObject>();
		foreach (Transform child in buildingRepositoryRoot.transform) {
			buildingRepository.Add(child.gameObject);
		}

		buildings = new List<GameObject>();
		// Builds seven pairs, 14 buildings in all. The right side sits at x=13 with z at 0, 100
		// and so on up to 600. The mirrored left side (negative X scale) sits at x=-13 with z at
		// 50 up to 650. The 700-unit span matches the jump used when FixedUpdate recycles a
		// building.
		for (int i = 0; i < 7; i++) {
			buildings.Add(Instantiate(buildingRepository[Random.Range(0,buildingRepository.Count)], new Vector3(0f,0f,-1000f), Quaternion.identity) as GameObject);
			buildings[buildings.Count-1].transform.parent = buildingRepositoryRoot.transform;
			buildings[buildings.Count-1].transform.position = new Vector3(13f,0f,i*100);
			buildings.Add(Instantiate(buildingRepository[Random.Range(0,buildingRepository.Count)], new Vector3(0f,0f,-1000f), Quaternion.identity) as GameObject);
			buildings[buildings.Count-1].transform.parent = buildingRepositoryRoot.transform;
			buildings[buildings.Count-1].transform.localScale = new Vector3(-1f,1f,1f);
			buildings[buildings.Count-1].transform.position = new Vector3(-13f,0f,i*100+50);
		}

		// Parks the sparks effect far off-screen until something moves it.
		psSparks.transform.position = new Vector3(1000f, 0f, -1000);

		musicMute = PlayerPrefs.GetInt("musicMute");
		soundMute = PlayerPrefs.GetInt("soundMute");

		// With no saved key the state is 0, which starts the tutorial. Only TutorialStart(4) saves
		// a value, which is -1.
		if(PlayerPrefs.HasKey("tutorialState")){
			tutorialState = PlayerPrefs.GetInt("tutorialState");
		}else{
			tutorialState = 0;
		}
		
		// The soundtrack scene is added only when music is not muted.
		if(musicMute==1){

		}else{
			Application.LoadLevelAdditive("soundtrack");
		}

		// Muting sets volume to 0 and stops the engine loops on the player and AI cars.
		if(soundMute==1){
			soundTick.audio.volume = 0;
			soundCrash.audio.volume = 0;
			soundDrift.audio.volume = 0;
			soundNitro.audio.volume = 0;
			playerGO.audio.volume = 0;
			playerGO.audio.Stop();
			if(aiCount>0){
				for (int i = 0; i < aiCount; i++) {
					aiGO[i].audio.volume = 0;
					aiGO[i].audio.Stop();
				}
			}
		}else{
			playerGO.audio.Play();
			if(aiCount>0){
				for (int i = 0; i < aiCount; i++) {
					aiGO[i].audio.Play();
				}
			}
		}

		// Camera shake offsets are applied around this saved resting pose.
		OriginalPos = cameraShakeNode.transform.localPosition;
		OriginalRot = cameraShakeNode.transform.localRotation;

		// Nitro charge starts at 30%. Each stage clear adds 10%, capped at 1, and it drains 0.0025
		// per frame while in use.
		nitroPercent = 0.3f;

		if(tutorialState==0){
			TutorialStart(0);
		}
		if(tutorialState==-1){
			TutorialEnd();
		}
	}
	
	/// <summary>
	/// Shows tutorial step t. FixedUpdate advances the steps when the player does what is asked:
	/// steer (0 to 1), drift (1 to 2), nitro (2 to 3), then steer again (3 to 4). Step 0 does not
	/// set tutorialState and relies on it already being 0. Step 4 saves -1 so later runs skip the
	/// tutorial, then calls TutorialEnd.
	/// </summary>
	void TutorialStart(int t){
		if(t==0){
			txGoal.gameObject.SetActive(true);
			timeScaler.SetActive(false);
			scoreScaler.SetActive(false);
			txStageNew.gameObject.SetActive(false);
			txNewTime.gameObject.SetActive(false);
			txPoints.gameObject.SetActive(false);
			arrowL.SetActive(false);
			arrowR.SetActive(false);
			fingerL.SetActive(true);
			fingerR.SetActive(true);
			txTutorial.gameObject.SetActive(true);
			txTutorial.transform.localScale = new Vector3(1f,1f,1f)*0.018868f;
			txTutorial.text = "Tap to steer";
			txGoal.text = "Steering";
		}
		
		if(t==1){
			tutorialState = 1;
			txGoal.gameObject.SetActive(true);
			fingerL.SetActive(true);
			fingerR.SetActive(true);
			txTutorial.gameObject.SetActive(true);
			txTutorial.transform.localScale = new Vector3(1f,1f,1f)*0.012f;
			txTutorial.text = "Tap\n+tap on OUTER side\nto DRIFT!";
			txGoal.text = "Drifting";
		}
		
		if(t==2){
			tutorialState = 2;
			txGoal.gameObject.SetActive(true);
			fingerL.SetActive(false);
			fingerR.SetActive(true);
			fingerR.transform.position = new Vector3(0f,fingerR.transform.position.y,fingerR.transform.position.z);
			txTutorial.gameObject.SetActive(true);
			txTutorial.transform.localScale = new Vector3(1f,1f,1f)*0.012f;
			txTutorial.text = "Tap on CAR\nto NITRO!";
			txGoal.text = "Nitro";
		}
		
		if(t==3){
			fingerL.SetActive(false);
			fingerR.SetActive(false);
			tutorialState = 3;
			txGoal.gameObject.SetActive(true);
			fingerR.transform.position = new Vector3(0f,fingerR.transform.position.y,fingerR.transform.position.z);
			txTutorial.gameObject.SetActive(true);
			txTutorial.transform.localScale = new Vector3(1f,1f,1f)*0.012f;
			txTutorial.text = "Drive on inner side\nfor BONUS points!";
			txGoal.text = "Cornering";
			arrowL.SetActive(true);
			arrowR.SetActive(true);
		}
		
		if(t==4){
			tutorialState = -1;
			PlayerPrefs.SetInt("tutorialState", -1);
			TutorialEnd();
		}
	}
	
	/// <summary>
	/// Records the current time so the countdown in Update, timeOut - (now - tutorialEndTime),
	/// starts from a full timeOut. It also swaps the tutorial prompts for the timer and score HUD.
	/// </summary>
	void TutorialEnd(){
		tutorialEndTime = Time.timeSinceLevelLoad;
		fingerL.SetActive(false);
		fingerR.SetActive(false);
		txTutorial.gameObject.SetActive(false);
		arrowL.SetActive(false);
		arrowR.SetActive(false);
		timeScaler.SetActive(true);
		scoreScaler.SetActive(true);
		txStageNew.gameObject.SetActive(true);
		txNewTime.gameObject.SetActive(true);
		txPoints.gameObject.SetActive(true);
	}

	/// <summary>
	/// id 1 counts a collectible for any daily task of type 2. Every call, whatever the id, adds
	/// one to achievement3 and saves it.
	/// </summary>
	public void Hit(int id){
		if(id==1){ //collectible
			if(d.dailyTask1==2){
				d.dailyTask1Value++;
			}
			if(d.dailyTask2==2){
				d.dailyTask2Value++;
			}
			if(d.dailyTask3==2){
				d.dailyTask3Value++;
			}
		}
		
		d.achievement3++;
		EncryptedPlayerPrefs.SetInt("achievement3", d.achievement3);
	}
	
	/// <summary>
	/// Crash response: a strong shake that fades in about ten frames (0.05 / 0.005125), plus a -30
	/// speed dip. The crash sound restarts, at a random pitch, only if it is not already playing.
	/// </summary>
	public void DoShake(){
		ShakeIntensity = 0.05f;
		ShakeDecay = 0.005125f;
		Shaking = true;
		spdMinus = -30f;
		
		if(!soundCrash.audio.isPlaying){
			soundCrash.audio.pitch = Random.Range(0.5f,1.5f);
			soundCrash.audio.Play();
		}

		playerGO.audio.Play();
	}
	
	/// <summary>
	/// Lighter shake, gone in about three frames. Update calls it every frame while nitro is on, so
	/// the shake lasts as long as nitro does.
	/// </summary>
	public void NitroShake(){
		ShakeIntensity = 0.013f;
		ShakeDecay = 0.005125f;
		Shaking = true;
	}

	void Update () {
		// Escape goes back to the menu at any point, including after game over.
		if (Input.GetKeyDown("escape")) {
			Application.LoadLevel("menu");
		}

		// Each frame moves one point from timeBonus, and after that from girlBonus, into score, so
		// the results count up. score finally equals scoreFinal, which was already reported and
		// paid out.
		if(gameOver){
			playerGO.audio.volume = playerGO.audio.volume - 0.01f;
			if(timeBonus>0){
				txResults.text = "Time Bonus: " + timeBonusOri + " (+" + timeBonus + ")";
				timeBonus--;
				score++;
				if(!soundTick.audio.isPlaying){
					soundTick.audio.Play();
				}
			}else{
				txResults.text = "Time Bonus: " + timeBonusOri;
				if(girlMultiplier > 0.01f){
					if(girlBonus>0.01f){
						txResults1.text = "Girl Bonus: " + girlBonusOri + " (+" + girlBonus + ")";
						girlBonus--;
						score++;
						if(!soundTick.audio.isPlaying){
							soundTick.audio.Play();
						}
					}else{
						txResults1.text = "Girl Bonus: " + girlBonusOri;
					}
				}else{
					txResults1.text = string.Empty;
				}
			}
			txResults3.text = "Final Score: " + score.ToString();
		}else{
			// Fades in from black over the first second: the alpha is 1 minus the seconds since
			// load.
			if(Time.timeSinceLevelLoad<1){
				fader.renderer.material.SetColor("_Color", new Color(0f,0f,0f,1f-Time.timeSinceLevelLoad));
			}else{
				fader.SetActive(false);
			}
			
			nitroBar.transform.localScale = new Vector3(1f,nitroPercent,1f);
			
			gaugecenter.transform.eulerAngles = new Vector3(0f,0f,-speed+90f);
			
			// During the tutorial timeDiff is pinned at 10, so no tick or timeout fires. Example:
			// timeOut 10, tutorialEndTime 4, now 9 gives (int)(10-9+4) = 5 seconds left.
			if(tutorialState==-1){
				timeDiff = (int)(timeOut-Time.timeSinceLevelLoad+tutorialEndTime);
			}else{
				timeDiff = 10;
			}
			
			// Each of the 3-2-1 ticks plays once per stage. The flags are cleared again on a stage
			// clear.
			if(timeDiff<=3 && !countdown3){
				countdown3 = true;
				soundTick.audio.Play();
			}
			if(timeDiff<=2 && !countdown2){
				countdown2 = true;
				soundTick.audio.Play();
			}	
			if(timeDiff<=1 && !countdown1){
				countdown1 = true;
				soundTick.audio.Play();
			}			
			
			// Fires when time runs out, or after the tutorial when points pass the goal. Inside,
			// points>goal decides between a stage clear and game over, so passing the goal as time
			// hits 0 still clears the stage.
			if(timeDiff<=0 | (points>goal & tutorialState==-1)){
				if(points>goal){
					countdown1 = false;
					countdown2 = false;
					countdown3 = false;
					txStageClear.gameObject.SetActive(true);
					stage++;
					txStageNew.text = "Stage " + stage.ToString();
					laststagePoints = (int)points;
					
					if(d.dailyTask1==1){
						d.dailyTask1Value++;
					}
					if(d.dailyTask2==1){
						d.dailyTask2Value++;
					}
					if(d.dailyTask3==1){
						d.dailyTask3Value++;
					}
					
					d.achievement4++;
					EncryptedPlayerPrefs.SetInt("achievement4", d.achievement4);
					
					// Example: timeDiff 4, stage now 2, gearbox 3 adds 4*2+3 = 11. The time bonus
					// builds up over stages and is paid at game over.
					timeBonus = timeBonus + timeDiff*stage+gearbox;
					difficulty = difficulty+0.04f;
					// goal is a running total. Example: going to stage 2 with difficulty 1.24
					// gives goal (int)(50*2*1.24) = 124 and goaldiff 124 - (int)(50*1*1.24) = 62.
					goal = (int)(50*stage*difficulty);
					goaldiff = (int)(50*stage*difficulty) - (int)(50*(stage-1)*difficulty);
					// The next stage's timeOut is an absolute time 11 seconds past the truncated
					// current time. With tutorialEndTime at 0, timeDiff counts down from about 10.
					timeOut = (int)Time.timeSinceLevelLoad+11;
					tutorialEndTime = 0;
					timeToHideStageClear = Time.timeSinceLevelLoad+1f;
					nitroPercent = nitroPercent+0.1f;
					if(nitroPercent > 1f){
						nitroPercent = 1f;
					}
					penalty = 1f;
				}else{ //game over
					
					soundTick.audio.Play();
					
					txGameOver.gameObject.SetActive(true);
					// d.Unlock returns a message, and only a non-empty one is shown.
					string res = d.Unlock(stage);
					if(res.Length>0){
						txResultsUnlock.gameObject.SetActive(true);
						txResultsUnlock.text = res;
					}
					
					gameOver = true;
					txNewTime.gameObject.SetActive(false);
					fader.SetActive(true);
					fader.renderer.material.SetColor("_Color", new Color(0f,0f,0f,0f));
					// Physics is frozen on the player and every AI car while the results play out.
					playerGO.rigidbody.isKinematic = true;
					if(aiCount>0){
						for (int i = 0; i < aiCount; i++) {
							aiGO[i].rigidbody.isKinematic = true;
							aiGO[i].audio.Stop();
						}
					}
					txResults.gameObject.SetActive(true);
					txResults1.gameObject.SetActive(true);
					txResults3.gameObject.SetActive(true);
					score = (int)points;
					if(score<0){
						score=0;
					}
					if(girlMultiplier>0.01f){
						// Example: score 400 with multiplier 0.25 gives a girl bonus of 100.
						girlBonus = (int)(score*girlMultiplier);
						girlBonusOri = girlBonus;
						txResults1.text = "Girl Bonus: " + girlBonusOri + " (+" + girlBonus + ")";
					}else{
						txResults1.text = string.Empty;
					}
					timeBonusOri = timeBonus;
					// Uses the full bonuses before the tally in Update, so money, tasks and
					// leaderboards get the final value at once.
					scoreFinal = score+timeBonus+girlBonus;
					txResults.text = "Time Bonus: " + timeBonusOri + " (+" + timeBonus + ")";
					
					d.AddMoney(scoreFinal);
					
					//daily task
					if(d.dailyTask1==0){
						// Daily task type 0 adds up final scores. Type 1 counts stage clears, type
						// 2 collectibles in Hit and type 3 drifts in FixedUpdate.
						d.dailyTask1Value = d.dailyTask1Value+scoreFinal;
					}
					if(d.dailyTask2==0){
						d.dailyTask2Value = d.dailyTask2Value+scoreFinal;
					}
					if(d.dailyTask3==0){
						d.dailyTask3Value = d.dailyTask3Value+scoreFinal;
					}

					// Scores go to the overall board and to the board for the current track, only
					// for a signed-in user. The callbacks ignore the result.
					if(Social.localUser.authenticated){
						Social.ReportScore(scoreFinal, "LEADERBOARD_ID_OVERALL", success => {});
						
						if(track=="Shanghai"){
							Social.ReportScore(scoreFinal, "LEADERBOARD_ID_SHANGHAI", success => {});
						}
						
						if(track=="NewYork"){
							Social.ReportScore(scoreFinal, "LEADERBOARD_ID_NEWYORK", success => {});
						}
						
						if(track=="Munich"){
							Social.ReportScore(scoreFinal, "LEADERBOARD_ID_MUNICH", success => {});
						}
						
						if(track=="Dubai"){
							Social.ReportScore(scoreFinal, "LEADERBOARD_ID_DUBAI", success => {});
						}
					}

					// Each achievement is reported as complete once its threshold is passed: a
					// final score over 9999, or a drift, hit or stage counter over 99.
					if(Social.localUser.authenticated && scoreFinal>9999){
						Social.ReportProgress("ACHIEVEMENT_ID_SCORE", 100.0, success => {});
					}
					if(Social.localUser.authenticated && d.achievement2>99){
						Social.ReportProgress("ACHIEVEMENT_ID_DRIFTS", 100.0, success => {});
					}
					if(Social.localUser.authenticated && d.achievement3>99){
						Social.ReportProgress("ACHIEVEMENT_ID_HITS", 100.0, success => {});
					}
					if(Social.localUser.authenticated && d.achievement4>99){
						Social.ReportProgress("ACHIEVEMENT_ID_STAGES", 100.0, success => {});
					}
					
					d.DailyTask(0);
				}
			}
			
			if(tutorialState==-1){
				// The time bar width is (seconds left - 1) / 10. A bar colour below blends from
				// green to red by the same fraction.
				timeScaler.transform.localScale = new Vector3((timeOut-1-Time.timeSinceLevelLoad+tutorialEndTime)/10,1f,1f);
				scoreSc = (int)points-laststagePoints;
			}
			
			// The score bar is clamped to full width once the stage's points exceed goaldiff.
			// Example: scoreSc 31 of goaldiff 62 gives half width and colour (0.5,0.5,0).
			if((float)scoreSc/goaldiff > 1f ){
				scoreScaler.transform.localScale = new Vector3(1f,1f,1f);
			}else{
				scoreScaler.transform.localScale = new Vector3((float)scoreSc/goaldiff,1f,1f);
			}
			
			timeScalerBar.renderer.material.SetColor("_Color", new Color(1-((timeOut-1-Time.timeSinceLevelLoad+tutorialEndTime)/10), (timeOut-1-Time.timeSinceLevelLoad+tutorialEndTime)/10, 0,1));
			scoreScaleBar.renderer.material.SetColor("_Color", new Color(1-((float)scoreSc/goaldiff), (float)scoreSc/goaldiff, 0,1));
			
			txGoal.text = goal.ToString() + "p";

			if(timeToHideStageClear<Time.timeSinceLevelLoad){
				txStageClear.gameObject.SetActive(false);
			}

			// Keeps this object at z=50, shifted sideways by the current bend.
			transform.position = new Vector3(curveX, 0f, 50f);

			// Jitters the camera node inside a sphere of radius ShakeIntensity and nudges each
			// rotation component by up to ±0.2 times that. The intensity drops each frame until it
			// reaches 0.
			if (ShakeIntensity > 0){
				cameraShakeNode.transform.localPosition = OriginalPos + Random.insideUnitSphere * ShakeIntensity;
				cameraShakeNode.transform.localRotation = new Quaternion(
			                                    		 OriginalRot.x + Random.Range (-ShakeIntensity,ShakeIntensity) * 0.2f,
			                                    		 OriginalRot.y + Random.Range (-ShakeIntensity,ShakeIntensity) * 0.2f,
			                                    		 OriginalRot.z + Random.Range (-ShakeIntensity,ShakeIntensity) * 0.2f,
			                                    		 OriginalRot.w + Random.Range (-ShakeIntensity,ShakeIntensity) * 0.2f);
				ShakeIntensity -= ShakeDecay;
			}else if(Shaking){
				Shaking = false;
			}
			
			// Example: curveX>0 with the player at x=1.8 gives 1.8/9+1.2 = 1.4. A drift multiplies
			// it by 1.1 and nitro by 1.25. When curveX is exactly 0, the multiplier keeps the
			// previous frame's base before those factors apply.
			if(curveX<0){
				multiplier = playerGO.transform.position.x/9*-1+1.2f;
			}
			if(curveX>0){
				multiplier = playerGO.transform.position.x/9*1+1.2f;
			}
			if(drift){
				multiplier = multiplier*1.1f;
			}
			if(nitro){
				multiplier = multiplier*1.25f;
			}
			if(nitro){
				nitroPercent = nitroPercent-0.0025f;
			}
			
			cameraControl.transform.position = new Vector3(playerGO.transform.position.x,1f,0);
			
			// Yaw is clamped to 0-90 or 270-360, and the amount turned away from straight lowers
			// the speed. Example: yaw 30 gives 150-30 = 120, or 135 while drifting. Yaw 330 gives
			// 150+(330-360) = 120. The camera rolls with the rotation's y component.
			if(playerGO.transform.eulerAngles.y<180){
				if(playerGO.transform.eulerAngles.y>90){
					playerGO.transform.eulerAngles = new Vector3(playerGO.transform.eulerAngles.x, 90f, playerGO.transform.eulerAngles.z);
				}
				if(drift){
					speed = maxspeed-playerGO.transform.eulerAngles.y/2;
				}else{
					speed = maxspeed-playerGO.transform.eulerAngles.y;
				}
				cameraControl.transform.eulerAngles = new Vector3(0,0,playerGO.transform.rotation.y*20);
			}else{
				if(playerGO.transform.eulerAngles.y<270){
					playerGO.transform.eulerAngles = new Vector3(playerGO.transform.eulerAngles.x, 270f, playerGO.transform.eulerAngles.z);
				}
				if(drift){
					speed = maxspeed+(playerGO.transform.eulerAngles.y-360)/2;
				}else{
					speed = maxspeed+(playerGO.transform.eulerAngles.y-360);
				}
				cameraControl.transform.eulerAngles = new Vector3(0,0,playerGO.transform.rotation.y*-20);
			}
			
			// Nitro multiplies speed by 1.3 to 1.4, and otherwise speed jitters by ±2%. The engine
			// level is added after either. Example: 120 with engine 5 comes out near 122 to 127
			// without nitro.
			if(nitro){
				NitroShake();
				speed = (speed+spdMinus)*Random.Range(1.3f,1.4f)+engine;
			}else{
				speed = (speed+spdMinus)*Random.Range(.98f,1.02f)+engine;
			}
			
			speedPercent = speed/maxspeed;
			
			// Maps the player's x to how far they are on the inner side of the bend. On right
			// bends x=0 gives 50 and x=5 gives 75, mirrored for left bends. curveLoss scales what
			// is missing from 100 by bend strength. Example: 75 with curveX 7.5 of 15 gives 25*0.5
			// = 12.5.
			if(curveX>0){
				curvePercent = (playerGO.transform.position.x*10+100)/2;	
			}
			if(curveX<0){
				curvePercent = (playerGO.transform.position.x*-10+100)/2;
			}
			
			curveLoss = (100-curvePercent)*(Mathf.Abs(curveX)/curveXMax);
			
			// With suspension 0, recovery from -30 takes 60 frames. Higher suspension recovers
			// faster.
			if(spdMinus<0){
				spdMinus = spdMinus+0.5f+suspension;
			}
			
			distance = distance + (speed/10000);
			// Example: speed 120 with curveLoss 12.5 gives 0.03+0.175 = 0.205 per frame. Nitro and
			// drift each add 0.1. Not drifting takes off 0.1*penalty. The result is clamped at 0,
			// and points grow only after the tutorial.
			increment = speed/4000 + (100-curveLoss)/500;
			
			if(nitro){
				increment = increment + 0.1f;
			}
			if(drift){
				increment = increment + 0.1f;
			}else{
				increment = increment - 0.1f*penalty;
			}
			
			if(increment<0){
				increment = 0f;
			}
			
			if(tutorialState==-1){
				points = points+increment;
			}
			
			txPoints.text = ((int)points).ToString() + "p";
			
		}
		
		// When a bend's hold time ends, the new target's sign depends on curveXOld before it is
		// overwritten, so bends come in pairs on each side. Each bend eases in over 5 seconds
		// (Lerp clamps at 1), then holds for 5 to 15 seconds in all. This runs after game over
		// too.
		if(curveXLastChangeTime+curveXLength<Time.timeSinceLevelLoad){
			curveXLastChangeTime = Time.timeSinceLevelLoad;
			if(curveXOld < 0f){
				 curveXOld = curveXNew;
				 curveXNew = Random.Range(0f,curveXMax);
			}else{
				 curveXOld = curveXNew;
				 curveXNew = Random.Range(0f,curveXMax)*-1;
			}
			 curveXLength = Random.Range(5f,15f);
		}else{			
			 curveX = Mathf.Lerp(curveXOld,curveXNew,(Time.timeSinceLevelLoad-curveXLastChangeTime)/5f);
		}
		
		if(curveYLastChangeTime+curveYLength<Time.timeSinceLevelLoad){
			curveYLastChangeTime = Time.timeSinceLevelLoad;
			curveYOld = curveYNew;
			// The vertical bend stays within ±curveXMax/5, which is ±3, and changes every 10 to 30
			// seconds.
			curveYNew = Random.Range(-1*curveXMax/5,curveXMax/5);
			curveYLength = Random.Range(10f,30f);
		}else{
			curveY = Mathf.Lerp(curveYOld,curveYNew,(Time.timeSinceLevelLoad-curveYLastChangeTime)/5f);
		}
		
		// Sends the bend to every shader that reads the global floats valueX and valueY.
		Shader.SetGlobalFloat("valueX", curveX);
		Shader.SetGlobalFloat("valueY", curveY);
		
	}
	
	/// <summary>
	/// The flags are cleared every physics step, so only input held during this step counts.
	/// </summary>
	void FixedUpdate(){
		turnLeft = false;
		turnRight = false;
		drift = false;
		nitro = false;
		
		if(gameOver){
			faderAlpha = faderAlpha+0.01f;
			fader.renderer.material.SetColor("_Color", new Color(0f,0f,0f,faderAlpha));
		}else{
			if(Input.GetKey ("down") && nitroPercent>0f){
				nitro = true;
			}

			if(Input.GetKey ("right")){
				turnRight = true;
			}

			if(Input.GetKey ("left")){
				turnLeft = true;
			}

			if(Input.touchCount > 0){
				foreach(Touch touch in Input.touches) {
					// Only touches on the lower half of the screen count. The right 30% steers
					// right, the left 30% steers left, and the middle band from 0.35 to 0.65 fires
					// nitro and clears penalty.
					if(touch.position.y/Screen.height<.5f){
						if(touch.position.x/Screen.width>.7f){ 
							turnRight = true;
						}
						if(touch.position.x/Screen.width<0.3f){
							turnLeft = true;
						}
						if(touch.position.x/Screen.width>0.35f && touch.position.x/Screen.width<0.65f){
							if(nitroPercent>0f){
								nitro = true;
								penalty = 0;	
							}
						}
					}
				}
			}

			// Steering moves tutorial step 0 to step 1, and step 3 to finished.
			if(turnLeft | turnRight){
				if(tutorialState==0){
					TutorialStart(1);
				}
				if(tutorialState==3){
					TutorialStart(4);
				}
			}

			if(nitro && tutorialState==2){
				TutorialStart(3);
			}

			if(tutorialState==3){
				if(curveX<0){
					arrowL.SetActive(true);
					arrowR.SetActive(false);
				}else{
					arrowL.SetActive(false);
					arrowR.SetActive(true);
				}
			}
			
			// Steering to one side turns nitro off. turn becomes ±1, and the engine sound restarts
			// when the direction changes.
			if(!turnLeft && !turnRight){ //forward
				turn = 0f;
			}
			if(turnRight && !turnLeft){ //right
				if(turn<1f){
					playerGO.audio.Play();
				}
				nitro = false;
				turn = 1f;
				penalty = 0;
			}else if(turnLeft && !turnRight){
				if(turn>-1f){
					playerGO.audio.Play();
				}
				nitro = false;
				turn = -1f;
				penalty = 0;
			}
			
			// Holding both sides keeps the previous turn value. It drifts only if that direction
			// matches the bend's side, for example holding right on a right bend (curveX>0) and
			// then adding left.
			if(turnLeft && turnRight){
				if(turn>0f & curveX>0f){
					if(!soundDrift.audio.isPlaying){
						playerGO.audio.Play();
					}
					drift=true;
					penalty=0;
					if(tutorialState==1){
						TutorialStart(2);
					}
				}
				if(turn<0f & curveX<0f){
					if(!soundDrift.audio.isPlaying){
						playerGO.audio.Play();
					}
					drift=true;
					penalty=0;
					if(tutorialState==1){
						TutorialStart(2);
					}
				}
			}			
		}

		
		// Wheels spin about X at 1500 degrees per second of Time.time, reversed for wheels below
		// y=0. AI wheels are told apart by the "ai" tag three parents up. Player front wheels
		// (local z>0) steer 30 degrees times turn, and the angle flips while drifting.
		for (int i = 0; i < goWheels.Count; i++) {
			int r1 = 1;
			int s = 0;
			int dif = 1;
			bool player = false;

			if(goWheels[i].transform.parent.parent.parent.tag!="ai"){
				player = true;
			}

			if(goWheels[i].transform.position.y<0f){
				r1 = -1;
			}

			if(player){
				if(goWheels[i].transform.localPosition.z>0f){
					s = 1;
				}
				if(drift){
					dif = -1;
				}

				goWheels[i].transform.eulerAngles = new Vector3(Time.time*r1*1500, playerGO.transform.eulerAngles.y+((turn)*s*30*dif), 0f);
			}else{
				goWheels[i].transform.eulerAngles = new Vector3(Time.time*r1*1500, 0f, 0f);
			}
		}
		
		// Eases the player's yaw toward turn*40, which is ±40 degrees, by a Time.deltaTime
		// fraction each step.
		playerGO.transform.eulerAngles = new Vector3(0,Mathf.LerpAngle(playerGO.transform.eulerAngles.y, turn*40, Time.deltaTime),0);
		
		//nitro
		if(!nitroGo1.activeSelf && nitro){
			soundNitro.audio.Play();
		}
		
		if(!nitro){
			soundNitro.audio.Stop();
		}
		
		psNitro.gameObject.SetActive(nitro);
		nitroGo1.SetActive(nitro);
		if(nitroGo2){
			nitroGo2.SetActive(nitro);
		}
		
		//drift
		smoke1.SetActive(drift);
		smoke2.SetActive(drift);
		
		if(soundDrift.audio.isPlaying && !drift){
			soundDrift.audio.Stop();
		}
		if(!soundDrift.audio.isPlaying && drift){
			soundDrift.audio.Play();
		}
		
		if(turnRight){
			// Brakes add 100 each to the 40000 side force from steering.
			playerGO.rigidbody.AddForce(40000+brakes*100,0f, 0f);
		}
		if(turnLeft){
			playerGO.rigidbody.AddForce(-40000-brakes*100,0f, 0f);
		}
		
		// The bend pushes the car outward in proportion to curveX, twice as hard under nitro.
		// Drifting into the bend cancels the push, which is how a drift holds the line.
		if(!gameOver & !(turn>0 && curveX>0 && drift) & !(turn<0 && curveX<0 && drift)){
			if(nitro){
				playerGO.rigidbody.AddForce(curveX*4*-1000,0f, 0f);
			}else{
				playerGO.rigidbody.AddForce(curveX*2*-1000,0f, 0f);
			}
		}
		
		// Buildings scroll toward the camera at speed*0.01 per step. Once one passes z=-100, a
		// random new copy is placed 700 ahead of it, matching the seven-slot spacing, with
		// left-side copies mirrored, and the old one is destroyed.
		for (int i = 0; i < buildings.Count; i++) {
			buildings[i].transform.Translate(0f,0f,speed*-0.01f);
		}
		for (int i = 0; i < buildings.Count; i++) {
			if(buildings[i].transform.position.z<-100){
				if(!gameOver){
					buildings.Add(Instantiate(buildingRepository[Random.Range(0,buildingRepository.Count)], new Vector3(0f,0f,-1000f), Quaternion.identity) as GameObject);
					buildings[buildings.Count-1].transform.parent = buildingRepositoryRoot.transform;
				}
				
				if(buildings[i].transform.position.x<0){
					buildings[buildings.Count-1].transform.localScale = new Vector3(-1f,1f,1f);
				}
				buildings[buildings.Count-1].transform.position = buildings[i].transform.position+new Vector3(0f,0f,7f*100);
				GameObject go = buildings[i];
				buildings.RemoveAt(i);
				Destroy(go);
			}
		}
		
		for (int i = 0; i<2; i++) {
			// Only the first two road pieces are scrolled, using the distance travelled.
			road[i].renderer.material.SetTextureOffset("_MainTex", new Vector2(0,distance/-0.6f));	
		}
		
		// The drifting flag counts each unbroken drift once for daily task type 3 and
		// achievement2, which is saved right away.
		if(drift){
			if(!drifting){
				if(d.dailyTask1==3){
					d.dailyTask1Value++;
				}
				if(d.dailyTask2==3){
					d.dailyTask2Value++;
				}
				if(d.dailyTask3==3){
					d.dailyTask3Value++;
				}
				d.achievement2++;
				EncryptedPlayerPrefs.SetInt("achievement2", d.achievement2);
			}
			drifting = true;
		}else{
			drifting = false;
		}
	}

	
	void OnGUI() {
		if(gameOver){
			// After game over, two buttons, each a quarter of the screen wide and 1/6.75 of its
			// height, sit in the second and third quarters of the bottom edge. Each texture is
			// drawn over a button with no label.
			btnWidth = Screen.width/4;
			btnHeight = Screen.height/6.75f;

			rectan = new Rect(1*btnWidth, Screen.height-btnHeight*1f, btnWidth, btnHeight);
			if(GUI.Button(rectan, string.Empty)) {
				Application.LoadLevel("ingame");
			}
			GUI.DrawTexture(rectan, btnTexture[0]);

			rectan = new Rect(2*btnWidth, Screen.height-btnHeight*1f, btnWidth, btnHeight);
			if(GUI.Button(rectan, string.Empty)) {
				Application.LoadLevel("menu");
			}
			GUI.DrawTexture(rectan, btnTexture[1]);
		}
	}
}
