using System;

/// <summary>
/// Plays Unity's part for the game: loads the first scene (prestart, or the one named on the
/// command line) and runs the commands read from standard input until it ends or the game quits.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(args.Length > 0 ? args[0] : "prestart");
        string line;
        while (!Host.Quit && (line = Console.ReadLine()) != null)
            Console.Write(Host.Command(line));
    }
}
