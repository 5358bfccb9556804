using System;

namespace Host
{
    /// <summary>
    /// The start: plays the part of the Unity player. Usage: dotnet run --project host -- [--save DIR]
    /// then one typed command a line (wait, tap, drag, stick, key, screen, quit).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = "save";
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--save")
                {
                    save = args[i + 1];
                }
            }
            var host = new GameHost(save);
            host.Boot();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                string output = host.Run(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
            return 0;
        }
    }
}
