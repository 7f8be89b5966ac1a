/*
 * Holds the game's user preferences as public fields and persists them to a plain-text "key value"
 * file under the local application data folder. The constructor builds the file path, creates the
 * folder and applies defaults. Load resets every defaulted field and then overwrites fields from
 * recognised lines, while Save rewrites the whole file from the current fields. Enum settings
 * travel through the file by member name, booleans as "True"/"False" and numbers in their ToString
 * form, so the strings Save writes and the strings Load compares must stay in step. SetHandOffset
 * and SetupDefaultSettingsBasedOnPreferences derive headset-specific values from HMD, so HMD has
 * to be set before either runs.
 */
using System;
using System.IO;
using UnityEngine;

public class Settings
{
    /// <summary>
    /// Stored in the file under the key "Handedness", not under the field name.
    /// </summary>
    public Settings.Handedness DominantHand;
    /// <summary>
    /// Save writes this under the key "MovementMode"; LoadDefaultValues sets it to
    /// DirectionalPress.
    /// </summary>
    public LocomotionMode CurrentLocomotionMode;
    /// <summary>
    /// Stored as "setup_complete" in the fixed block near the top of the file, next to
    /// format_version.
    /// </summary>
    public bool SetupComplete;
    /// <summary>
    /// Stored under "HMD". SetHandOffset and SetupDefaultSettingsBasedOnPreferences branch on it,
    /// so it must hold the chosen headset before they are called. The default is Index.
    /// </summary>
    public Settings.HeadMountedDisplay HMD;
    /// <summary>
    /// Stored under the key "Movement".
    /// </summary>
    public Settings.MovementStyle PreferredMovementStyle;
    /// <summary>
    /// Stored under the key "Tracking".
    /// </summary>
    public Settings.Tracking TrackingSolution;
    public bool ComfortMode;
    public bool SwapThumbpads;
    public bool MovementSmoothing;
    public bool FixedMovementSpeed;
    public bool DashMode;
    public Settings.SnapTurningMode CurrentSnapTurningMode;
    public Settings.RotationType FrontFacingRotationMode;
    public Settings.ArrowGuideMode ArrowGuideSettings;
    public bool DoubleTapDrop;
    public bool ToggleSprintMode;
    /// <summary>
    /// Stored under the key "Gore".
    /// </summary>
    public bool GoreEnabled;
    public bool FrontFacingArrowEnabled;
    /// <summary>
    /// Parsed with float.Parse and written with float.ToString, both using the current culture. The
    /// default is 45.
    /// </summary>
    public float SnapTurnAmount;
    /// <summary>
    /// Load stores whatever integer the file holds without range checks. LoadDefaultValues sets
    /// 100, and SetupDefaultSettingsBasedOnPreferences sets 100 here and 60 for MusicVolume.
    /// </summary>
    public int MasterVolume;
    public int MusicVolume;
    public Settings.MovementBase MovementBasedOn;
    public Settings.SpeedSetting DoubleTapSensitivity;
    public bool ValveAdaptiveQualityEnabled;
    /// <summary>
    /// Load clamps this into 1..3 when reading it. Save writes the field as it stands, so a value
    /// assigned in code outside that range is written unclamped.
    /// </summary>
    public int ValveCameraMaxRenderTarget;
    public bool ValveMSAAEnabled;
    public int TargetFramerate;
    /// <summary>
    /// Not read or written by Load or Save. LoadDefaultValues resets it to Mutator.None, so every
    /// Load call clears it.
    /// </summary>
    public Mutator ActiveMutator;
    public bool NoNeedles;
    public bool ScreenshotMode;
    public bool GunsFloat;
    public bool ForceAllowSecondaryGrip;
    public bool ShowSpeedrunTimer;
    /// <summary>
    /// Set by the mere presence of the "IMMORTAN" key with any second token. Save writes the key
    /// only while this is true.
    /// </summary>
    public bool IMMORTAN;
    /// <summary>
    /// Stored under the key "PooSlice". Save writes it only while true, so a false value is
    /// represented by the key's absence.
    /// </summary>
    public bool ForceMinigunUnlocked;
    public bool DisableForceFeedback;
    /// <summary>
    /// DeadZoneMin and DeadZoneMax are read independently. Load does not check that the minimum is
    /// below the maximum.
    /// </summary>
    public float DeadZoneMin;
    public float DeadZoneMax;
    public float WeaponActionDebounceTime;
    /// <summary>
    /// Stored on one line as three space-separated floats (x y z). An exact triple read from the
    /// file triggers SetHandOffset at the end of Load.
    /// </summary>
    public Vector3 ControllerOffset;
    public GlobalGameInfo.Difficulty PreferredDifficulty;
    public bool DebugMode;
    /// <summary>
    /// SettingsFolder and SettingsFilename are assigned only in the constructor and are not changed
    /// afterwards.
    /// </summary>
    private string SettingsFolder;
    private string SettingsFilename;
    /// <summary>
    /// Saved as text produced by TextToNumber.ConvertFromSeedNumber and read back through
    /// TextToNumber.ConvertToSeedNumber under the key "random_seed".
    /// </summary>
    public int PreferredRandomSeed;

    /// <summary>
    /// These enums are persisted by member name (ToString in Save, string comparison in Load),
    /// never by numeric value. Renaming a member makes existing files fall back to the default for
    /// that key.
    /// </summary>
    public enum Handedness
    {
        Right,
        Left
    }

    public enum ArrowGuideMode
    {
        AlwaysOn,
        EasyDifficultiesOnly,
        AlwaysOff
    }

    public enum HeadMountedDisplay
    {
        Rift,
        Vive,
        WMR,
        Index,
        Other
    }

    public enum Tracking
    {
        Roomscale,
        Frontfacing
    }

    public enum MovementStyle
    {
        Locomotion,
        Teleport
    }

    public enum MovementBase
    {
        ControllerBased,
        HeadsetBased
    }

    public enum RotationType
    {
        Stepped,
        SteppedSmooth,
        HoldToRotate
    }

    public enum SnapTurningMode
    {
        RightHandRotates,
        LeftHandRotates,
        TurningDisabled
    }

    public enum SpeedSetting
    {
        Slow,
        Medium,
        Fast
    }

    /// <summary>
    /// ArrowGuideModes, SnapTurningModes, RotationTypes, MovementBases, MovementStyles and
    /// HandednessSettings list members in declaration order, so in those arrays an index equals the
    /// enum's numeric value. For example, RotationTypes[2] is HoldToRotate, which is 2. readonly
    /// fixes only the array reference, so elements can still be reassigned.
    /// </summary>
    public static readonly Settings.ArrowGuideMode[] ArrowGuideModes = new Settings.ArrowGuideMode[3]
    {
        Settings.ArrowGuideMode.AlwaysOn,
        Settings.ArrowGuideMode.EasyDifficultiesOnly,
        Settings.ArrowGuideMode.AlwaysOff
    };
    public static readonly Settings.SnapTurningMode[] SnapTurningModes = new Settings.SnapTurningMode[3]
    {
        Settings.SnapTurningMode.RightHandRotates,
        Settings.SnapTurningMode.LeftHandRotates,
        Settings.SnapTurningMode.TurningDisabled
    };
    public static readonly Settings.RotationType[] RotationTypes = new Settings.RotationType[3]
    {
        Settings.RotationType.Stepped,
        Settings.RotationType.SteppedSmooth,
        Settings.RotationType.HoldToRotate
    };
    public static readonly Settings.MovementBase[] MovementBases = new Settings.MovementBase[2]
    {
        Settings.MovementBase.ControllerBased,
        Settings.MovementBase.HeadsetBased
    };
    public static readonly Settings.MovementStyle[] MovementStyles = new Settings.MovementStyle[2]
    {
        Settings.MovementStyle.Locomotion,
        Settings.MovementStyle.Teleport
    };
    /// <summary>
    /// Listed in reverse declaration order, so index and numeric value differ. SpeedSettings[0] is
    /// Fast, whose numeric value is 2, and SpeedSettings[2] is Slow, which is 0.
    /// </summary>
    public static readonly Settings.SpeedSetting[] SpeedSettings = new Settings.SpeedSetting[3]
    {
        Settings.SpeedSetting.Fast,
        Settings.SpeedSetting.Medium,
        Settings.SpeedSetting.Slow
    };
    /// <summary>
    /// Not in declaration order. Index 0 is Vive (value 1), index 1 Rift (0), index 2 Other (4),
    /// index 3 Index (3) and index 4 WMR (2). Only Index sits at its own numeric value.
    /// </summary>
    public static readonly Settings.HeadMountedDisplay[] HeadMountedDisplays = new Settings.HeadMountedDisplay[5]
    {
        Settings.HeadMountedDisplay.Vive,
        Settings.HeadMountedDisplay.Rift,
        Settings.HeadMountedDisplay.Other,
        Settings.HeadMountedDisplay.Index,
        Settings.HeadMountedDisplay.WMR
    };
    public static readonly Settings.Handedness[] HandednessSettings = new Settings.Handedness[2]
    {
        Settings.Handedness.Right,
        Settings.Handedness.Left
    };
    /// <summary>
    /// Frontfacing comes first here, although its numeric value is 1 and Roomscale's is 0.
    /// </summary>
    public static readonly Settings.Tracking[] TrackingSettings = new Settings.Tracking[2]
    {
        Settings.Tracking.Frontfacing,
        Settings.Tracking.Roomscale
    };
    
    /// <summary>
    /// Prepares the path and defaults but does not read the file, so callers must call Load to pick
    /// up saved values. Nothing here is inside a try block, so an exception from the folder lookup
    /// or directory creation propagates to the caller.
    /// </summary>
    public Settings()
    {
        // The path is joined with literal backslashes under LocalApplicationData, and the file
        // name goes into a "COMPOUND" subfolder.
        SettingsFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\COMPOUND";
        SettingsFilename = SettingsFolder + "\\config_2.cfg";
        // Save opens the file with FileMode.Create, which does not create missing folders, so the
        // folder is made here first.
        if (!System.IO.Directory.Exists(SettingsFolder))
        {
            System.IO.Directory.CreateDirectory(SettingsFolder);
        }
        // Makes the instance usable with defaults even if Load is never called or fails.
        LoadDefaultValues();
    }

    /// <summary>
    /// Reads the file line by line, splits each line into a key and value tokens, and dispatches on
    /// the key. A missing file raises an IOException, which is logged, and the defaults stay. Any
    /// other exception, such as a bad number or too few ControllerOffset tokens, stops reading at
    /// that line: fields read earlier keep their new values and later lines are not applied.
    /// </summary>
    public void Load()
    {
        LoadDefaultValues();
        try
        {
            // Values are reset to defaults first, so any key that is missing, unknown or
            // unparsable keeps its default rather than a value from an earlier load. The reader
            // is closed when the try block is left, also by a throw, so Save can write the file.
            using StreamReader streamReader = new StreamReader(System.IO.File.Open(SettingsFilename, System.IO.FileMode.Open));
            while (!streamReader.EndOfStream)
            {
                // Splits only on the space character, into at most 16 parts. "HMD Vive" gives
                // ["HMD","Vive"]. A double space produces an empty token, so "HMD  Vive" gives a
                // value of "", which no case accepts. The same double space on a numeric key makes
                // the parse throw.
                string[] strArray = streamReader.ReadLine().Split(new char[1]
                {
          ' '
                }, 16);
                // Blank lines split into one empty token and banner lines of "#" characters into
                // one token, so both are skipped here. Comment lines such as "# Possible values:
                // ..." have several tokens and reach the default case through their "#" key.
                if (strArray.Length >= 2)
                {
                    // Keys are matched exactly and case-sensitively against the strings Save
                    // writes.
                    switch (strArray[0])
                    {
                        // Save writes version 6. A version below 6 closes the reader and restores
                        // defaults, so none of an older file's values survive. A non-numeric
                        // version throws and ends reading through the general catch.
                        case "format_version":
                            if (int.Parse(strArray[1]) < 6)
                            {
                                streamReader.Close();
                                LoadDefaultValues();
                                continue;
                            }
                            continue;
                        // Boolean keys accept only the exact text "True" or "False" after
                        // trimming, which is what bool.ToString produces in Save. Values like
                        // "true" or "1" match neither branch and leave the field at its default.
                        case "setup_complete":
                            if (strArray[1].Trim() == "False")
                            {
                                SetupComplete = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            SetupComplete = true;
                            continue;
                        case "random_seed":
                            // Only the first word after the key is used, because the split stops
                            // each token at a space.
                            PreferredRandomSeed = TextToNumber.ConvertToSeedNumber(strArray[1].Trim());
                            continue;
                        // Accepts the five HeadMountedDisplay member names. Any other text leaves
                        // HMD at its default of Index.
                        case "HMD":
                            if (strArray[1].Trim() == "Rift")
                            {
                                HMD = Settings.HeadMountedDisplay.Rift;
                                continue;
                            }
                            if (strArray[1].Trim() == "Vive")
                            {
                                HMD = Settings.HeadMountedDisplay.Vive;
                                continue;
                            }
                            if (strArray[1].Trim() == "WMR")
                            {
                                HMD = Settings.HeadMountedDisplay.WMR;
                                continue;
                            }
                            if (strArray[1].Trim() == "Index")
                            {
                                HMD = Settings.HeadMountedDisplay.Index;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "Other"))
                            {
                                continue;
                            }
                            HMD = Settings.HeadMountedDisplay.Other;
                            continue;
                        case "Movement":
                            if (strArray[1].Trim() == "Locomotion")
                            {
                                PreferredMovementStyle = Settings.MovementStyle.Locomotion;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "Teleport"))
                            {
                                continue;
                            }
                            PreferredMovementStyle = Settings.MovementStyle.Teleport;
                            continue;
                        case "Tracking":
                            if (strArray[1].Trim() == "Roomscale")
                            {
                                TrackingSolution = Settings.Tracking.Roomscale;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "Frontfacing"))
                            {
                                continue;
                            }
                            TrackingSolution = Settings.Tracking.Frontfacing;
                            continue;
                        case "MovementBase":
                            if (strArray[1].Trim() == "ControllerBased")
                            {
                                MovementBasedOn = Settings.MovementBase.ControllerBased;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "HeadsetBased"))
                            {
                                continue;
                            }
                            MovementBasedOn = Settings.MovementBase.HeadsetBased;
                            continue;
                        case "ComfortMode":
                            if (strArray[1].Trim() == "False")
                            {
                                ComfortMode = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            ComfortMode = true;
                            continue;
                        case "DebugMode":
                            if (strArray[1].Trim() == "False")
                            {
                                DebugMode = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            DebugMode = true;
                            continue;
                        case "FrontFacingArrowEnabled":
                            if (strArray[1].Trim() == "False")
                            {
                                FrontFacingArrowEnabled = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            FrontFacingArrowEnabled = true;
                            continue;
                        case "MovementSmoothing":
                            if (strArray[1].Trim() == "False")
                            {
                                MovementSmoothing = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            MovementSmoothing = true;
                            continue;
                        // A boolean alternative for FrontFacingRotationMode: False maps to Stepped
                        // and True to SteppedSmooth, so HoldToRotate cannot be expressed this way.
                        // Save never writes this key. When both keys appear, the later line in the
                        // file wins.
                        case "RotationSmoothing":
                            if (strArray[1].Trim() == "False")
                            {
                                FrontFacingRotationMode = Settings.RotationType.Stepped;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            FrontFacingRotationMode = Settings.RotationType.SteppedSmooth;
                            continue;
                        // Values are matched against the RotationType names that Save writes with
                        // ToString.
                        case "FrontFacingRotationMode":
                            if (strArray[1].Trim() == "Stepped")
                            {
                                FrontFacingRotationMode = Settings.RotationType.Stepped;
                                continue;
                            }
                            if (strArray[1].Trim() == "SteppedSmooth")
                            {
                                FrontFacingRotationMode = Settings.RotationType.SteppedSmooth;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "HoldToRotate"))
                            {
                                continue;
                            }
                            FrontFacingRotationMode = Settings.RotationType.HoldToRotate;
                            continue;
                        case "SnapTurningMode":
                            if (strArray[1].Trim() == "LeftHandRotates")
                            {
                                CurrentSnapTurningMode = Settings.SnapTurningMode.LeftHandRotates;
                                continue;
                            }
                            if (strArray[1].Trim() == "RightHandRotates")
                            {
                                CurrentSnapTurningMode = Settings.SnapTurningMode.RightHandRotates;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "TurningDisabled"))
                            {
                                continue;
                            }
                            CurrentSnapTurningMode = Settings.SnapTurningMode.TurningDisabled;
                            continue;
                        case "ArrowGuideSettings":
                            if (strArray[1].Trim() == "AlwaysOn")
                            {
                                ArrowGuideSettings = Settings.ArrowGuideMode.AlwaysOn;
                                continue;
                            }
                            if (strArray[1].Trim() == "EasyDifficultiesOnly")
                            {
                                ArrowGuideSettings = Settings.ArrowGuideMode.EasyDifficultiesOnly;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "AlwaysOff"))
                            {
                                continue;
                            }
                            ArrowGuideSettings = Settings.ArrowGuideMode.AlwaysOff;
                            continue;
                        case "DoubleTapDrop":
                            if (strArray[1].Trim() == "False")
                            {
                                DoubleTapDrop = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            DoubleTapDrop = true;
                            continue;
                        case "SwapThumbpads":
                            if (strArray[1].Trim() == "False")
                            {
                                SwapThumbpads = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            SwapThumbpads = true;
                            continue;
                        case "FixedMovementSpeed":
                            if (strArray[1].Trim() == "False")
                            {
                                FixedMovementSpeed = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            FixedMovementSpeed = true;
                            continue;
                        case "NoNeedles":
                            if (strArray[1].Trim() == "False")
                            {
                                NoNeedles = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            NoNeedles = true;
                            continue;
                        case "ScreenshotMode":
                            if (strArray[1].Trim() == "False")
                            {
                                ScreenshotMode = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            ScreenshotMode = true;
                            continue;
                        case "ToggleSprintMode":
                            if (strArray[1].Trim() == "False")
                            {
                                ToggleSprintMode = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            ToggleSprintMode = true;
                            continue;
                        case "GunsFloat":
                            if (strArray[1].Trim() == "False")
                            {
                                GunsFloat = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            GunsFloat = true;
                            continue;
                        case "DisableForceFeedback":
                            if (strArray[1].Trim() == "False")
                            {
                                DisableForceFeedback = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            DisableForceFeedback = true;
                            continue;
                        // This key carries ForceMinigunUnlocked. It is matched as written,
                        // including its capitalisation.
                        case "PooSlice":
                            if (strArray[1].Trim() == "False")
                            {
                                ForceMinigunUnlocked = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            ForceMinigunUnlocked = true;
                            continue;
                        case "DashMode":
                            if (strArray[1].Trim() == "False")
                            {
                                DashMode = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            DashMode = true;
                            continue;
                        case "Gore":
                            if (strArray[1].Trim() == "False")
                            {
                                GoreEnabled = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            GoreEnabled = true;
                            continue;
                        case "ShowSpeedrunTimer":
                            if (strArray[1].Trim() == "False")
                            {
                                ShowSpeedrunTimer = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            ShowSpeedrunTimer = true;
                            continue;
                        case "ForceAllowSecondaryGrip":
                            if (strArray[1].Trim() == "False")
                            {
                                ForceAllowSecondaryGrip = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            ForceAllowSecondaryGrip = true;
                            continue;
                        case "Handedness":
                            if (strArray[1].Trim() == "Left")
                            {
                                DominantHand = Settings.Handedness.Left;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "Right"))
                            {
                                continue;
                            }
                            DominantHand = Settings.Handedness.Right;
                            continue;
                        case "DoubleTapSensitivity":
                            if (strArray[1].Trim() == "Slow")
                            {
                                DoubleTapSensitivity = Settings.SpeedSetting.Slow;
                                continue;
                            }
                            if (strArray[1].Trim() == "Medium")
                            {
                                DoubleTapSensitivity = Settings.SpeedSetting.Medium;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "Fast"))
                            {
                                continue;
                            }
                            DoubleTapSensitivity = Settings.SpeedSetting.Fast;
                            continue;
                        // Accepts Easy, Medium, Hard and Spicy. Any other text keeps the default
                        // of Easy.
                        case "Difficulty":
                            if (strArray[1].Trim() == "Easy")
                            {
                                PreferredDifficulty = GlobalGameInfo.Difficulty.Easy;
                                continue;
                            }
                            if (strArray[1].Trim() == "Medium")
                            {
                                PreferredDifficulty = GlobalGameInfo.Difficulty.Medium;
                                continue;
                            }
                            if (strArray[1].Trim() == "Hard")
                            {
                                PreferredDifficulty = GlobalGameInfo.Difficulty.Hard;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "Spicy"))
                            {
                                continue;
                            }
                            PreferredDifficulty = GlobalGameInfo.Difficulty.Spicy;
                            continue;
                        // The value token is not inspected, but the line still needs a second
                        // token to pass the length check above. That is why Save writes "IMMORTAN
                        // MAN" rather than the key alone.
                        case "IMMORTAN":
                            IMMORTAN = true;
                            continue;
                        // Numeric values are not trimmed here, but int.Parse and float.Parse allow
                        // surrounding whitespace by default. Empty or non-numeric text throws and
                        // ends reading through the general catch.
                        case "MasterVolume":
                            MasterVolume = int.Parse(strArray[1]);
                            continue;
                        case "MusicVolume":
                            MusicVolume = int.Parse(strArray[1]);
                            continue;
                        case "SnapTurnAmount":
                            // Uses the current culture's decimal separator, as float.ToString does
                            // in Save, so a file round-trips only under a culture with the same
                            // separator.
                            SnapTurnAmount = float.Parse(strArray[1]);
                            continue;
                        case "DeadZoneMin":
                            DeadZoneMin = float.Parse(strArray[1]);
                            continue;
                        case "DeadZoneMax":
                            DeadZoneMax = float.Parse(strArray[1]);
                            continue;
                        case "WeaponActionDebounceTime":
                            WeaponActionDebounceTime = float.Parse(strArray[1]);
                            continue;
                        case "ValveAdaptiveQualityEnabled":
                            if (strArray[1].Trim() == "False")
                            {
                                ValveAdaptiveQualityEnabled = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            ValveAdaptiveQualityEnabled = true;
                            continue;
                        case "ValveCameraMaxRenderTarget":
                            // Clamped into 1..3 after parsing. For example, 0 becomes 1, 7 becomes
                            // 3, and 2 is kept.
                            ValveCameraMaxRenderTarget = int.Parse(strArray[1]);
                            if (ValveCameraMaxRenderTarget < 1)
                            {
                                ValveCameraMaxRenderTarget = 1;
                            }
                            if (ValveCameraMaxRenderTarget <= 3)
                            {
                                continue;
                            }
                            ValveCameraMaxRenderTarget = 3;
                            continue;
                        case "ValveMSAAEnabled":
                            if (strArray[1].Trim() == "False")
                            {
                                ValveMSAAEnabled = false;
                                continue;
                            }
                            if (!(strArray[1].Trim() == "True"))
                            {
                                continue;
                            }
                            ValveMSAAEnabled = true;
                            continue;
                        case "TargetFramerate":
                            TargetFramerate = int.Parse(strArray[1]);
                            continue;
                        // Needs three value tokens. "ControllerOffset 0 0.1" has no fourth
                        // element, so the index throws and reading ends in the general catch, with
                        // x and y already assigned. Because ControllerOffset is a field, not a
                        // property, assigning its components changes the stored vector directly.
                        case "ControllerOffset":
                            ControllerOffset.x = float.Parse(strArray[1]);
                            ControllerOffset.y = float.Parse(strArray[2]);
                            ControllerOffset.z = float.Parse(strArray[3]);
                            continue;
                        // Unknown keys and "#" comment lines are ignored without affecting any
                        // field.
                        default:
                            continue;
                    }
                }
            }
            streamReader.Close();
        }
        catch (IOException ioe)
        {
            // A missing settings file lands here, as does a missing folder. The defaults applied
            // at the start stay in place.
            Debug.Log(ioe);
        }
        catch
        {
            // Catches parse failures, out-of-range indexes and any other non-IO exception. The
            // fields assigned before the failing line keep the values read.
            Debug.Log("General load issue ... ?");
        }

        // Runs after the whole file is processed, so the loaded HMD is used even if its line comes
        // after ControllerOffset. It also runs after a failed load. The zero offset set by
        // LoadDefaultValues never matches this exact triple, so only a file that contains it
        // triggers the recomputation.
        if (ControllerOffset.x == -0.00123f && ControllerOffset.y == -0.00456f && ControllerOffset.z == -0.00789f)
        {
            SetHandOffset();
        }

    }

    /// <summary>
    /// Rewrites the whole file from the current fields. FileMode.Create truncates an existing file
    /// or creates a new one, and banner and "#" lines are written only for readers, since Load
    /// skips them. Only IOException is caught here, so any other exception propagates to the
    /// caller.
    /// </summary>
    public void Save()
    {
        try
        {
            // The existing file is truncated as soon as this opens. An IOException during the
            // writes that follow can therefore leave the file partly written.
            StreamWriter streamWriter = new StreamWriter(File.Open(SettingsFilename, FileMode.Create));
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("### This config file has been automatically generated by COMPOUND ###");
            streamWriter.WriteLine("### PLEASE DON'T DELETE OR MODIFY THE NEXT 2 LINES!               ###");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("");
            // Must stay at or above the threshold Load checks (6), or the next Load discards
            // everything in the file.
            streamWriter.WriteLine("format_version 6");
            streamWriter.WriteLine("setup_complete " + SetupComplete.ToString());
            // Written as text from TextToNumber, matching the conversion Load applies when reading
            // "random_seed".
            streamWriter.WriteLine("random_seed " + TextToNumber.ConvertFromSeedNumber(PreferredRandomSeed));
            streamWriter.WriteLine("");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("### If you delete this file, a new one will be created with       ###");
            streamWriter.WriteLine("### default values. Modify the remainder of the contents of this  ###");
            streamWriter.WriteLine("### file at your own risk. Incorrect values may lead to crashes   ###");
            streamWriter.WriteLine("### or strange behavior.                                          ###");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("### BASIC PREFERENCES                                             ###");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Possible values: Vive, Rift, Other");
            // Enum ToString yields the member name, such as "Index", which the HMD case in Load
            // compares against.
            streamWriter.WriteLine("HMD " + HMD.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Possible values: Roomscale, Frontfacing");
            streamWriter.WriteLine("Tracking " + TrackingSolution.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Possible values: Left, Right");
            streamWriter.WriteLine("Handedness " + DominantHand.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Possible values: True, False");
            streamWriter.WriteLine("DebugMode " + DebugMode.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Enable tool for taking high res, z corrected screenshots. Weapon action button + trigger on left hand. Saved to My Documents");
            streamWriter.WriteLine("ScreenshotMode " + ScreenshotMode.ToString());
            streamWriter.WriteLine("");
            // Written only when set, so a saved file has no IMMORTAN line while the flag is false.
            if (IMMORTAN)
            {
                streamWriter.WriteLine("# Cheater cheater poo poo eater");
                streamWriter.WriteLine("IMMORTAN MAN");
                streamWriter.WriteLine("");
            }
            if (ForceMinigunUnlocked)
            {
                // This line's first token matches no key in Load and is ignored. The following
                // "PooSlice True" line carries the value.
                streamWriter.WriteLine("INITIATING DRONE CONNECTION...");
                streamWriter.WriteLine("PooSlice True");
                streamWriter.WriteLine("");
            }
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("### GAME PREFERENCES                                              ###");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# (previously selected diffculty) Possible values: Easy, Medium, Hard");
            // Written by name, so Spicy round-trips through the Difficulty case in Load.
            streamWriter.WriteLine("Difficulty " + PreferredDifficulty.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# (enable gore?) Possible values: True, False");
            streamWriter.WriteLine("Gore " + GoreEnabled.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("ComfortMode " + ComfortMode.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("MovementSmoothing " + MovementSmoothing.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("DisableForceFeedback " + DisableForceFeedback.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("FixedMovementSpeed " + FixedMovementSpeed.ToString());
            streamWriter.WriteLine("");
            // Float ToString uses the current culture, matching float.Parse in Load.
            streamWriter.WriteLine("SnapTurnAmount " + SnapTurnAmount.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("FrontFacingArrowEnabled " + FrontFacingArrowEnabled.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Set to True if you don't like needles. Will replace needles with party poppers!");
            streamWriter.WriteLine("NoNeedles " + NoNeedles.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("GunsFloat " + GunsFloat.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("ShowSpeedrunTimer " + ShowSpeedrunTimer.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("ForceAllowSecondaryGrip " + ForceAllowSecondaryGrip.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Show arrow aiming guide? Options are AlwaysOff, AlwaysOn, and EasyDifficultiesOnly");
            streamWriter.WriteLine("ArrowGuideSettings " + ArrowGuideSettings.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("### CONTROLS PREFERENCES                                          ###");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Possible values: Locomotion, Teleport");
            streamWriter.WriteLine("Movement " + PreferredMovementStyle.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Possible values: ControllerBased, HeadsetBased");
            streamWriter.WriteLine("MovementBase " + MovementBasedOn.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("SnapTurningMode " + CurrentSnapTurningMode.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("DashMode " + DashMode.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Trackpad / Thumbpad deadzone");
            streamWriter.WriteLine("# e.g. when min = 0.4 & max = 0.8, the values from 0.4 to 0.8 are mapped to 0 to 1");
            streamWriter.WriteLine("DeadZoneMin " + DeadZoneMin.ToString());
            streamWriter.WriteLine("DeadZoneMax " + DeadZoneMax.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("MovementMode " + CurrentLocomotionMode.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# A timer to ignore successive weapon action button presses for DBshotgun, grenade launcher. High value useful for controllers with bad debounce");
            streamWriter.WriteLine("WeaponActionDebounceTime " + WeaponActionDebounceTime.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("SwapThumbpads " + SwapThumbpads.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("FrontFacingRotationMode " + FrontFacingRotationMode.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("DoubleTapDrop " + DoubleTapDrop.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("ToggleSprintMode " + ToggleSprintMode.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("DoubleTapSensitivity " + DoubleTapSensitivity.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# XYZ Coordinates to offset controller by (in local space)");
            streamWriter.WriteLine("# DO NOT SEPARATE WITH COMMAS");
            // String concatenation formats each component with the current culture and separates
            // them with single spaces, giving the three tokens Load reads.
            streamWriter.WriteLine("ControllerOffset " + ControllerOffset.x + " " + ControllerOffset.y + " " + ControllerOffset.z);
            streamWriter.WriteLine("");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("### AUDIO PREFERENCES                                             ###");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("");
            streamWriter.WriteLine("MasterVolume " + MasterVolume.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("MusicVolume " + MusicVolume.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("### GRAPHICS / PERFORMANCE PREFERENCES                            ###");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("");
            streamWriter.WriteLine("ValveAdaptiveQualityEnabled " + ValveAdaptiveQualityEnabled.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("# Increases resolution dynamically. 1x, 2x, or 3x resolution. Possible values: 1, 2, 3 (default: 3)");
            // Written as held. Load applies the 1..3 clamp on the way back in.
            streamWriter.WriteLine("ValveCameraMaxRenderTarget " + ValveCameraMaxRenderTarget.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("ValveMSAAEnabled " + ValveMSAAEnabled.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("TargetFramerate " + TargetFramerate.ToString());
            streamWriter.WriteLine("");
            streamWriter.WriteLine("#####################################################################");
            streamWriter.WriteLine("### THANKS FOR PLAYING COMPOUND!                                  ###");
            streamWriter.WriteLine("#####################################################################");
            // Closing flushes the StreamWriter's buffer. Without it, the buffered lines may never
            // reach the file.
            streamWriter.Close();
        }
        catch (IOException ioe)
        {
            // The writer is not closed on this path, and the error is only logged, so callers get
            // no indication that saving failed.
            Debug.Log(ioe);
        }
    }
    /// <summary>
    /// Chooses a controller offset from HMD: Vive gets (0, -0.04, 0.085), WMR and Rift get (0,
    /// -0.02, 0.0425), and every other headset, including Index and Other, gets zero. It is called
    /// from the end of Load and from SetupDefaultSettingsBasedOnPreferences.
    /// </summary>
    private void SetHandOffset()
    {
        if (HMD == Settings.HeadMountedDisplay.Vive)
        {
            ControllerOffset = new Vector3(0f, -0.040f, 0.085f);
        }
        else if (HMD == Settings.HeadMountedDisplay.WMR || HMD == HeadMountedDisplay.Rift)
        {
            ControllerOffset = new Vector3(0, -0.02f, 0.0425f);
        }
        else
        {
            ControllerOffset = new Vector3(0f, 0f, 0f);
        }
    }

    /// <summary>
    /// Assigns the baseline value of every setting it lists. Load calls it first, so any key
    /// missing from the file ends up with these values. It also resets ActiveMutator, which is
    /// never saved.
    /// </summary>
    public void LoadDefaultValues()
    {
        CurrentLocomotionMode = LocomotionMode.DirectionalPress;
        ComfortMode = true;
        MovementSmoothing = true;
        PreferredDifficulty = GlobalGameInfo.Difficulty.Easy;
        FixedMovementSpeed = true;
        FrontFacingRotationMode = Settings.RotationType.Stepped;
        ArrowGuideSettings = Settings.ArrowGuideMode.EasyDifficultiesOnly;
        DoubleTapDrop = false;
        ToggleSprintMode = false;
        SwapThumbpads = false;
        GoreEnabled = true;
        DoubleTapSensitivity = Settings.SpeedSetting.Fast;
        DominantHand = Settings.Handedness.Right;
        FrontFacingArrowEnabled = false;
        GunsFloat = true;
        ForceAllowSecondaryGrip = false;
        DashMode = false;
        SnapTurnAmount = 45.0f;
        MasterVolume = 100;
        MusicVolume = 100;

        SetupComplete = false;
        // With SetupComplete false and HMD set to Index, a fresh instance reports setup as not
        // done and uses Index headset values until Load or setup code changes them.
        HMD = Settings.HeadMountedDisplay.Index;
        PreferredMovementStyle = Settings.MovementStyle.Locomotion;
        TrackingSolution = Settings.Tracking.Roomscale;
        
        DebugMode = false;

        DeadZoneMin = 0.07f;
        DeadZoneMax = 0.9f;
        WeaponActionDebounceTime = 0.05f;
        
        ForceMinigunUnlocked = false;

        DisableForceFeedback = false;

        ValveAdaptiveQualityEnabled = true;
        // Starts at the top of the 1..3 range that Load clamps to.
        ValveCameraMaxRenderTarget = 3;
        ValveMSAAEnabled = true;

        TargetFramerate = 0;

        CurrentSnapTurningMode = Settings.SnapTurningMode.RightHandRotates;

        ActiveMutator = Mutator.None;

        NoNeedles = false;

        ScreenshotMode = false;

        ShowSpeedrunTimer = false;
        IMMORTAN = false;
        // Zero offset here. It does not match the triple Load checks, so defaults alone never
        // trigger SetHandOffset.
        ControllerOffset = new Vector3(0f, 0f, 0f);
        // The default seed is whatever TextToNumber produces for the text "AAAA".
        PreferredRandomSeed = TextToNumber.ConvertToSeedNumber("AAAA");
    }

    /// <summary>
    /// Replaces placeholder words in the text with the button names from SteamVRWrapper.
    /// Replacements run in sequence, so a replacement string that contains a later placeholder
    /// would itself be replaced. A null inText throws NullReferenceException.
    /// </summary>
    public string SwapOutConfigButtonText(string inText)
    {
        return inText.Replace("switch_button", SteamVRWrapper.WeaponStoreButtonString).Replace("drop_button", SteamVRWrapper.WeaponDropButtonString).Replace("grab_button", SteamVRWrapper.GrabButtonString).Replace("weapon_action_button", SteamVRWrapper.WeaponActionButtonString).Replace("walk_button", SteamVRWrapper.LocomotionDirectionButtonString);
    }
    
    /// <summary>
    /// Applies headset-tuned values after HMD has been chosen. Only the fields assigned here
    /// change; all others keep their current values. It also resets ControllerOffset through
    /// SetHandOffset, overwriting any offset loaded from the file.
    /// </summary>
    public void SetupDefaultSettingsBasedOnPreferences()
    {
        // ComfortMode is set false here, although LoadDefaultValues sets it true.
        ComfortMode = false;
        MovementSmoothing = true;
        PreferredDifficulty = GlobalGameInfo.Difficulty.Easy;
        MovementBasedOn = Settings.MovementBase.HeadsetBased;
        SetHandOffset();

        // Rift gets Slow double-tap sensitivity and the arrow guide forced to AlwaysOn. Every
        // other headset gets Fast, and its ArrowGuideSettings is left unchanged.
        if (HMD == Settings.HeadMountedDisplay.Rift)
        {
            DoubleTapSensitivity = Settings.SpeedSetting.Slow;
            ArrowGuideSettings = ArrowGuideMode.AlwaysOn;
        }
        else
        {
            DoubleTapSensitivity = Settings.SpeedSetting.Fast;
        }
        MasterVolume = 100;
        MusicVolume = 60;
        DoubleTapDrop = false;
        // Vive sets only DeadZoneMin (0.35) and keeps DeadZoneMax, for example 0.9 from the
        // defaults. WMR sets both to 0.2 and 0.95. Rift enables the front-facing arrow. Vive alone
        // keeps FixedMovementSpeed true; every other headset clears it.
        if (HMD == Settings.HeadMountedDisplay.Vive)
        {
            DeadZoneMin = 0.35f;
            FixedMovementSpeed = true;
        }
        else if (HMD == Settings.HeadMountedDisplay.WMR)
        {
            DeadZoneMin = 0.2f;
            DeadZoneMax = 0.95f;
            FixedMovementSpeed = false;
        }
        else if(HMD == HeadMountedDisplay.Rift)
        {
            FrontFacingArrowEnabled = true;
            FixedMovementSpeed = false;
        }
        else
        {
            FixedMovementSpeed = false;
        }
    }

    /// <summary>
    /// Gives the display text for a MovementBase. The error text is returned only for a value
    /// outside the two declared members, which is reachable only through a cast.
    /// </summary>
    public string MovementBaseToString(Settings.MovementBase movementBase)
    {
        if (movementBase == Settings.MovementBase.ControllerBased)
        {
            return "Controller Direction";
        }
        if (movementBase == Settings.MovementBase.HeadsetBased)
        {
            return "Headset Direction";
        }
        return "YUCK BIG ERROR!";
    }

    /// <summary>
    /// Inverse of MovementBaseToString for its two strings. Any other text, including null, falls
    /// back to ControllerBased instead of failing.
    /// </summary>
    public Settings.MovementBase StringToMovementBase(string movementBase)
    {
        if (movementBase == "Controller Direction")
        {
            return Settings.MovementBase.ControllerBased;
        }
        if (movementBase == "Headset Direction")
        {
            return Settings.MovementBase.HeadsetBased;
        }
        return Settings.MovementBase.ControllerBased;
    }
}
