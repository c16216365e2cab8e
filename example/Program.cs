using System;

static class Program
{
    static void Main(string[] args)
    {
        // Any first argument other than "dropdown", or none, runs the game.
        var host = args.Length > 0 && args[0] == "dropdown" ? (Host)new DropdownHost() : new GameHost();
        host.Run(Console.In, Console.Out);
    }
}
