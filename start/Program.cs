using System;

// The start: does the engine's part for the game's first scene (see README).
internal static class Program
{
    private static void Main()
    {
        Console.WriteLine("boot");
    }
}
