/*
 * The start: dotnet run --project Player -- [--data DIR] [--seed N] [--dev] [FILE]. Loads
 * 1_Main_Menu and reads commands from FILE or standard input, one a line ('#' starts a comment).
 */
using System;
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        string data = "PlayerData";
        // The default seed is the tick count cut to 0..65535. It is printed below so the same run
        // can be repeated with --seed.
        int seed = Environment.TickCount & 0xFFFF;
        bool dev = false;
        string file = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                // Option values are taken from the next argument. Any other argument is taken as
                // the command file, and the last one wins.
                case "--data": data = args[++i]; break;
                case "--seed": seed = int.Parse(args[++i]); break;
                case "--dev": dev = true; break;
                default: file = args[i]; break;
            }
        }
        Console.WriteLine("seed " + seed + ", data " + Path.GetFullPath(data));
        var host = new Host(data, seed, dev, Console.Out);
        TextReader input = file != null ? new StreamReader(file) : Console.In;
        string line;
        // Reading stops at end of input or once the game has asked to quit.
        while (!host.Quit && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped here, before Run, which needs at
            // least one word.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            // Only format, argument and overflow errors from parsing become "bad command". Any
            // other exception ends the program.
            try
            {
                host.Run(line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                Console.WriteLine("bad command: " + e.Message);
            }
        }
        return 0;
    }
}
