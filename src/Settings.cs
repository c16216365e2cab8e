/*
 * Exposes each stored option as a typed property backed by PlayerPrefs. The keys and defaults come
 * from Constants.Settings. Booleans are stored as 0 or 1, and reading any nonzero int returns
 * true, so a stored 2 reads as true. PlayerType values are stored as their int values, with player
 * 1 defaulting to Human and player 2 to AI. Setters change PlayerPrefs at once, but changes reach
 * disk only when Save is called or Unity flushes PlayerPrefs itself.
 */
using System;
using UnityEngine;

public static class Settings
{
    /// <summary>
    /// The property returns the default only when the key has never been set.
    /// </summary>
    public static int Difficulty { 
        get { return PlayerPrefs.GetInt(Constants.Settings.Difficulty, Constants.Settings.DefaultDifficulty); }
        set { PlayerPrefs.SetInt(Constants.Settings.Difficulty, value); }
    }

    public static int StonesPerPit { 
        get { return PlayerPrefs.GetInt(Constants.Settings.StonesPerPit, Constants.Settings.DefaultStonesPerPit); }
        set { PlayerPrefs.SetInt(Constants.Settings.StonesPerPit, value); }
    }

    public static bool Hardcore { 
        get { return Convert.ToBoolean(PlayerPrefs.GetInt(Constants.Settings.Hardcore, Constants.Settings.DefaultHardcore)); }
        set { PlayerPrefs.SetInt(Constants.Settings.Hardcore, Convert.ToInt32(value)); }
    }

    public static PlayerType Player1 {
        // Casts the stored int straight back to PlayerType.
        get { return (PlayerType)PlayerPrefs.GetInt(Constants.Settings.Player1, (int)PlayerType.Human); }
        set { PlayerPrefs.SetInt(Constants.Settings.Player1, (int)value); }
    }

    public static PlayerType Player2 {
        get { return (PlayerType)PlayerPrefs.GetInt(Constants.Settings.Player2, (int)PlayerType.AI); }
        set { PlayerPrefs.SetInt(Constants.Settings.Player2, (int)value); }
    }

    public static int PlaySpeed {
        get { return PlayerPrefs.GetInt(Constants.Settings.PlaySpeed, Constants.Settings.DefaultPlaySpeed); }
        set { PlayerPrefs.SetInt(Constants.Settings.PlaySpeed, value); }
    }

    public static bool Feedback {
        get { return Convert.ToBoolean(PlayerPrefs.GetInt(Constants.Settings.Feedback, Constants.Settings.DefaultFeedback)); }
        set { PlayerPrefs.SetInt(Constants.Settings.Feedback, Convert.ToInt32(value)); }
    }

    public static bool InSpace {
        get { return Convert.ToBoolean(PlayerPrefs.GetInt(Constants.Settings.InSpace, Constants.Settings.DefaultInSpace)); }
        set { PlayerPrefs.SetInt(Constants.Settings.InSpace, Convert.ToInt32(value)); }
    }

    /// <summary>
    /// Flushes every pending PlayerPrefs change to disk.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
