/*
 * Chooses the AI's pit by depth-limited minimax with alpha-beta pruning over silent Board copies.
 * Scores are taken from Player1's side: EvaluateBoard returns Player1's heuristic minus Player2's,
 * so the maximizing branch wants high values. Each level copies the board, plays one candidate
 * move and recurses. The side flag flips unless the move granted another turn. Only the top call
 * returns a pit index; every nested call returns a score.
 */
using System;
using System.Collections.Generic;
using System.Linq;

static class Minimax {
    /// <summary>
    /// Heuristic weights. A stone in a mancala is worth more than one still in a pit, and a pending
    /// extra turn outweighs each other bonus.
    /// </summary>
    private const int PitsFactor = 10;
    private const int MancalaFactor = 15;
    private const int ExactCountInPitValue = 20;
    private const int ThreateningEmptyPitValue = 15;
    private const int GoAgainValue = 50;

    /// <summary>
    /// depth counts plies, and a move that earns an extra turn still uses one. With topCall the
    /// result is a pit number, not a score. In that case the board needs at least one possible move
    /// for the options lookup to have a key.
    /// </summary>
    public static int FindBestMove(Board board, int depth, int alpha, int beta, bool isMax, bool topCall = false) {
        if (depth <= 0 || board.GameOver) {
            return EvaluateBoard(board);
        }
        if (isMax) {
            var best = Int32.MinValue;
            var options = new Dictionary<int, int>();
            foreach (var option in board.PossibleMoves) {
                var child = new Board(board);
                child.Move(option, PlayerType.AI);
                int point;
                // An extra turn keeps the same side to move, so the child stays a maximizing node.
                if (child.GoAgain) {
                    point = FindBestMove(child, depth - 1, alpha, beta, true);
                } else {
                    point = FindBestMove(child, depth - 1, alpha, beta, false);
                }
                if (topCall) {
                    // Keyed by score, so TryAdd keeps the first, lowest-numbered pit that reaches
                    // a given score. For example, if pits 1 and 3 both score 40, pit 1 is
                    // recorded.
                    options.TryAdd(point, option);
                }
                if (point > best) {
                    best = point;
                }
                alpha = Math.Max(point, alpha);
                // Once beta is at or below alpha, a minimizing ancestor already has a better
                // option, so the remaining moves cannot change the result.
                if (beta <= alpha) {
                    break;
                }
            }
            if (topCall) {
                // Picks the highest score among the moves examined before any cutoff.
                return options[options.Keys.Max()];
            } else {
                return best;
            }
        } else {
            // Mirrors the maximizing branch. The lowest score wins, an extra turn keeps the child
            // minimizing, and beta tightens instead of alpha.
            var worst = Int32.MaxValue;
            var options = new Dictionary<int, int>();
            foreach (var option in board.PossibleMoves) {
                var child = new Board(board);
                child.Move(option, PlayerType.AI);
                int point;
                if (child.GoAgain) {
                    point = FindBestMove(child, depth - 1, alpha, beta, false);
                } else {
                    point = FindBestMove(child, depth - 1, alpha, beta, true);
                }
                if (topCall) {
                    options.TryAdd(point, option);
                }
                if (point < worst) {
                    worst = point;
                }
                beta = Math.Min(point, beta);
                if (beta <= alpha) {
                    break;
                }
            }
            if (topCall) {
                return options[options.Keys.Min()];
            } else {
                return worst;
            }
        }

    }

    /// <summary>
    /// Scores each side by the same rules on its own row and subtracts, so positive values favor
    /// Player1. The pits are copied to an array once and shared by both local functions.
    /// </summary>
    private static int EvaluateBoard(Board board) {
        // Example: Player1 with 20 stones in pits, 5 in the mancala and pit 3 holding exactly 3
        // scores 200 + 75 + 20 = 295, before threat and extra-turn bonuses.
        int Player1(Board board, int[] pits) {
            var score = board.Player1PitsScore * PitsFactor;
            score += board.Player1MancalaScore * MancalaFactor;
            // Give some points if a pit holds the exact count to reach the mancala
            int checkNum = 6; // e.g. if pit == 6, then 5, 4, 3, 2 and 1 are exact counts.
            for (int i = 0; i <= 5; i++) {
                if (pits[i] == checkNum) {
                    score += ExactCountInPitValue;
                }
                checkNum--;
            }
            // Give some points if a non-empty pit can land its last stone in an empty pit
            if (pits[0] == 0 && (pits[1] == 12
             || pits[2] == 11
             || pits[3] == 10
             || pits[4] == 9
             || pits[5] == 8)) {
                score += ThreateningEmptyPitValue;
            }
            if (pits[1] == 0 && (pits[0] == 1
             || pits[2] == 12
             || pits[3] == 11
             || pits[4] == 10
             || pits[5] == 9)) {
                score += ThreateningEmptyPitValue;
            }
            if (pits[2] == 0 && (pits[0] == 2
             || pits[1] == 1
             || pits[3] == 12
             || pits[4] == 11
             || pits[5] == 10)) {
                score += ThreateningEmptyPitValue;
            }
            if (pits[3] == 0 && (pits[0] == 3
             || pits[1] == 2
             || pits[2] == 1
             || pits[4] == 12
             || pits[5] == 11)) {
                score += ThreateningEmptyPitValue;
            }
            if (pits[4] == 0 && (pits[0] == 4
             || pits[1] == 3
             || pits[2] == 2
             || pits[3] == 1
             || pits[5] == 12)) {
                score += ThreateningEmptyPitValue;
            }
            if (pits[5] == 0 && (pits[0] == 5
             || pits[1] == 4
             || pits[2] == 3
             || pits[3] == 2
             || pits[4] == 1)) {
                score += ThreateningEmptyPitValue;
            }
            // Give some points if the player gets to go again
            if (board.GoAgain && board.Turn == Turn.Player1) {
                score += GoAgainValue;
            }
            return score;
        }

        int Player2(Board board, int[] pits) {
            var score = board.Player2PitsScore * PitsFactor;
            score += board.Player2MancalaScore * MancalaFactor;
            var checkNum = 6;
            // Mirrors Player1 on pits 7–12: pit 7 holding 6 and pit 12 holding 1 are both exact
            // counts.
            for (int i = 7; i <= 12; i++) {
                if (pits[i] == checkNum) {
                    score += ExactCountInPitValue;
                }
                checkNum--;
            }
            if (pits[7] == 0 && (pits[8] == 12
             || pits[9] == 11
             || pits[10] == 10
             || pits[11] == 9
             || pits[12] == 8)) {
                score += ThreateningEmptyPitValue;
            }
            if (pits[8] == 0 && (pits[7] == 1
             || pits[9] == 12
             || pits[10] == 11
             || pits[11] == 10
             || pits[12] == 9)) {
                score += ThreateningEmptyPitValue;
            }
            if (pits[9] == 0 && (pits[7] == 2
             || pits[8] == 1
             || pits[10] == 12
             || pits[11] == 11
             || pits[12] == 10)) {
                score += ThreateningEmptyPitValue;
            }
            if (pits[10] == 0 && (pits[7] == 3
             || pits[8] == 2
             || pits[9] == 1
             || pits[11] == 12
             || pits[12] == 11)) {
                score += ThreateningEmptyPitValue;
            }
            if (pits[11] == 0 && (pits[7] == 4
             || pits[8] == 3
             || pits[9] == 2
             || pits[10] == 1
             || pits[12] == 12)) {
                score += ThreateningEmptyPitValue;
            }
            if (pits[12] == 0 && (pits[7] == 5
             || pits[8] == 4
             || pits[9] == 3
             || pits[10] == 2
             || pits[11] == 1)) {
                score += ThreateningEmptyPitValue;
            }
            if (board.GoAgain && board.Turn == Turn.Player2) {
                score += GoAgainValue;
            }
            return score;
        }
        var pits = board.Pits.ToArray();
        var player1Score = Player1(board, pits);
        var player2Score = Player2(board, pits);
        return player1Score - player2Score;
    }
}
