/*
 * Bridges gameplay code to Steam achievements. Callers queue achievements with
 * SubmitAchievementAsComplete at any time. Update waits until SteamManager reports Steam as
 * initialized and requests the user's current stats once. After the UserStatsReceived callback
 * sets the ready flag, Update drains the whole queue into SetAchievement calls followed by one
 * StoreStats. GetAchievementCount asks Steam about each enum value directly. The flags and queue
 * are static, so every instance shares them and the stats request is made only once per run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class AchievementWrapper : MonoBehaviour{
	static bool HasRequestedStats = false;
	static bool IsReadyToStoreStats = false;

	public enum AchievementName {
		Stinky,
		DifficultCustomer,
		HadACrateTime,
		ManageThis,
		Processed,
		CitizenScience,
		CorporateRestructuring,
		Helicopterminated,
		AdInfinitum,
		Untouchable,
		AccountedFor,
		GunCollector,
		WeaponsMaster,
		IAmBecomeDeath,
		GoodAsGold,
		NoU,
		ShishKebab,
		NonEmergency,
		Overzealous,
		Burgermeister,
		OutOfGum,
	}

    private static Queue<AchievementName> AchievementQueue = new Queue<AchievementName>();

	/// <summary>
	/// Maps each enum value to its Steam API name. The enum and this switch must stay in step,
	/// because every achievement call goes through this lookup.
	/// </summary>
	private static string GetAchievementID(AchievementName achievement) {
		switch (achievement) {
			case AchievementName.Stinky:
				return "ACH_SEWERS";
			case AchievementName.DifficultCustomer:
				return "ACH_RECEPTION";
			case AchievementName.HadACrateTime:
				return "ACH_WAREHOUSE";
			case AchievementName.ManageThis:
				return "ACH_OFFICE";
			case AchievementName.Processed:
				return "ACH_CHEMICAL";
			case AchievementName.CitizenScience:
				return "ACH_SCIENCE";
			case AchievementName.CorporateRestructuring:
				return "ACH_EXECUTIVE";
			case AchievementName.Helicopterminated:
				return "ACH_ROOFTOP";
			case AchievementName.AdInfinitum:
				return "ACH_LOOP";
			case AchievementName.Untouchable:
				return "ACH_NODAMAGE";
			case AchievementName.AccountedFor:
				return "ACH_ACCOUNTANT";
			case AchievementName.GunCollector:
				return "ACH_ALLGUNS";
			case AchievementName.WeaponsMaster:
				return "ACH_WEAPONMASTER";
			case AchievementName.IAmBecomeDeath:
				return "ACH_ENEMYMASTER";
			case AchievementName.GoodAsGold:
				return "ACH_GOLDLEADER";
			case AchievementName.NoU:
				return "ACH_REFLECTTANK";
			case AchievementName.ShishKebab:
				return "ACH_KEBAB";
			case AchievementName.NonEmergency:
				return "ACH_NOBLUE";
			case AchievementName.Overzealous:
				return "ACH_NOAMMO";
			case AchievementName.Burgermeister:
				return "ACH_BURGER";
			case AchievementName.OutOfGum:
				return "ACH_BOOSTER";
		}
		return "";
	}

	public static int GetAchievementCount() {
		AchievementName[] achievements = (AchievementName[])System.Enum.GetValues(typeof(AchievementName));
		int achievementCount = 0;
		foreach(AchievementName achievement in achievements) {
			bool completed = false;
			// An achievement is counted only when Steam both answers the query and reports it
			// unlocked.
			if (SteamUserStats.GetAchievement(GetAchievementID(achievement), out completed) && completed) {
				achievementCount++;
			}
		}
		return achievementCount;
	}

	public static void SubmitAchievementAsComplete(AchievementName achievement) {
        AchievementQueue.Enqueue(achievement);
	}

	/// <summary>
	/// Held in a static field so the callback registration stays referenced after Start returns.
	/// </summary>
	private static Callback<UserStatsReceived_t> UserStatsRequestResult;
	void Start() {
		UserStatsRequestResult = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
	}

	// Update is called once per frame
	void Update(){
		if (SteamManager.Initialized) {
			if (!HasRequestedStats) {
				SteamUserStats.RequestCurrentStats();
				HasRequestedStats = true;
			} else if (IsReadyToStoreStats && AchievementQueue.Count > 0) {
				while (AchievementQueue.Count > 0) {
					SteamUserStats.SetAchievement(GetAchievementID(AchievementQueue.Dequeue()));
				}
				SteamUserStats.StoreStats();
			}
		}
	}

	public void OnUserStatsReceived(UserStatsReceived_t pCallback) {
		IsReadyToStoreStats = true;
	}
}
