// The host's start (see README.md): starts the scene named by the first argument (default the boot
// scene), runs commands from standard input, one a line, then quits as the window would.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Game game;
            try
            {
                game = new Game(args.Length > 0 ? args[0] : Game.BootScene);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string output = game.Run(line);
                if (output != null)
                {
                    Console.WriteLine(output);
                }
            }
            game.Quit();
            return 0;
        }
    }
}
