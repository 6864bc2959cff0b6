// The world map (sail, explore, search, teleport, routes, chests, camp reward, exploration
// rewards, message board, log and revenge, information panels).
using System;
using System.Collections;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its session through Map, which prepares the account on the server before the
/// port is entered. The tests then check client labels, GsGameData and the server's Player side by
/// side.
/// </summary>
public class WorldMapTests
{
    /// <summary>
    /// Tiles are named "x,y" under MapItemList, and MyPos is the label holding the boat's own
    /// position.
    /// </summary>
    const string Tiles = "UICanvas/WorldMap/Map/MapItemList/", Search = "UICanvas/SearchPanel/", MyPos = "UICanvas/topPanel/myPos";

    static string Text(string path) { return EngineRuntime.FindPath(path).GetComponent<Text>().text; }

    /// <summary>
    /// Counts every child, whether active or not.
    /// </summary>
    static int Children(string path) { return EngineRuntime.FindPath(path).transform.childCount; }

    // A player who finished the guide, with extra opened tiles, on the world map.
    static GameSession Map(string name, Action<GameServer, Player> setup, params string[] tiles)
    {
        // The session is returned undisposed; each test disposes it through its using block.
        var g = new GameSession();
        g.Server.NewPlayersGuideDone = true;
        Player p = g.Server.AddAccount(name, null);
        // The extra tiles and the setup callback change the server before the port is entered, so
        // the client loads them with the rest of the player.
        p.OpenTiles.AddRange(tiles);
        setup?.Invoke(g.Server, p);
        g.EnterPort(name);
        g.Click("UICanvas/btn_WorldMap");
        g.WaitScene("GsWorldMap");
        // An empty MyPos means the position has not arrived yet; waiting for text keeps tests from
        // acting on a blank map.
        g.WaitFor(() => Text(MyPos) != "", 10);
        return g;
    }

    static void Sail(GameSession g, string tile)
    {
        // Sailing is a tile click followed by the goto button.
        g.Click(Tiles + tile);
        g.Click("UICanvas/WorldMap/Map/btn_goto");
    }

    static void Teleport(GameSession g, string x, string y)
    {
        g.Click("UICanvas/topPanel/btn_pos");
        g.Type("UICanvas/PosPanel/X", x);
        g.Type("UICanvas/PosPanel/Y", y);
        g.Click("UICanvas/PosPanel/btn_move");
        // OK is clicked after every move, even when PosPanel has refused the target.
        g.Click("UICanvas/MessageBox/btn_ok");
    }

    // Job 1: the player, the tiles around the boat, the progress; return goes to port.
    [Fact]
    public void EnterShowsThePlayerAndTheSeaThenReturns()
    {
        using (var g = Map("enter1", null))
        {
            Assert.Equal("enter1", Text("UICanvas/topPanel/headPanel/name"));
            Assert.Equal("20000", Text("UICanvas/topPanel/Gold/Text"));
            // The boat starts at 50,50 with the default 20000 gold.
            Assert.Equal("50,50", Text(MyPos));
            // The window around the boat is 21 by 15 tiles, x from 40 to 60 and y from 43 to 57,
            // which makes 315 children.
            Assert.Equal(21 * 15, Children("UICanvas/WorldMap/Map/MapItemList"));
            Assert.Equal("可领取奖励！", Text("UICanvas/bottomPanel/btn_boat/bg/Schedule"));
            g.Click("UICanvas/bottomPanel/btn_go");
            g.WaitScene("GsMain");
        }
    }

    // Job 2: sail button with difficulty, a click while sailing refused, the sea event applied; none left.
    [Fact]
    public void SailMovesTheBoatAndAppliesTheSeaEvent()
    {
        using (var g = Map("sail2", null, "51,50"))
        {
            Player p = g.Server.FindPlayer("sail2");
            GsGameData d = Singleton<GsGameData>.Instance;
            // Seed 7 fixes the sea event, so its message and its 15 diamonds are known in advance.
            g.Server.SeaRandom = new System.Random(7);
            g.Click(Tiles + "51,50");
            // Goto shows X1 for a tile next to the boat.
            Assert.Equal("X1", Text("UICanvas/WorldMap/Map/btn_goto/img/Text"));
            g.Click("UICanvas/WorldMap/Map/btn_goto");
            // A click on another tile while the boat is sailing is refused.
            g.Click(Tiles + "50,50");
            Assert.True(g.Logged("船还在航行中不能点击"));
            g.WaitFor(() => g.Logged("鲨鱼群中发现了钻石X15，今日奇遇次数：9"), 20);
            Assert.Equal(51, p.PosX);
            // 200 + 15 = 215 diamonds, equal on client and server.
            Assert.Equal(215, d.player.diamond);
            Assert.Equal(p.Diamond, d.player.diamond);
            // With no events left, the next sail ends in the tired message instead of an event.
            p.EventNum = 0;
            Sail(g, "50,50");
            g.WaitFor(() => g.Logged("今天奇遇够多了，有点累了呢，明天继续吧~"), 20);
        }
    }

    // Rule: over 20 path nodes, or no path (the diagonal 49,49), are refused and the sea around the boat
    // stays; 20 are sailed (a winding channel).
    [Fact]
    public void PathOfMoreThanTwentyNodesIsRefused()
    {
        // The channel joins 50,50 to 53,50 the long way: x = 50 for y 51 to 56, y = 56 for x 51 to
        // 56, x = 56 for y 50 to 55, then 55,50 to 53,50. The tiles 51,50 and 52,50 stay closed.
        var channel = Enumerable.Range(51, 6).Select(y => "50," + y)
            .Concat(Enumerable.Range(51, 6).Select(x => x + ",56"))
            .Concat(Enumerable.Range(50, 6).Select(y => "56," + y))
            .Concat(new[] { "55,50", "54,50", "53,50" }).ToArray();
        using (var g = Map("path3", null, channel))
        {
            // Counting the start, the path to 55,50 is 1 + 6 + 6 + 6 + 1 = 20 nodes, and the path
            // to 54,50 is 21, so 54,50 is refused.
            Sail(g, "54,50");
            Assert.True(g.Logged("目的地太远，航海需要循序渐进！"));
            Assert.True(Singleton<GsGameData>.Instance.IsSail);
            // 40,50 is the left edge of the 21-wide window around 50,50, and it is still shown
            // after the refusal.
            Assert.True(g.Active(Tiles + "40,50"));
            // 49,49 lies diagonally from 50,50 and has no path, so nothing moves; 60,50 and 50,57,
            // the window's far edges, stay active.
            Sail(g, "49,49");
            Assert.True(g.Active(Tiles + "60,50") && g.Active(Tiles + "50,57"));
            Sail(g, "55,50");
            // The server's PosX reaching 55 shows that the 20-node path was sailed.
            g.WaitFor(() => g.Server.FindPlayer("path3").PosX == 55, 30);
        }
    }

    // Job 3: a far unopened tile is refused; one beside an opened tile is sailed to and explored.
    [Fact]
    public void ExploreFindsThePrivateShip()
    {
        using (var g = Map("explo4", null, "51,50"))
        {
            // 55,50 borders no opened tile, so exploring it is refused.
            g.Click(Tiles + "55,50");
            Assert.True(g.Logged("距离太远不能探索"));
            // 52,50 borders the opened 51,50, so the boat stops at 51,50 and explores 52,50 from
            // there. strPos holds the explored tile and MyPos holds the boat.
            Sail(g, "52,50");
            g.WaitFor(() => g.Active(Search + "enemy"), 20);
            Assert.True(g.Logged("用望远镜发现一艘无势力的私船路过"));
            Assert.Equal("私船", Text(Search + "enemy/name"));
            Assert.Equal("52,50", Singleton<GsGameData>.Instance.strPos);
            Assert.Equal("51,50", Text(MyPos));
            // ScNum reads 4 after this exploration.
            Assert.Equal(4, g.Server.FindPlayer("explo4").ScNum);
        }
    }

    // Job 4: own tile opens SearchPanel; nobody, then another player's defence; attack hands it to battle.
    [Fact]
    public void SearchFindsAnEnemyAndStartsTheAttack()
    {
        using (var g = Map("search5", null))
        {
            // Clicking the boat's own tile opens SearchPanel.
            g.Click(Tiles + "50,50");
            g.WaitFor(() => g.Active(Search + "btn_search"), 10);
            g.Click(Search + "btn_search");
            // With no other account, the first search finds nothing.
            g.WaitFor(() => g.Logged("附近海域没有发现敌船"), 10);
            // A second account added mid-test is found by the next search.
            Player e = g.Server.AddAccount("enemy5", null);
            e.Nickname = "enemy5";
            g.Click(Search + "btn_search");
            g.WaitFor(() => g.Active(Search + "enemy"), 10);
            Assert.Equal("enemy5", Text(Search + "enemy/name"));
            Assert.Equal("敌船搜索次数：4", Text(Search + "sea/num"));
            g.Click(Search + "btn_attack");
            // Attack hands the enemy's defence formation JSON, face and uid to GsGameData for the
            // attack scene.
            g.WaitScene("GsAttack");
            GsGameData d = Singleton<GsGameData>.Instance;
            Assert.Equal(e.Formations["deffend"].Terms.ToJson(), d.offenBoatData);
            Assert.Equal(e.Face, d.offenBoatFlag);
            Assert.Equal(e.Uid, d.searchinfo.uid);
            Assert.Equal("50,50", d.strPos);
        }
    }

    // Job 5: PosPanel's checks, then a teleport for 2 diamonds with the cloud.
    [Fact]
    public void TeleportChecksTheTargetAndCostsTwoDiamonds()
    {
        // EventNum 0 in setup keeps sea events out of this test.
        using (var g = Map("tele6", (s, p) => p.EventNum = 0))
        {
            GsGameData d = Singleton<GsGameData>.Instance;
            // Each row holds X, Y and the expected refusal. A non-number reads as empty, 50,50 is
            // the current tile, 101 is off the map, and 60,60 is not opened.
            string[][] refused = { new[] { "abc", "50", "坐标不能为空！" }, new[] { "", "", "坐标不能为空！" }, new[] { "50", "50", "该坐标就在当前位置！" }, new[] { "101", "50", "该坐标不存在！" }, new[] { "60", "60", "该坐标还未开放！" } };
            foreach (string[] r in refused)
            {
                Teleport(g, r[0], r[1]);
                Assert.True(g.Logged(r[2]));
            }
            // The client's diamonds are set directly; at 1, the 2-diamond teleport is refused.
            d.player.diamond = 1;
            Teleport(g, "49", "49");
            Assert.True(g.Logged("钻石不足"));
            d.player.diamond = 200;
            // With 200 diamonds the move shows the cloud, and 200 - 2 = 198 ends up on both client
            // and server.
            Teleport(g, "49", "49");
            Assert.True(g.Active("UICanvas/effect_cloud"));
            g.WaitFor(() => Text(MyPos) == "49,49" && d.player.diamond == 198, 10);
            Assert.Equal(198, g.Server.FindPlayer("tele6").Diamond);
        }
    }

    // Job 6: route drawn without sailing, again on coming back, then cleared.
    [Fact]
    public void RouteIsDrawnKeptAndCleared()
    {
        using (var g = Map("route7", null, "51,50", "52,50"))
        {
            const string points = "UICanvas/WorldMap/Map/pointItemList";
            g.Click("UICanvas/topPanel/btn_pos");
            g.Type("UICanvas/PosPanel/X", "52");
            g.Type("UICanvas/PosPanel/Y", "50");
            // The route button draws the path to 52,50 as five points without moving the boat.
            g.Click("UICanvas/PosPanel/btn_route");
            Assert.Equal(5, Children(points));
            Assert.True(g.Active("UICanvas/WorldMap/Map/btn_point"));
            g.Click("UICanvas/bottomPanel/btn_go");
            g.WaitScene("GsMain");
            g.Click("UICanvas/btn_WorldMap");
            g.WaitScene("GsWorldMap");
            // Back from port, the route is drawn again, so the count is waited for rather than
            // read at once.
            g.WaitFor(() => Children(points) == 5, 10);
            g.Click("UICanvas/topPanel/btn_pos");
            // While a route exists, the same button reads as clear route and empties it.
            Assert.Equal("清空路线", Text("UICanvas/PosPanel/btn_route/Text"));
            g.Click("UICanvas/PosPanel/btn_route");
            Assert.Equal(0, Children(points));
            Assert.False(g.Active("UICanvas/WorldMap/Map/btn_point"));
            // WantToGoPoint.x is -1 once the route is gone.
            Assert.Equal(-1, Singleton<GsGameData>.Instance.WantToGoPoint.x);
        }
    }

    // Job 7 and its rule: arriving asks and claims, a second claim is refused; the tile's chest icon claims.
    [Fact]
    public void ChestIsClaimedOnce()
    {
        // EventNum 0 lets the chest box appear on arrival without a sea event first.
        using (var g = Map("chest8", (s, p) => p.EventNum = 0, "51,50", "52,50"))
        {
            Player p = g.Server.FindPlayer("chest8");
            GsGameData d = Singleton<GsGameData>.Instance;
            Sail(g, "52,50");
            // The box comes with moveto in flight; a claim sent before the server has the move is refused.
            g.WaitFor(() => g.Active("UICanvas/MessageBox") && p.PosX == 52, 20);
            g.Click("UICanvas/MessageBox/btn_ok");
            g.WaitFor(() => g.Logged("金币X1000钻石X5"), 10);
            // 20000 + 1000 = 21000 gold; the chest is recorded as "52,50,1", and its icon is
            // hidden.
            Assert.Contains("52,50,1", d.BoxGiftList);
            Assert.False(g.Active(Tiles + "52,50/CampBox"));
            Assert.Equal(21000, p.Gold);
            Hashtable again = new Hashtable { { "x", "52" }, { "y", "50" } };
            // The claim is sent again directly through GsGameNet with the same x and y strings,
            // and the server refuses it.
            Singleton<GsGameNet>.Instance.GetGameData("getholdmapgift", again);
            g.WaitFor(() => g.Logged("宝箱已经被领取了"), 10);
            Teleport(g, "49", "49");
            g.WaitFor(() => Text(MyPos) == "49,49" && p.PosX == 49, 10);
            // After the teleport to 49,49, that tile's CampBox icon claims its chest: 21000 + 1000
            // = 22000 gold on both sides.
            g.Click(Tiles + "49,49/CampBox");
            g.WaitFor(() => p.Gold == 22000 && d.player.gold == 22000, 10);
            Assert.Contains("49,49,1", g.Server.PlayerChests(p));
        }
    }

    // Job 8: the camp reward is refused to a losing camp and given once to the winning one. The camp holding
    // more tiles (the map's camp counts) wins: -1 the pirates, 1 the navy (score >= 0, as this player).
    [Fact]
    public void CampRewardOnlyForTheWinningCamp()
    {
        // Setup fills 50,46 with {0, 0}, which is counted for the pirates: 1 against 0 navy, so
        // IsCampWin is -1.
        using (var g = Map("camp9", (s, p) => s.Camps["50,46"] = new[] { 0, 0 }))
        {
            Player p = g.Server.FindPlayer("camp9");
            GsGameData d = Singleton<GsGameData>.Instance;
            Assert.Equal(-1, d.IsCampWin);
            Assert.Equal("0", Text("UICanvas/campPanel/NavalCampCount"));
            Assert.Equal("1", Text("UICanvas/campPanel/PirateCampCount"));
            Assert.False(g.Active("UICanvas/campPanel/Btn_CampReward/effect"));
            g.Click("UICanvas/campPanel/Btn_CampReward");
            // The panel shows a reward of 10000 gold, which is refused while the camp is losing.
            Assert.Equal("10000", Text("UICanvas/CampExplain/GoldCount"));
            g.Click("UICanvas/CampExplain/btn_Reward");
            Assert.True(g.Logged("阵营胜利才可领取!"));
            g.Click("UICanvas/CampExplain/btn_close");
            // Two tiles are changed on the server, and IsCampWin is set to 1 on the client
            // directly because the map is not reloaded.
            g.Server.Camps["50,50"] = g.Server.Camps["49,49"] = new[] { 1, 0 };
            d.IsCampWin = 1;
            g.Click("UICanvas/campPanel/Btn_CampReward");
            g.Click("UICanvas/CampExplain/btn_Reward");
            g.WaitFor(() => g.Logged("获得金币：10000"), 10);
            Assert.Equal(1, d.IsCampReceive);
            Assert.Equal(1, p.HoldMapState);
            // 20000 + 10000 = 30000 gold; IsCampReceive and HoldMapState mark the reward as taken.
            Assert.Equal(30000, p.Gold);
        }
    }

    // Job 9: a reached step is claimable once; then nothing is.
    [Fact]
    public void ExplorationRewardIsClaimedOnce()
    {
        using (var g = Map("degr10", null))
        {
            GsGameData d = Singleton<GsGameData>.Instance;
            g.Click("UICanvas/bottomPanel/btn_boat");
            Transform first = EngineRuntime.FindPath("UICanvas/CompletionDegree/list").transform.GetChild(0);
            // Only the first step shows its bg, the mark of a step that can be claimed.
            Assert.True(first.Find("bg").gameObject.activeSelf);
            Assert.False(EngineRuntime.FindPath("UICanvas/CompletionDegree/list").transform.GetChild(1).Find("bg").gameObject.activeSelf);
            g.Click("UICanvas/CompletionDegree/btn_receive");
            g.WaitFor(() => g.Logged("获得钻石：10"), 10);
            // 200 + 10 = 210 diamonds, and the first step now shows already.
            Assert.Equal(210, d.player.diamond);
            Assert.True(EngineRuntime.FindPath("UICanvas/CompletionDegree/list").transform.GetChild(0).Find("already").gameObject.activeSelf);
            g.Click("UICanvas/CompletionDegree/btn_receive");
            Assert.True(g.Logged("当前不可领取"));
        }
    }

    // Job 10 and its rule: empty, too long, and a second message within 30 s are refused.
    [Fact]
    public void MessageBoardChecksAndWaitsThirtySeconds()
    {
        // The seeded message has score -5, so it is shown as a pirates bubble.
        using (var g = Map("board11", (s, p) => s.Board.Add(new BoardMessage { Id = s.NextId(), Integral = -5, Nickname = "pirate", Msg = "ahoy" })))
        {
            const string board = "UICanvas/MessageBoard/board/";
            g.Click("UICanvas/bottomPanel/btn_board");
            g.WaitFor(() => g.Active(board + "scroll/content/pirates(Clone)"), 10);
            g.Click(board + "btn_send");
            Assert.True(g.Logged("留言不能为空！"));
            // 101 characters are refused as too long.
            g.Type(board + "input", new string('a', 101));
            g.Click(board + "btn_send");
            Assert.True(g.Logged("留言太长了！最多发100字"));
            g.Type(board + "input", "你好");
            g.Click(board + "btn_send");
            g.WaitFor(() => g.Active(board + "scroll/content/navy(Clone)"), 10);
            // The player's score of 0 puts the player's own message in a navy bubble.
            Assert.Equal("你好", Text(board + "scroll/content/navy(Clone)/bubble/Text"));
            g.Type(board + "input", "再见");
            g.Click(board + "btn_send");
            // A second send right after the first is refused, and the input still holds the text.
            Assert.True(g.Logged("说话太快了，请休息一下！"));
            g.Run(30);
            // After 30 s the same text goes through, and the board holds 3 messages: the seeded
            // one and the two sent.
            g.Click(board + "btn_send");
            g.WaitFor(() => g.Server.Board.Count == 3, 10);
        }
    }

    // Job 11: the log lists the attacker; revenge asks, then SearchPanel shows his boat.
    [Fact]
    public void RevengeFindsTheAttacker()
    {
        // logid is set inside the setup callback, which Map runs before the port is entered, so
        // the test can compare it later.
        int logid = 0;
        using (var g = Map("log12", (s, p) =>
        {
            Player foe = s.AddAccount("foe12", null);
            foe.Nickname = "foe12";
            logid = s.NextId();
            p.Logs.Add(new LogEntry { Id = logid, AttUid = foe.Uid, Type = 1, Show = "foe12击沉了你的船", Time = "10-01 12:00" });
        }))
        {
            // The log button's tip appears once the log entry is loaded.
            g.WaitFor(() => g.Active("UICanvas/bottomPanel/btn_log/LogTips"), 10);
            g.Click("UICanvas/bottomPanel/btn_log");
            Assert.Equal("foe12击沉了你的船", Text("UICanvas/midPanel/logPanel/content/item(Clone)/dec"));
            // Counterattack asks for confirmation; OK starts a search for that attacker.
            g.Click("UICanvas/midPanel/logPanel/content/item(Clone)/Counterattack");
            g.Click("UICanvas/MessageBox/btn_ok");
            g.WaitFor(() => g.Active(Search + "enemy"), 10);
            Assert.Equal("foe12", Text(Search + "enemy/name"));
            // The log entry's id travels in AttlogID, and midPanel closes.
            Assert.Equal(logid, Singleton<GsGameData>.Instance.AttlogID);
            Assert.False(g.Active("UICanvas/midPanel"));
        }
    }

    // Job 12: occupy rules and titles; tips show 10 s, hide 3 s.
    [Fact]
    public void InformationPanelsAndTips()
    {
        using (var g = Map("info13", null))
        {
            g.Click("UICanvas/topPanel/btn_rule");
            Assert.True(g.Active("UICanvas/OccupyRule"));
            g.Click("UICanvas/OccupyRule/btn_close");
            Assert.False(g.Active("UICanvas/OccupyRule"));
            g.Click("UICanvas/topPanel/headPanel/TitleIcon");
            Assert.True(g.Active("UICanvas/TitlePanel"));
            // The tip text is one of the FAQ table's descriptions.
            Assert.Contains(Text("UICanvas/Prompt/Tip/Text"), Singleton<GsGameData>.Instance.DicFAQCfg.Values.Select(f => f.picdesc));
            // The limits of 11 and 4 s give the 10 s show and the 3 s hide one second of slack
            // each.
            g.WaitFor(() => !g.Active("UICanvas/Prompt"), 11);
            g.WaitFor(() => g.Active("UICanvas/Prompt"), 4);
        }
    }
}
