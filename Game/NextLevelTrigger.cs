/*
 * Moves the player from one map scene to the next when they stand in its trigger volume,
 * optionally only once every enemy is dead. Entering starts a screen fade, and ChangeLevel runs
 * when the fade-out finishes. ChangeLevel first adjusts player and run state from the inspector
 * flags. It then either writes a pending save and sends the player to the headquarters scene,
 * restores a stored save, or awards map-completion achievements. Under the ChaosCompound mutator
 * it also deals random guns, ammo and the next map from a static pool shared by every trigger, and
 * finally swaps scenes and removes itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NextLevelTrigger : MonoBehaviour
{
    /// <summary>
    /// Scene to load next. If left empty, ChangeLevel takes it from the current map's NextMapName.
    /// ChangeLevel overwrites it when saving, loading or drawing a random map.
    /// </summary>
    public string NextMapName = "";
    /// <summary>
    /// When true, ChangeLevel adds one to the controller's MapsCleared count.
    /// </summary>
    public bool IncreaseCompletedMapCount = true;
    /// <summary>
    /// Copied onto the player's Damageable as IsImmortal at the end of ChangeLevel, so false also
    /// clears any earlier immortality.
    /// </summary>
    public bool StartLevelAsImmortal = false;
    /// <summary>
    /// When true, the trigger waits until the current map reports all enemies dead. OnTriggerStay
    /// keeps rechecking this while the player remains inside.
    /// </summary>
    public bool RequireAllEnemiesDead = false;
    public bool ClearPlayerState = false;
    public bool ResetPlayerAmmo = false;
    public bool ResetPlayerWeapons = false;
    public bool ReplenishPlayerHealth = false;
    /// <summary>
    /// Ends a loop of the run: it unlocks Spicy on Hard or above, records mutator progress and the
    /// completion count, and may unlock the Dart Gun.
    /// </summary>
    public bool IncreaseLoop = false;
    /// <summary>
    /// Set on the first activation so the fade subscription is added only once.
    /// </summary>
    bool Triggered = false;
    bool PlayerHasBow = false;

    /// <summary>
    /// Remaining maps for ChaosCompound runs. It is static, so it is shared by all triggers and
    /// survives scene loads. ResetMapList or a saved list fills it, and each draw removes one
    /// entry.
    /// </summary>
    static List<string> AllMaps = new List<string>();
    /// <summary>
    /// True while at least 14 of the 15 entries that ResetMapList adds remain, that is, right after
    /// a reset or after the first draw.
    /// </summary>
    public static bool IsNewRandomMap { get { return AllMaps.Count >= 14; } }

    /// <summary>
    /// Uses Stay rather than a one-shot enter, so a player already standing inside is caught once
    /// the last enemy dies.
    /// </summary>
    private void OnTriggerStay(Collider collider)
    {
        if (Triggered)
            return;

        if (collider.GetComponent<PlayerController>() == null)
            return;

        // Equivalent to !RequireAllEnemiesDead || AllEnemiesDead(). AllEnemiesDead is only queried
        // when the requirement is on.
        if ((RequireAllEnemiesDead && Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead()) || !RequireAllEnemiesDead)
        {
            Triggered = true;
            // ChangeLevel is attached before FadeOut starts, so it is in place when the fade
            // reports completion. ChangeLevel removes the subscription itself.
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.OnFadeOutComplete += ChangeLevel;
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.FadeOut();
        }
    }

    /// <summary>
    /// Sets the compound bow loadout: three green ammo, with every other listed type emptied. Runs
    /// on every level change under that mutator.
    /// </summary>
    void SetCompoundBowAmmo()
    {
        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.SetAmmo(AmmoType.Green, 3);
        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.SetAmmo(AmmoType.Orange, 0);
        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.SetAmmo(AmmoType.Purple, 0);
        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.SetAmmo(AmmoType.Red, 0);
    }

    /// <summary>
    /// Refills the ChaosCompound pool in a fixed order with the boss map last. GetRandomMapName
    /// relies on that order.
    /// </summary>
    void ResetMapList()
    {
        AllMaps.Clear();
        AllMaps.Add("map01_sewers");
        AllMaps.Add("map01_sewers_b");
        AllMaps.Add("map02_lobby");
        AllMaps.Add("map02_lobby_b");
        AllMaps.Add("map03_distribution");
        AllMaps.Add("map03_distribution_b");
        AllMaps.Add("map04_offices");
        AllMaps.Add("map04_offices_b");
        AllMaps.Add("map05_chemical");
        AllMaps.Add("map05_chemical_b");
        AllMaps.Add("map06_labs");
        AllMaps.Add("map06_labs_b");
        AllMaps.Add("map07_executive");
        AllMaps.Add("map07_executive_b");
        AllMaps.Add("map08_bossbattle");
    }

    /// <summary>
    /// Removes and returns one map from the front of the pool. The exclusive upper bound Min(Count
    /// - 1, 6) means only the first six entries can be drawn, and the last entry is never drawn
    /// until it is the only one left. With 15 maps the index is 0..5, with 2 maps it is 0, and with
    /// 1 map Range(0, 0) yields 0. So map08_bossbattle comes up only after every other map is gone.
    /// </summary>
    string GetRandomMapName()
    {
        int randomMapIndex = Random.Range(0, Mathf.Min(AllMaps.Count - 1, 6));
        if (AllMaps.Count > 0)
        {
            string randomMapName = AllMaps[randomMapIndex];
            AllMaps.RemoveAt(randomMapIndex);
            return randomMapName;
        }

        Debug.LogError("No maps left in list!");
        return "map00_headquaters";
    }

    /// <summary>
    /// Submits achievements for a finished map: one for each _b variant map, up to three for the
    /// boss map, and AdInfinitum for any map once the loop count is above zero.
    /// </summary>
    void SetMapComplete(string completedMapName)
    {
        if (completedMapName == "map01_sewers_b")
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Stinky);
        }
        else if (completedMapName == "map02_lobby_b")
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.DifficultCustomer);
        }
        else if (completedMapName == "map03_distribution_b")
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.HadACrateTime);
        }
        else if (completedMapName == "map04_offices_b")
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.ManageThis);
        }
        else if (completedMapName == "map05_chemical_b")
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Processed);
        }
        else if (completedMapName == "map06_labs_b")
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.CitizenScience);
        }
        else if (completedMapName == "map07_executive_b")
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.CorporateRestructuring);
        }
        else if (completedMapName == "map08_bossbattle")
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Helicopterminated);
            // Untouchable needs a boss clear with no hits taken during the current loop.
            if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopHitsTaken == 0)
            {
                AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Untouchable);
            }
            if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BlueWeaponTouched)
            {
                AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.NonEmergency);
            }
        }

        // Checked for every map name passed in, including names that match no branch above.
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.Loop > 0)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.AdInfinitum);
        }
    }

    /// <summary>
    /// Runs once the fade-out completes. The flag-driven resets come first. Next comes the save,
    /// load or achievement branch, which may change ActiveMutator and NextMapName before the
    /// ChaosCompound block reads them. The scene swap comes last so it loads the final NextMapName.
    /// </summary>
    public void ChangeLevel()
    {
        // Leaving headquarters for the first map in monthly challenge mode drops the mutator and
        // reapplies the current difficulty through ChangeDifficulty.
        if (NextMapName == "map01_sewers")
        {
            if (Singleton<GlobalGameInfo>.Instance.CurrentMapName == "map00_headquaters")
            {
                if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MonthlyChallengeMode)
                {
                    Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator = Mutator.None;
                    Singleton<GlobalGameInfo>.Instance.ChangeDifficulty(Singleton<GlobalGameInfo>.Instance.GetDifficulty());
                }
            }
        }

        // Unsubscribes so later fade-outs do not call back into this trigger, which destroys
        // itself at the end.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.OnFadeOutComplete -= ChangeLevel;

        // Runs for a fresh run state or a pending save: powerup effects are turned off, the spawn
        // weapon is cleared and a new seed is drawn. In the save case, this new seed is what
        // SetSeed stores below.
        if (ClearPlayerState || Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange)
        {
            // A pending save writes the run time first and zeroes it after saving.
            if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange)
            {
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RunTime = 0.0f;
            }
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ShieldPowerupEffect.SetActive(false);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.FreeReloadPowerupEffect.SetActive(false);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.PreviousSpawnWeapon = null;
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeed = TextToNumber.GenerateRandomSeed();
        }

        if (ResetPlayerAmmo)
        {
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.ResetAmmo();
        }

        if (ResetPlayerWeapons)
        {
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.ResetWeapons();
        }

        // Compound bow runs: a player without a bow gets a full inventory reset first, and ammo is
        // forced to the bow loadout either way.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.CompoundBow)
        {
            if (!Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.HasBow())
            {
                Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.Reset();
            }

            SetCompoundBowAmmo();
        }

        // Hands without a weapon are told to UnGrab, while hands holding a weapon keep their grip.
        foreach (var grabber in Singleton<GlobalGameInfo>.Instance.VRSpaceObject.GetComponentsInChildren<Grabber>())
        {
            if (!grabber.HasWeaponInHand)
            {
                grabber.UnGrab();
            }
        }

        foreach (var offsetter in Singleton<GlobalGameInfo>.Instance.VRSpaceObject.GetComponentsInChildren<ViveChildOffsetter>())
        {
            offsetter.UpdatePosition();
        }

        if (ReplenishPlayerHealth)
        {
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.GetComponent<Damageable>().Reset();
        }

        if (IncreaseLoop)
        {
            // Spicy is unlocked once, the first time a loop ends on Hard or above.
            if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() >= GlobalGameInfo.Difficulty.Hard && !Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SpicyUnlocked)
            {
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetSpicyUnlocked();
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Spicy Difficulty Unlocked");
            }

            var mutatorFlags = SaveFile.MutatorFlagFromMutator(Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator);
            // Progress for the active mutator's flag is recorded as the difficulty's enum value
            // plus one.
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMutatorProgress(mutatorFlags, (byte)(Singleton<GlobalGameInfo>.Instance.GetDifficulty() + 1));

            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddToCompletionCount();
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.IncreaseLoop();

            // Finishing a loop with DamageAmplifier active unlocks the Dart Gun once. Later loops
            // find it already unlocked and show no message.
            if (mutatorFlags == SaveFile.MutatorUnlockFlags.DamageAmplifier)
            {
                if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.DartGun))
                {
                    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.DartGun);
                    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Dart Gun Unlocked");
                }
            }
        }

        if (IncreaseCompletedMapCount)
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapsCleared++;
        }

        // An empty NextMapName falls back to the map's own setting. This must come before the save
        // branch, which stores NextMapName as the resume point.
        if (NextMapName == "" && Singleton<GlobalGameInfo>.Instance.Map != null)
        {
            NextMapName = Singleton<GlobalGameInfo>.Instance.Map.NextMapName;
        }

        // Cleared here. Only the load branch or the ChaosCompound block below refill it.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns = null;
        // Save branch: awards achievements for the map just finished, snapshots player and loop
        // state into GameSaveData, then sends the player to headquarters with a reset player and
        // no mutator. The flag is cleared first so this runs once.
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange)
        {

            SetMapComplete(Singleton<GlobalGameInfo>.Instance.CurrentMapName);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange = false;
            SaveFile.GameSaveData saveData = new SaveFile.GameSaveData();
            saveData.PlayerHP = (byte) Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.DamageableComponent.GetCurrentHealth();

            InventoryManager inventory = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory;
            saveData.PurpleAmmo = (byte)inventory.NumPurpleAmmo;
            saveData.RedAmmo = (byte)inventory.NumRedAmmo;
            saveData.OrangeAmmo = (byte)inventory.NumOrangeAmmo;
            saveData.GreenAmmo = (byte)inventory.NumGreenAmmo;

            saveData.LeftHandGun = (ushort)SaveFile.ConvertToWeaponUnlockFlags(inventory.EquippedWeaponControllerLeft);
            // A single gun held in both hands is recorded only under LeftHandGun, and RightHandGun
            // stays 0.
            if (inventory.EquippedWeaponControllerLeft != inventory.EquippedWeaponControllerRight)
            {
                saveData.RightHandGun = (ushort)SaveFile.ConvertToWeaponUnlockFlags(inventory.EquippedWeaponControllerRight);
            }
            else
            {
                saveData.RightHandGun = 0;
            }

            saveData.StoredGun = (ushort)SaveFile.ConvertToWeaponUnlockFlags(inventory.StoredWeaponController);
            saveData.SavedDifficulty = Singleton<GlobalGameInfo>.Instance.GetDifficulty();
            saveData.Kills = (ushort)Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopKills;
            saveData.HitsTaken = (ushort) Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopHitsTaken;
            saveData.Loop = (byte) Singleton<GlobalGameInfo>.Instance.GameControllerInstance.Loop;
            saveData.NextMapName = NextMapName;
            saveData.SavedMutator = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSettings.ActiveMutator;
            GunController[] storedWeaponControllers = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponControllers;
            // Stored guns past index 0 go to ExtraStoredGuns. With 3 stored controllers the count
            // is 2, and entries 1 and 2 fill slots 0 and 1. With 0 or 1 stored controllers the
            // count is 0 and the array is left unset.
            saveData.ExtraStoredGunCount = (byte) Mathf.Max(storedWeaponControllers.Length - 1, 0);
            if (saveData.ExtraStoredGunCount > 0)
            {
                saveData.ExtraStoredGuns = new ushort[saveData.ExtraStoredGunCount];                
                for (int i = 1; i < storedWeaponControllers.Length; i++)
                {
                    saveData.ExtraStoredGuns[i - 1] = (ushort)SaveFile.ConvertToWeaponUnlockFlags(storedWeaponControllers[i]);
                }
            }
            saveData.BlueWeaponTouched = (byte)(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BlueWeaponTouched ? 1 : 0);
            saveData.MinigunTouched = (byte)(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MinigunTouched ? 1 : 0);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetRunTime(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RunTime);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMapsCleared((ushort)Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapsCleared);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetSeed(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeed);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SaveBonusPoints = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ScoreBonus;
            // Only ChaosCompound runs persist the remaining map pool, which the load branch
            // restores into AllMaps.
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ChaosCompound)
            {
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMapList(AllMaps.ToArray());
            }
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetSaveData(saveData);
            Debug.Log("Saved as " + NextMapName);
            // The resume map is already in saveData, so the scene loaded now is headquarters.
            NextMapName = "map00_headquaters";
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Reset();
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSettings.ActiveMutator = Mutator.None;
            foreach (var radar in Singleton<GlobalGameInfo>.Instance.VRSpaceObject.GetComponentsInChildren<MiniMap>(true))
            {
                radar.Reset();
            }
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RunTime = 0.0f;
        }
        else if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsSaveDataAvailable && NextMapName != "map00_headquaters" && NextMapName != "practice_area" && NextMapName != "StartArea")
        {
            // Load branch: runs when a save exists and the next map is not headquarters,
            // practice_area or StartArea. Challenge mode is switched off, and the save is cleared
            // at the end whether or not its scene could be loaded.
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MonthlyChallengeMode = false;
            SaveFile.GameSaveData saveData = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetSaveData();
            // A scene name the build cannot load is logged and ignored, so NextMapName and player
            // state stay as they were.
            if (IsValidScene(saveData.NextMapName))
            {
                // Restoring ActiveMutator here lets the ChaosCompound block below act on a resumed
                // ChaosCompound run.
                Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Reset();
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSettings.ActiveMutator = saveData.SavedMutator;
                NextMapName = saveData.NextMapName;
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopKills = saveData.Kills;
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopHitsTaken = saveData.HitsTaken;
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.Loop = saveData.Loop;
                Singleton<GlobalGameInfo>.Instance.ChangeDifficulty(saveData.SavedDifficulty);
                InventoryManager inventory = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory;
                GameObject weapon1 = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GetWeaponObject((SaveFile.WeaponUnlockFlags) saveData.LeftHandGun);
                GameObject weapon2 = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GetWeaponObject((SaveFile.WeaponUnlockFlags) saveData.RightHandGun);
                GameObject weapon3 = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GetWeaponObject((SaveFile.WeaponUnlockFlags) saveData.StoredGun);
                // Guns are packed into SaveGuns in the order left, right, stored, then extras,
                // skipping any for which GetWeaponObject returns null. For example, left and
                // stored found, right null and one extra found gives a three-entry array. If none
                // are found, SaveGuns stays null.
                int weaponCount = 0;
                GameObject[] extraStoredGuns = null;

                if (weapon1 != null)
                {
                    weaponCount++;
                }

                if (weapon2 != null)
                {
                    weaponCount++;
                }

                if (weapon3 != null)
                {
                    weaponCount++;
                }

                GameObject[] extraGuns = new GameObject[saveData.ExtraStoredGunCount];
                for (int i = 0; i < saveData.ExtraStoredGunCount; i++)
                {
                    extraGuns[i] = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GetWeaponObject((SaveFile.WeaponUnlockFlags)saveData.ExtraStoredGuns[i]);
                    if (extraGuns[i] != null)
                    {
                        weaponCount++;
                    }
                }

                if (weaponCount > 0)
                {
                    extraStoredGuns = new GameObject[weaponCount];
                    int currentWeapon = 0;
                    if (weapon1 != null)
                    {
                        extraStoredGuns[currentWeapon] = weapon1;
                        currentWeapon++;
                    }

                    if (weapon2 != null)
                    {
                        extraStoredGuns[currentWeapon] = weapon2;
                        currentWeapon++;
                    }

                    if (weapon3 != null)
                    {
                        extraStoredGuns[currentWeapon] = weapon3;
                        currentWeapon++;
                    }

                    foreach (var extraGun in extraGuns)
                    {
                        if (extraGun != null)
                        {
                            extraStoredGuns[currentWeapon] = extraGun;
                            currentWeapon++;
                        }
                    }
                }
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns = extraStoredGuns;

                inventory.SetAmmo(AmmoType.Purple, saveData.PurpleAmmo);
                inventory.SetAmmo(AmmoType.Red, saveData.RedAmmo);
                inventory.SetAmmo(AmmoType.Orange, saveData.OrangeAmmo);
                inventory.SetAmmo(AmmoType.Green, saveData.GreenAmmo);
                Damageable playerHealth = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.DamageableComponent;
                // ChangeHealth takes a delta: a saved 60 with a current 100 applies -40.
                playerHealth.ChangeHealth(saveData.PlayerHP - playerHealth.GetCurrentHealth());
                string[] mapList = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetMapList();
                // An empty or missing saved list leaves the current pool untouched.
                if (mapList != null && mapList.Length > 0)
                {
                    AllMaps.Clear();
                    foreach (string map in mapList)
                    {
                        AllMaps.Add(map);
                    }
                }
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RunTime = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.RunTimeInSeconds;
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapsCleared = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.MapsFullyCleared;
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeed = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.MapGeneratorSeed;
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ScoreBonus = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SaveBonusPoints;
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BlueWeaponTouched = saveData.BlueWeaponTouched > 0;
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MinigunTouched = saveData.MinigunTouched > 0;
            }
            else
            {
                Debug.LogError("Scene (" + saveData.NextMapName + ") could not be found! Loading data from a future build, or data corrupt");
            }
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ClearSaveData();
        }
        else if (Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "map00_headquaters" && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "practice_area" && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "the_end" && NextMapName != "map00_headquaters" && NextMapName != "practice_area" && NextMapName != "StartArea")
        {
            // Plain map exit with no save activity. Achievements are awarded only when a map is
            // loaded and neither the current nor the next scene is a hub, practice, start or end
            // scene as listed.
            SetMapComplete(Singleton<GlobalGameInfo>.Instance.CurrentMapName);
        }

        // ChaosCompound: weapons are reset and two random base guns are handed out through
        // SaveGuns, followed by a random next map and random ammo.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ChaosCompound)
        {
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.ResetWeapons();

            GameObject[] weaponPrefabs = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BaseWeapons;
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns = new GameObject[] { null, null };
            // Picks two different indices when there are at least two prefabs, because rand2 skips
            // over rand1. With 4 prefabs and rand1 = 2, rand2 is drawn from 0..2, and a 2 becomes
            // 3. With one prefab, rand2 goes from 0 to 1 and then wraps back to 0, so both slots
            // get the same gun.
            int rand1 = Random.Range(0, weaponPrefabs.Length);
            int rand2 = Random.Range(0, weaponPrefabs.Length - 1);
            if (rand2 >= rand1)
            {
                rand2++;
            }
            if (rand2 >= weaponPrefabs.Length)
            {
                rand2 = 0;
            }
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns[0] = weaponPrefabs[rand1];
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns[1] = weaponPrefabs[rand2];

            // Starting at the first map refills the pool before drawing, so a new run can reach
            // every map.
            if (NextMapName == "map01_sewers")
            {
                ResetMapList();
            }

            // Hub, practice, end and start scenes are kept as they are. Any other target is
            // replaced by a draw from the pool.
            if (NextMapName != "map00_headquaters" && NextMapName != "practice_area" && NextMapName != "the_end" && NextMapName != "StartArea")
            {
                NextMapName = GetRandomMapName();
            }

            foreach (var ammoType in InventoryManager.AmmoTypes)
            {
                int startAmmo = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StartAmmo(ammoType);
                int maxAmmo = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.MaxAmmo(ammoType);
                // The boss map starts with full ammo. Elsewhere the exclusive int upper bound
                // gives startAmmo + 1 through maxAmmo - 2; for example, start 2 and max 10 give
                // 3..8.
                if (NextMapName == "map08_bossbattle")
                {
                    Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.SetAmmo(ammoType, maxAmmo);
                }
                else
                {
                    Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.SetAmmo(ammoType, Random.Range(startAmmo + 1, maxAmmo - 1));
                }
            }
        }

        // The rig transform and every front-facing rotator, including inactive ones, are reset so
        // the player starts the new scene at the rig parent's origin.
        Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.localPosition = Vector3.zero;
        Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.localEulerAngles = Vector3.zero;
        foreach (var rotator in Singleton<GlobalGameInfo>.Instance.VRCameraRig.GetComponentsInChildren<FrontFacingRotator>(true))
        {
            rotator.Reset();
        }

        // The old map unloads asynchronously while the next one loads additively, so other loaded
        // scenes stay in place.
        SceneManager.UnloadSceneAsync(Singleton<GlobalGameInfo>.Instance.CurrentMapName);
        SceneManager.LoadScene(NextMapName, LoadSceneMode.Additive);

        // Map and CurrentMapInfo are cleared along with the name change, since both referred to
        // the map being unloaded.
        Singleton<GlobalGameInfo>.Instance.CurrentMapName = NextMapName;
        Singleton<GlobalGameInfo>.Instance.Map = null;
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapInfo = null;

        Damageable PlayerDamageable = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.gameObject.GetComponent<Damageable>();
        if (StartLevelAsImmortal)
        {
            PlayerDamageable.IsImmortal = true;
        }
        else
        {
            PlayerDamageable.IsImmortal = false;
        }

        // Removes only this component, so the trigger cannot fire again.
        Destroy(this);
    }

    /// <summary>
    /// True when the named scene can be loaded from this build.
    /// </summary>
    bool IsValidScene(string sceneName)
    {
        return Application.CanStreamedLevelBeLoaded(sceneName);
    }
}
