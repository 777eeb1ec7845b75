// The host's part of the game: loads a scene, runs frames at 60 a second and reads typed commands (see README).
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
    const string Usage = "commands: tap PATH | drag PATH X1 Y1 X2 Y2 | key NAME | wait SECONDS | show [PATH] | quit";

    static int Main(string[] args)
    {
        Host.LoadScene(args.Length > 0 ? args[0] : "StartScene");
        Host.Frame();
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            try
            {
                switch (w[0])
                {
                    case "tap": Host.Tap(w[1]); break;
                    case "drag": Host.Drag(w[1], N(w[2]), N(w[3]), N(w[4]), N(w[5])); break;
                    case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
                    case "wait": Host.Run(N(w[1])); break;
                    case "show": Host.Show(w.Length > 1 ? w[1] : null); break;
                    case "quit": PlayerPrefs.Save(); return 0;
                    default: Console.WriteLine(Usage); break;
                }
            }
            // A missing or mistyped argument (a key that isn't there, a number that isn't one).
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) { Console.WriteLine(Usage); }
        }
        PlayerPrefs.Save();
        return 0;
    }

    static float N(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
