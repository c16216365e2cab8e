/*
 * Runs whole game sessions from scripts of commands, one per line, through GameTests.Play, and
 * checks the screen texts that come back. The assertions read screen 0 as the start and screen n
 * as the screen after the n-th command. Tests share global state through the settings listener and
 * the preferences file, and each test sets these up and removes them itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static GameTests;

/// <summary>
/// Settings, feedback, popups, the link, the expander, the sun, stone sounds and the dropdown
/// sample, from the game's start.
/// </summary>
public class SceneTests
{
    [Fact]
    public void Saved_settings_reach_the_next_new_game_and_the_next_run_and_only_changes_are_reported()
    {
        // A temporary preferences file lets the second session read what the first one saved. The
        // finally block deletes it.
        var prefs = Path.GetTempFileName();
        var reports = new List<Setting[]>();
        // The delegate is kept in a variable so that the same instance can be removed in finally,
        // and the global listener does not outlive this test.
        Action<Setting[]> report = reports.Add;
        Messenger<Setting[]>.AddListener(Constants.Events.SettingsSaved, report);
        try
        {
            var first = Play("click settings\nset stones 6\nset player2 human\nclick save\nclick new\nclick 3", prefs: prefs);
            Assert.Contains("popup: Settings: player1 Human, player2 AI, stones 4, difficulty 2, speed 2, feedback on, inspace off, hardcore off\n", first[1]);
            Assert.Contains("player2 Human, stones 6,", first[3]);
            // Only the stones and player 2's type changed, so the one save reports exactly those
            // two settings, in that order.
            Assert.Equal(new[] { Setting.StonesPerPit, Setting.PlayerType }, reports.Single());
            Assert.Contains(Board("06 06 06 06 06 06", "00 00", "06 06 06 06 06 06"), first[5]);
            // Pit 3's 6 stones fill 4, 5, store 6 and 7 to 9. The top row lists pits 12 down to 7,
            // so 7 to 9 are its last three. Player 2 is now human, so no computer move follows.
            Assert.Contains(Board("06 06 06 07 07 07", "00 01", "06 06 06 00 07 07") + "the pits take input", first[6]);
            Assert.DoesNotContain("computer", first[6]);

            var second = Play("click settings\nclick new", prefs: prefs);
            // A fresh session using the same file opens with the saved settings, and its new game
            // deals 6 stones per pit.
            Assert.Contains("player2 Human, stones 6,", second[1]);
            Assert.Contains(Board("06 06 06 06 06 06", "00 00", "06 06 06 06 06 06"), second[2]);
        }
        finally
        {
            Messenger<Setting[]>.RemoveListener(Constants.Events.SettingsSaved, report);
            File.Delete(prefs);
        }
    }

    [Fact]
    public void Hardcore_hides_the_count_labels_and_in_space_the_ground()
    {
        var screens = Play("click new\nclick settings\nset hardcore on\nset inspace on\nclick save\n"
                           + "click settings\nset hardcore off\nset inspace off\nclick save");
        // Screen 5 follows the first save. Screen 9 comes after both options are switched back,
        // and it shows the counts again.
        Assert.StartsWith("(counts hidden)\nthe pits take input\nthe ground is hidden\n", screens[5]);
        Assert.StartsWith(Board("04 04 04 04 04 04", "00 00", "04 04 04 04 04 04") + "the pits take input\nsettings", screens[9]);
    }

    [Fact]
    public void No_feedback_shows_while_it_is_off()
    {
        var screens = Play("click settings\nset feedback off\nclick save\nclick new\nclick 2\nclick 3");
        // Player 1's pit 2 ends in store 6 for another turn, and pit 3 ends in pit 8. The computer
        // then sows pit 10 into 11, 12, store 13 and pit 0.
        Assert.Contains(Board("05 05 00 04 05 05", "01 02", "05 04 00 00 06 06"), screens[6]);
        // Screen 0 comes before feedback is turned off, so it is not checked.
        Assert.DoesNotContain("feedback: ", string.Concat(screens.Skip(1)));
    }

    [Fact]
    public void One_popup_is_open_at_a_time_and_the_pits_take_no_input_meanwhile()
    {
        var screens = Play("click new\nclick settings\nclick 2\nclick howto\nclick howto\nclick credits\nclick settings\nclick settings");
        // Screens 2 to 8 follow the popup commands. The pattern keeps only each popup's title, cut
        // at its first colon or line end.
        var popups = screens.Skip(2).Take(7).Select(screen => string.Join(",", Regex.Matches(screen, "popup: [^:\n]*").Select(m => m.Value)));
        // Opening another popup replaces the open one, and clicking the open popup's button again
        // closes it.
        Assert.Equal(new[] { "popup: Settings", "popup: Settings", "popup: How to Play", "", "popup: Credits", "popup: Settings", "" }, popups);
        Assert.DoesNotContain("the pits take input", screens[2] + screens[4] + screens[6]);
        // Clicking pit 2 under the settings popup leaves the screen unchanged.
        Assert.Equal(screens[2], screens[3]);
        Assert.Contains("the pits take input", screens[5]);
    }

    [Fact]
    public void A_popup_closed_during_a_move_leaves_the_pits_off_and_one_open_when_the_turn_returns_keeps_them_off()
    {
        var screens = Play("click new\nclick 3 &\nclick settings &\nclick settings &\nclick settings\nclick settings");
        // Screen 4 follows closing the popup while the move is still running, so the pits stay
        // off.
        Assert.DoesNotContain("the pits take input", screens[4]);
        Assert.Contains("computer plays pit", screens[5]);
        // The computer replies while the popup is open again, so the returning turn still takes no
        // input until screen 6 closes it.
        Assert.DoesNotContain("the pits take input", screens[5]);
        Assert.Contains("the pits take input", screens[6]);
    }

    [Fact]
    public void The_support_button_opens_its_page()
    {
        Assert.StartsWith("opened https://ko-fi.com/examplestudio\n", Play("click kofi")[1]);
    }

    [Fact]
    public void Pointing_at_the_settings_button_fades_its_group_in_and_moving_away_fades_it_out()
    {
        var screens = Play("point settings\nwait 1\npoint none\nwait 1");
        // The group starts hidden and needs the one-second wait to fade fully in or out.
        Assert.Contains("settings group alpha 0.00", screens[0]);
        Assert.Contains("settings group alpha 1.00", screens[2]);
        Assert.Contains("settings group alpha 0.00", screens[4]);
    }

    [Fact]
    public void The_sun_circles_the_board_once_a_minute_at_its_height_facing_it()
    {
        // Select is lazy, so the checks inside run only when Assert.Equal below enumerates the
        // three screens: the start, after 15 seconds and after 60.
        var suns = Play("wait 15\nwait 45").Take(3).Select(screen =>
        {
            var sun = Regex.Match(screen, @"sun at \((\S+), (\S+), (\S+)\) heading (\d+)").Groups;
            var (x, y, z) = (double.Parse(sun[1].Value), double.Parse(sun[2].Value), double.Parse(sun[3].Value));
            // The sun stays at height 4, 3 units from the vertical axis, and its heading must
            // point back at the origin within 2 degrees.
            Assert.Equal(4, y);
            Assert.Equal(3, Math.Sqrt(x * x + z * z), 1);
            Assert.InRange((Math.Atan2(-x, -z) * 180 / Math.PI + 360) % 360 - double.Parse(sun[4].Value), -2, 2);
            // The angle in the ground plane is rounded to tens: a quarter minute moves it 90
            // degrees, and a full minute brings it back to 0.
            return Math.Round(Math.Atan2(z, x) * 180 / Math.PI / 10) * 10;
        });
        Assert.Equal(new double[] { 0, 90, 0 }, suns);
    }

    [Fact]
    public void Each_stone_that_lands_plays_a_sound()
    {
        var screens = Play("click new\nwait 1");
        // A new game lands 12 pits of 4 stones, one sound per stone, and a second later the count
        // reads 0.
        Assert.Contains("stone sounds: 48\n", screens[1]);
        Assert.Contains("stone sounds: 0\n", screens[2]);
    }

    [Fact]
    public void The_dropdown_samples_button_shows_both_selections_or_asks_for_one()
    {
        var screens = Play("click button\nset with 2\nset without 1\nclick button", host: new DropdownHost());
        // Clicking before either dropdown is set asks for a selection.
        Assert.EndsWith("Error: Please make a selection\n", screens[1]);
        Assert.EndsWith("Selected values:\n1 - 2\n", screens[4]);
    }
}
