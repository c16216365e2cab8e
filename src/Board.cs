/*
 * Holds the state of a mancala game in an array of pits and mancalas and applies moves to it. The
 * instance built with the parameterless constructor broadcasts move, capture, go-again and
 * turn-change events through Messenger. Copies made by the copy constructor stay silent, so the
 * search can play moves on them freely. A move empties the chosen pit and sows its stones one slot
 * at a time. It then checks, in this order, for a capture, for game over, for another turn, and
 * otherwise passes the turn.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

sealed class Board {
    private readonly bool raiseEvents;
    /// <summary>
    /// Each slot holds a stone count. ToString and the search read indices 0–5 and 7–12 as the two
    /// rows, with 6 and 13 as the mancalas.
    /// </summary>
    private readonly int[] pits = new int[Constants.PitsAndMancalaCount];

    public Board() {
        raiseEvents = true;
    }

    /// <summary>
    /// Copies only the pits and the turn. GoAgain and GameOver start false on the copy, and
    /// raiseEvents is off, so moves simulated on it broadcast nothing.
    /// </summary>
    public Board(Board board) {
        for (int i = 0; i < Constants.PitsAndMancalaCount; i++) {
            pits[i] = board.pits[i];
        }
        Turn = board.Turn;
        raiseEvents = false;
    }

    public override string ToString() {
        // The top row prints from 12 down to 7, with 13 at the left end and 6 at the right, so the
        // indices run counterclockwise around the printed board.
        return $"{Turn}'s Turn. Go again? {GoAgain}.\r\n"
             + $"    {pits[12]:D2} {pits[11]:D2} {pits[10]:D2} {pits[9]:D2} {pits[8]:D2} {pits[7]:D2}\r\n"
             + $"{pits[13]:D2}                               {pits[6]:D2}\r\n"
             + $"    {pits[0]:D2} {pits[1]:D2} {pits[2]:D2} {pits[3]:D2} {pits[4]:D2} {pits[5]:D2}";
    }

    internal void Setup(int stoneCount) {
        GameOver = false;
        GoAgain = false;
        Turn = Turn.Player1;
        for (int i = Constants.Player1FirstPit; i <= Constants.Player1LastPit; i++) {
            pits[i] = stoneCount;
        }
        for (int i = Constants.Player2FirstPit; i <= Constants.Player2LastPit; i++) {
            pits[i] = stoneCount;
        }
        pits[Constants.Player1Mancala] = 0;
        pits[Constants.Player2Mancala] = 0;
    }

    /// <summary>
    /// In each branch the pit-range check comes before IsEmpty, so an out-of-range index is
    /// rejected before the array is read.
    /// </summary>
    internal bool IsLegalMove(int pit) =>
        Turn == Turn.Player1 && IsPlayer1Pit(pit) && !IsEmpty(pit)
     || Turn == Turn.Player2 && IsPlayer2Pit(pit) && !IsEmpty(pit);

    /// <summary>
    /// The caller must already have checked IsLegalMove; playerType only chooses which move event
    /// is sent. Example: Player1's last stone lands in an own pit that was empty and now holds 1,
    /// and the opposite pit 12 - pit holds 4. Those 4 go to Player1's mancala, the landing stone
    /// stays, and the turn passes. Landing anywhere else broadcasts the move, then checks for game
    /// over, then for another turn.
    /// </summary>
    internal void Move(int pit, PlayerType playerType) {
        GoAgain = false;
        int stonesToPlay = TakeStonesFromPit(pit);
        var currentPit = pit;
        DistributeStones(stonesToPlay, ref currentPit);
        // Short-circuiting means OppositePit is evaluated only once the landing pit is known to be
        // the mover's own.
        if (IsPlayersPit(currentPit)
         && pits[currentPit] == 1
         && pits[OppositePit(currentPit)] > 0) {
            CaptureStones(currentPit, out var capturedPit, out var capturedStones);
            if (playerType == PlayerType.Human) {
                Broadcast(Constants.Events.PlayerMove, Turn, pit, (int?)capturedPit);
            } else {
                Broadcast(Constants.Events.AIMove, Turn, pit, (int?)capturedPit);
            }
            Broadcast(Constants.Events.Capture, capturedStones);
            // A game-ending move returns before ChangeTurn, so Turn still names the side that made
            // the last move.
            if (EvaluateGameOver()) return;
            ChangeTurn();
        } else {
            if (playerType == PlayerType.Human) {
                Broadcast(Constants.Events.PlayerMove, Turn, pit, default(int?));
            } else {
                Broadcast(Constants.Events.AIMove, Turn, pit, default(int?));
            }
            if (EvaluateGameOver()) return;
            // Another turn is tested only after game over. A last stone in the mancala that also
            // empties a row therefore ends the game instead of granting another turn.
            if (EvaluateGoAgain(currentPit)) return;
            ChangeTurn();
        }
    }

    internal Turn Turn { get; set; }
    internal bool GoAgain { get; private set; }
    internal bool GameOver { get; private set; }
    /// <summary>
    /// Returns the array itself, typed as a sequence.
    /// </summary>
    internal IEnumerable<int> Pits => pits;

    internal static bool IsPlayer1Pit(int pit) => pit is >= Constants.Player1FirstPit and <= Constants.Player1LastPit;
    internal static bool IsPlayer2Pit(int pit) => pit is >= Constants.Player2FirstPit and <= Constants.Player2LastPit;
    internal static bool IsPlayer1Mancala(int pit) => pit == Constants.Player1Mancala;
    internal static bool IsPlayer2Mancala(int pit) => pit == Constants.Player2Mancala;
    internal static bool IsOpponentsMancala(Turn turn, int pit) => turn == Turn.Player1 ? pit == Constants.Player2Mancala : pit == Constants.Player1Mancala;

    internal int Player1MancalaScore => pits[Constants.Player1Mancala];
    /// <summary>
    /// Adds the stones still in the row to the mancala, so a finished game counts leftover stones
    /// for the side they sit on.
    /// </summary>
    internal int Player1TotalScore => Player1PitsScore + Player1MancalaScore;
    internal int Player2MancalaScore => pits[Constants.Player2Mancala];
    internal int Player2TotalScore => Player2PitsScore + Player2MancalaScore;

    internal int Player1PitsScore {
        get {
            var total = 0;
            for (int i = Constants.Player1FirstPit; i <= Constants.Player1LastPit; i++) {
                total += pits[i];
            }
            return total;
        }
    }

    internal int Player2PitsScore {
        get {
            var total = 0;
            for (int i = Constants.Player2FirstPit; i <= Constants.Player2LastPit; i++) {
                total += pits[i];
            }
            return total;
        }
    }

    private void ChangeTurn() {
        Turn = Turn == Turn.Player1 ? Turn.Player2 : Turn.Player1;
        Broadcast(Constants.Events.TurnChange, Turn);
    }

    private int TakeStonesFromPit(int pit) {
        var stones = pits[pit];
        pits[pit] = 0;
        return stones;
    }

    /// <summary>
    /// Advances currentPit once per stone through NextPlayPit for the current turn and adds a stone
    /// there. currentPit ends on the last slot filled; zero stones leave it unchanged.
    /// </summary>
    private void DistributeStones(int stonesToPlay, ref int currentPit) {
        while (stonesToPlay > 0) {
            stonesToPlay--;
            currentPit = currentPit.NextPlayPit(Turn);
            pits[currentPit]++;
        }
    }

    /// <summary>
    /// Moves the opposite pit's stones into the mover's mancala. If the opposite pit is not the
    /// opponent's, the turn and side checks leave the board untouched, though capturedStones is
    /// still reported.
    /// </summary>
    private void CaptureStones(int pit, out int capturedPit, out int capturedStones) {
        capturedPit = OppositePit(pit);
        capturedStones = pits[capturedPit];
        if (Turn == Turn.Player1 && IsPlayer2Pit(capturedPit)) {
            pits[capturedPit] = 0;
            pits[Constants.Player1Mancala] += capturedStones;
        } else if (Turn == Turn.Player2 && IsPlayer1Pit(capturedPit)) {
            pits[capturedPit] = 0;
            pits[Constants.Player2Mancala] += capturedStones;
        }
    }

    private bool EvaluateGoAgain(int pit) {
        if (IsPlayersMancala(pit)) {
            GoAgain = true;
            Broadcast(Constants.Events.GoAgain, Turn);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ends the game as soon as either row is empty, whichever side moved. Leftover stones stay in
    /// their pits.
    /// </summary>
    private bool EvaluateGameOver() {
        if (Player1PitsScore == 0 || Player2PitsScore == 0) {
            GameOver = true;
            return true;
        }
        return false;
    }

    private bool IsPlayersPit(int pit) => Turn == Turn.Player1 ? IsPlayer1Pit(pit) : IsPlayer2Pit(pit);
    private bool IsPlayersMancala(int pit) => Turn == Turn.Player1 ? IsPlayer1Mancala(pit) : IsPlayer2Mancala(pit);
    /// <summary>
    /// Mirrors an index across the board: 0 pairs with 12, and 5 with 7.
    /// </summary>
    private int OppositePit(int pit) => 12 - pit;
    /// <summary>
    /// The negative check guards the array read; larger indices are not checked here.
    /// </summary>
    private bool IsEmpty(int pit) => pit < 0 || pits[pit] == 0;

    /// <summary>
    /// Uses the same test as IsLegalMove and lists pits in ascending order. The search relies on
    /// that order when breaking ties between equal scores.
    /// </summary>
    internal IEnumerable<int> PossibleMoves {
        get {
            var moves = new List<int>();
            if (Turn == Turn.Player1) {
                for (int i = Constants.Player1FirstPit; i <= Constants.Player1LastPit; i++) {
                    if (pits[i] > 0) {
                        moves.Add(i);
                    }
                }
            } else {
                for (int i = Constants.Player2FirstPit; i <= Constants.Player2LastPit; i++) {
                    if (pits[i] > 0) {
                        moves.Add(i);
                    }
                }
            }
            return moves;
        }
    }

    /// <summary>
    /// Sends only from the board built with the parameterless constructor, which keeps search
    /// copies silent.
    /// </summary>
    private void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) {
        if (raiseEvents) {
            Messenger<T, U, V>.Broadcast(eventType, arg1, arg2, arg3);
        }
    }

    private void Broadcast<T>(string eventType, T arg1) {
        if (raiseEvents) {
            Messenger<T>.Broadcast(eventType, arg1);
        }
    }
}
