using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Drives the practice area: picks an enemy type from EnemyDatabase, sets a spawn count, runs a
/// three-second countdown, then spawns and tracks the enemies in the global map.
/// </summary>
public class PracticeArea : MonoBehaviour {
	public Transform EnemyContainer;//Contains the enemies made in the practice area
	//following fields are for a variety of options for enemies to spawn in a given practice area
	[System.Serializable]
	public class EnemyData {
		public Material EnemyPhoto;
		public string EnemyInfo;
		public GameObject EnemyPrefab;
		public int SpawnCount;
		public EnemyController EnemyController;
	}
	/// <summary>
	/// Subscribes to the buttons and fills the screen for entry 0, so EnemyDatabase must hold at
	/// least one entry or the indexing below throws.
	/// </summary>
	void Start(){
		CurrentEnemyIndex = 0;
		IsStarting = false;

		//set up the button press events
		PrevButton.OnPress += PrevEnemy;
		NextButton.OnPress += NextEnemy;
		StartButton.OnPress += StartPractice;
		MoreButton.OnPress += MoreEnemies;
		LessButton.OnPress += LessEnemies;
		// Each enemy type carries its own default count, which replaces whatever the player had
		// set.
		EnemiesToSpawn = EnemyDatabase[CurrentEnemyIndex].SpawnCount;
		UpdateScreenInfo();//to set the info based on the current enemy
	}

	//when the practice area first loads its enemy database, all the entries are null, so this needs to be done later on
	void GetEnemyControllerInfo(EnemyData enemy){
		// Looks on the prefab root first, then in its children, since the controller may sit on
		// either.
		enemy.EnemyController = enemy.EnemyPrefab.GetComponent<EnemyController>();
		if (enemy.EnemyController == null) {
			enemy.EnemyController = enemy.EnemyPrefab.GetComponentInChildren<EnemyController>();
		}
	}

	/// <summary>
	/// The count is kept between 1 and 9 inclusive; at 9 another press leaves it at 9.
	/// </summary>
	void MoreEnemies(){
		++EnemiesToSpawn;
		if (EnemiesToSpawn > 9) {
			EnemiesToSpawn = 9;
		}
		UpdateCount();
	}

	void LessEnemies(){
		--EnemiesToSpawn;
		if (EnemiesToSpawn < 1) {
			EnemiesToSpawn = 1;
		}
		UpdateCount();
	}

	int EnemiesToSpawn = 2;
	float TimeUntilStart = 3.0f;
	void Update(){
		//the three beeps, along with the spawning when elapsed time is less than 0
		if (IsStarting) {
			// TimeUntilStart starts at 3.0, so the first beep fires on the first frame, then at
			// 2.0 and 1.0, and spawning once it drops below 0.
			TimeUntilStart -= Time.deltaTime;
			// ReadyBeeps guards each beep so it plays once even though the time check stays true
			// on every later frame.
			if (ReadyBeeps < 1 && TimeUntilStart < 3.0f) {
				BeepSource.PlayOneShot(ReadyBeep);
				ReadyBeeps = 1;
				CountDownText.DisplayText = "3";
				CountDownText.UpdateDisplay();
			}
			if (ReadyBeeps < 2 && TimeUntilStart < 2.0f) {
				BeepSource.PlayOneShot(ReadyBeep);
				ReadyBeeps = 2;
				CountDownText.DisplayText = "2";
				CountDownText.UpdateDisplay();
			}
			if(ReadyBeeps < 3 && TimeUntilStart < 1.0f){
				BeepSource.PlayOneShot(ReadyBeep);
					ReadyBeeps = 3;
					CountDownText.DisplayText = "1";
					CountDownText.UpdateDisplay();
			}
			if (TimeUntilStart < 0.0f) {
				// IsStarting is cleared before spawning so this block runs only once per
				// countdown.
				IsStarting = false;
				SpawnEnemies();
				CountDownText.DisplayText = "";
				CountDownText.UpdateDisplay();
			}
		}

		//lights off / on when everybody's dead / a fight is about to happen
		if (Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead()) {
			foreach (GameObject LightOn in OnLights) {
				LightOn.SetActive(false);
			}
			foreach (GameObject LightOff in OffLights) {
				LightOff.SetActive(true);
			}
			//make the music lower
			MusicController.SetIntensity(false);
		} else {
			MusicController.SetIntensity(true);
			foreach (GameObject LightOn in OnLights) {
				LightOn.SetActive(true);
			}
			foreach (GameObject LightOff in OffLights) {
				LightOff.SetActive(false);
			}
		}

		//button lights
		if (IsStarting || (Singleton<GlobalGameInfo>.Instance.Map != null && !Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead())) {
			LongButtonRenderer.material = ButtonYellow;
		} else {
			if (CanSpawn(EnemyDatabase[CurrentEnemyIndex])) {
				LongButtonRenderer.material = ButtonGreen;
			} else {
				LongButtonRenderer.material = ButtonGrey;
			}
		}

		if (IsStarting || (Singleton<GlobalGameInfo>.Instance.Map != null && !Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead())) {
			foreach (Renderer renderer in NextButtonRenderers) {
				renderer.material = ButtonGrey;
			}
		} else {
			foreach(Renderer renderer in NextButtonRenderers){
				renderer.material = ButtonRed;
			}
		}
	}

	void NextEnemy(){
		// Browsing is blocked during a countdown or a live fight so the shown enemy always matches
		// the one spawned.
		if (IsStarting || (Singleton<GlobalGameInfo>.Instance.Map != null && !Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead())) {
			return;
		}
		++CurrentEnemyIndex;
		// Wraps past the last entry back to 0; PrevEnemy wraps the other way.
		if (CurrentEnemyIndex >= EnemyDatabase.Length) {
			CurrentEnemyIndex = 0;
		}
		EnemiesToSpawn = EnemyDatabase[CurrentEnemyIndex].SpawnCount;
		UpdateScreenInfo();
	}

	void PrevEnemy(){
		if (IsStarting || (Singleton<GlobalGameInfo>.Instance.Map != null && !Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead())) {
			return;
		}
		--CurrentEnemyIndex;
		if(CurrentEnemyIndex < 0){
			CurrentEnemyIndex = EnemyDatabase.Length - 1;
		}
		EnemiesToSpawn = EnemyDatabase[CurrentEnemyIndex].SpawnCount;
		UpdateScreenInfo();
	}

	void SpawnEnemies(){
		foreach(AudioSource alarmSound in Alarms){
			alarmSound.Play();
		}

		//destroy all enemies that exist
		foreach(Transform child in EnemyContainer){
			Destroy(child.gameObject);
		}
		Singleton<GlobalGameInfo>.Instance.Map.Enemies.Clear();
		//instance the current enemy in a number of spawn points
		if(EnemiesToSpawn > EnemySpawnLocations.Length)
		{
			EnemiesToSpawn = EnemySpawnLocations.Length;
		}

		List<Transform> spawnsUsed = new List<Transform>();
		foreach(Transform spawnLocation in EnemySpawnLocations){
			spawnsUsed.Add(spawnLocation);
		}
		for (int i = 0; i < EnemiesToSpawn; ++i) {
			// Picking from a shrinking copy gives distinct random points, e.g. 3 enemies at 5
			// points leaves 2 unused.
			Transform spawnPosition = spawnsUsed[Random.Range(0, spawnsUsed.Count)];
			spawnsUsed.Remove(spawnPosition);
			GameObject enemy = Instantiate(EnemyDatabase[CurrentEnemyIndex].EnemyPrefab);
			enemy.transform.parent = EnemyContainer;
			enemy.transform.position = spawnPosition.position;
			//turn enemy to face the player
			Vector3 faceDifferenceFromPlayer = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position - enemy.transform.position;
			// Flattening y keeps enemies upright and turns them only around the vertical axis.
			faceDifferenceFromPlayer.y = 0.0f;
			enemy.transform.forward = faceDifferenceFromPlayer;

			EnemyController enemyInfo = enemy.GetComponent<EnemyController>();
			if (enemyInfo == null) {//need to check the children this time
				enemyInfo = enemy.GetComponentInChildren<EnemyController>();
			}
			//make sure it aggros on the player
			enemyInfo.MakeAwareOfPlayer();
			//add enemy to practice area list
			Damageable damageableThing = enemy.GetComponent<Damageable>();
			if (damageableThing == null) {
				damageableThing = enemy.GetComponentInChildren<Damageable>();
			}
			// Spawned enemies go into the map list, which drives the lights, music and button
			// states.
			Singleton<GlobalGameInfo>.Instance.Map.Enemies.Add(damageableThing);
		}
	}

	void StartPractice(){
		//if there's existing enemies, destroy them all and cancel
		if (IsStarting || (Singleton<GlobalGameInfo>.Instance.Map != null && !Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead())) {
			foreach (Damageable enemy in Singleton<GlobalGameInfo>.Instance.Map.Enemies) {
				if (enemy != null) {
					Destroy(enemy.gameObject);
				}
			}
			CancelPractice();
			return;
		}
		//check if we've killed or been killed by the enemy. If not, we don't yet know this enemy, and can't encounter them in the arena
		int NumberOfKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(EnemyDatabase[CurrentEnemyIndex].EnemyController.IDCode);
		int NumberOfDeaths = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKilledBy(EnemyDatabase[CurrentEnemyIndex].EnemyController.IDCode);
		// Locked types, never killed and never killed by, cannot be started even though the button
		// is still pressable.
		if (NumberOfKills <= 0 && NumberOfDeaths <= 0) {
			//not ready to encounter in the practice arena, return before we do anything!
			return;
		}
		ReadyBeeps = 0;
		IsStarting = true;
		TimeUntilStart = 3.0f;
	}

	void CancelPractice(){
		IsStarting = false;
		BeepSource.PlayOneShot(CancelBeep);
		CountDownText.DisplayText = "";
		CountDownText.UpdateDisplay();
	}

	void UpdateCount(){
		CountText.DisplayText = EnemiesToSpawn.ToString() + "x";
		CountText.UpdateDisplay();
	}

	void HideCount(){
		CountText.DisplayText = "";
		CountText.UpdateDisplay();
	}

	/// <summary>
	/// Needs EnemyController already set; UpdateScreenInfo fills it for the current entry before
	/// this runs from Update.
	/// </summary>
	bool CanSpawn(EnemyData enemy){
		int NumberOfKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(enemy.EnemyController.IDCode);
		int NumberOfDeaths = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKilledBy(enemy.EnemyController.IDCode);
		//whether we've killed or been killed by the enemy. If not, we don't yet know this enemy, and can't encounter them in the arena
		if (NumberOfKills > 0 || NumberOfDeaths > 0) {
			return true;
		} else {
			return false;
		}
	}

	void UpdateScreenInfo(){
		// Lazily resolves the controller for this entry the first time it is shown.
		if(EnemyDatabase[CurrentEnemyIndex].EnemyController == null){
			GetEnemyControllerInfo(EnemyDatabase[CurrentEnemyIndex]);
		}
		//display images and text based on whether we've killed or been killed by the enemy. If not, we don't yet know this enemy, and can't encounter them in the arena
		int NumberOfKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(EnemyDatabase[CurrentEnemyIndex].EnemyController.IDCode);
		int NumberOfDeaths = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKilledBy(EnemyDatabase[CurrentEnemyIndex].EnemyController.IDCode);
		if (NumberOfKills > 0 || NumberOfDeaths > 0) {
			UpdateCount();
			InfoText.DisplayText = EnemyDatabase[CurrentEnemyIndex].EnemyInfo;
			InfoText.UpdateDisplay();
			ScreenRenderer.material = EnemyDatabase[CurrentEnemyIndex].EnemyPhoto;
			Screen.ChangeScreen();
			//also add on number of kills and deaths
			string killText = NumberOfKills == 1 ? NumberOfKills + " Kill" : NumberOfKills + " Kills";
			string deathText = NumberOfDeaths == 1 ? NumberOfDeaths + " Death" : NumberOfDeaths + " Deaths";
			KillText.DisplayText = killText + " / " + deathText;
			KillText.UpdateDisplay();
		} else {
			HideCount();
			//figure out the original info one. Up until the first hash mark
			InfoText.DisplayText = EnemyDatabase[CurrentEnemyIndex].EnemyInfo.Substring(0, EnemyDatabase[CurrentEnemyIndex].EnemyInfo.IndexOf('#')) + " # # Defeat (or be defeated by) an enemy of this type to unlock it in the practice area";
			InfoText.UpdateDisplay();
			ScreenRenderer.material = LockImage;
			Screen.ChangeScreen();
			KillText.DisplayText = "";
			KillText.UpdateDisplay();
		}
	}

	public PracticeAreaMusicController MusicController;
	public AudioSource[] Alarms;
	public AudioSource BeepSource;
	public AudioClip ReadyBeep;
	public AudioClip CancelBeep;
	//a few SpawnObjects that correspond to the areas where the enemies actuallly spawn
	public Transform[] EnemySpawnLocations;
	//a render whose teture is changed when stuff happens like a screen glitch
	public Renderer ScreenRenderer;
	public GlitchScreen Screen; //for the glitch effect
	public ASCIIText InfoText;
	public ASCIIText CountText;
	public ASCIIText KillText;
	public ASCIIText CountDownText;
	public EnemyData[] EnemyDatabase;//Contains the data of the enemies in the db. If none of thw rest of the below code's working, remember this first
	public Material LockImage;
	//button material states
	public Material ButtonGreen;
	public Material ButtonYellow;
	public Material ButtonGrey;
	public Material ButtonRed;
	public Renderer LongButtonRenderer;
	public Renderer[] NextButtonRenderers;
	//buttons to change the info on the screen
	public Pressable PrevButton;
	public Pressable NextButton;
	public Pressable StartButton;
	public Pressable MoreButton;
	public Pressable LessButton;
	public GameObject[] OnLights;
	public GameObject[] OffLights;
	int CurrentEnemyIndex = 0;//index of the current enemy, for instancing and to display info, in the array above
	/// <summary>
	/// Counts the beeps played in the current countdown, 0 to 3.
	/// </summary>
	int ReadyBeeps = 0;//when it hits three you know they've started
	private bool IsStarting = false;
}
