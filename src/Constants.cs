/*
 * Holds the fixed board layout, the world positions used to drop and place stones, and the string
 * keys used for stored settings and Messenger events. The board has 14 indices: pits 0–5 and store
 * 6 belong to player 1, and pits 7–12 and store 13 belong to player 2. Each position array is
 * indexed by that same board index, so a stone bound for index i drops at DropPositions[i]. The
 * Settings and Events strings are shared keys, so the code that writes a value and the code that
 * reads it must use the same constant.
 */
using UnityEngine;

public class Constants
{
    public const int PitCount = 12;
    public const int MancalaCount = 2;
    /// <summary>
    /// Equals PitCount plus MancalaCount (12 + 2). Extensions wraps indices modulo this value, so
    /// stepping from 13 leads back to 0.
    /// </summary>
    public const int PitsAndMancalaCount = 14;

    /// <summary>
    /// For either player, PitsPerPlayer (6) equals LastPit − FirstPit + 1, and each store directly
    /// follows that player's last pit.
    /// </summary>
    public const int Player1FirstPit = 0;
    public const int Player1LastPit = 5;
    public const int Player1Mancala = 6;
    public const int Player2FirstPit = 7;
    public const int Player2LastPit = 12;
    public const int Player2Mancala = 13;

    public const int MinStones = 3;
    public const int MaxStones = 6;

    public const int PitsPerPlayer = 6;

    /// <summary>
    /// The x sign flips at the middle of each row, so pit i lies straight across from pit 12 − i.
    /// For example, 0 is at (−1.40, −0.35) and 12 is at (−1.40, +0.35). The stores sit on the
    /// centre line at x = +2.05 (index 6) and x = −2.05 (index 13).
    /// </summary>
    public static readonly Vector3[] DropPositions = new Vector3[PitsAndMancalaCount]
    {
        new Vector3(-Pit1, DropHeight, -PitOffset), // 0
        new Vector3(-Pit2, DropHeight, -PitOffset), // 1
        new Vector3(-Pit3, DropHeight, -PitOffset), // 2
        new Vector3(Pit3, DropHeight, -PitOffset),  // 3
        new Vector3(Pit2, DropHeight, -PitOffset),  // 4
        new Vector3(Pit1, DropHeight, -PitOffset),  // 5
        new Vector3(Mancala, DropHeight, 0),        // 6
        new Vector3(Pit1, DropHeight, PitOffset),   // 7
        new Vector3(Pit2, DropHeight, PitOffset),   // 8
        new Vector3(Pit3, DropHeight, PitOffset),   // 9
        new Vector3(-Pit3, DropHeight, PitOffset),  // 10
        new Vector3(-Pit2, DropHeight, PitOffset),  // 11
        new Vector3(-Pit1, DropHeight, PitOffset),  // 12
        new Vector3(-Mancala, DropHeight, 0),       // 13
    };

    /// <summary>
    /// Holds 13 entries at a lower drop height. Slot 6 is a zero vector that only keeps the indices
    /// aligned, and store 13 has no slot at all. This matches NextSetupPit, which never returns 6
    /// or 13.
    /// </summary>
    public static readonly Vector3[] SetupDropPositions = new Vector3[PitsAndMancalaCount - 1]
    {
        new Vector3(-Pit1, SetupDropHeight, -PitOffset), // 0
        new Vector3(-Pit2, SetupDropHeight, -PitOffset), // 1
        new Vector3(-Pit3, SetupDropHeight, -PitOffset), // 2
        new Vector3(Pit3, SetupDropHeight, -PitOffset),  // 3
        new Vector3(Pit2, SetupDropHeight, -PitOffset),  // 4
        new Vector3(Pit1, SetupDropHeight, -PitOffset),  // 5
        default(Vector3),                                // 6
        new Vector3(Pit1, SetupDropHeight, PitOffset),   // 7
        new Vector3(Pit2, SetupDropHeight, PitOffset),   // 8
        new Vector3(Pit3, SetupDropHeight, PitOffset),   // 9
        new Vector3(-Pit3, SetupDropHeight, PitOffset),  // 10
        new Vector3(-Pit2, SetupDropHeight, PitOffset),  // 11
        new Vector3(-Pit1, SetupDropHeight, PitOffset),  // 12
    };

    /// <summary>
    /// These private consts can be used by the arrays declared above them because const values are
    /// fixed at compile time.
    /// </summary>
    private const float DropHeight = 0.5f;
    private const float SetupDropHeight = 0.2f;

    private const float PitHeight = 0.25f;
    private const float PitOffset = 0.35f;

    private const float Pit1 = 1.40f;
    private const float Pit2 = 0.82f;
    private const float Pit3 = 0.27f;
    private const float Mancala = 2.05f;

    /// <summary>
    /// Uses the same x/z layout at PitHeight, with the same placeholder at slot 6 and no entry for
    /// store 13.
    /// </summary>
    public static readonly Vector3[] PitPositions = new Vector3[PitsAndMancalaCount - 1]
    {
        new Vector3(-Pit1, PitHeight, -PitOffset),
        new Vector3(-Pit2, PitHeight, -PitOffset),
        new Vector3(-Pit3, PitHeight, -PitOffset),
        new Vector3(Pit3, PitHeight, -PitOffset),
        new Vector3(Pit2, PitHeight, -PitOffset),
        new Vector3(Pit1, PitHeight, -PitOffset),
        default(Vector3),
        new Vector3(Pit1, PitHeight, PitOffset),
        new Vector3(Pit2, PitHeight, PitOffset),
        new Vector3(Pit3, PitHeight, PitOffset),
        new Vector3(-Pit3, PitHeight, PitOffset),
        new Vector3(-Pit2, PitHeight, PitOffset),
        new Vector3(-Pit1, PitHeight, PitOffset),
    };

    /// <summary>
    /// These are PlayerPrefs keys and defaults read by the Settings class. The boolean options are
    /// stored as the ints 0 or 1.
    /// </summary>
    public static class Settings
    {
        public const string Difficulty = "difficulty";
        public const int DefaultDifficulty = 2;

        public const string StonesPerPit = "stonesperpit";
        public const int DefaultStonesPerPit = 4;

        public static string Hardcore = "hardcore";
        public static int DefaultHardcore = 0;

        public static string Player1 = "player1";
        public static string Player2 = "player2";

        public static string PlaySpeed = "playspeed";
        /// <summary>
        /// The default of 2 lies between Speeds.Slow (1) and Speeds.Fast (3).
        /// </summary>
        public static int DefaultPlaySpeed = 2;

        public static string Feedback = "feedback";
        public static int DefaultFeedback = 1;

        public static string InSpace = "inspace";
        public static int DefaultInSpace = 0;
    }

    public static class Speeds
    {
        public const int Slow = 1;
        public const int Fast = 3;
    }

    /// <summary>
    /// Event names passed to Messenger. Broadcasters and listeners match only on the exact string,
    /// so changing a value here changes which handlers fire.
    /// </summary>
    public static class Events
    {
        public static string NewGame = "New Game";
        public static string PlayerMove = "Player Move";
        public static string AIMove = "AI Move";
        public static string GameOver = "Game Over";
        public static string GoAgain = "Go Again";
        public static string Capture = "Capture";
        public static string TurnChange = "Turn Change";
        public static string GameSetupAnimated = "Game Setup Animated";
        public static string PlayerMoveAnimated = "Player Move Animated";
        public static string UIBlocked = "UI Blocked";
        public static string UIUnblocked = "UI Unblocked";
        public static string AIThinking = "AI Thinking";
        public static string HumanThinking = "Human Thinking";
        public static string SettingsSaved = "Settings Saved";
    }
}
