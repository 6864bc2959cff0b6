// Log in, create a player, load the account and reach the port.
using System.Collections;
using System.IO;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
    static string Text(string path) { return EngineRuntime.FindPath(path).GetComponent<Text>().text; }

    // Job 1, WindowsEditor: a known account with a name logs in by user name and goes on to the port with
    // the login reply in GsGameData.
    [Fact]
    public void LogInByNameGoesToThePort()
    {
        using (var g = new GameSession())
        {
            Player p = g.Server.AddAccount("known", null);
            p.Nickname = "Known";
            g.Load();
            g.WaitScene("GsLogin");
            g.Type("UICanvas/windows/txt_username", "known");
            g.Click("UICanvas/windows/btn_login");
            g.WaitFor(() => g.Scene == "GsCreatePlayer" || g.Scene == "GsMain", 60, "next scene");
            Assert.Equal("GsMain", g.Scene);
            GsGameData d = Singleton<GsGameData>.Instance;
            Assert.Equal(p.Uid.ToString(), d.player.uid);
            Assert.Equal(p.Auth, d.auth);
            Assert.Equal(GameServer.StartGold, d.player.gold);
            Assert.Equal(1, d.cansign);
        }
    }

    // Job 1, WebGL: an empty field is refused without a request; the account is kept in Account.txt and
    // filled in at the next start, where a wrong password is refused by the server with its msg. The
    // register button reaches the page's script.
    [Fact]
    public void WebLoginRefusesEmptyFieldsAndWrongPassword()
    {
        var server = new GameServer();
        server.Start(0);
        var log = new StringWriter();
        server.Log = log;
        string data;
        using (var g = new GameSession("WebGLPlayer", null, server))
        {
            data = g.DataDir;
            g.Load();
            g.WaitScene("GsLogin");
            g.Type("UICanvas/WebGL/inpAccountNumber", "webber");
            g.Click("UICanvas/WebGL/btn_login");
            g.Run(1);
            Assert.True(g.Logged("账号密码不能为空！"));
            Assert.DoesNotContain("weblogin", log.ToString());
            g.Click("UICanvas/WebGL/btn_register");
            Assert.True(g.Logged("ExternalCall: toreg"));
            g.Type("UICanvas/WebGL/inpPassword", "secret");
            g.Click("UICanvas/WebGL/btn_login");
            g.WaitScene("GsCreatePlayer");
            Assert.Equal("webber", File.ReadAllText(Path.Combine(data, "Account.txt")).Trim());
        }
        server.Start(0);
        using (var g = new GameSession("WebGLPlayer", data, server))
        {
            g.Load();
            g.WaitScene("GsLogin");
            Assert.Equal("webber", EngineRuntime.FindPath("UICanvas/WebGL/inpAccountNumber").GetComponent<InputField>().text);
            g.Type("UICanvas/WebGL/inpPassword", "wrong");
            g.Click("UICanvas/WebGL/btn_login");
            g.WaitFor(() => g.Logged("密码错误"), 10, "the refusal");
            Assert.Equal("GsLogin", g.Scene);
        }
    }

    // Job 1, Android: the channel sign-in answers with its user and token; the log-out button signs out and
    // shows the login buttons again; after a second sign-in "进入游戏" logs in with them to the port. Register
    // reaches the activity.
    [Fact]
    public void AndroidLoginSignsInThroughTheChannel()
    {
        using (var g = new GameSession("Android"))
        {
            Player p = g.Server.AddAccount("chan", null);
            p.Nickname = "Chan";
            PlatformSDK.user = "chan";
            g.Load();
            g.WaitScene("GsLogin");
            g.Click("UICanvas/android/BeforeLogin/btn_register");
            Assert.True(g.Logged("currentActivity.startRegisterActivity()"));
            int calls = PlatformSDK.calls.Count;
            g.Click("UICanvas/android/BeforeLogin/btn_login");
            g.WaitFor(() => g.Active("UICanvas/android/AfterLogin"), 5, "the channel's sign-in");
            Assert.False(g.Active("UICanvas/android/BeforeLogin"));
            g.Click("UICanvas/android/btn_logout");
            g.WaitFor(() => g.Active("UICanvas/android/BeforeLogin"), 5, "the channel's log-out");
            Assert.False(g.Active("UICanvas/android/AfterLogin"));
            Assert.Equal(new[] { "PlatformSDK.Init()", "PlatformSDK.Logout()" }, PlatformSDK.calls.GetRange(calls, 2));
            g.Click("UICanvas/android/BeforeLogin/btn_login");
            g.WaitFor(() => g.Active("UICanvas/android/AfterLogin"), 5, "the second sign-in");
            g.Click("UICanvas/android/AfterLogin/btn_enter");
            g.WaitScene("GsMain");
            GsGameData d = Singleton<GsGameData>.Instance;
            Assert.Equal(p.Uid.ToString(), d.player.uid);
            Assert.NotEqual("", PlatformSDK.token);
            Assert.Equal(PlatformSDK.token, d.useraccount.secretUserName);
        }
    }

    // Job 2: an unknown account gets the name screen; a trimmed name of 2 or fewer characters or more than 8
    // is refused, a good one is sent with editmember and the port opens.
    [Fact]
    public void NewAccountCreatesItsPlayerName()
    {
        using (var g = new GameSession())
        {
            g.Load();
            g.WaitScene("GsLogin");
            g.Type("UICanvas/windows/txt_username", "newbie");
            g.Click("UICanvas/windows/btn_login");
            g.WaitScene("GsCreatePlayer");
            g.Type("UICanvas/input", " ab ");
            g.Click("UICanvas/btn_ok");
            Assert.True(g.Logged("名字太短"));
            g.Type("UICanvas/input", "abcdefghi");
            g.Click("UICanvas/btn_ok");
            Assert.True(g.Logged("名字太长"));
            g.Run(1);
            Assert.Equal("", g.Server.FindPlayer("newbie").Nickname);
            g.Type("UICanvas/input", " Sailor ");
            g.Click("UICanvas/btn_ok");
            g.WaitFor(() => g.Scene == "GsMain" && Text("UICanvas/head/_name") == "Sailor", 60, "the port");
            Assert.Equal("Sailor", g.Server.FindPlayer("newbie").Nickname);
        }
    }

    // Job 3: GsLoading shows a FAQ tip and holds its bar at 80 until all five lists have answered; then the
    // lists are in GsGameData and the port opens.
    [Fact]
    public void LoadingWaitsForAllFiveLists()
    {
        using (var g = new GameSession())
        {
            bool hold = true;
            g.Server.On("openmaplist", GameServer.Kind.Player, (f, p) =>
            {
                if (hold) throw new GameError("稍后再试");
                return LitJson.JsonMapper.ToObject("[\"50,50,1\",\"49,49,1\"]");
            });
            g.Server.AddAccount("loader", null).Nickname = "Loader";
            g.Load();
            g.WaitScene("GsLogin");
            g.Type("UICanvas/windows/txt_username", "loader");
            g.Click("UICanvas/windows/btn_login");
            g.WaitScene("GsLoading");
            Assert.Contains(Text("UICanvas/trPrompt"), File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "config_faq.txt")));
            g.WaitFor(() => g.Logged("稍后再试"), 10, "the refusal");
            g.Run(6);
            Assert.Equal("GsLoading", g.Scene);
            Assert.Equal(0.8f, EngineRuntime.FindPath("UICanvas/progressBar").GetComponent<Slider>().value, 3);
            hold = false;
            Singleton<GsGameNet>.Instance.GetGameData("openmaplist", new Hashtable());
            g.WaitScene("GsMain");
            GsGameData d = Singleton<GsGameData>.Instance;
            Assert.Equal(5, d.propArmData.Count);
            Assert.Contains(GameServer.StartBoat, d.propBoatData);
            Assert.Contains(d.attackTerms, t => t.armid == 10100);
            Assert.Contains(d.defendTerms, t => t.armid == 10000);
            Assert.Contains("49,49", d.openMapList);
        }
    }

    // Job 4: the port shows gold, diamonds and the sign-in red point, opens each panel as a form and
    // leads to the other scenes (the scene left is recorded for the ship builder's cancel; the drill has no
    // enemy formation).
    [Fact]
    public void PortShowsThePlayerAndLeadsOn()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("porter");
            GsGameData d = Singleton<GsGameData>.Instance;
            Assert.Equal("20000", Text("UICanvas/head/_gold"));
            Assert.Equal("200", Text("UICanvas/head/_diamond"));
            Assert.True(g.Active("UICanvas/btn_RegisterPanel/RegisterRedPoint"));
            foreach (string form in new[] { "RegisterPanel", "ActivityPanel", "MailPanel", "RankingEditionPanel", "LuckDrawPanel",
                "SystemSettings", "ExitGame", "CityPanelScript", "FlagPanel", "RechargePanel" })
            {
                g.Click("UICanvas/btn_" + form);
                Assert.Equal("UICanvas", Singleton<UIManager>.Instance.UIFormMap[form].transform.parent.name);
                Singleton<UIManager>.Instance.CloseForm(form);
            }
            d.offenBoatData = "[]";
            string[] buttons = { "btn_Home", "btn_CreateBoat", "btn_WorldMap", "btn_Drill" };
            string[] scenes = { "GsHome", "GsCreateBoat", "GsWorldMap", "GsAttack" };
            for (int i = 0; i < buttons.Length; i++)
            {
                Assert.Null(EngineRuntime.Click("UICanvas/" + buttons[i]));
                Assert.Equal(scenes[i], Singleton<SceneManage>.Instance.m_NextSceneId.ToString());
                Assert.Equal(SceneManage.SceneId.GsMain, d.Scene);
            }
            Assert.Equal("", d.offenBoatData);
        }
    }
}
