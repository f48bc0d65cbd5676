// The start: plays Android's part. It launches the app's own MainApplication and MainActivity through
// the Android stand-in, then shows the screen as text and carries out one typed command per line.
using System;
using Android.App;
using JaldaVex.Droid;

namespace JaldaVex.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            AndroidHost.Launch<MainApplication, MainActivity>();
            AndroidHost.Wait(TimeSpan.FromSeconds(1));
            Console.WriteLine(Screen.Render());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "quit")
                    break;
                Console.WriteLine("> " + line);
                string error = Screen.Command(line);
                if (error != null)
                    Console.WriteLine("! " + error);
                Console.WriteLine(Screen.Render());
            }
            AndroidHost.Shutdown();
        }
    }
}
