using System;

static class Program
{
    static void Main(string[] args)
    {
        new GameHost().Run(Console.In, Console.Out);
    }
}
