/*
 * Checks the board's sowing, extra-turn, capture, game-end and legal-move rules, the setup pit
 * order and the computer's choice. Each check replays pit sequences through Play and compares the
 * result with a hand trace. Play passes every move as a human one, so the board alone decides
 * whose turn follows. Pits 0 to 5 and store 6 belong to player 1, and pits 7 to 12 and store 13
 * belong to player 2.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    /// <summary>
    /// A copied board raises no events, as in the computer's search, so the rules run alone.
    /// </summary>
    private static Board Play(int stonesPerPit, params int[] moves)
    {
        var board = new Board(new Board());
        board.Setup(stonesPerPit);
        foreach (var pit in moves)
        {
            board.Move(pit, PlayerType.Human);
        }
        return board;
    }

    [Fact]
    public void Sowing_goes_round_and_skips_only_the_opponents_store()
    {
        // Player 2 sows 8 stones from pit 12: its own store 13, then 0 to 5, past store 6, into 7.
        var board = Play(6, 0, 5, 12);
        Assert.Equal(new[] { 1, 8, 8, 8, 8, 1, 2, 7, 7, 7, 7, 7, 0, 1 }, board.Pits);
        Assert.Equal(Turn.Player1, board.Turn);
        // From pit 5 player 1 goes on into its store 6. From pit 12 it wraps to 0 and passes
        // player 2's store 13.
        Assert.Equal(6, 5.NextPlayPit(Turn.Player1));
        Assert.Equal(0, 12.NextPlayPit(Turn.Player1));
    }

    [Fact]
    public void The_last_stone_in_the_movers_store_gives_another_turn()
    {
        var board = Play(4, 2);
        // Pit 2's 4 stones land in 3, 4, 5 and store 6, so the last one scores and player 1 keeps
        // the turn.
        Assert.True(board.GoAgain);
        Assert.Equal(Turn.Player1, board.Turn);
        Assert.Equal(1, board.Player1MancalaScore);

        // Pit 5 now holds 5 stones and ends in pit 10 on player 2's side, so the turn passes.
        board.Move(5, PlayerType.Human);
        Assert.False(board.GoAgain);
        Assert.Equal(Turn.Player2, board.Turn);
    }

    [Fact]
    public void The_last_stone_in_an_own_empty_pit_takes_the_opposite_pit_unless_it_is_empty()
    {
        // Player 1 ends in its empty pit 4, facing 6 stones in pit 8.
        var capture = Play(4, 4, 7, 0);
        // Pit 8 reached 6 stones when player 2 sowed from 7. Those 6 plus the earlier store stone
        // make 7, and the capturing stone stays in pit 4.
        Assert.Equal(7, capture.Player1MancalaScore);
        Assert.Equal(0, capture.Pits.ElementAt(8));
        Assert.Equal(1, capture.Pits.ElementAt(4));
        Assert.Equal(Turn.Player2, capture.Turn);

        // Player 2 ends in its empty pit 12, facing the empty pit 0.
        var none = Play(4, 0, 12, 0, 8);
        // Pit 0 was emptied by player 1's second move, so nothing is taken and only player 2's
        // earlier store stone counts.
        Assert.Equal(1, none.Player2MancalaScore);
        Assert.Equal(1, none.Pits.ElementAt(12));
        Assert.Equal(Turn.Player1, none.Turn);
    }

    [Fact]
    public void The_game_is_over_once_a_sides_pits_are_empty()
    {
        var board = Play(4);
        while (!board.GameOver)
        {
            board.Move(board.PossibleMoves.First(), PlayerType.Human);
        }
        Assert.True(board.Player1PitsScore == 0 || board.Player2PitsScore == 0);
        // Twelve pits of 4 stones make 48, so ending the game must neither lose nor add a stone.
        Assert.Equal(48, board.Player1TotalScore + board.Player2TotalScore);
        Assert.Equal(board.Player1PitsScore + board.Player1MancalaScore, board.Player1TotalScore);
    }

    [Fact]
    public void Only_the_movers_own_pits_with_stones_are_legal()
    {
        var board = Play(4, 4, 7, 0);
        // It is player 2's turn after the capture: pit 12 holds 5 stones, pit 8 is empty, pit 3 is
        // player 1's and 13 is a store.
        Assert.True(board.IsLegalMove(12));
        Assert.False(board.IsLegalMove(8));
        Assert.False(board.IsLegalMove(3));
        Assert.False(board.IsLegalMove(13));
        Assert.False(board.IsLegalMove(-1));
    }

    [Fact]
    public void Setup_deals_pits_in_order_past_store_6_and_back_to_0()
    {
        var pit = -1;
        var order = Enumerable.Range(0, 13).Select(_ => pit = pit.NextSetupPit());
        // Setup skips both stores and wraps from 12 back to 0.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 7, 8, 9, 10, 11, 12, 0 }, order);
    }

    [Fact]
    public void The_computer_takes_an_obvious_capture_or_extra_turn()
    {
        // Depth 9 is the deepest search, at difficulty 5.
        Assert.Equal(0, Minimax.FindBestMove(Play(4, 4, 7), 9, int.MinValue, int.MaxValue, true, topCall: true));
        // After player 1 sows pit 5, pit 8 holds 5 stones, which end in store 13 for another turn.
        Assert.Equal(8, Minimax.FindBestMove(Play(4, 5), 9, int.MinValue, int.MaxValue, false, topCall: true));
    }
}
