using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Plays the game from its start, example/'s loop, on the stand-in for the engine.
/// </summary>
public class GameTests
{
    /// <summary>
    /// What each command printed, the start's screen first; the settings go to the given file, or
    /// to one of the test's own.
    /// </summary>
    internal static string[] Play(string commands, Action settings = null, string prefs = null, Host host = null)
    {
        var error = new StringWriter();
        var output = new StringWriter();
        // Errors are captured so the check below fails any run that writes to standard error. This
        // is process-wide state, like the other statics the tests set, which is why parallel runs
        // are off.
        Console.SetError(error);
        // A temporary file is made only when no prefs file is given, and the finally deletes only
        // that one. A caller's file survives, so a second Play can read what the first one saved.
        UnityEngine.PlayerPrefs.path = prefs ?? Path.GetTempFileName();
        try
        {
            settings?.Invoke();
            (host ?? new GameHost()).Run(new StringReader(commands), output);
        }
        finally
        {
            if (prefs == null)
            {
                File.Delete(UnityEngine.PlayerPrefs.path);
            }
        }
        Assert.Equal("", error.ToString());
        // Dropping "\r" lets the screens compare on any platform. Each command's output ends with
        // "--\n", so screens[i + 1] belongs to command i.
        return output.ToString().Replace("\r", "").Split("--\n");
    }

    internal static string Board(string player2, string stores, string player1)
    {
        // Player 2's row is on top and stores are "player 2 player 1". For example, "00 01"
        // becomes "00", 31 spaces, "01".
        return $"    {player2}\n{stores.Replace(" ", new string(' ', 31))}\n    {player1}\n";
    }

    private static void TwoHumans()
    {
        Settings.Player2 = PlayerType.Human;
    }

    [Fact]
    public void A_new_game_deals_the_stored_stones_per_pit()
    {
        var screens = Play("click new", () => Settings.StonesPerPit = 5);
        Assert.Contains(Board("00 00 00 00 00 00", "00 00", "00 00 00 00 00 00"), screens[0]);
        Assert.Contains(Board("05 05 05 05 05 05", "00 00", "05 05 05 05 05 05") + "the pits take input", screens[1]);
    }

    [Fact]
    public void A_new_game_started_during_a_move_deals_afresh()
    {
        var screens = Play("click new\nclick 3 &\nclick new");
        Assert.Contains(Board("04 04 04 04 04 04", "00 00", "04 04 04 04 04 04") + "the pits take input", screens[3]);
    }

    [Fact]
    public void A_human_move_sows_and_the_computer_answers()
    {
        var screens = Play("click new\npoint 3\nclick 3");
        Assert.Contains("light on pit 3", screens[2]);
        Assert.Matches("feedback: (thinking|pondering|hmm)\\.\\.\\.\n", screens[3]);
        Assert.Contains("computer plays pit 7\n", screens[3]);
        // Pit 3's 4 stones go to 4, 5, store 6 and 7. The computer then sows pit 7's 5 stones into
        // 8 to 12. The top row reads from pit 12 down to pit 7.
        Assert.Contains(Board("05 05 05 05 05 00", "00 01", "04 04 04 00 05 05") + "the pits take input", screens[3]);
    }

    [Fact]
    public void The_last_stone_in_the_own_store_gives_another_turn_and_in_an_own_empty_pit_a_capture()
    {
        var screens = Play("click new\nclick 2\nclick new\nclick 4\nclick 7\nclick 0", TwoHumans);
        Assert.Contains(Board("04 04 04 04 04 04", "00 01", "04 04 00 05 05 05") + "the pits take input", screens[2]);
        Assert.Matches("feedback: (go again|carry on|continue|keep going|keep it up)", screens[2]);
        // Pit 0's last stone lands in the empty pit 4 and takes pit 8's 6 stones.
        Assert.Contains(Board("05 05 05 05 00 00", "00 07", "00 05 05 05 01 05"), screens[6]);
        Assert.Matches("feedback: (big catpure|massive score|huge haul|well done|excellent)!", screens[6]);
    }

    [Fact]
    public void A_click_on_an_empty_pit_an_opponents_pit_or_while_input_is_off_changes_nothing()
    {
        // Only the text before the settings group line is compared, so its fade cannot make equal
        // screens differ.
        var screens = Play("click 0\nclick new\nclick 2\nclick 2\nclick 9", TwoHumans).Select(screen => screen.Split("settings group")[0]).ToArray();
        Assert.Equal(screens[0].Split('\n', 2)[1], screens[1]);
        Assert.EndsWith(screens[4], screens[3]);
        Assert.Equal(screens[4], screens[5]);
    }

    [Fact]
    public void A_game_played_to_its_end_shows_the_totals_and_the_winner_and_the_next_can_begin()
    {
        var screens = Play("click new\nclick new", () =>
        {
            Settings.Player1 = PlayerType.AI;
            Settings.Difficulty = 1;
            Settings.PlaySpeed = Constants.Speeds.Fast;
        });
        foreach (var screen in screens.Skip(1).Take(2))
        {
            var over = System.Text.RegularExpressions.Regex.Match(screen, @"Game Over: Player 1 (\d\d), Player 2 (\d\d)\. (.*)\n");
            Assert.True(over.Success, screen);
            var (player1, player2) = (int.Parse(over.Groups[1].Value), int.Parse(over.Groups[2].Value));
            // 12 pits of 4 stones make 48 in all.
            Assert.Equal(48, player1 + player2);
            Assert.Equal(player1 == player2 ? "It's a Tie!" : $"Player {(player1 > player2 ? 1 : 2)} Wins!", over.Groups[3].Value);
            Assert.Contains(Board("00 00 00 00 00 00", $"{player2:D2} {player1:D2}", "00 00 00 00 00 00"), screen);
            Assert.Contains("computer plays pit", screen);
        }
    }

    [Fact]
    public void Exit_ends_the_program()
    {
        var screens = Play("click exit\nclick new");
        // Nothing is printed after exit, so the start's screen and an empty piece are all there
        // is.
        Assert.Equal(2, screens.Length);
        Assert.Equal("", screens[1]);
    }
}
