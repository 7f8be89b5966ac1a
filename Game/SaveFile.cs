/*
 * Keeps a player's lasting progress and reads and writes it as a binary file of tagged chunks.
 * That progress covers weapon and mutator unlock bits, per-enemy and per-weapon kill tallies,
 * reload counts, mutator difficulty progress, counters, a snapshot of a run in progress and a map
 * list. Gameplay code calls the Add, Set and Get members during play; the counting methods test
 * unlock thresholds as they go, set the matching bit, post a message through the global game
 * controller and submit achievements. Save writes a header and then each chunk as a
 * length-prefixed name, a ushort payload length and the payload. Load reads the header, then hands
 * each chunk's bytes to a loader picked by name, so unknown or skipped chunks never shift the
 * reading position. Load ends by calling CheckAchievements so achievements already earned in
 * stored progress are submitted again.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;
using System.Text;

public class SaveFile {

	// the file spec
	private const byte FileVersion = 6;

	/// <summary>
	/// Each weapon owns one bit of the 16-bit mask weaponUnlocks1, so the values are powers of two
	/// and Minigun at 0x8000 is the highest bit a ushort holds. The same values are written as
	/// two-byte IDs in the weapon kill and reload chunks, so changing a value changes which weapon
	/// an older file's entries are read back as.
	/// </summary>
	public enum WeaponUnlockFlags: int {
		NoWeapon 					= 0x0000,
		AssaultRifle				= 0x0001,
		Bouncer						= 0x0002,
		LaserRifle					= 0x0004,
		RocketLauncher 				= 0x0008,
		BlastPistol 				= 0x0010,
		Revolver 					= 0x0020,
		DartGun 					= 0x0040,
		SonicPulseGenerator 		= 0x0080,
		StickyLauncher 				= 0x0100,
		LaserPistol					= 0x0200,
		SMG							= 0x0400,
		DoubleShotgun				= 0x0800,
		Railgun						= 0x1000,
		GrenadePistol				= 0x2000,
		PlasmaPistol				= 0x4000,
		Minigun						= 0x8000
	}

	/// <summary>
	/// These values are bits of the byte mutatorUnlocks1 and, cast to byte, the mutator key of each
	/// mutator progress chunk; SetUnlocked and IsUnlocked both cast to byte before touching the
	/// mask.
	/// </summary>
	public enum MutatorUnlockFlags: int {
		GunMagnet					= 0x01,
		DamageAmplifier				= 0x02,
		PeoplePopulator 			= 0x04,
		OldSchooler 				= 0x08,
		ChaosCompound 				= 0x10,
		CompoundBow 				= 0x20,
		ExtraArms 					= 0x40,
		PlaceHolder7 				= 0x80,
		PlaceHolder8				= 0x100,
		PlaceHolder9				= 0x200,
		PlaceHolder10				= 0x400
	}
    /// <summary>
    /// These are plain numeric IDs, not bit flags. They key the EnemyKills list and are written as
    /// a single byte in each enemy kill chunk, so stored IDs fit in 0 to 255, with Helicopter at
    /// 201 the largest. The Total*Kills properties group the codes by hand, for example the guard
    /// codes 11 to 13, so a new variant counts toward a group total only once it is added to that
    /// property.
    /// </summary>
    public enum EnemyIDCode: int
    {
        BlueDrone                   = 1,
        PurpleDrone                 = 2,
        GreenDrone                  = 3,
        BlueGuard                   = 11,
        PurpleGuard                 = 12,
        RedGuard                    = 13,
        BlueElite                   = 21,
        PurpleElite                 = 22,
        RedElite                    = 23,
        BlueSecurity                = 31,
        BlueStalker                 = 32,
        OrangeStalker               = 33,
        Rat                         = 101,
        KANi                        = 102,
        BoosterBruce                = 103,
        Accountant                  = 104,
        SpiderTank                  = 105,
        Hazmat                      = 106,
        GoldLeader                  = 107,
        Helicopter                  = 201
    }


    /// <summary>
    /// Each ending is one bit of the EndingsSeen byte. SetEndingSeen ORs the bit in, so marking the
    /// same ending twice changes nothing.
    /// </summary>
    public enum EndingFlags
    {
        EasyEnding = 0x01,
        MediumEnding = 0x02,
        HardEnding = 0x04
    }
    /// <summary>
    /// Sets the menu-opened flag, the teleport count and each reload count back to zero. Reload
    /// entries stay in the list with a count of 0, so Save still writes one reload chunk for each
    /// of them, now carrying zero.
    /// </summary>
    public void ResetTutorials()
    {
        MenuOpened = false;
        TeleportCount = 0;
        foreach (WeaponReloadData reload in WeaponReloads)
            reload.NumReloads = 0;
    }
    public bool HasOpenedMenu()
    {
        return MenuOpened;
    }
    public void SetMenuOpened()
    {
        MenuOpened = true;
    }
    public void SetEndingSeen(EndingFlags ending)
    {
        // The enum value is cast to byte and ORed in; for example, easy then hard leaves
        // EndingsSeen at 0x05.
        EndingsSeen |= (byte)ending;
    }
    public bool HasSeenEnding(EndingFlags ending)
    {
        return (EndingsSeen & (byte)ending) != 0;
    }
    /// <summary>
    /// Tests the three ending bits one by one and counts those that are set. For example,
    /// EndingsSeen 0x05 (easy and hard) gives 2. Any other bits in the byte are ignored, so the
    /// result is always between 0 and 3.
    /// </summary>
    public int GetNumEndingsSeen()
    {
        int numEndings = 0;
        if (HasSeenEnding(EndingFlags.EasyEnding))
            numEndings++;

        if (HasSeenEnding(EndingFlags.MediumEnding))
            numEndings++;

        if (HasSeenEnding(EndingFlags.HardEnding))
            numEndings++;

        return numEndings;
    }




    /// <summary>
    /// Maps the gameplay Mutator enum to its unlock bit case by case. A Mutator without a case
    /// yields 0, which matches no named flag: IsUnlocked on that result returns false and
    /// SetUnlocked leaves the mask unchanged.
    /// </summary>
    public static MutatorUnlockFlags MutatorFlagFromMutator(Mutator mutator)
    {
        switch (mutator)
        {
            case (Mutator.ChaosCompound):
                return MutatorUnlockFlags.ChaosCompound;
            case (Mutator.CompoundBow):
                return MutatorUnlockFlags.CompoundBow;
            case (Mutator.DamageAmplifier):
                return MutatorUnlockFlags.DamageAmplifier;
            case (Mutator.ExtraArms):
                return MutatorUnlockFlags.ExtraArms;
            case (Mutator.GunMagnet):
                return MutatorUnlockFlags.GunMagnet;
            case (Mutator.OldSchooler):
                return MutatorUnlockFlags.OldSchooler;
            case (Mutator.PeoplePopulator):
                return MutatorUnlockFlags.PeoplePopulator;
            default:
                break;
        }
        return 0;
    }



    /// <summary>
    /// True only when each of the fifteen weapons listed has at least 200 kills in WeaponKills.
    /// AddKill(WeaponUnlockFlags) reads it before and after counting so WeaponsMaster is submitted
    /// on the kill that crosses the line, and CheckAchievements reads it after a load.
    /// </summary>
    bool HasGoldOnEveryWeaponTrophy
    {
        get
        {
            if ((GetKills(SaveFile.WeaponUnlockFlags.AssaultRifle) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.BlastPistol) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.Bouncer) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.DartGun) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.DoubleShotgun) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.GrenadePistol) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.LaserPistol) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.LaserRifle) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.PlasmaPistol) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.Railgun) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.Revolver) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.RocketLauncher) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.SMG) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.SonicPulseGenerator) >= 200) &&
                (GetKills(SaveFile.WeaponUnlockFlags.StickyLauncher) >= 200))
                return true;

            return false;
        }
    }

    /// <summary>
    /// Group bars use the Total* sums, so 100 blue, 100 purple and no green drones meet the
    /// 200-drone bar; single enemy types use GetKills directly. KANi needs 40 and blue security
    /// 100, while the other named types need 20 each. AddKill(EnemyIDCode) compares this before and
    /// after a kill so that IAmBecomeDeath is submitted once, on the crossing kill.
    /// </summary>
    bool HasGoldOnEveryEnemyTrophy
    {
        get
        {
            if ((TotalDroneKills >= 200) &&
                (TotalGuardKills >= 300) &&
                (TotalEliteKills >= 200) &&
                (GetKills(SaveFile.EnemyIDCode.BlueSecurity) >= 100) &&
                (TotalStalkerKills >= 100) &&
                (GetKills(SaveFile.EnemyIDCode.Rat) >= 20) &&
                (GetKills(SaveFile.EnemyIDCode.KANi) >= 40) &&
                (GetKills(SaveFile.EnemyIDCode.BoosterBruce) >= 20) &&
                (GetKills(SaveFile.EnemyIDCode.Accountant) >= 20) &&
                (GetKills(SaveFile.EnemyIDCode.SpiderTank) >= 20) &&
                (GetKills(SaveFile.EnemyIDCode.Hazmat) >= 20) &&
                (GetKills(SaveFile.EnemyIDCode.Helicopter) >= 20) &&
                (GetKills(SaveFile.EnemyIDCode.GoldLeader) >= 20))
                return true;

            return false;
        }
    }

    /// <summary>
    /// Submits every achievement whose condition already holds in the current data. It is called at
    /// the end of Load however reading went, so the same achievements are submitted again on each
    /// load. A single completed run is enough for the eight achievements in the first block, and
    /// the rest test single counters or the aggregate properties. Burgermeister uses &gt;= 100
    /// here, while AddBurgerEaten fires only at exactly 100, so counts restored above 100 are still
    /// covered.
    /// </summary>
    void CheckAchievements()
    {
        if (TimesCompleted() > 0)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Stinky);
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.DifficultCustomer);
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.HadACrateTime);
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.ManageThis);
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Processed);
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.CitizenScience);
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.CorporateRestructuring);
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Helicopterminated);
        }
        if (GetMutatorProgress(SaveFile.MutatorUnlockFlags.DamageAmplifier) > 0)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Untouchable);
        }
        if (GetKills(SaveFile.EnemyIDCode.Accountant) > 0)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.AccountedFor);
        }
        if (EveryWeaponUnlocked)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.GunCollector);
        }
        if (HasGoldOnEveryWeaponTrophy)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.WeaponsMaster);
        }
        if (HasGoldOnEveryEnemyTrophy)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.IAmBecomeDeath);
        }
        if (GetKills(EnemyIDCode.GoldLeader) > 0)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.GoodAsGold);
        }
        if (BurgersEaten >= 100)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Burgermeister);
        }
        if (GetKills(EnemyIDCode.BoosterBruce) > 0)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.OutOfGum);
        }
    }

    /// <summary>
    /// Counts a finished run. When the count reaches 3 and ChaosCompound is still locked, it
    /// unlocks and a message is posted; the IsUnlocked guard keeps the message to one time. Counts
    /// 1 and 2 only count, and later counts see the mutator already unlocked.
    /// </summary>
    public void AddToCompletionCount()
    {
        CompletionCount++;
        if (CompletionCount >= 3 && !IsUnlocked(MutatorUnlockFlags.ChaosCompound))
        {
            SetUnlocked(MutatorUnlockFlags.ChaosCompound);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Chaos Compound Mutator Unlocked");
        }
    }

    public ushort TimesCompleted()
    {
        return CompletionCount;
    }

    /// <summary>
    /// Counts a death. The tenth death unlocks DamageAmplifier if it is still locked, with the same
    /// one-time guard as completions, so deaths 1 to 9 only count.
    /// </summary>
    public void AddToDeathCount()
    {
        DeathCount++;
        if (DeathCount >= 10 && !IsUnlocked(MutatorUnlockFlags.DamageAmplifier))
        {
            SetUnlocked(SaveFile.MutatorUnlockFlags.DamageAmplifier);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Damage Amplifier Mutator Unlocked");
        }
    }

    public ushort TimesDied()
    {
        return DeathCount;
    }

    /// <summary>
    /// Unlike kills and burgers, teleports are counted everywhere, including the practice area;
    /// ResetTutorials sets the count back to zero.
    /// </summary>
    public void AddToTeleportCount()
    {
        TeleportCount++;
    }

    public ushort TimesTeleported()
    {
        return TeleportCount;
    }

    /// <summary>
    /// Overwrites the count directly and runs no achievement check; a restored count of 100 or more
    /// is picked up by CheckAchievements on the next load.
    /// </summary>
    public void SetBurgersEaten(ushort count)
    {
        BurgersEaten = count;
    }
    /// <summary>
    /// Burgers count only while a map is loaded and the current map is not the practice area. The
    /// achievement check uses equality, so it fires only on the step from 99 to 100; a count
    /// already past 100 is handled by CheckAchievements instead.
    /// </summary>
    public void AddBurgerEaten()
    {
        if (Singleton<GlobalGameInfo>.Instance.Map == null || Singleton<GlobalGameInfo>.Instance.CurrentMapName == "practice_area")
            return;

        BurgersEaten++;
        if (BurgersEaten == 100)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Burgermeister);
        }
    }

    /// <summary>
    /// Read-only view of the same counter that SetBurgersEaten, AddBurgerEaten and the burgers
    /// chunk write.
    /// </summary>
    public ushort NumberBurgersEaten
    {
        get
        {
            return BurgersEaten;
        }
    }


    /// <summary>
    /// Backed by IsChallengeModeUnlocked, which Save always writes as a one-byte chunk holding 1 or
    /// 0.
    /// </summary>
    public bool ChallengeModeUnlocked
    {
        get
        {
            return IsChallengeModeUnlocked;
        }
        set
        {
            IsChallengeModeUnlocked = value;
        }
    }
    /// <summary>
    /// Stored as-is; the maps-cleared chunk is written on every Save, including when the value is
    /// 0.
    /// </summary>
    public void SetMapsCleared(ushort mapsCleared)
    {
        MapsCleared = mapsCleared;
    }
    public ushort MapsFullyCleared
    {
        get
        {
            return MapsCleared;
        }
    }

    /// <summary>
    /// Stored as-is and always written by Save, even when zero, unlike the run time and bonus
    /// chunks, which are left out at zero.
    /// </summary>
    public void SetSeed(int seed)
    {
        RandomSeed = seed;
    }
    public int MapGeneratorSeed
    {
        get
        {
            return RandomSeed;
        }
    }
    /// <summary>
    /// Save leaves out the run time chunk when this is exactly 0, so a zero time is stored as the
    /// absence of the chunk and reads back as the field's current value, 0 on a fresh object.
    /// </summary>
    public void SetRunTime(float time)
    {
        RunTime = time;
    }
    /// <summary>
    /// Like the run time, a value of exactly 0 is not written, so a reset to zero is carried by
    /// leaving the chunk out.
    /// </summary>
    public float SaveBonusPoints
    {
        get
        {
            return BonusPoints;
        }
        set
        {
            BonusPoints = value;
        }
    }
    public float RunTimeInSeconds
    {
        get
        {
            return RunTime;
        }
    }
    /// <summary>
    /// One-way within gameplay: only loading a spicy chunk holding a zero byte sets the flag back
    /// to false.
    /// </summary>
    public void SetSpicyUnlocked()
    {
        IsSpicyUnlocked = true;
    }
    public bool SpicyUnlocked
    {
        get
        {
            return IsSpicyUnlocked;
        }
    }

    // Mutators

    public byte GetMutatorProgress(MutatorUnlockFlags mutator)
    {
        // Linear search on the byte value of the flag. It returns 0 both for a mutator never
        // recorded and for one recorded with 0, so callers cannot tell these apart.
        foreach (MutatorProgressData mutatorProgress in MutatorProgress)
        {
            if (mutatorProgress.Mutator == (byte)mutator)
            {
                return mutatorProgress.DiffcultyBeaten;
            }
        }

        return 0;
    }

    /// <summary>
    /// Keeps the highest difficulty seen. An existing entry only moves up: stored 2, then a call
    /// with 1 leaves 2, while a call with 3 raises it to 3. A mutator not yet in the list gets a
    /// new entry even when diffcultyBeaten is 0. The mutator progress loader goes through this
    /// method too, so duplicate progress chunks for one mutator merge to their maximum.
    /// </summary>
    public void SetMutatorProgress(MutatorUnlockFlags mutator, byte diffcultyBeaten)
    {
        foreach (MutatorProgressData mutatorProgress in MutatorProgress)
        {
            if (mutatorProgress.Mutator == (byte)mutator)
            {
                if (mutatorProgress.DiffcultyBeaten < diffcultyBeaten)
                {
                    mutatorProgress.DiffcultyBeaten = diffcultyBeaten;
                }
                return;
            }
        }

        MutatorProgressData newMutatorProgress = new MutatorProgressData();
        newMutatorProgress.Mutator = (byte)mutator;
        newMutatorProgress.DiffcultyBeaten = diffcultyBeaten;

        MutatorProgress.Add(newMutatorProgress);
    }

    // Kills

    public int TotalGuardKills
    {
        // Sums the three guard variants; 50 unlocks AssaultRifle, 150 is the silver bar and 300
        // the gold bar.
        get
        {
            return GetKills(SaveFile.EnemyIDCode.BlueGuard) +
                GetKills(SaveFile.EnemyIDCode.PurpleGuard) +
                GetKills(SaveFile.EnemyIDCode.RedGuard);
        }
    }

    /// <summary>
    /// Sums the two stalker codes; 30 unlocks LaserRifle, 50 is silver and 100 gold.
    /// </summary>
    public int TotalStalkerKills
    {
        get
        {
            return GetKills(SaveFile.EnemyIDCode.BlueStalker) +
                GetKills(SaveFile.EnemyIDCode.OrangeStalker);
        }
    }

    /// <summary>
    /// Sums the three elite variants; 50 unlocks LaserPistol, 100 is silver and 200 gold.
    /// </summary>
    public int TotalEliteKills
    {
        get
        {
            return GetKills(SaveFile.EnemyIDCode.BlueElite) +
                GetKills(SaveFile.EnemyIDCode.PurpleElite) +
                GetKills(SaveFile.EnemyIDCode.RedElite);
        }
    }

    /// <summary>
    /// Sums the three drone variants; 30 unlocks BlastPistol, 100 is silver and 200 gold.
    /// </summary>
    public int TotalDroneKills
    {
        get
        {
            return GetKills(SaveFile.EnemyIDCode.BlueDrone) +
                GetKills(SaveFile.EnemyIDCode.PurpleDrone) +
                GetKills(SaveFile.EnemyIDCode.GreenDrone);
        }
    }

    /// <summary>
    /// Sums kills with the three pistols; at 300 AddKill(WeaponUnlockFlags) unlocks CompoundBow.
    /// For example, 150 blast, 100 laser and 50 plasma pistol kills reach it.
    /// </summary>
    public int TotalBlueGunKills
    {
        get
        {
            return GetKills(SaveFile.WeaponUnlockFlags.BlastPistol) +
                GetKills(SaveFile.WeaponUnlockFlags.LaserPistol) +
                GetKills(SaveFile.WeaponUnlockFlags.PlasmaPistol);
        }
    }

    /// <summary>
    /// Counts one kill of an enemy type outside the practice area, then runs each enemy-driven
    /// unlock check in turn. Checks use &gt;= and an IsUnlocked guard rather than equality, so a
    /// threshold already passed in a loaded file still unlocks on the next kill. For example, 29
    /// drone kills loaded from a file plus one more drone kill makes TotalDroneKills 30 and unlocks
    /// BlastPistol.
    /// </summary>
    public void AddKill(EnemyIDCode enemyID)
    {
        if (Singleton<GlobalGameInfo>.Instance.CurrentMapName == "practice_area")
            return;

        // The snapshot is taken before counting so IAmBecomeDeath is submitted only on the kill
        // that completes the last enemy trophy, not on every kill after it.
        bool GoldedEveryEnmiesBefore = HasGoldOnEveryEnemyTrophy;

        bool alreadyAdded = false;
        // Find-or-add: AddKill, KilledBy and the enemy kill loader all search before adding, so
        // through these paths each enemy ID has one entry.
        foreach (SaveFile.EnemyKillData enemyKill in EnemyKills)
        {
            if (enemyKill.EnemyID == enemyID)
            {
                enemyKill.NumKills++;
                alreadyAdded = true;
                break;
            }
        }
        if (!alreadyAdded)
        {
            // A first kill creates the entry with NumKilledBy 0; KilledBy may add to that count
            // later.
            SaveFile.EnemyKillData newEnemyKill = new SaveFile.EnemyKillData();
            newEnemyKill.EnemyID = enemyID;
            newEnemyKill.NumKills = 1;
            newEnemyKill.NumKilledBy = 0;

            EnemyKills.Add(newEnemyKill);
        }

        // Every unlock goes through SetUnlocked(WeaponUnlockFlags), which may in turn unlock
        // GunMagnet and submit GunCollector once every weapon bit is set.
        if (TotalDroneKills >= 30 && !IsUnlocked(WeaponUnlockFlags.BlastPistol))
        {
            SetUnlocked(WeaponUnlockFlags.BlastPistol);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Blast Pistol Unlocked");
        }
        if (TotalEliteKills >= 50 && !IsUnlocked(WeaponUnlockFlags.LaserPistol))
        {
            SetUnlocked(WeaponUnlockFlags.LaserPistol);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Laser Pistol Unlocked");
        }
        if (TotalGuardKills >= 50 && !IsUnlocked(WeaponUnlockFlags.AssaultRifle))
        {
            SetUnlocked(WeaponUnlockFlags.AssaultRifle);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Assault Rifle Unlocked");
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BuildWeaponList();
        }
        if (GetKills(SaveFile.EnemyIDCode.Accountant) >= 5 && !IsUnlocked(WeaponUnlockFlags.Bouncer))
        {
            SetUnlocked(WeaponUnlockFlags.Bouncer);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Bouncer Shotgun Unlocked");
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BuildWeaponList();
        }
        if (TotalStalkerKills >= 30 && !IsUnlocked(WeaponUnlockFlags.LaserRifle))
        {
            SetUnlocked(WeaponUnlockFlags.LaserRifle);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Laser Rifle Unlocked");
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BuildWeaponList();
        }
        if (GetKills(SaveFile.EnemyIDCode.BlueSecurity) >= 30 && !IsUnlocked(WeaponUnlockFlags.RocketLauncher))
        {
            SetUnlocked(WeaponUnlockFlags.RocketLauncher);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Rocket Launcher Unlocked");
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BuildWeaponList();
        }
        if (GetKills(SaveFile.EnemyIDCode.Hazmat) >= 3 && !IsUnlocked(WeaponUnlockFlags.Revolver))
        {
            SetUnlocked(WeaponUnlockFlags.Revolver);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Revolver Unlocked");
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BuildWeaponList();
        }
        // IsUnlocked is tested first, so once the Sonic Pulse Generator is unlocked the silver
        // sums are no longer computed on each kill. Because the count was added above, the kill
        // that reaches the last silver bar unlocks it at once.
        if (!IsUnlocked(WeaponUnlockFlags.SonicPulseGenerator) && SilverOnAllBasicEnemies)
        {
            SetUnlocked(WeaponUnlockFlags.SonicPulseGenerator);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Sonic Pulse Generator Unlocked");
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BuildWeaponList();
        }
        if (GetKills(SaveFile.EnemyIDCode.KANi) >= 25 && !IsUnlocked(WeaponUnlockFlags.StickyLauncher))
        {
            SetUnlocked(WeaponUnlockFlags.StickyLauncher);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Sticky Launcher Unlocked");
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BuildWeaponList();
        }

        // True only when this single kill moved the state from not gold to gold.
        if (!GoldedEveryEnmiesBefore && HasGoldOnEveryEnemyTrophy)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.IAmBecomeDeath);
        }
    }

    /// <summary>
    /// Same find-or-add pattern as the enemy overload, keyed by weapon, and likewise skipped in the
    /// practice area.
    /// </summary>
    public void AddKill(WeaponUnlockFlags weaponID)
    {
        if (Singleton<GlobalGameInfo>.Instance.CurrentMapName == "practice_area")
            return;

        // The snapshot before counting makes WeaponsMaster fire once, on the kill that completes
        // the last weapon trophy.
        bool GoldedEveryWeaponBefore = HasGoldOnEveryWeaponTrophy;

        bool alreadyAdded = false;
        foreach (WeaponKillData weaponKill in WeaponKills)
        {
            if (weaponKill.WeaponID == weaponID)
            {
                weaponKill.NumKills++;
                alreadyAdded = true;
                break;
            }
        }
        if (!alreadyAdded)
        {
            WeaponKillData newWeaponKill = new WeaponKillData();
            newWeaponKill.WeaponID = weaponID;
            newWeaponKill.NumKills = 1;
            WeaponKills.Add(newWeaponKill);
        }

        // Only pistol kills raise TotalBlueGunKills, but the test runs after any weapon kill; the
        // IsUnlocked guard keeps the unlock and its message to one time.
        if (TotalBlueGunKills >= 300 && !IsUnlocked(MutatorUnlockFlags.CompoundBow))
        {
            SetUnlocked(MutatorUnlockFlags.CompoundBow);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Compound Bow Mutator Unlocked");
        }

        if (!GoldedEveryWeaponBefore && HasGoldOnEveryWeaponTrophy)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.WeaponsMaster);
        }
    }

    /// <summary>
    /// Counts reloads per weapon. The NoWeapon guard keeps an empty hand from getting an entry.
    /// There is no practice-area check, so practice reloads count too.
    /// </summary>
    public void AddReload(WeaponUnlockFlags weaponID)
    {
        if (weaponID == WeaponUnlockFlags.NoWeapon)
            return;

        bool alreadyAdded = false;
        foreach (WeaponReloadData weaponReload in WeaponReloads)
        {
            if (weaponReload.WeaponID == weaponID)
            {
                weaponReload.NumReloads++;
                alreadyAdded = true;
                break;
            }
        }
        if (!alreadyAdded)
        {
            WeaponReloadData newWeaponReload = new WeaponReloadData();
            newWeaponReload.WeaponID = weaponID;
            newWeaponReload.NumReloads = 1;
            WeaponReloads.Add(newWeaponReload);
        }
    }

    /// <summary>
    /// All six bars must hold at once: drones 100, guards 150, elites 100, blue security 50,
    /// stalkers 50 and KANi 20. This is also the condition for the Sonic Pulse Generator unlock in
    /// AddKill(EnemyIDCode).
    /// </summary>
    public bool SilverOnAllBasicEnemies
    {
        get
        {
            return TotalDroneKills >= 100 &&
                TotalGuardKills >= 150 &&
                TotalEliteKills >= 100 &&
                GetKills(SaveFile.EnemyIDCode.BlueSecurity) >= 50 &&
                TotalStalkerKills >= 50 &&
                GetKills(SaveFile.EnemyIDCode.KANi) >= 20;
        }
    }

    /// <summary>
    /// Records the player being killed by this enemy type. An enemy the player never killed gets an
    /// entry with NumKills 0, which GetKills reports as 0 and which Save writes as an enemy kill
    /// chunk like any other.
    /// </summary>
    public void KilledBy(EnemyIDCode enemyID)
    {
        if (Singleton<GlobalGameInfo>.Instance.CurrentMapName == "practice_area")
            return;

        foreach (SaveFile.EnemyKillData enemyKill in EnemyKills)
        {
            if (enemyKill.EnemyID == enemyID)
            {
                enemyKill.NumKilledBy++;
                return;
            }
        }

        SaveFile.EnemyKillData newEnemyKill = new SaveFile.EnemyKillData();
        newEnemyKill.EnemyID = enemyID;
        newEnemyKill.NumKills = 0;
        newEnemyKill.NumKilledBy = 1;

        EnemyKills.Add(newEnemyKill);
    }

    /// <summary>
    /// First-match linear search that returns 0 for types with no entry. The ushort count widens to
    /// int, so the Total* sums can exceed 65535.
    /// </summary>
    public int GetKills(EnemyIDCode enemyID)
    {
        foreach (SaveFile.EnemyKillData enemyKill in EnemyKills)
        {
            if (enemyKill.EnemyID == enemyID)
            {
                return enemyKill.NumKills;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same search over WeaponKills; the overload is chosen by the argument's enum type.
    /// </summary>
    public int GetKills(WeaponUnlockFlags weaponID)
    {
        foreach (SaveFile.WeaponKillData weaponKill in WeaponKills)
        {
            if (weaponKill.WeaponID == weaponID)
            {
                return weaponKill.NumKills;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns 0 for weapons with no entry, including NoWeapon, which AddReload never records.
    /// </summary>
    public int GetReloads(WeaponUnlockFlags weaponID)
    {
        foreach (SaveFile.WeaponReloadData weaponReload in WeaponReloads)
        {
            if (weaponReload.WeaponID == weaponID)
            {
                return weaponReload.NumReloads;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the killed-by count from the shared enemy entry, 0 when the type has no entry.
    /// </summary>
    public int GetKilledBy(EnemyIDCode enemyID)
    {
        foreach (SaveFile.EnemyKillData enemyKill in EnemyKills)
        {
            if (enemyKill.EnemyID == enemyID)
            {
                return enemyKill.NumKilledBy;
            }
        }

        return 0;
    }

    /// <summary>
    /// Reports HasSaveData, which SetSaveData and each run-snapshot loader set and which
    /// ClearSaveData clears.
    /// </summary>
    public bool IsSaveDataAvailable
    {
        get
        {
            return HasSaveData;
        }
    }

    /// <summary>
    /// Copies the names into a new array, so later changes to the caller's array do not reach the
    /// stored list. Null or empty input stores null, which WriteRandomMapList1 writes as a count of
    /// zero.
    /// </summary>
    public void SetMapList(string[] mapList)
    {
        if (mapList == null || mapList.Length == 0)
        {
            RandomMapList = null;
            return;
        }

        RandomMapList = new string[mapList.Length];
        for (int i = 0; i < mapList.Length; ++i)
        {
            Debug.Log("Map at " + i + " is " + mapList[i]);
            RandomMapList[i] = mapList[i];
        }
    }

    /// <summary>
    /// Returns the stored array itself, not a copy, so changes by the caller alter what Save
    /// writes. It is null until a list is set or loaded, and after SetMapList with null or empty
    /// input; a loaded count of zero gives an empty array instead.
    /// </summary>
    public string[] GetMapList()
    {
        return RandomMapList;
    }

    /// <summary>
    /// GameSaveData is a struct, so this returns a copy: changing its fields has no effect here
    /// until the copy is passed back through SetSaveData, although ExtraStoredGuns still refers to
    /// the same array. The value is returned even while HasSaveData is false.
    /// </summary>
    public GameSaveData GetSaveData()
    {
        return SaveData;
    }

    /// <summary>
    /// Replacing the whole struct also marks save data as present, which is what lets
    /// WriteGameSaveData4 write the run snapshot chunk.
    /// </summary>
    public void SetSaveData(GameSaveData newSaveData)
    {
        HasSaveData = true;
        SaveData = newSaveData;
    }

    /// <summary>
    /// Only the flag is reset. The old SaveData stays in memory, but Save skips it and
    /// IsSaveDataAvailable reports false.
    /// </summary>
    public void ClearSaveData()
    {
        HasSaveData = false;
    }


    // these are the variables
    private string settingsFolder;
    /// <summary>
    /// Full path built in the constructor; Load opens it and Save recreates it.
    /// </summary>
    private string settingsFilename;
    /// <summary>
    /// Magic string that WriteHeader writes first and LoadHeader compares; a file starting with
    /// anything else is ignored and its chunks are not read.
    /// </summary>
    private string fileHeader = "CSFF";
    /// <summary>
    /// Chunk names are written with BinaryWriter.Write(string), so each takes a one-byte length
    /// prefix plus four ASCII bytes in the file. LoadChunk dispatches on exact string equality, so
    /// renaming one sends older files' chunks of that kind to SkipChunk.
    /// </summary>
    private string weaponUnlockChunk = "WUC1";
    private string mutatorUnlockChunk = "MUC1";
    /// <summary>
    /// GSD1 to GSD4 are successive layouts of the run snapshot; Load accepts all four, and Save
    /// writes the GSD4 layout.
    /// </summary>
    private string gameSaveDataChunk = "GSD1";
    private string gameSaveDataChunk2 = "GSD2";
    private string gameSaveDataChunk3 = "GSD3";
    private string gameSaveDataChunk4 = "GSD4";
    private string randomMapListChunk = "RML1";
    /// <summary>
    /// Enemy kill, weapon kill, weapon reload and mutator progress chunks repeat: each list entry
    /// gets its own chunk instead of one chunk holding the whole list.
    /// </summary>
    private string enemyKillChunk = "ENK1";
    private string weaponKillChunk = "WPK1";
    private string spicyUnlockChunk = "SPU1";
    private string runTimeChunk = "RTC1";
    private string mapsClearedChunk = "MCC1";
    private string randomSeedChunk = "RSC1";
    private string bonusPointsChunk = "BPC1";
    private string challengeUnlockChunk = "CUC1";
    private string burgersEatenChunk = "BEC1";
    private string mutatorProgressChunk = "MPC1";
    private string completionCountChunk = "CCC1";
    private string deathCountChunk = "DCC1";
    private string endingsSeenChunk = "ESC1";
    private string weaponReloadChunk = "WRC1";
    private string openedMenuChunk = "OMC1";
    private string playerTeleportChunk = "PTC1";
    /// <summary>
    /// Weapon unlock bitmask. The default 0x7C00 sets the SMG, DoubleShotgun, Railgun,
    /// GrenadePistol and PlasmaPistol bits, and LoadWeaponUnlockFlags ORs the saved bits onto it,
    /// so these five stay unlocked whatever the file holds.
    /// </summary>
    private ushort weaponUnlocks1 = 0x7C00;
    /// <summary>
    /// Mutator unlock bitmask; the default 0x4C is PeoplePopulator, OldSchooler and ExtraArms, and
    /// loading ORs saved bits onto it the same way.
    /// </summary>
    private byte mutatorUnlocks1 = 0x4C;
    /// <summary>
    /// These counters are ushort to match their two-byte chunks; each is written only when it is
    /// non-zero.
    /// </summary>
    private ushort BurgersEaten;
    private ushort CompletionCount;
    private ushort DeathCount;
    private ushort TeleportCount;
    /// <summary>
    /// Unordered lists searched linearly; Save writes their entries in list order, one chunk each.
    /// </summary>
    private List<EnemyKillData> EnemyKills = new List<EnemyKillData>();
    private List<WeaponKillData> WeaponKills = new List<WeaponKillData>();
    private List<WeaponReloadData> WeaponReloads = new List<WeaponReloadData>();
    private List<MutatorProgressData> MutatorProgress = new List<MutatorProgressData>();
    /// <summary>
    /// Gates both the run snapshot chunk in Save and IsSaveDataAvailable.
    /// </summary>
    bool HasSaveData;
    bool IsSpicyUnlocked;
    bool IsChallengeModeUnlocked;
    bool MenuOpened;
    GameSaveData SaveData;
    string[] RandomMapList;
    float RunTime;
    ushort MapsCleared;
    int RandomSeed;
    float BonusPoints;
    byte EndingsSeen;
    /// <summary>
    /// Version byte from the last loaded header; LoadChunk reads it to accept weapon kill chunks
    /// only from version 6 files onward.
    /// </summary>
    byte ReadFileVersion;

    /// <summary>
    /// A class rather than a struct, so the foreach loops can change the counts of the entry they
    /// are visiting in place.
    /// </summary>
    private class EnemyKillData
    {
        public EnemyIDCode EnemyID;
        public ushort NumKills;
        public ushort NumKilledBy;
    }

    /// <summary>
    /// Class for the same reason as EnemyKillData: AddKill increments NumKills through the foreach
    /// variable.
    /// </summary>
    private class WeaponKillData
    {
        public WeaponUnlockFlags WeaponID;
        public ushort NumKills;
    }

    /// <summary>
    /// Mutator holds the MutatorUnlockFlags value cast to byte; DiffcultyBeaten only ever rises
    /// through SetMutatorProgress.
    /// </summary>
    private class MutatorProgressData
    {
        public byte Mutator;
        public byte DiffcultyBeaten;
    }

    /// <summary>
    /// Written as a two-byte weapon ID and a two-byte reload count per chunk.
    /// </summary>
    private class WeaponReloadData
    {
        public WeaponUnlockFlags WeaponID;
        public ushort NumReloads;
    }

    /// <summary>
    /// Snapshot of a run in progress. Gun IDs are ushort, stored as one byte in GSD1 and as two
    /// bytes from GSD2 on. ExtraStoredGunCount, not ExtraStoredGuns.Length, decides how many extra
    /// guns are written and read, so the two must agree before a save.
    /// </summary>
    public struct GameSaveData
    {
        public byte PlayerHP;
        public byte PurpleAmmo;
        public byte RedAmmo;
        public byte OrangeAmmo;
        public byte GreenAmmo;
        public ushort LeftHandGun;
        public ushort RightHandGun;
        public ushort StoredGun;
        public global::GlobalGameInfo.Difficulty SavedDifficulty;
        public ushort Kills;
        public ushort HitsTaken;
        public byte Loop;
        public string NextMapName;
        public global::Mutator SavedMutator;
        public byte ExtraStoredGunCount;
        public ushort[] ExtraStoredGuns;
        public byte BlueWeaponTouched;
        public byte MinigunTouched;
    }


    // this is run on begin to initialize paths, etc
    public SaveFile() {

        // get the settings path
        settingsFolder = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\COMPOUND";
        // Paths are joined with backslashes. The folder is created here, in advance, so Save's
        // FileMode.Create only has to create the file.
        settingsFilename = settingsFolder + "\\compound_2.sav";

        // make sure directoy is there
        if (!Directory.Exists(settingsFolder)) {
            Directory.CreateDirectory(settingsFolder);
        }
    }

    // this is the entry point for loading save
    public void Load() {
        // A failure inside, such as a missing file, a bad header or a chunk cut short, ends
        // reading at that point. Fields filled by earlier chunks keep their values, because each
        // loader writes straight into them.
        try {

            // get the file (closed when the try block is left, also by a throw, so Save can
            // write it again)
            using BinaryReader loadFile = new BinaryReader(File.Open(settingsFilename, FileMode.Open));

            // load the header
            if (!LoadHeader(loadFile))
                return;

            // Reads chunks until the position equals the stream length; the counter stops a single
            // load after 101 chunks. Every kill, reload and progress entry is its own chunk, so
            // these all count toward this cap.
            int chunkCount = 0;
            while (loadFile.BaseStream.Position != loadFile.BaseStream.Length) {
                LoadChunk(loadFile);
                ++chunkCount;
                if (chunkCount > 100)
                {
                    Debug.LogError("Too many chunks loaded (over 100) - something wrong. Aborting load");
                    break;
                }
            }

            // done with file - close it
            loadFile.Close();

        }


        // this will just means we didn't have a save file
        catch (IOException ex) {
            // Also reached when a read runs past the end of the data, since EndOfStreamException
            // derives from IOException.
            Debug.Log(ex);
        }

        // just to catch all
        catch {
            // Catches any other exception type, so Load always goes on to CheckAchievements.
            Debug.Log("General load issue ... ?");
        }

        // Runs whether or not the file loaded, so achievements already earned in stored progress
        // are submitted again each time Load is called.
        CheckAchievements();

    }


    // this is the entry point for saving
    public void Save() {

        // save
        try {

            // get the file
            BinaryWriter saveFile = new BinaryWriter(File.Open(settingsFilename, FileMode.Create));

            // save the header
            WriteHeader(saveFile);

            // save the chunks ..
            WriteSpicyUnlockChunk(saveFile);
            // Loading dispatches by name, so the chunk order after the header can change freely;
            // the header must stay first because LoadHeader reads it before any chunk.
            WriteMenuOpenedChunk(saveFile);
            WriteChallengeUnlockChunk(saveFile);
            WriteWeaponUnlockFlags(saveFile);
            WriteMutatorUnlockFlags(saveFile);
            // The run snapshot is written only in the GSD4 layout, and only when a run is held
            // with a non-empty next map name.
            WriteGameSaveData4(saveFile);
            WriteRandomMapList1(saveFile);
            // Each of these four writers emits one chunk per list entry, so the file grows with
            // the number of distinct enemies, weapons and mutators recorded.
            WriteEnemyKillData(saveFile);
            WriteWeaponKillData(saveFile);
            WriteWeaponReloadData(saveFile);
            WriteMutatorProgressData(saveFile);
            // The run time, bonus, burger, completion, death, teleport and endings chunks are left
            // out when their value is zero. Loading such a file keeps the field's current value,
            // which is also zero on a fresh SaveFile.
            WriteRunTimeChunk(saveFile);
            WriteMapsClearedChunk(saveFile);
            WriteSeedChunk(saveFile);
            WriteBonusChunk(saveFile);
            WriteBurgersEatenChunk(saveFile);
            WriteCompletionCountChunk(saveFile);
            WriteDeathCountChunk(saveFile);
            WritePlayerTeleportChunk(saveFile);
            WriteEndingsSeenChunk(saveFile);

            // done with file - close it
            saveFile.Close();

        }

        // file error
        catch (IOException ex) {
            // Only IOException is caught here; other exception types reach the caller of Save.
            Debug.Log(ex);
        }

    }


    // this will load the file header
    private bool LoadHeader(BinaryReader loadFile) {

        // load the actual header
        string readFileHeader = loadFile.ReadString();

        // check it
        if (readFileHeader == fileHeader) {
            // Header layout: the magic string, a ushort count of the header bytes after it, then
            // the version byte and any further bytes. WriteHeader writes a count of 1, so only the
            // version is read and nothing is skipped.
            Debug.Log("File header found ...");
        }
        else {
            Debug.Log("ERROR: File header NOT found ...");
            loadFile.Close();
            // Returning false makes Load read no chunks; every field keeps its default.
            return false;
        }


        // now get the length
        ushort chunkLength = loadFile.ReadUInt16();


        // should always be greater than zero
        if (chunkLength > 0) {
            // A zero count is rejected because the version byte is required.
            Debug.Log("Chunk length: " + chunkLength + " ...");
        }
        else {
            Debug.Log("ERROR: Chunk length invalid");
            loadFile.Close();
            return false;
        }

        ReadFileVersion = loadFile.ReadByte();
        Debug.Log("File Version: " + ReadFileVersion + " ...");

        // bytes left?
        if (chunkLength > 1) {
            // Bytes past the version are read and dropped, so a header written with a larger count
            // still leaves the stream at the first chunk. For example, a count of 3 reads the
            // version and then discards two bytes.
            loadFile.ReadBytes(chunkLength - 1);
        }
        return true;
    }


    // this will load an arbitrary chunk from the file
    private void LoadChunk(BinaryReader loadFile) {

        // Each chunk is a length-prefixed name, a ushort payload length and that many payload
        // bytes.
        string chunkName = loadFile.ReadString();

        Debug.Log("Loading chunk \"" + chunkName + "\"...");

        ushort chunkLength = loadFile.ReadUInt16();

        Debug.Log("Chunk length is \"" + chunkLength + "\"...");

        // The whole payload is read up front into its own memory stream, so the outer reader lands
        // on the next chunk however many bytes the loader consumes. A loader that reads less
        // ignores the rest; one that reads more throws EndOfStreamException, which ends the load.
        BinaryReader chunkFile = new BinaryReader(new MemoryStream(loadFile.ReadBytes(chunkLength), false));

        // load the chunks ...
        if (chunkName == weaponUnlockChunk) {
            LoadWeaponUnlockFlags(chunkFile, chunkLength);
        }
        else if (chunkName == mutatorUnlockChunk) {
            LoadMutatorUnlockFlags(chunkFile, chunkLength);
        }
        else if (chunkName == gameSaveDataChunk) {
            LoadGameSaveData1(chunkFile, chunkLength);
        }
        else if (chunkName == gameSaveDataChunk2) {
            LoadGameSaveData2(chunkFile, chunkLength);
        }
        else if (chunkName == gameSaveDataChunk3) {
            LoadGameSaveData3(chunkFile, chunkLength);
        }
        else if (chunkName == gameSaveDataChunk4) {
            LoadGameSaveData4(chunkFile, chunkLength);
        }
        else if (chunkName == randomMapListChunk) {
            LoadRandomMapList1(chunkFile, chunkLength);
        }
        else if (chunkName == enemyKillChunk) {
            LoadEnemyKillChunk(chunkFile, chunkLength);
        }
        else if (chunkName == weaponKillChunk) {
            // Weapon kill chunks are accepted only from version 6 files onward. For older files
            // the payload has already been consumed above, so skipping keeps the reader aligned.
            if (ReadFileVersion >= 6)
                LoadWeaponKillChunk(chunkFile, chunkLength);
            else SkipChunk(chunkFile, chunkLength);
        }
        else if (chunkName == weaponReloadChunk) {
            LoadWeaponReloadChunk(chunkFile, chunkLength);
        }
        else if (chunkName == spicyUnlockChunk) {
            LoadSpicyUnlockChunk(chunkFile, chunkLength);
        }
        else if (chunkName == openedMenuChunk) {
            LoadOpenedMenuChunk(chunkFile, chunkLength);
        }
        else if (chunkName == challengeUnlockChunk) {
            LoadChallengeUnlockChunk(chunkFile, chunkLength);
        }
        else if (chunkName == runTimeChunk) {
            LoadRunTimeChunk(chunkFile, chunkLength);
        }
        else if (chunkName == randomSeedChunk) {
            LoadSeedChunk(chunkFile, chunkLength);
        }
        else if (chunkName == mapsClearedChunk) {
            LoadMapsClearedChunk(chunkFile, chunkLength);
        }
        else if (chunkName == bonusPointsChunk) {
            LoadBonusChunk(chunkFile, chunkLength);
        }
        else if (chunkName == burgersEatenChunk) {
            LoadBurgersEatenChunk(chunkFile, chunkLength);
        }
        else if (chunkName == mutatorProgressChunk) {
            LoadMutatorProgressChunk(chunkFile, chunkLength);
        }
        else if (chunkName == completionCountChunk) {
            LoadCompletionCountChunk(chunkFile, chunkLength);
        }
        else if (chunkName == deathCountChunk) {
            LoadDeathCountChunk(chunkFile, chunkLength);
        }
        else if (chunkName == playerTeleportChunk)
        {
            LoadPlayerTeleportChunk(chunkFile, chunkLength);
        }
        else if (chunkName == endingsSeenChunk)
        {
            LoadEndingsSeenChunk(chunkFile, chunkLength);
        }
        else {
            // Unknown names, including chunk kinds this code does not read, fall through to here.
            SkipChunk(chunkFile, chunkLength);
        }
    }

    /// <summary>
    /// Has nothing to read: LoadChunk has already pulled the payload out of the file, so this only
    /// logs the size.
    /// </summary>
    private void SkipChunk(BinaryReader loadFile, ushort chunkLength) {
        Debug.Log("Skipping " + chunkLength + " bytes...");
    }

    /// <summary>
    /// Any non-zero byte counts as true. chunkLength is not checked; this and the other
    /// single-value loaders read their fixed size from the chunk's own stream.
    /// </summary>
    private void LoadSpicyUnlockChunk(BinaryReader loadFile, ushort chunkLength)
    {
        IsSpicyUnlocked = (loadFile.ReadByte() > 0);
        Debug.Log("Spicy mode unlocked: " + IsSpicyUnlocked);
    }
    private void LoadOpenedMenuChunk(BinaryReader loadFile, ushort chunkLength)
    {
        MenuOpened = loadFile.ReadByte() > 0;
        Debug.Log("Menu OPened: " + MenuOpened);
    }
    private void LoadChallengeUnlockChunk(BinaryReader loadFile, ushort chunkLength)
    {
        IsChallengeModeUnlocked = (loadFile.ReadByte() > 0);
        Debug.Log("Challenge mode unlocked: " + IsChallengeModeUnlocked);
    }

    /// <summary>
    /// ORs rather than assigns, so bits set by default or by an earlier weapon unlock chunk are
    /// kept: a default of 0x7C00 with saved bits 0x0003 gives 0x7C03.
    /// </summary>
    private void LoadWeaponUnlockFlags(BinaryReader loadFile, ushort chunkLength) {
        weaponUnlocks1 |= loadFile.ReadUInt16();
        Debug.Log("Weapon flags: " + Uint16ToBinary(weaponUnlocks1) + "...");
    }

    /// <summary>
    /// Reads a byte count and then that many strings, replacing any previous list; a count of 0
    /// gives an empty array rather than null.
    /// </summary>
    private void LoadRandomMapList1(BinaryReader loadFile, ushort chunkLength) {
        byte mapCount = loadFile.ReadByte();
        Debug.Log("Mapcount is " + mapCount);

        List<string> mapList = new List<string>();
        for (int i = 0; i < mapCount; ++i)
        {
            string mapName = loadFile.ReadString();
            mapList.Add(mapName);
            Debug.Log("  adding map " + mapName);
        }

        RandomMapList = mapList.ToArray();
    }

    /// <summary>
    /// The payload is a one-byte enemy ID and two ushort counts, 5 bytes, matching
    /// WriteEnemyKillData. A second chunk for the same ID replaces the first one's counts instead
    /// of adding to them, and the warning logs that case.
    /// </summary>
    private void LoadEnemyKillChunk(BinaryReader loadFile, ushort chunkLength)
    {
        EnemyIDCode loadedEnemyType = (global::SaveFile.EnemyIDCode)loadFile.ReadByte();
        ushort loadedKills = loadFile.ReadUInt16();
        ushort loadedKillBys = loadFile.ReadUInt16();

        foreach (EnemyKillData enemyKill in EnemyKills)
        {
            if (enemyKill.EnemyID == loadedEnemyType)
            {
                Debug.LogWarning("Uh oh! Duplicate enemy kill data: " + loadedEnemyType + " (" + loadedKills + "," + loadedKillBys + ")");
                enemyKill.NumKills = loadedKills;
                enemyKill.NumKilledBy = loadedKillBys;
                return;
            }
        }

        EnemyKillData newEnemyKill = new EnemyKillData();
        newEnemyKill.EnemyID = loadedEnemyType;
        newEnemyKill.NumKills = loadedKills;
        newEnemyKill.NumKilledBy = loadedKillBys;

        EnemyKills.Add(newEnemyKill);
    }

    /// <summary>
    /// Weapon IDs take two bytes here, unlike the one-byte enemy IDs, because the flag values reach
    /// 0x8000. A duplicate replaces the earlier count, as with enemies.
    /// </summary>
    private void LoadWeaponKillChunk(BinaryReader loadFile, ushort chunkLength)
    {
        WeaponUnlockFlags loadedWeaponType = (WeaponUnlockFlags)loadFile.ReadUInt16();
        ushort loadedKills = loadFile.ReadUInt16();

        foreach (WeaponKillData weaponKill in WeaponKills)
        {
            if (weaponKill.WeaponID == loadedWeaponType)
            {
                Debug.LogWarning("Uh oh! Duplicate weapon kill data: " + loadedWeaponType + " (" + loadedKills + ")");
                weaponKill.NumKills = loadedKills;
                return;
            }
        }

        WeaponKillData newWeaponKill = new WeaponKillData();
        newWeaponKill.WeaponID = loadedWeaponType;
        newWeaponKill.NumKills = loadedKills;

        WeaponKills.Add(newWeaponKill);
    }

    /// <summary>
    /// Same 4-byte layout as weapon kills, but read from files of any version.
    /// </summary>
    private void LoadWeaponReloadChunk(BinaryReader loadFile, ushort chunkLength)
    {
        WeaponUnlockFlags loadedWeaponType = (WeaponUnlockFlags)loadFile.ReadUInt16();
        ushort loadedReloads = loadFile.ReadUInt16();

        foreach (WeaponReloadData weaponReload in WeaponReloads)
        {
            if (weaponReload.WeaponID == loadedWeaponType)
            {
                Debug.LogWarning("Uh oh! Duplicate weapon reload data: " + loadedWeaponType + " (" + loadedReloads + ")");
                weaponReload.NumReloads = loadedReloads;
                return;
            }
        }

        WeaponReloadData newWeaponReload = new WeaponReloadData();
        newWeaponReload.WeaponID = loadedWeaponType;
        newWeaponReload.NumReloads = loadedReloads;

        WeaponReloads.Add(newWeaponReload);
    }

    /// <summary>
    /// Oldest layout. The three gun IDs and each extra stored gun are single bytes widened to
    /// ushort. There is no blue-weapon byte, so BlueWeaponTouched is set to 1 after reading, and
    /// MinigunTouched keeps its prior value.
    /// </summary>
    private void LoadGameSaveData1(BinaryReader loadFile, ushort chunkLength) {
        // Save data is marked present before reading, so a chunk that fails partway still leaves
        // HasSaveData true with the fields read so far.
        HasSaveData = true;
        SaveData.PlayerHP = loadFile.ReadByte();
        Debug.Log("Loaded HP :" + SaveData.PlayerHP);
        SaveData.PurpleAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Purple :" + SaveData.PurpleAmmo);
        SaveData.RedAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Red :" + SaveData.RedAmmo);
        SaveData.OrangeAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Orange :" + SaveData.OrangeAmmo);
        SaveData.GreenAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Green :" + SaveData.GreenAmmo);
        SaveData.LeftHandGun = loadFile.ReadByte();
        Debug.Log("Loaded left gun :" + SaveData.LeftHandGun);
        SaveData.RightHandGun = loadFile.ReadByte();
        Debug.Log("Loaded righ gun :" + SaveData.RightHandGun);
        SaveData.StoredGun = loadFile.ReadByte();
        Debug.Log("Loaded stored gun :" + SaveData.StoredGun);
        SaveData.SavedDifficulty = (GlobalGameInfo.Difficulty)loadFile.ReadByte();
        SaveData.Kills = loadFile.ReadUInt16();
        Debug.Log("Loaded kills :" + SaveData.Kills);
        SaveData.HitsTaken = loadFile.ReadUInt16();
        Debug.Log("Loaded HitsTaken :" + SaveData.HitsTaken);
        SaveData.Loop = loadFile.ReadByte();
        Debug.Log("Loaded loopy :" + SaveData.Loop);
        SaveData.NextMapName = loadFile.ReadString();
        Debug.Log("Loaded map data \"" + SaveData.NextMapName + "\"");
        SaveData.SavedMutator = (Mutator)loadFile.ReadByte();
        SaveData.ExtraStoredGunCount = loadFile.ReadByte();
        Debug.Log("Loaded Extra Stored Gun Count :" + SaveData.ExtraStoredGunCount);
        // The array is sized from the stored count; a count of 0 gives an empty array, not null.
        SaveData.ExtraStoredGuns = new ushort[SaveData.ExtraStoredGunCount];
        for (byte i = 0; i < SaveData.ExtraStoredGunCount; ++i)
        {
            SaveData.ExtraStoredGuns[i] = loadFile.ReadByte();
            Debug.Log("Loaded Stored gun [" + i + "] :" + SaveData.ExtraStoredGuns[i]);
        }
        SaveData.BlueWeaponTouched = 0x01;
    }

    /// <summary>
    /// Same as GSD1 except that gun IDs and extra guns are read as ushort; BlueWeaponTouched still
    /// becomes 1 because this layout lacks it.
    /// </summary>
    private void LoadGameSaveData2(BinaryReader loadFile, ushort chunkLength)
    {
        HasSaveData = true;
        SaveData.PlayerHP = loadFile.ReadByte();
        Debug.Log("Loaded HP :" + SaveData.PlayerHP);
        SaveData.PurpleAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Purple :" + SaveData.PurpleAmmo);
        SaveData.RedAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Red :" + SaveData.RedAmmo);
        SaveData.OrangeAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Orange :" + SaveData.OrangeAmmo);
        SaveData.GreenAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Green :" + SaveData.GreenAmmo);
        SaveData.LeftHandGun = loadFile.ReadUInt16();
        Debug.Log("Loaded left gun :" + SaveData.LeftHandGun);
        SaveData.RightHandGun = loadFile.ReadUInt16();
        Debug.Log("Loaded right gun :" + SaveData.RightHandGun);
        SaveData.StoredGun = loadFile.ReadUInt16();
        Debug.Log("Loaded stored gun :" + SaveData.StoredGun);
        SaveData.SavedDifficulty = (GlobalGameInfo.Difficulty)loadFile.ReadByte();
        SaveData.Kills = loadFile.ReadUInt16();
        Debug.Log("Loaded kills :" + SaveData.Kills);
        SaveData.HitsTaken = loadFile.ReadUInt16();
        Debug.Log("Loaded HitsTaken :" + SaveData.HitsTaken);
        SaveData.Loop = loadFile.ReadByte();
        Debug.Log("Loaded loopy :" + SaveData.Loop);
        SaveData.NextMapName = loadFile.ReadString();
        Debug.Log("Loaded map data \"" + SaveData.NextMapName + "\"");
        SaveData.SavedMutator = (Mutator)loadFile.ReadByte();
        SaveData.ExtraStoredGunCount = loadFile.ReadByte();
        Debug.Log("Loaded Extra Stored Gun Count :" + SaveData.ExtraStoredGunCount);
        SaveData.ExtraStoredGuns = new ushort[SaveData.ExtraStoredGunCount];
        for (byte i = 0; i < SaveData.ExtraStoredGunCount; ++i)
        {
            SaveData.ExtraStoredGuns[i] = loadFile.ReadUInt16();
            Debug.Log("Loaded stored gun [" + i + "] :" + SaveData.ExtraStoredGuns[i]);
        }
        SaveData.BlueWeaponTouched = 0x01;
    }

    /// <summary>
    /// GSD2 plus a trailing BlueWeaponTouched byte; MinigunTouched keeps its prior value.
    /// </summary>
    private void LoadGameSaveData3(BinaryReader loadFile, ushort chunkLength)
    {
        HasSaveData = true;
        SaveData.PlayerHP = loadFile.ReadByte();
        Debug.Log("Loaded HP :" + SaveData.PlayerHP);
        SaveData.PurpleAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Purple :" + SaveData.PurpleAmmo);
        SaveData.RedAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Red :" + SaveData.RedAmmo);
        SaveData.OrangeAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Orange :" + SaveData.OrangeAmmo);
        SaveData.GreenAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Green :" + SaveData.GreenAmmo);
        SaveData.LeftHandGun = loadFile.ReadUInt16();
        Debug.Log("Loaded left gun :" + SaveData.LeftHandGun);
        SaveData.RightHandGun = loadFile.ReadUInt16();
        Debug.Log("Loaded right gun :" + SaveData.RightHandGun);
        SaveData.StoredGun = loadFile.ReadUInt16();
        Debug.Log("Loaded stored gun :" + SaveData.StoredGun);
        SaveData.SavedDifficulty = (GlobalGameInfo.Difficulty)loadFile.ReadByte();
        SaveData.Kills = loadFile.ReadUInt16();
        Debug.Log("Loaded kills :" + SaveData.Kills);
        SaveData.HitsTaken = loadFile.ReadUInt16();
        Debug.Log("Loaded HitsTaken :" + SaveData.HitsTaken);
        SaveData.Loop = loadFile.ReadByte();
        Debug.Log("Loaded loopy :" + SaveData.Loop);
        SaveData.NextMapName = loadFile.ReadString();
        Debug.Log("Loaded map data \"" + SaveData.NextMapName + "\"");
        SaveData.SavedMutator = (Mutator)loadFile.ReadByte();
        SaveData.ExtraStoredGunCount = loadFile.ReadByte();
        Debug.Log("Loaded Extra Stored Gun Count :" + SaveData.ExtraStoredGunCount);
        SaveData.ExtraStoredGuns = new ushort[SaveData.ExtraStoredGunCount];
        for (byte i = 0; i < SaveData.ExtraStoredGunCount; ++i)
        {
            SaveData.ExtraStoredGuns[i] = loadFile.ReadUInt16();
            Debug.Log("Loaded stored gun [" + i + "] :" + SaveData.ExtraStoredGuns[i]);
        }
        SaveData.BlueWeaponTouched = loadFile.ReadByte();
        Debug.Log("Blue Weapon Touched :" + SaveData.BlueWeaponTouched);
    }

    /// <summary>
    /// Current layout, read in exactly the order WriteGameSaveData4 writes it: GSD3 followed by
    /// MinigunTouched. Fields carry no tags inside the chunk, so reader and writer must change
    /// together.
    /// </summary>
    private void LoadGameSaveData4(BinaryReader loadFile, ushort chunkLength)
    {
        HasSaveData = true;
        SaveData.PlayerHP = loadFile.ReadByte();
        Debug.Log("Loaded HP :" + SaveData.PlayerHP);
        SaveData.PurpleAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Purple :" + SaveData.PurpleAmmo);
        SaveData.RedAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Red :" + SaveData.RedAmmo);
        SaveData.OrangeAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Orange :" + SaveData.OrangeAmmo);
        SaveData.GreenAmmo = loadFile.ReadByte();
        Debug.Log("Loaded Green :" + SaveData.GreenAmmo);
        SaveData.LeftHandGun = loadFile.ReadUInt16();
        Debug.Log("Loaded left gun :" + SaveData.LeftHandGun);
        SaveData.RightHandGun = loadFile.ReadUInt16();
        Debug.Log("Loaded right gun :" + SaveData.RightHandGun);
        SaveData.StoredGun = loadFile.ReadUInt16();
        Debug.Log("Loaded stored gun :" + SaveData.StoredGun);
        SaveData.SavedDifficulty = (GlobalGameInfo.Difficulty)loadFile.ReadByte();
        SaveData.Kills = loadFile.ReadUInt16();
        Debug.Log("Loaded kills :" + SaveData.Kills);
        SaveData.HitsTaken = loadFile.ReadUInt16();
        Debug.Log("Loaded HitsTaken :" + SaveData.HitsTaken);
        SaveData.Loop = loadFile.ReadByte();
        Debug.Log("Loaded loopy :" + SaveData.Loop);
        SaveData.NextMapName = loadFile.ReadString();
        Debug.Log("Loaded map data \"" + SaveData.NextMapName + "\"");
        SaveData.SavedMutator = (Mutator)loadFile.ReadByte();
        SaveData.ExtraStoredGunCount = loadFile.ReadByte();
        Debug.Log("Loaded Extra Stored Gun Count :" + SaveData.ExtraStoredGunCount);
        SaveData.ExtraStoredGuns = new ushort[SaveData.ExtraStoredGunCount];
        for (byte i = 0; i < SaveData.ExtraStoredGunCount; ++i)
        {
            SaveData.ExtraStoredGuns[i] = loadFile.ReadUInt16();
            Debug.Log("Loaded stored gun [" + i + "] :" + SaveData.ExtraStoredGuns[i]);
        }
        SaveData.BlueWeaponTouched = loadFile.ReadByte();
        Debug.Log("Blue Weapon Touched :" + SaveData.BlueWeaponTouched);
        SaveData.MinigunTouched = loadFile.ReadByte();
        Debug.Log("Minigun Touched :" + SaveData.MinigunTouched);
    }

    /// <summary>
    /// ORs onto the 0x4C default in the same way as weapon flags; saved bits 0x01 give 0x4D.
    /// </summary>
    private void LoadMutatorUnlockFlags(BinaryReader loadFile, ushort chunkLength) {
        mutatorUnlocks1 |= loadFile.ReadByte();
        Debug.Log("Mutator flags: " + ByteToBinary(mutatorUnlocks1) + "...");
    }

    /// <summary>
    /// Four-byte float; BinaryReader and BinaryWriter both use little-endian order, so the value
    /// round-trips.
    /// </summary>
    private void LoadRunTimeChunk(BinaryReader loadFile, ushort chunkLength)
    {
        RunTime = loadFile.ReadSingle();
        Debug.Log("Runtime: " + RunTime);
    }
    private void LoadBonusChunk(BinaryReader loadFile, ushort chunkLength)
    {
        BonusPoints = loadFile.ReadSingle();
        Debug.Log("Bonus Points: " + BonusPoints);
    }
    /// <summary>
    /// Four-byte signed int, read back exactly as WriteSeedChunk wrote it.
    /// </summary>
    private void LoadSeedChunk(BinaryReader loadFile, ushort chunkLength)
    {
        RandomSeed = loadFile.ReadInt32();
        Debug.Log("Seed: " + RandomSeed);
    }
    private void LoadMapsClearedChunk(BinaryReader loadFile, ushort chunkLength)
    {
        MapsCleared = loadFile.ReadUInt16();
        Debug.Log("Maps fully cleared: " + MapsCleared);
    }
    /// <summary>
    /// Assigned, not added, so when a file holds two burgers chunks the later one wins.
    /// </summary>
    private void LoadBurgersEatenChunk(BinaryReader loadFile, ushort chunkLength)
    {
        BurgersEaten = loadFile.ReadUInt16();
        Debug.Log("Burgers eaten: " + BurgersEaten);
    }
    /// <summary>
    /// Goes through SetMutatorProgress rather than assigning, so the stored value only rises. The
    /// log prints the mutator key in binary through ByteToBinary.
    /// </summary>
    private void LoadMutatorProgressChunk(BinaryReader loadFile, ushort chunkLength)
    {
        byte mutatorValue = loadFile.ReadByte();
        byte difficultyBeaten = loadFile.ReadByte();

        SetMutatorProgress((SaveFile.MutatorUnlockFlags)mutatorValue, (byte)difficultyBeaten);

        Debug.Log("Mutator progress: " + ByteToBinary(mutatorValue) + ", " + difficultyBeaten);
    }
    /// <summary>
    /// Assigned outright; the ChaosCompound unlock in AddToCompletionCount is not re-run here,
    /// because that unlock is already part of the loaded mutator bits.
    /// </summary>
    private void LoadCompletionCountChunk(BinaryReader loadFile, ushort chunkLength)
    {
        CompletionCount = loadFile.ReadUInt16();
        Debug.Log("Completion Count: " + CompletionCount);
    }
    /// <summary>
    /// Assigned outright, like the completion count; any unlock it earned is already stored in the
    /// loaded mutator bits.
    /// </summary>
    private void LoadDeathCountChunk(BinaryReader loadFile, ushort chunkLength)
    {
        DeathCount = loadFile.ReadUInt16();
        Debug.Log("Death Count: " + DeathCount);
    }
    private void LoadPlayerTeleportChunk(BinaryReader loadFile, ushort chunkLength)
    {
        TeleportCount = loadFile.ReadUInt16();
        Debug.Log("Teleport Count: " + TeleportCount);
    }
    /// <summary>
    /// The whole byte replaces EndingsSeen, so bits beyond the three endings pass unchanged through
    /// to the next Save.
    /// </summary>
    private void LoadEndingsSeenChunk(BinaryReader loadFile, ushort chunkLength)
    {
        EndingsSeen = loadFile.ReadByte();
        Debug.Log("Endings seen: " + EndingsSeen);
    }
    /// <summary>
    /// Writes the magic string, a header length of 1 and the version byte. The length counts only
    /// what follows it, so adding header fields means raising it to match.
    /// </summary>
    private void WriteHeader(BinaryWriter saveFile) {
        // write the file name
        saveFile.Write(fileHeader);

        // this is so the parser knows how much to read (starting from filver version going forward)
        saveFile.Write((ushort)1);

        // write the version
        saveFile.Write((byte)FileVersion);
    }

    /// <summary>
    /// Every declared length must equal the bytes written after it; otherwise the loader cuts the
    /// payload in the wrong place and reads the next chunk name from the middle of the data.
    /// </summary>
    private void WriteWeaponUnlockFlags(BinaryWriter saveFile) {

        // write the name
        saveFile.Write(weaponUnlockChunk);

        // write the length
        saveFile.Write((ushort)2);

        // write the data ...
        saveFile.Write(weaponUnlocks1);
    }

    /// <summary>
    /// One byte for the whole mutator mask.
    /// </summary>
    private void WriteMutatorUnlockFlags(BinaryWriter saveFile) {

        // write the name
        saveFile.Write(mutatorUnlockChunk);

        // write the length
        saveFile.Write((ushort)1);

        // write the data ...
        saveFile.Write(mutatorUnlocks1);
    }

    /// <summary>
    /// Skipped at exactly 0.0, so a zero run time is stored as the absence of the chunk.
    /// </summary>
    private void WriteRunTimeChunk(BinaryWriter saveFile) {

        if (RunTime == 0.0f)
            return;

        // write the name
        saveFile.Write(runTimeChunk);

        // write the length
        saveFile.Write((ushort)4);

        // write the data ...
        saveFile.Write(RunTime);
    }

    /// <summary>
    /// Left out at exactly zero, like the run time.
    /// </summary>
    private void WriteBonusChunk(BinaryWriter saveFile) {

        if (BonusPoints == 0.0f)
            return;

        // write the name
        saveFile.Write(bonusPointsChunk);

        // write the length
        saveFile.Write((ushort)4);

        // write the data ...
        saveFile.Write(BonusPoints);
    }

    /// <summary>
    /// Skipped at zero; Burgermeister for a restored count is handled in CheckAchievements.
    /// </summary>
    private void WriteBurgersEatenChunk(BinaryWriter saveFile) {

        if (BurgersEaten == 0)
            return;

        // write the name
        saveFile.Write(burgersEatenChunk);

        // write the length
        saveFile.Write((ushort)2);

        // write the data ...
        saveFile.Write(BurgersEaten);
    }
    private void WriteCompletionCountChunk(BinaryWriter saveFile)
    {
        if (CompletionCount == 0)
            return;

        // write the name
        saveFile.Write(completionCountChunk);

        // write the length
        saveFile.Write((ushort)2);

        // write the data ...
        saveFile.Write(CompletionCount);
    }
    private void WriteDeathCountChunk(BinaryWriter saveFile)
    {
        if (DeathCount == 0)
            return;

        // write the name
        saveFile.Write(deathCountChunk);

        // write the length
        saveFile.Write((ushort)2);

        // write the data ...
        saveFile.Write(DeathCount);
    }
    private void WritePlayerTeleportChunk(BinaryWriter saveFile)
    {
        if (TeleportCount == 0)
            return;

        // write the name
        saveFile.Write(playerTeleportChunk);

        // write the length
        saveFile.Write((ushort)2);

        // write the data ...
        saveFile.Write(TeleportCount);
    }
    /// <summary>
    /// One byte holding all ending bits; skipped when no ending has been seen.
    /// </summary>
    private void WriteEndingsSeenChunk(BinaryWriter saveFile)
    {
        if (EndingsSeen == 0)
            return;

        // write the name
        saveFile.Write(endingsSeenChunk);

        // write the length
        saveFile.Write((ushort)1);

        // write the data ...
        saveFile.Write(EndingsSeen);
    }

    /// <summary>
    /// Written on every save, with no zero check.
    /// </summary>
    private void WriteSeedChunk(BinaryWriter saveFile) {

        // write the name
        saveFile.Write(randomSeedChunk);

        // write the length
        saveFile.Write((ushort)4);

        // write the data ...
        saveFile.Write(RandomSeed);
    }

    private void WriteMapsClearedChunk(BinaryWriter saveFile) {

        // write the name
        saveFile.Write(mapsClearedChunk);

        // write the length
        saveFile.Write((ushort)2);

        // write the data ...
        saveFile.Write(MapsCleared);
    }

    /// <summary>
    /// Length is 1 for the count byte plus, per map, its ASCII byte count and one length-prefix
    /// byte. For example, maps "a1" and "b22" give 1 + 3 + 4 = 8. The one-byte prefix matches what
    /// BinaryWriter writes for strings shorter than 128 bytes.
    /// </summary>
    private void WriteRandomMapList1(BinaryWriter saveFile) {

        // write the name
        saveFile.Write(randomMapListChunk);

        // write the length
        ushort finalLength = 1;
        if (RandomMapList != null && RandomMapList.Length > 0)
        {
            foreach (string map in RandomMapList)
            {
                finalLength += (ushort)(Encoding.ASCII.GetByteCount(map) + 1);
            }
        }
        saveFile.Write(finalLength);


        // write the data ..
        if (RandomMapList != null && RandomMapList.Length > 0)
        {
            // the number of maps
            saveFile.Write((byte)RandomMapList.Length);

            // The count byte written just above is what the loader reads to know how many strings
            // follow.
            foreach (string map in RandomMapList)
            {
                // the bytes of maps as strings
                Debug.Log("Saving map: " + map);
                saveFile.Write(map);
            }
        }
        else
        {
            // there's no maps. just save a zero length array
            saveFile.Write((byte)0);
        }
    }

    /// <summary>
    /// Always written, as 1 or 0, unlike the counters that are left out at zero; the menu-opened
    /// and challenge chunks below follow the same pattern.
    /// </summary>
    private void WriteSpicyUnlockChunk(BinaryWriter saveFile) {

        // write the name
        saveFile.Write(spicyUnlockChunk);

        saveFile.Write((ushort)1);
        if (IsSpicyUnlocked)
            saveFile.Write((byte)1);
        else
            saveFile.Write((byte)0);
    }

    private void WriteMenuOpenedChunk(BinaryWriter saveFile)
    {
        // write the name
        saveFile.Write(openedMenuChunk);

        saveFile.Write((ushort)1);
        if (MenuOpened)
            saveFile.Write((byte)1);
        else
            saveFile.Write((byte)0);
    }
    private void WriteChallengeUnlockChunk(BinaryWriter saveFile)
    {
        // write the name
        saveFile.Write(challengeUnlockChunk);

        saveFile.Write((ushort)1);
        if (IsChallengeModeUnlocked)
            saveFile.Write((byte)1);
        else
            saveFile.Write((byte)0);
    }

    /// <summary>
    /// One enemy kill chunk per entry, with a payload of 1 + 2 + 2 = 5 bytes: the enemy ID cast to
    /// a byte, then the kill and killed-by counts. With three enemy types recorded, this writes
    /// three chunks of 5 payload bytes each.
    /// </summary>
    private void WriteEnemyKillData(BinaryWriter saveFile)
    {
        foreach (EnemyKillData enemyKill in EnemyKills)
        {
            // write the name
            saveFile.Write(enemyKillChunk);

            // write the length
            ushort chunkLength = 1 + 2 + 2;
            saveFile.Write(chunkLength);

            // write the data
            saveFile.Write((byte)enemyKill.EnemyID);
            saveFile.Write(enemyKill.NumKills);
            saveFile.Write(enemyKill.NumKilledBy);
        }
    }

    /// <summary>
    /// Four payload bytes per chunk: the weapon flag as a ushort, then the kill count.
    /// </summary>
    private void WriteWeaponKillData(BinaryWriter saveFile)
    {
        foreach (WeaponKillData weaponKill in WeaponKills)
        {
            // write the name
            saveFile.Write(weaponKillChunk);

            // write the length
            ushort chunkLength = 2 + 2;
            saveFile.Write(chunkLength);

            // write the data
            saveFile.Write((ushort)weaponKill.WeaponID);
            saveFile.Write(weaponKill.NumKills);
        }
    }

    /// <summary>
    /// Same 4-byte layout as weapon kills, one chunk per weapon that has a reload entry.
    /// </summary>
    private void WriteWeaponReloadData(BinaryWriter saveFile)
    {
        foreach (WeaponReloadData weaponReload in WeaponReloads)
        {
            // write the name
            saveFile.Write(weaponReloadChunk);

            // write the length
            ushort chunkLength = 2 + 2;
            saveFile.Write(chunkLength);

            // write the data
            saveFile.Write((ushort)weaponReload.WeaponID);
            saveFile.Write(weaponReload.NumReloads);
        }
    }

    /// <summary>
    /// Two payload bytes per chunk: the mutator key, then the highest difficulty beaten.
    /// </summary>
    private void WriteMutatorProgressData(BinaryWriter saveFile)
    {
        foreach (MutatorProgressData mutatorProgress in MutatorProgress)
        {
            // write the name
            saveFile.Write(mutatorProgressChunk);

            // write the length
            ushort chunkLength = 1 + 1;
            saveFile.Write(chunkLength);

            // write the data
            saveFile.Write((byte)mutatorProgress.Mutator);
            saveFile.Write((byte)mutatorProgress.DiffcultyBeaten);
        }
    }

    /// <summary>
    /// GSD1 layout: 14 fixed bytes (HP, four ammo, three one-byte gun IDs, difficulty, two ushort
    /// counters, loop), then the map name with its prefix byte, the mutator byte, the count byte
    /// and one byte per extra gun. A 6-byte map name and 2 extra guns give 14 + 6 + 1 + 1 + 1 + 2 =
    /// 25.
    /// </summary>
    private void WriteGameSaveData1(BinaryWriter saveFile)
    {
        if (!HasSaveData || SaveData.NextMapName.Length == 0)
            return;

        // write the name
        saveFile.Write(gameSaveDataChunk);

        // write the length
        ushort chunkLength = (ushort)(1 * 14 + Encoding.ASCII.GetByteCount(SaveData.NextMapName) + 1 + 1 + 1 + SaveData.ExtraStoredGunCount);
        saveFile.Write(chunkLength);
        Debug.Log("Chunk Length :" + chunkLength);

        // write the data ...
        saveFile.Write(SaveData.PlayerHP);
        Debug.Log("Saved HP :" + SaveData.PlayerHP);
        saveFile.Write(SaveData.PurpleAmmo);
        Debug.Log("Saved Purple :" + SaveData.PurpleAmmo);
        saveFile.Write(SaveData.RedAmmo);
        Debug.Log("Saved Red :" + SaveData.RedAmmo);
        saveFile.Write(SaveData.OrangeAmmo);
        Debug.Log("Saved Orange :" + SaveData.OrangeAmmo);
        saveFile.Write(SaveData.GreenAmmo);
        Debug.Log("Saved Green :" + SaveData.GreenAmmo);
        // Gun IDs are cut to their low byte in this layout, so only IDs up to 255 round-trip
        // through it.
        saveFile.Write((byte)SaveData.LeftHandGun);
        Debug.Log("Saved left gun :" + SaveData.LeftHandGun);
        saveFile.Write((byte)SaveData.RightHandGun);
        Debug.Log("Saved right gun :" + SaveData.RightHandGun);
        saveFile.Write((byte)SaveData.StoredGun);
        Debug.Log("Saved stored gun :" + SaveData.StoredGun);
        saveFile.Write((byte)SaveData.SavedDifficulty);                 // this is an int
        Debug.Log("Saved difficulty :" + SaveData.SavedDifficulty + "as an int:" + (byte)SaveData.SavedDifficulty);
        saveFile.Write(SaveData.Kills);
        Debug.Log("Saved Kills :" + SaveData.Kills);
        saveFile.Write(SaveData.HitsTaken);
        Debug.Log("Saved Hits taken :" + SaveData.HitsTaken);
        saveFile.Write(SaveData.Loop);
        Debug.Log("Saved loop :" + SaveData.Loop);
        saveFile.Write(SaveData.NextMapName);
        Debug.Log("Saved map: " + SaveData.NextMapName);

        // mutator enum is an int
        saveFile.Write((byte)SaveData.SavedMutator);
        Debug.Log("Saved mutator :" + SaveData.SavedMutator + "as an int:" + (byte)SaveData.SavedMutator);
        saveFile.Write(SaveData.ExtraStoredGunCount);
        Debug.Log("Extra stored gun count :" + SaveData.ExtraStoredGunCount);
        for (byte i = 0; i < SaveData.ExtraStoredGunCount; ++i)
        {
            saveFile.Write((byte)SaveData.ExtraStoredGuns[i]);
            Debug.Log("Extra stored gun [" + i + "] :" + SaveData.ExtraStoredGuns[i]);
        }
    }

    /// <summary>
    /// 17 fixed bytes because the three gun IDs are now ushort (14 + 3), and each extra gun takes 2
    /// bytes: a 6-byte map name with 2 extra guns gives 17 + 6 + 3 + 4 = 30.
    /// </summary>
    private void WriteGameSaveData2(BinaryWriter saveFile)
    {
        if (!HasSaveData || SaveData.NextMapName.Length == 0)
            return;

        // write the name
        saveFile.Write(gameSaveDataChunk2);

        // write the length
        ushort chunkLength = (ushort)(17 + Encoding.ASCII.GetByteCount(SaveData.NextMapName) + 1 + 1 + 1 + 2 * SaveData.ExtraStoredGunCount);
        saveFile.Write(chunkLength);
        Debug.Log("Chunk Length :" + chunkLength);

        // write the data ...
        saveFile.Write(SaveData.PlayerHP);
        Debug.Log("Saved HP :" + SaveData.PlayerHP);
        saveFile.Write(SaveData.PurpleAmmo);
        Debug.Log("Saved Purple :" + SaveData.PurpleAmmo);
        saveFile.Write(SaveData.RedAmmo);
        Debug.Log("Saved Red :" + SaveData.RedAmmo);
        saveFile.Write(SaveData.OrangeAmmo);
        Debug.Log("Saved Orange :" + SaveData.OrangeAmmo);
        saveFile.Write(SaveData.GreenAmmo);
        Debug.Log("Saved Green :" + SaveData.GreenAmmo);
        saveFile.Write(SaveData.LeftHandGun);
        Debug.Log("Saved left gun :" + SaveData.LeftHandGun);
        saveFile.Write(SaveData.RightHandGun);
        Debug.Log("Saved right gun :" + SaveData.RightHandGun);
        saveFile.Write(SaveData.StoredGun);
        Debug.Log("Saved stored gun :" + SaveData.StoredGun);
        saveFile.Write((byte)SaveData.SavedDifficulty);                 // this is an int
        Debug.Log("Saved difficulty :" + SaveData.SavedDifficulty + "as an int:" + (byte)SaveData.SavedDifficulty);
        saveFile.Write(SaveData.Kills);
        Debug.Log("Saved Kills :" + SaveData.Kills);
        saveFile.Write(SaveData.HitsTaken);
        Debug.Log("Saved Hits taken :" + SaveData.HitsTaken);
        saveFile.Write(SaveData.Loop);
        Debug.Log("Saved loop :" + SaveData.Loop);
        saveFile.Write(SaveData.NextMapName);
        Debug.Log("Saved map: " + SaveData.NextMapName);

        // mutator enum is an int
        saveFile.Write((byte)SaveData.SavedMutator);
        Debug.Log("Saved mutator :" + SaveData.SavedMutator + "as an int:" + (byte)SaveData.SavedMutator);
        saveFile.Write(SaveData.ExtraStoredGunCount);
        Debug.Log("Extra stored gun count :" + SaveData.ExtraStoredGunCount);
        for (byte i = 0; i < SaveData.ExtraStoredGunCount; ++i)
        {
            saveFile.Write(SaveData.ExtraStoredGuns[i]);
            Debug.Log("Extra stored gun [" + i + "] :" + SaveData.ExtraStoredGuns[i]);
        }
    }

    /// <summary>
    /// One more byte than GSD2 for BlueWeaponTouched, so the same example gives 31.
    /// </summary>
    private void WriteGameSaveData3(BinaryWriter saveFile)
    {
        if (!HasSaveData || SaveData.NextMapName.Length == 0)
            return;

        // write the name
        saveFile.Write(gameSaveDataChunk3);

        // write the length
        ushort chunkLength = (ushort)(17 + Encoding.ASCII.GetByteCount(SaveData.NextMapName) + 1 + 1 + 1 + 2 * SaveData.ExtraStoredGunCount + 1);
        saveFile.Write(chunkLength);
        Debug.Log("Chunk Length :" + chunkLength);

        // write the data ...
        saveFile.Write(SaveData.PlayerHP);
        Debug.Log("Saved HP :" + SaveData.PlayerHP);
        saveFile.Write(SaveData.PurpleAmmo);
        Debug.Log("Saved Purple :" + SaveData.PurpleAmmo);
        saveFile.Write(SaveData.RedAmmo);
        Debug.Log("Saved Red :" + SaveData.RedAmmo);
        saveFile.Write(SaveData.OrangeAmmo);
        Debug.Log("Saved Orange :" + SaveData.OrangeAmmo);
        saveFile.Write(SaveData.GreenAmmo);
        Debug.Log("Saved Green :" + SaveData.GreenAmmo);
        saveFile.Write(SaveData.LeftHandGun);
        Debug.Log("Saved left gun :" + SaveData.LeftHandGun);
        saveFile.Write(SaveData.RightHandGun);
        Debug.Log("Saved right gun :" + SaveData.RightHandGun);
        saveFile.Write(SaveData.StoredGun);
        Debug.Log("Saved stored gun :" + SaveData.StoredGun);
        saveFile.Write((byte)SaveData.SavedDifficulty);                 // this is an int
        Debug.Log("Saved difficulty :" + SaveData.SavedDifficulty + "as an int:" + (byte)SaveData.SavedDifficulty);
        saveFile.Write(SaveData.Kills);
        Debug.Log("Saved Kills :" + SaveData.Kills);
        saveFile.Write(SaveData.HitsTaken);
        Debug.Log("Saved Hits taken :" + SaveData.HitsTaken);
        saveFile.Write(SaveData.Loop);
        Debug.Log("Saved loop :" + SaveData.Loop);
        saveFile.Write(SaveData.NextMapName);
        Debug.Log("Saved map: " + SaveData.NextMapName);

        // mutator enum is an int
        saveFile.Write((byte)SaveData.SavedMutator);
        Debug.Log("Saved mutator :" + SaveData.SavedMutator + "as an int:" + (byte)SaveData.SavedMutator);
        saveFile.Write(SaveData.ExtraStoredGunCount);
        Debug.Log("Extra stored gun count :" + SaveData.ExtraStoredGunCount);
        for (byte i = 0; i < SaveData.ExtraStoredGunCount; ++i)
        {
            saveFile.Write(SaveData.ExtraStoredGuns[i]);
            Debug.Log("Extra stored gun [" + i + "] :" + SaveData.ExtraStoredGuns[i]);
        }
        saveFile.Write(SaveData.BlueWeaponTouched);
        Debug.Log("blue weapon touched :" + SaveData.BlueWeaponTouched);
    }

    /// <summary>
    /// Length = 17 fixed bytes (1 HP + 4 ammo + 6 gun IDs + 1 difficulty + 2 kills + 2 hits + 1
    /// loop), plus the map name bytes, its prefix byte, the mutator and count bytes, 2 bytes per
    /// extra gun and the two touched bytes. For example, a 6-character name with 2 extra guns gives
    /// 17 + 6 + 3 + 4 + 2 = 32.
    /// </summary>
    private void WriteGameSaveData4(BinaryWriter saveFile)
    {
        // Nothing is written when no run is held or the next map name is empty, so that state
        // loads back with HasSaveData false.
        if (!HasSaveData || SaveData.NextMapName.Length == 0)
            return;

        // write the name
        saveFile.Write(gameSaveDataChunk4);

        // write the length
        ushort chunkLength = (ushort)(17 + Encoding.ASCII.GetByteCount(SaveData.NextMapName) + 1 + 1 + 1 + 2 * SaveData.ExtraStoredGunCount + 1 + 1);
        saveFile.Write(chunkLength);
        Debug.Log("Chunk Length :" + chunkLength);

        // write the data ...
        saveFile.Write(SaveData.PlayerHP);
        Debug.Log("Saved HP :" + SaveData.PlayerHP);
        saveFile.Write(SaveData.PurpleAmmo);
        Debug.Log("Saved Purple :" + SaveData.PurpleAmmo);
        saveFile.Write(SaveData.RedAmmo);
        Debug.Log("Saved Red :" + SaveData.RedAmmo);
        saveFile.Write(SaveData.OrangeAmmo);
        Debug.Log("Saved Orange :" + SaveData.OrangeAmmo);
        saveFile.Write(SaveData.GreenAmmo);
        Debug.Log("Saved Green :" + SaveData.GreenAmmo);
        saveFile.Write(SaveData.LeftHandGun);
        Debug.Log("Saved left gun :" + SaveData.LeftHandGun);
        saveFile.Write(SaveData.RightHandGun);
        Debug.Log("Saved right gun :" + SaveData.RightHandGun);
        saveFile.Write(SaveData.StoredGun);
        Debug.Log("Saved stored gun :" + SaveData.StoredGun);
        saveFile.Write((byte)SaveData.SavedDifficulty);                 // this is an int
        Debug.Log("Saved difficulty :" + SaveData.SavedDifficulty + "as an int:" + (byte)SaveData.SavedDifficulty);
        saveFile.Write(SaveData.Kills);
        Debug.Log("Saved Kills :" + SaveData.Kills);
        saveFile.Write(SaveData.HitsTaken);
        Debug.Log("Saved Hits taken :" + SaveData.HitsTaken);
        saveFile.Write(SaveData.Loop);
        Debug.Log("Saved loop :" + SaveData.Loop);
        saveFile.Write(SaveData.NextMapName);
        Debug.Log("Saved map: " + SaveData.NextMapName);

        // mutator enum is an int
        saveFile.Write((byte)SaveData.SavedMutator);
        Debug.Log("Saved mutator :" + SaveData.SavedMutator + "as an int:" + (byte)SaveData.SavedMutator);
        saveFile.Write(SaveData.ExtraStoredGunCount);
        Debug.Log("Extra stored gun count :" + SaveData.ExtraStoredGunCount);
        for (byte i = 0; i < SaveData.ExtraStoredGunCount; ++i)
        {
            saveFile.Write(SaveData.ExtraStoredGuns[i]);
            Debug.Log("Extra stored gun [" + i + "] :" + SaveData.ExtraStoredGuns[i]);
        }
        saveFile.Write(SaveData.BlueWeaponTouched);
        Debug.Log("blue weapon touched :" + SaveData.BlueWeaponTouched);
        saveFile.Write(SaveData.MinigunTouched);
        Debug.Log("minigun touched :" + SaveData.MinigunTouched);
    }

    /// <summary>
    /// Zero-padded to 8 digits for the logs: 0x4C gives 01001100.
    /// </summary>
    private static string ByteToBinary(byte flags) {
        return Convert.ToString(flags, 2).PadLeft(8, '0');
    }

    /// <summary>
    /// Zero-padded to 16 digits: 0x7C00 gives 0111110000000000.
    /// </summary>
    private static string Uint16ToBinary(ushort flags) {
        return Convert.ToString(flags, 2).PadLeft(16, '0');
    }

    /// <summary>
    /// Compares exact runtime types, so a subclass of a listed gun maps to NoWeapon, as do null and
    /// any unlisted gun type. Class names and flags differ in places; for example, MachinePistol
    /// maps to SMG and PistolController to PlasmaPistol.
    /// </summary>
    public static WeaponUnlockFlags ConvertToWeaponUnlockFlags(GunController gunController)
    {
        if (gunController == null)
            return WeaponUnlockFlags.NoWeapon;

        if (gunController.GetType() == typeof(MachinePistol))
        {
            return WeaponUnlockFlags.SMG;
        }
        else if (gunController.GetType() == typeof(NewDoubleShotgun))
        {
            return WeaponUnlockFlags.DoubleShotgun;
        }
        else if (gunController.GetType() == typeof(RailgunController))
        {
            return WeaponUnlockFlags.Railgun;
        }
        else if (gunController.GetType() == typeof(GrenadeLaucher))
        {
            return WeaponUnlockFlags.GrenadePistol;
        }
        else if (gunController.GetType() == typeof(PistolController))
        {
            return WeaponUnlockFlags.PlasmaPistol;
        }
        else if (gunController.GetType() == typeof(AssaultRifleController))
        {
            return WeaponUnlockFlags.AssaultRifle;
        }
        else if (gunController.GetType() == typeof(BouncerController))
        {
            return WeaponUnlockFlags.Bouncer;
        }
        else if (gunController.GetType() == typeof(LaserRifle))
        {
            return WeaponUnlockFlags.LaserRifle;
        }
        else if (gunController.GetType() == typeof(RocketLauncher))
        {
            return WeaponUnlockFlags.RocketLauncher;
        }
        else if (gunController.GetType() == typeof(BlastPistol))
        {
            return WeaponUnlockFlags.BlastPistol;
        }
        else if (gunController.GetType() == typeof(Revolver))
        {
            return WeaponUnlockFlags.Revolver;
        }
        else if (gunController.GetType() == typeof(DartGun))
        {
            return WeaponUnlockFlags.DartGun;
        }
        else if (gunController.GetType() == typeof(StickyLauncher))
        {
            return WeaponUnlockFlags.StickyLauncher;
        }
        else if (gunController.GetType() == typeof(SonicPulseGenerator))
        {
            return WeaponUnlockFlags.SonicPulseGenerator;
        }
        else if (gunController.GetType() == typeof(Minigun))
        {
            return WeaponUnlockFlags.Minigun;
        }

        return WeaponUnlockFlags.NoWeapon;
    }

    /// <summary>
    /// Goes through ConvertToWeaponUnlockFlags, so asking about NoWeapon returns true for null and
    /// for any unmapped gun.
    /// </summary>
    public static bool IsTypeOf(GunController gunController, WeaponUnlockFlags WeaponUnlockFlags)
    {
        if(ConvertToWeaponUnlockFlags(gunController) == WeaponUnlockFlags)
            return true;
        
        return false;
    }

    /// <summary>
    /// wasLocked is taken before the OR, so GunCollector is submitted only when this call sets a
    /// new bit and the mask then holds the full set; unlocking an already-set weapon submits
    /// nothing. The GunMagnet check runs on every call and unlocks it once the full set is reached.
    /// </summary>
    public void SetUnlocked(WeaponUnlockFlags weapon)
    {
        bool wasLocked = (weaponUnlocks1 & (ushort)weapon) == 0;

        weaponUnlocks1 |= (ushort)weapon;

        if (!IsUnlocked(MutatorUnlockFlags.GunMagnet) && EveryWeaponUnlocked)
        {
            SetUnlocked(SaveFile.MutatorUnlockFlags.GunMagnet);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Gun Magnet Mutator Unlocked");
        }

        if (wasLocked && EveryWeaponUnlocked)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.GunCollector);
        }
    }

    /// <summary>
    /// Only ORs: no method in this class clears a mutator bit. The flag is cast to byte before the
    /// OR.
    /// </summary>
    public void SetUnlocked(MutatorUnlockFlags mutator)
    {
        mutatorUnlocks1 |= (byte)mutator;
    }

    /// <summary>
    /// Exact equality with 0x7FFF, the fifteen flags from AssaultRifle through PlasmaPistol.
    /// </summary>
    bool EveryWeaponUnlocked
    {
        get { return weaponUnlocks1 == 0x7FFF; }
    }

    /// <summary>
    /// Tests a single bit; with NoWeapon (0) it always returns false.
    /// </summary>
    public bool IsUnlocked(WeaponUnlockFlags weapon)
    {
        return (weaponUnlocks1 & (ushort)weapon) != 0;
    }

    /// <summary>
    /// Same single-bit test on the byte mask; with 0, as returned by MutatorFlagFromMutator for an
    /// unmapped mutator, it always returns false.
    /// </summary>
    public bool IsUnlocked(MutatorUnlockFlags mutator)
    {
        return (mutatorUnlocks1 & (byte)mutator) != 0;
    }
}
