// Starts the game's stand-in with the effect pack, as the host would: --streamer NAME and --token
// TOKEN, then in order an effect ID to trigger, a number of frames to run, or pause and resume.
using System;

string streamer = "", token = "";
int first = 0;
for (; first + 1 < args.Length && args[first].StartsWith("--"); first += 2)
{
    if (args[first] == "--streamer")
        streamer = args[first + 1];
    else if (args[first] == "--token")
        token = args[first + 1];
}

var host = new Host();
host.Authenticate(streamer, token);

foreach (var arg in args[first..])
{
    if (int.TryParse(arg, out int frames))
        host.Run(frames);
    else if (arg == "pause" || arg == "resume")
        PauseMenu.GameIsPaused = arg == "pause";
    else if (host.Effects.ContainsKey(arg))
        Console.WriteLine($"{arg}: {host.Trigger(arg)}");
    else
        Console.WriteLine($"{arg}: no such effect");
}

host.Finish();
host.Print(Console.Out);
