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

    public GameSession(string platform = "WindowsEditor", string dataDir = null, GameServer server = null)
    {
        Server = server;
        if (Server == null)
        {
            Server = new GameServer();
            Server.Start(0);
        }
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        EngineRuntime.Reset();
        Debug.logMessageReceived += OnLog;
        Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform);
        Application.persistentDataPath = DataDir;
        Singleton<GsGameData>.Instance.postUrl = Server.Url;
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

    public bool Logged(string text) { lock (Log) return Log.Exists(l => l.Contains(text)); }

    public void Dispose()
    {
        Debug.logMessageReceived -= OnLog;
        EngineRuntime.Reset();
        Server.Stop();
    }
}
