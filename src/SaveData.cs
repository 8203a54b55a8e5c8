/*
 * Holds the game's saved state as plain serializable data: each ModeStore keeps a list of
 * MissionStore records and a page index, while SettingsStore, AnalyticsStore and VehicleStore hold
 * settings, counters and per-vehicle values. The classes carry no logic beyond constructors that
 * copy optional arguments into fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ModeStore {
    /// <summary>
    /// Starts as an empty list, so a fresh ModeStore can take missions without a null check.
    /// </summary>
    public List<MissionStore> Missions = new List<MissionStore>();
    public int LastViewedPage;
}

[Serializable]
public class MissionStore {
    public bool IsCompleted;
    public int TotalPasses;
    public int TotalFails;
    public int TotalAttempts;
    public int StarRating;

    /// <summary>
    /// Every parameter is optional, so new MissionStore() gives an uncompleted mission with all
    /// counts and StarRating at zero.
    /// </summary>
    public MissionStore(
        bool InIsCompleted = false,
        int InTotalPasses = 0,
        int InTotalFails = 0,
        int InTotalAttempts = 0,
        int InStarRating = 0
    ) {

        IsCompleted = InIsCompleted;
        TotalPasses = InTotalPasses;
        TotalFails = InTotalFails;
        TotalAttempts = InTotalAttempts;
        StarRating = InStarRating;

    }
}

[Serializable]
public class SettingsStore {
    public bool SoundEnabled = true;
    public bool MusicEnabled = true;
    /// <summary>
    /// The field has no initializer of its own, so it is the constructor that sets it to Joystick
    /// when no argument is given.
    /// </summary>
    public GameManager.ControlMethods ControlMethod;

    public SettingsStore(
        bool InSoundEnabled = true,
        bool InMusicEnabled = true,
        GameManager.ControlMethods InControlMethod = GameManager.ControlMethods.Joystick
    ) {

        SoundEnabled = InSoundEnabled;
        MusicEnabled = InMusicEnabled;
        ControlMethod = InControlMethod;

    }
}

[Serializable]
public class AnalyticsStore {
    public int TotalPlays = 0;
    public float TotalPlayTime = 0;
    public float TotalIngamePlayTime = 0;
    public int TotalLaunches = 0;

    public int TotalCompleted = 0;
    public int TotalFailed = 0;
    public int TotalSkipped = 0;
    public int TotalRetries = 0;

    /// <summary>
    /// Starts at 1 rather than 0, unlike the other counters here.
    /// </summary>
    public int TotalLevelsUnlocked = 1;

    public int LastSelectedVehicleID = 0;
    public int TotalBikeSelectViews = 0;
    public bool HasSeenIntroTutorial = false;
    public bool HasSelectedControls = false;
    public bool HasPurchasedAnything = false;
    public bool HasBeenToldAboutSkipping = false;
    public bool HasEverOpenedBikeSelect = false;

    public bool HasBeenNotifiedAboutBikeSelect = false;
    public bool HasBeenNotifiedAboutMissions = false;
}
[Serializable]
public class VehicleStore {
    public float MilesDriven = 0;
    public bool WasVehiclePurchased = false;
    public int UnlockTimestamp = -1; // -1 is when a vehicle was unlocked normally.
}
