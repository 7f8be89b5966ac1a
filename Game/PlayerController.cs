/*
 * Holds the player's health hooks, inventory and hand controllers, and reacts to damage and death.
 * Start subscribes OnHurt and OnDeath to the Damageable. A hit sets HurtFactor, which Update
 * lowers each frame. Death shows the death screen, disables the hands, clears the saved run
 * outside the practice area and submits scores. Update also records per-frame velocity into a
 * ten-sample queue that GetPlayerVelocitySmoothed averages, and Reset undoes death using the
 * Damageable that Start cached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Singleton class for storing player information as well as controlling general behaviours.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public GameObject DeathScreen;
    public GameObject PainPlane;
    public WeaponBattery Battery;

    /// <summary>
    /// Set to 1 on each hit and lowered by one per second in Update, so it stays above the 0.7
    /// threshold for the first 0.3 seconds after a hit.
    /// </summary>
    private float HurtFactor = 0.0f;

    private Damageable damageable;
    private InventoryManager _Inventory;

    // Using a queue of past velocities to help smooth out current velocity measurements
    private Queue<Vector3> RecentVelocities = new Queue<Vector3>();
    private Vector3 PreviousPosition;

    public Transform MouthTransform;

    /// <summary>
    /// When no InventoryManager has been cached yet, one is added to this object on first access,
    /// so callers never receive null.
    /// </summary>
    public InventoryManager Inventory
    {
        get 
        {
            if (this._Inventory == null)
            {
                this._Inventory = this.gameObject.AddComponent<InventoryManager>();
            }

            return this._Inventory; 
        }
    }

    /// <summary>
    /// Looks the Damageable up lazily, so it also works when called before Start has cached it.
    /// </summary>
    public Damageable DamageableComponent
    {
        get
        {
            if (this.damageable == null)
            {
                this.damageable = this.GetComponent<Damageable>();
            }
            return this.damageable;
        }
    }

    /// <summary>
    /// Revives the player and restores the hands, the inventory and every PistolController under
    /// the VR space, inactive ones included; it reads the field cached in Start rather than
    /// DamageableComponent.
    /// </summary>
    public void Reset()
    {
        this.damageable.Reset();
        this.DeathScreen.SetActive(false);
        this.EnableHands();

        this.Inventory.Reset();

        PistolController[] ControllersInBurn = Singleton<GlobalGameInfo>.Instance.VRSpaceObject.GetComponentsInChildren<PistolController>(true);

        foreach (PistolController Current in ControllersInBurn)
        {
            Current.Reset();
        }
    }

    public bool IsDead()
    {
        return this.damageable.IsDead();
    }

    /// <summary>
    /// Checks the globally registered player's inventory rather than this instance's, and matches
    /// any equipped weapon in either hand whose object name contains "CompoundBow".
    /// </summary>
    public bool HasBow()
    {
        if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponControllerLeft != null
            && Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponControllerLeft.name.Contains("CompoundBow"))
        {
            return true;
        }

        if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponControllerRight != null
            && Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponControllerRight.name.Contains("CompoundBow"))
        {
            return true;
        }

        return false;
    }

    // Use this for initialization
    void Start()
    {
        this.damageable = this.GetComponent<Damageable>();
        // Hooking both handlers here is what lets hits drive the pain effect and lets death
        // trigger the end-of-run steps.
        this.damageable.OnDamageHandler += OnHurt;
        this.damageable.OnDeathHandler += OnDeath;

        this.DeathScreen.SetActive(false);

        Singleton<GlobalGameInfo>.Instance.LeftController.SetActive(true);
        Singleton<GlobalGameInfo>.Instance.RightController.SetActive(true);
    }

    public void DisableHands()
    {
        // Drop active magazines ...
        MagazineSpawner[] SpawnersInBurn = Singleton<GlobalGameInfo>.Instance.VRSpaceObject.GetComponentsInChildren<MagazineSpawner>(true);

        foreach(MagazineSpawner Current in SpawnersInBurn)
        {
            Current.UnGrab();

            if (Current.GrabbedObject != null)
            {
                Destroy(Current.GrabbedObject);
            }
        }

        Singleton<GlobalGameInfo>.Instance.LeftController.SetActive(false);
        Singleton<GlobalGameInfo>.Instance.RightController.SetActive(false);
    }

    public void EnableHands()
    {
        Singleton<GlobalGameInfo>.Instance.LeftController.SetActive(true);
        Singleton<GlobalGameInfo>.Instance.RightController.SetActive(true);
    }

    void OnDeath()
    {
        this.HurtFactor = 0.0f;
        this.DeathScreen.SetActive(true);

        this.DisableHands();

        // The saved run is wiped only when a map is loaded and it is not "practice_area"; dying in
        // the practice area keeps the save, while the death count below is added in every case.
        if (Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "practice_area")
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange = false;
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ClearSaveData();
        }

        UpdateLeaderboardsWithScore();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddToDeathCount();
    }

    /// <summary>
    /// Submits nothing when DebugMode, IMMORTAN or MinigunTouched is set. Otherwise the personal
    /// best is always sent, and the monthly board is used only in monthly challenge mode while Loop
    /// is 0.
    /// </summary>
    public void UpdateLeaderboardsWithScore()
    {
        // Don't update leaderboards when debug mode is enabled ...
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.DebugMode || Singleton<GlobalGameInfo>.Instance.GameSettings.IMMORTAN || Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MinigunTouched)
        {
            return;
        }

        this.UpdatePersonalBestScore();

        // Monthly challenge scores ...
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MonthlyChallengeMode
            && Singleton<GlobalGameInfo>.Instance.GameControllerInstance.Loop == 0)
        {
            this.UpdateMonthlyScore();
        }
    }

    private void UpdatePersonalBestScore()
    {
        // Personal best scores ...
        string LeaderboardName = "personal_best" + GlobalGameInfo.DifficultySuffix();

        if (Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredDifficulty == GlobalGameInfo.Difficulty.Spicy)
        {
            LeaderboardName += "2";
        }

        LeaderBoardWrapper.AddLeaderboardScoreNumeric(LeaderboardName,
                    Mathf.RoundToInt(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TotalScore),
                    LeaderBoardWrapper.ScoreMethod.BestOnly);
    }

    private void UpdateMonthlyScore()
    {
        // UTC makes the month boundary the same for every player regardless of local time zone.
        DateTime ThisMoment = DateTime.UtcNow;

        // The board name is the year, an underscore, the month padded to two digits and the
        // difficulty suffix, so month 3 becomes "<year>_03" followed by the suffix.
        LeaderBoardWrapper.AddLeaderboardScoreNumeric(ThisMoment.Year + "_" + string.Format("{0:00}", ThisMoment.Month) + GlobalGameInfo.DifficultySuffix(),
                Mathf.RoundToInt(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TotalScore),
                LeaderBoardWrapper.ScoreMethod.BestOnly);
    }

    private float TimeSinceLastHapticPulse = 1.0f;
    // Update is called once per frame
    void Update()
    {
        this.HurtFactor -= Time.deltaTime;
        if (this.HurtFactor < 0.0f)
        {
            this.HurtFactor = 0.0f;
        }

        // Counts up between frames; VibrateAllControllers sets it back to zero once its interval
        // has passed.
        this.TimeSinceLastHapticPulse += Time.deltaTime;

        if (this.HurtFactor > 0.7f)
        {
            this.VibrateAllControllers(this.HurtFactor);
        }

        // Velocity is this frame's displacement divided by the frame time; the queue keeps the ten
        // newest samples, dropping the oldest when an eleventh arrives.
        this.RecentVelocities.Enqueue((this.transform.position - this.PreviousPosition) / Time.deltaTime);
        if (this.RecentVelocities.Count > 10)
        {
            this.RecentVelocities.Dequeue();
        }

        this.PreviousPosition = this.transform.position;
    }

    /// <summary>
    /// Averages the stored samples, for example (1,0,0) and (3,0,0) give (2,0,0); with an empty
    /// queue it returns zero instead of dividing by zero.
    /// </summary>
    public Vector3 GetPlayerVelocitySmoothed()
    {
        Vector3 VelocityToReturn = new Vector3(0.0f, 0.0f, 0.0f);

        foreach (Vector3 HistoricalVelocity in this.RecentVelocities)
        {
            VelocityToReturn += HistoricalVelocity;
        }

        if (this.RecentVelocities.Count > 0)
        {
            VelocityToReturn /= this.RecentVelocities.Count;
        }

        return VelocityToReturn;
    }

    void OnHurt()
    {
        this.HurtFactor = 1.0f;
        // The pain plane is spawned under the player's parent at its local origin with a fixed
        // rotation, and each hit also adds one to LoopHitsTaken.
        GameObject Plane = Instantiate(this.PainPlane);
        Plane.transform.parent = this.transform.parent;
        Plane.transform.localPosition = Vector3.zero;
        Plane.transform.localEulerAngles = new Vector3(-90.0f, 0.0f, 180.0f);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopHitsTaken += 1;
    }

    /// <summary>
    /// The required gap shrinks as factor rises: at 1.0 it is 0.02 seconds, at 0.7 it is 0.3 * 0.08
    /// + 0.02 = 0.044 seconds; once met, the timer restarts from zero.
    /// </summary>
    private void VibrateAllControllers(float factor)
    {
        if (this.TimeSinceLastHapticPulse < (1.0f - factor) * 0.08f + 0.02f)
        {
            return;
        }

        this.TimeSinceLastHapticPulse = 0.0f;
    }
}
