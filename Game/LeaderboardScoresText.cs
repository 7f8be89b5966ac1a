/*
 * When the difficulty changes, shows Loading... and requests entries around the user from this
 * month's board or the personal-best board, with the difficulty suffix added. If that request
 * returns no entries, it falls back once to a GlobalBest request. The entries are joined with " #
 * # ", which ASCIIText reads as two forced breaks, leaving a blank line between entries.
 */
using UnityEngine;
using System;

public class LeaderboardScoresText : LeaderboardTextGenerator
{
    public bool Monthly = true;

    bool TriggerOnce = false;

    protected override void UpdateText()
    {
        DisplayText.DisplayText = "Loading...";
        DisplayText.UpdateDisplay();

        DateTime now = DateTime.UtcNow;
        // Monthly ids are the UTC year, an underscore and the two-digit month, so month 3 is
        // written as 03.
        string monthleaderboardId = Monthly ? now.Year + "_" + string.Format("{0:00}", now.Month) : "personal_best";
        monthleaderboardId += GlobalGameInfo.DifficultySuffix();

        // Spicy personal-best ids get an extra 2 after the suffix.
        if (GlobalGameInfo.Instance.GameSettings.PreferredDifficulty == GlobalGameInfo.Difficulty.Spicy && !Monthly)
        {
            // spicy
            monthleaderboardId += "2";
        }

        LeaderBoardWrapper.RequestLeaderboardResults(monthleaderboardId, DisplayLeaderboardText, -5, 4, LeaderBoardWrapper.RequestType.AroundUser);
        // Lets each refresh fall back once.
        TriggerOnce = false;
    }

    void GlobalTopscoreBackup()
    {
        DisplayText.DisplayText = "Loading...";
        DisplayText.UpdateDisplay();

        DateTime now = DateTime.UtcNow;
        string monthleaderboardId = Monthly ? now.Year + "_" + string.Format("{0:00}", now.Month) : "personal_best";
        monthleaderboardId += GlobalGameInfo.DifficultySuffix();

        if (GlobalGameInfo.Instance.GameSettings.PreferredDifficulty == GlobalGameInfo.Difficulty.Spicy && !Monthly)
        {
            // spicy
            monthleaderboardId += "2";
        }

        LeaderBoardWrapper.RequestLeaderboardResults(monthleaderboardId, DisplayLeaderboardText, 1, 10, LeaderBoardWrapper.RequestType.GlobalBest);
    }

    void DisplayLeaderboardText(string[] leaderBoardEntries)
    {
        // TriggerOnce stops an empty fallback result from requesting again.
        if (leaderBoardEntries.Length == 0 && !TriggerOnce)
        {
            TriggerOnce = true;
            GlobalTopscoreBackup();
            return;
        }

        string totalEntries = "";

        for (int i = 0; i < leaderBoardEntries.Length; i++)
        {
            totalEntries += leaderBoardEntries[i];
            totalEntries += " # # ";
        }

        DisplayText.DisplayText = totalEntries;
        DisplayText.UpdateDisplay();
    }
}
