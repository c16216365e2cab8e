/*
 * Shows both final scores and announces the winner or a tie.
 */
using TMPro;
using UnityEngine;

public class GameOverPopup : Popup
{
    [SerializeField]
    private TMP_Text Player1Score;

    [SerializeField]
    private TMP_Text Player2Score;

    [SerializeField]
    private TMP_Text Winner;

    public void SetScores(int player1Score, int player2Score)
    {
        // The "D2" format pads the score to two digits, so 7 shows as "07".
        Player1Score.text = player1Score.ToString("D2");
        Player2Score.text = player2Score.ToString("D2");

        // The tie check takes priority, because on equal scores the player variable would
        // otherwise name player 2.
        var isTie = player1Score == player2Score;
        var player = player1Score > player2Score ? 1 : 2;

        var winner = isTie ? "It's a Tie!" : string.Format("Player {0} Wins!", player);
        Winner.text = winner;
    }
}
