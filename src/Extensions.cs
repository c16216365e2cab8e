/// <summary>
/// Steps board indices in sowing order, wrapping from the last index back to 0.
/// </summary>
public static class Extensions
{
    public static int NextPlayPit(this int pit, Turn turn)
    {
        // Skips at most one index, the one Board.IsOpponentsMancala reports for this turn.
        pit = pit.NextPit();

        if (Board.IsOpponentsMancala(turn, pit))
        {
            pit = pit.NextPit();
        }

        return pit;
    }

    public static int NextSetupPit(this int pit)
    {
        // Setup steps skip both stores: 5 goes to 7, and 12 goes to 0.
        pit++;

        if (pit == Constants.Player1Mancala)
        {
            pit++;
        }
        else if (pit == Constants.Player2Mancala)
        {
            pit = 0;
        }

        return pit;
    }

    private static int NextPit(this int pit)
    {
        return ++pit % Constants.PitsAndMancalaCount;
    }
}
