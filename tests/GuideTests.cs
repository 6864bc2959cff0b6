// The novice guide (ToolCode's guide methods, GuideManager and its GuidePanel, updateguide).
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GuideTests
{
    const string Panel = "GuideManager/GuidePanel";
    const string Ok = "UICanvas/MessageBox/btn_ok";

    static GsGameData Data { get { return Singleton<GsGameData>.Instance; } }

    static string Ids(int last)
    {
        return string.Concat(Enumerable.Range(1, last).Select(i => i + ","));
    }

    // Waits until the guide panel shows step n with its text.
    static void Step(GameSession g, int n)
    {
        g.WaitFor(() => Data.nStep == n && g.Active(Panel) && EngineRuntime.FindPath(Panel + "/text").GetComponent<Text>().text == Data.guideCfgMap[n].describe, 30, "guide step " + n);
    }

    static void Drag(GameSession g, string path, float x, float y)
    {
        Assert.Null(EngineRuntime.Press(path));
        g.Run(0.3f);
        EngineRuntime.Mouse(x, y);
        g.Run(0.2f);
        EngineRuntime.Release();
        g.Run(2);
    }

    // The buy button of the first soldier the shop offers for gold.
    static string GoldArm()
    {
        Transform arm = EngineRuntime.FindPath("UICanvas/CityPanelScript/armPanel/listPanel").transform.Cast<Transform>()
            .First(t => t.gameObject.activeSelf && t.GetChild(0).name.Contains("_0_"));
        return "UICanvas/CityPanelScript/armPanel/listPanel/" + arm.name + "/" + arm.GetChild(0).name;
    }

    static void Tap(GameSession g, string path)
    {
        Assert.Null(EngineRuntime.Press(path));
        g.Run(0.05f);
        EngineRuntime.Release();
        g.Run(0.2f);
    }

    // A new player is led from the port through the shop, the ship builder, home, the world map and a
    // battle; each step done is recorded with its gold; logging in again resumes at the first step not done
    // (an explore reward in the done ids aside); the last step ends it and nStep goes one past it.
    [Fact]
    public void NewPlayerIsLedThroughTheGuide()
    {
        GameServer server;
        using (GameSession g = new GameSession(guide: true))
        {
            server = g.Server;
            g.EnterPort("guide12");
            Step(g, 1);
            Assert.False(g.Active("UICanvas/btn_CityPanelScript"));
            g.Click(Panel + "/close");
            Step(g, 2);
            Assert.True(g.Logged("获得金币：100"));
            Assert.Equal("1,", server.FindPlayer("guide12").GuideIds);
            g.Click("UICanvas/btn_CityPanelScript");
            Step(g, 3);
            g.Click(GoldArm());
            g.Click(Ok);
            Step(g, 4);
            g.Click("UICanvas/CityPanelScript/btn_buyboat");
            Step(g, 5);
            g.Click("UICanvas/CityPanelScript/boatPanel/listPanel/boat_slot/btn_200_1_1003");
            g.Click(Ok);
            Step(g, 6);
            g.Click("UICanvas/CityPanelScript/btn_close");
            Step(g, 7);
            g.Click("UICanvas/btn_CreateBoat");
            Step(g, 8);
        }
        server.Start(0);
        // Someone for the search of step 28 to find; a claimed explore reward shares the done ids.
        server.AddAccount("enemy12", null).Nickname = "enemy12";
        server.FindPlayer("guide12").GuideIds += "101,";
        using (GameSession g = new GameSession(server: server, guide: true))
        {
            g.EnterPort("guide12");
            Assert.Equal(8, Data.nStep);
            g.Click("UICanvas/btn_CreateBoat");
            Step(g, 8);
            Drag(g, "Boat/10001_1_1", 1200, 400);
            Step(g, 9);
            g.Click("BottomCanvas/list/content/10001_1_3");
            Step(g, 10);
            g.Click("UICanvas/ArmInfoPanel/arminfo/btn_up");
            g.Click(Ok);
            // The second archer advances, using up the first, whose row led the list.
            g.WaitFor(() => g.Logged("进阶成功！"), 10, "the advance");
            Step(g, 11);
            g.Click("UICanvas/ArmInfoPanel/arminfo/btn_close");
            Step(g, 12);
            Drag(g, "BottomCanvas/list/content/10007_1_4", 800, 400);
            Step(g, 13);
            // The drag left the other soldiers' press timers running: the first tap only resets them.
            Tap(g, "Boat/10006_1_2");
            Tap(g, "Boat/10006_1_2");
            Step(g, 14);
            g.Click("UICanvas/Arrow/ok");
            Step(g, 15);
            g.Click("UICanvas/btn_deffend");
            Step(g, 16);
            g.Click("BottomCanvas/tabs/x_5");
            Step(g, 17);
            g.Click("BottomCanvas/list/content_1/boat_1003");
            g.Click(Ok);
            Step(g, 18);
            g.Click("BottomCanvas/tabs/x_0");
            Step(g, 19);
            Drag(g, "BottomCanvas/list/content/10003_1_5", 800, 400);
            Step(g, 20);
            g.Click(Panel + "/close");
            Step(g, 21);
            g.Click("UICanvas/btn_save");
            g.Click(Ok);
            Step(g, 22);
            g.Click("UICanvas/btn_cancel");
            Step(g, 23);
            g.Click("UICanvas/btn_Home");
            Step(g, 24);
            g.Click("UICanvas/Homeland/grid/1005/open/btnFoster");
            g.Click(Ok);
            Step(g, 25);
            g.Click("UICanvas/Homeland/btnReturn");
            Step(g, 26);
            g.Click("UICanvas/btn_WorldMap");
            Step(g, 27);
            g.Click("50,50");
            Step(g, 28);
            g.Click("UICanvas/SearchPanel/btn_search");
            Step(g, 29);
            g.Click("UICanvas/SearchPanel/btn_attack");
            g.WaitScene("GsAttack");
            g.WaitFor(() => g.Active("UICanvas/Win") || g.Active("UICanvas/fail"), 400, "the battle's end");
            Step(g, 30);
            g.Click(g.Active("UICanvas/Win") ? "UICanvas/Win/close" : "UICanvas/fail/close");
            Step(g, 31);
            Assert.True(g.Active("49,50/ef_guide"));
            g.Click("49,50");
            Step(g, 32);
            Assert.False(g.Active("49,50/ef_guide"));
            g.Click("UICanvas/bottomPanel/btn_go");
            Step(g, 33);
            g.Click("UICanvas/btn_CreateBoat");
            Step(g, 34);
            g.Click("UICanvas/btn_cancel");
            Step(g, 35);
            g.Click("UICanvas/topPanel/headPanel/TitleIcon");
            Step(g, 36);
            g.Click("UICanvas/TitlePanel/btn_close");
            Step(g, 37);
            g.Click("UICanvas/topPanel/btn_rule");
            Step(g, 38);
            g.Click("UICanvas/OccupyRule/btn_close");
            Step(g, 39);
            g.Click(Panel + "/close");
            Step(g, 40);
            g.Click("UICanvas/campPanel/Btn_CampReward");
            Step(g, 41);
            g.Click("UICanvas/CampExplain/btn_close");
            Step(g, 42);
            g.Click(Panel + "/close");
            Step(g, 43);
            g.Click("50,51");
            g.WaitFor(() => Data.IsNoviceGuide, 10, "the end of the guide");
            g.Run(1);
            Assert.False(g.Active(Panel));
            Assert.False(g.Active("50,51/ef_guide"));
            Assert.Equal(44, Data.nStep);
            Assert.Equal(Ids(43), server.FindPlayer("guide12").GuideIds.Replace("101,", ""));
        }
    }

    // The skip (on the world map) ends the guide with every step recorded and no bonus; the screens
    // then behave as after the guide: a purchase asks with its cancel button.
    [Fact]
    public void SkipEndsTheGuide()
    {
        using (GameSession g = new GameSession(guide: true))
        {
            Player p = g.Server.AddAccount("skip12", null);
            p.Nickname = "skip12";
            p.GuideIds = Ids(26);
            g.EnterPort("skip12");
            g.Click("UICanvas/btn_WorldMap");
            Step(g, 27);
            g.Click(Panel + "/breakguide");
            g.WaitFor(() => Data.IsNoviceGuide, 10, "the skip");
            g.Run(1);
            Assert.False(g.Active(Panel));
            Assert.Equal(Ids(43), p.GuideIds);
            Assert.False(g.Logged("获得金币"));
            g.Click("UICanvas/bottomPanel/btn_go");
            g.WaitScene("GsMain");
            g.Click("UICanvas/btn_CityPanelScript");
            g.Run(1);
            g.Click(GoldArm());
            Assert.True(g.Active("UICanvas/MessageBox/btn_cancel"));
        }
    }
}
