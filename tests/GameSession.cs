// Test harness: drives the game as the host does (a fresh engine world, the server stand-in
// started in this process on a free port, a fresh data folder), with the host's commands.
using System;
using System.Collections.Generic;
using System.IO;
using GameServerStub;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameSession : IDisposable
{
    public GameServer Server;
    public string DataDir;
    public readonly List<string> Log = new List<string>();

    public GameSession(string platform = "WindowsEditor", string dataDir = null, GameServer server = null, bool guide = false)
    {
        Server = server;
        if (Server == null)
        {
            Server = new GameServer();
            Server.Start(0);
        }
        // New players skip the novice guide unless the test is about it (guide: true).
        Server.NewPlayersGuideDone = !guide;
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        EngineRuntime.Reset();
        // Listeners left by the last session's scripts (e.g. GsLogin's "login" when it ended before a log-in).
        ((System.Collections.IDictionary)typeof(Messenger).GetField("eventTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        Debug.logMessageReceived += OnLog;
        Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform);
        Application.persistentDataPath = DataDir;
        Singleton<GsGameData>.Instance.postUrl = Server.Url;
        PlatformSDK.user = "player";
    }

    void OnLog(string line, LogType type) { lock (Log) Log.Add(line); }

    public void Load(string scene = "GsCommon") { EngineRuntime.LoadFirstScene(scene); }

    public string Scene { get { return SceneManager.GetActiveScene().name; } }

    public void WaitFor(Func<bool> cond, float seconds = 60, string what = "condition")
    {
        Assert.True(EngineRuntime.RunUntil(cond, seconds), "timed out waiting for " + what + "\n" + EngineRuntime.Show());
    }

    public void WaitScene(string scene, float seconds = 60) { WaitFor(() => Scene == scene, seconds, "scene " + scene); }

    public void Run(float seconds) { EngineRuntime.RunFor(seconds); }

    public void Click(string path) { Assert.Null(EngineRuntime.Click(path)); EngineRuntime.Step(2); }

    public void Type(string path, string text) { Assert.Null(EngineRuntime.Type(path, text)); }

    public bool Active(string path)
    {
        GameObject go = EngineRuntime.FindPath(path);
        return go != null && go.activeInHierarchy;
    }

    public string Show() { return EngineRuntime.Show(); }

    /// <summary>From a fresh session: start, log in by name (WindowsEditor), give a new account the nickname
    /// name (3 to 8 characters), and wait until the port GsMain shows the player.</summary>
    public void EnterPort(string name)
    {
        Load();
        WaitScene("GsLogin");
        Type("UICanvas/windows/txt_username", name);
        Click("UICanvas/windows/btn_login");
        WaitFor(() => Scene == "GsCreatePlayer" || Scene == "GsMain", 60, "GsCreatePlayer or GsMain");
        if (Scene == "GsCreatePlayer")
        {
            Type("UICanvas/input", name);
            Click("UICanvas/btn_ok");
        }
        WaitFor(() => Scene == "GsMain" && EngineRuntime.FindPath("UICanvas/head/_name").GetComponent<UnityEngine.UI.Text>().text != "", 60, "the port");
    }

    public bool Logged(string text) { lock (Log) return Log.Exists(l => l.Contains(text)); }

    public void Dispose()
    {
        Debug.logMessageReceived -= OnLog;
        EngineRuntime.Reset();
        Server.Stop();
    }
}
