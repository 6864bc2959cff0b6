// Start, version check, config download and cache, the login screen and the server choice.
using System;
using System.IO;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    static string Text(string path) { return EngineRuntime.FindPath(path).GetComponent<Text>().text; }

    static int Count(StringWriter log, string start)
    {
        return Array.FindAll(log.ToString().Split('\n'), l => l.StartsWith(start)).Length;
    }

    // Job 1: the start reaches the login screen with the server's name, every table cached and
    // configversion.txt holding the versions; at the next start only a table whose version changed is fetched.
    [Fact]
    public void StartCachesTablesAndFetchesOnlyChangedOnes()
    {
        string tables = Path.Combine(Path.GetTempPath(), "tables-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(tables);
        foreach (string name in GameServer.TableNames)
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".txt"), Path.Combine(tables, name + ".txt"));
        }
        var server = new GameServer(tables);
        server.Start(0);
        string data;
        using (var g = new GameSession(server: server))
        {
            data = g.DataDir;
            g.Load();
            g.WaitScene("GsLogin");
            Assert.Equal("本地一区", Text("UICanvas/Constituency/ServerName"));
            string versions = File.ReadAllText(Path.Combine(data, "configversion.txt"));
            foreach (string name in GameServer.TableNames)
            {
                Assert.True(File.Exists(Path.Combine(data, name + ".txt")), name);
                Assert.Contains(server.TableVersion(name), versions);
            }
        }
        string faq = Path.Combine(tables, "config_faq.txt");
        File.WriteAllText(faq, File.ReadAllText(faq).Replace("宝箱被击破", "宝箱被打破"));
        server = new GameServer(tables);
        server.Start(0);
        var log = new StringWriter();
        server.Log = log;
        using (var g = new GameSession(dataDir: data, server: server))
        {
            g.Load();
            g.WaitScene("GsLogin");
            Assert.Equal(1, Count(log, "config uid="));
            Assert.StartsWith("宝箱被打破", (string)LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(data, "config_faq.txt")))["data"][0]["picdesc"]);
        }
        Directory.Delete(tables, true);
    }

    // Job 1, required update: a server version other than Application.version with isMust shows the update
    // box, whose OK opens the download address; the server list and tables are not asked for.
    [Fact]
    public void RequiredUpdateAsksForNothingMore()
    {
        using (var g = new GameSession())
        {
            g.Server.ClientVersion = "2.0";
            g.Server.MustUpdate = true;
            var log = new StringWriter();
            g.Server.Log = log;
            g.Load();
            g.WaitFor(() => g.Active("UICanvas/MessageBox"), 10, "the update box");
            Assert.Equal("发现新的版本，请下载更新", Text("UICanvas/MessageBox/Mask/content"));
            g.Click("UICanvas/MessageBox/btn_ok");
            Assert.True(g.Logged("OpenURL: "));
            g.Run(2);
            Assert.Equal("GsLogo", g.Scene);
            Assert.DoesNotContain("configversion", log.ToString());
        }
    }

    // Job 2: the server button lists every server; choosing one sets it, writes Constituency.txt, shows its
    // name and closes the form; the next start reads the choice back.
    [Fact]
    public void ChosenServerIsKeptForTheNextStart()
    {
        var server = new GameServer();
        server.Start(0);
        string data;
        using (var g = new GameSession(server: server))
        {
            data = g.DataDir;
            g.Load();
            g.WaitScene("GsLogin");
            g.Click("UICanvas/Constituency/btn_server");
            Assert.Equal(2, EngineRuntime.FindPath("UICanvas/ConstituencyPanel/grid").transform.childCount);
            g.Click("UICanvas/ConstituencyPanel/grid/Constituencyitem(Clone)[1]");
            Assert.Equal("本地二区", Text("UICanvas/Constituency/ServerName"));
            Assert.Equal("s2", File.ReadAllText(Path.Combine(data, "Constituency.txt")).Trim());
            Assert.False(g.Active("UICanvas/ConstituencyPanel"));
        }
        server.Start(0);
        using (var g = new GameSession(server: server, dataDir: data))
        {
            g.Load();
            g.WaitScene("GsLogin");
            Assert.Equal("s2", Singleton<GsGameData>.Instance.serverCode);
            Assert.Equal("本地二区", Text("UICanvas/Constituency/ServerName"));
        }
    }

    // Key-value data: a cleared store is empty and keeps taking values.
    [Fact]
    public void ClearedKeyValueStoreKeepsWorking()
    {
        var kv = new sKVData();
        kv.SetIntValue("gold", 5);
        kv.Clear();
        Assert.Equal(0, kv.GetIntValue("gold"));
        kv.SetStringValue("name", "Sailor");
        Assert.Equal("Sailor", kv.GetStringValue("name"));
    }
}
