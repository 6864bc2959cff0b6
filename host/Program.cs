// The engine host's part: sets up the platform, the data folder, the game's first server address and
// the channel account that the sign-in stand-in signs in (Android),
// loads the first scene and runs the player loop with commands from standard input (see
// stubs/UnityEngine/EngineHost.cs for the commands).
// dotnet run --project host -- --server URL [--platform NAME] [--data DIR] [--scene NAME] [--version V] [--channel-user NAME]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string server = null, scene = "GsCommon", channelUser = "player";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string v = args[i + 1];
            switch (args[i])
            {
                case "--server": server = v; break;
                case "--platform": Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), v, true); break;
                case "--data": Application.persistentDataPath = Path.GetFullPath(v); break;
                case "--scene": scene = v; break;
                case "--version": Application.version = v; break;
                case "--channel-user": channelUser = v; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        if (server == null)
        {
            Console.Error.WriteLine("usage: host --server URL [--platform NAME] [--data DIR] [--scene NAME] [--version V] [--channel-user NAME]");
            return 2;
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        Singleton<GsGameData>.Instance.postUrl = server;
        PlatformSDK.user = channelUser;
        EngineRuntime.LoadFirstScene(scene);
        EngineRuntime.RunHost(Console.In);
        return 0;
    }
}
