// The start: does Unity's part and no more. It starts the stand-ins of the time and ad servers on
// this machine, points the game at them, builds the scene, then takes the player's input as typed
// commands, one a line, running 60 frames a second of wall-clock time. See README.md.
using System;
using System.Globalization;
using Stubs;
using UnityEngine;

public static class Program
{
    const string Help = "commands: drag X Y | click NAME | type TEXT | wait SECONDS | pause | resume | show";

    public static void Main()
    {
        using (TimeServer time = new TimeServer())
        using (AdServer adServer = new AdServer())
        {
            MissionManager.timeServerUrl = time.Url + "/actualtime.cgi";
            GameScene scene = new GameScene(adServer.Url);
            scene.Run(0.5f, true);
            Console.WriteLine(Help);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                string rest = words.Length > 1 ? words[1] : "";
                Console.WriteLine("> " + line.Trim());
                try
                {
                    switch (words[0])
                    {
                        case "drag":
                            string[] xy = rest.Split(' ');
                            scene.Drag(Number(xy[0]), Number(xy[1]));
                            break;
                        case "click":
                            if (!scene.Click(rest)) Console.WriteLine(rest + " can't be tapped now");
                            break;
                        case "type": scene.Type(rest); break;
                        case "wait": scene.Run(Number(rest), true); break;
                        case "pause": Engine.Pause(true); break;
                        case "resume": Engine.Pause(false); break;
                        case "show": Console.Write(scene.Show()); break;
                        case "": break;
                        default: Console.WriteLine(Help); break;
                    }
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine(Help);
                }
            }
            Engine.Quit();
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
