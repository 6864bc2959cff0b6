// The port shop (recruit soldiers, buy ships), the flag panel and the recharge panel.
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Game.Framework;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Path prefix of the shop form; tab names and child names are appended to it, which is why it
    /// ends with a slash.
    /// </summary>
    const string Shop = "UICanvas/CityPanelScript/";

    static string Text(string path) { return EngineRuntime.FindPath(path).GetComponent<Text>().text; }

    /// <summary>
    /// The client's shared game state; the tests read it after each reply and compare it with the
    /// stub's Player to prove both sides agree.
    /// </summary>
    static GsGameData Data { get { return Singleton<GsGameData>.Instance; } }

    /// <summary>A player who finished the guide (so no guide step interrupts the shop), at the port.</summary>
    static Player Enter(GameSession g, string name)
    {
        g.Server.NewPlayersGuideDone = true;
        Player p = g.Server.AddAccount(name, null);
        g.EnterPort(name);
        return p;
    }

    /// <summary>Opens the shop and waits for the listed slots of a tab; returns their buttons.</summary>
    static Transform[] Slots(GameSession g, string tab, int count)
    {
        // Sold or hidden slots stay in listPanel as inactive children (the bought slot in the
        // recruit test is only deactivated), so both the wait and the result count active children
        // only.
        Transform list = EngineRuntime.FindPath(Shop + tab + "/listPanel").transform;
        g.WaitFor(() => Enumerable.Range(0, list.childCount).Count(i => list.GetChild(i).gameObject.activeSelf) == count, 10, tab + " list");
        // Each slot's buy button is its first Button named "btn_…", whose name encodes price,
        // price type and id: "btn_20000_0_1002" splits into price 20000, type 0 (gold; 1 is
        // diamonds, as the prompts show) and id 1002.
        return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i)).Where(t => t.gameObject.activeSelf)
            .Select(t => t.GetComponentsInChildren<Button>().First(b => b.name.StartsWith("btn_")).transform).ToArray();
    }

    /// <summary>
    /// Builds the full path by walking parents up to the root, e.g. a slot arm_5 gives
    /// "UICanvas/CityPanelScript/armPanel/listPanel/arm_5", so Click can reach slots created at run
    /// time.
    /// </summary>
    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    /// <summary>
    /// Checks the exact question before pressing OK, so a wrong price or wording fails the test
    /// before anything is bought.
    /// </summary>
    static void Confirm(GameSession g, string question)
    {
        Assert.Equal(question, Text("UICanvas/MessageBox/Mask/content"));
        g.Click("UICanvas/MessageBox/btn_ok");
    }

    // Job 1: the recruit tab lists the server's offers, shows a soldier's description, refreshes free and
    // then for diamonds, and buys a soldier for gold.
    [Fact]
    public void RecruitListsRefreshesAndBuysASoldier()
    {
        using (var g = new GameSession())
        {
            Player p = Enter(g, "recruit");
            g.Click("UICanvas/btn_CityPanelScript");
            Transform[] slots = Slots(g, "armPanel", GameServer.ArmOffers);
            // Slot parents are named "arm_" plus the offer id, in the order the stub's shop lists
            // them.
            Assert.Equal(g.Server.Shop(p).Arms.Select(id => "arm_" + id).ToArray(), slots.Select(b => b.parent.name).ToArray());
            SoldierInfo first = Data.soldierCfg_2[g.Server.Shop(p).Arms[0]];
            Assert.Equal("btn_" + first.price + "_" + first.pricetype + "_" + first.id, slots[0].name);
            // Clicking the slot itself rather than its buy button only shows the description.
            g.Click(PathOf(slots[0].parent));
            Assert.Equal(first.desc, Text(Shop + "ArmInfo/Text"));

            // The first refresh asks without a price; afterwards the button shows the price of the
            // next one, and diamonds are unchanged.
            g.Click(Shop + "armPanel/btn_flush");
            Confirm(g, "是否进行刷新？");
            g.WaitFor(() => g.Active(Shop + "armPanel/btn_flush/text"), 10, "the refresh price");
            Assert.Equal(GameServer.FlushPrice.ToString(), Text(Shop + "armPanel/btn_flush/text/Text"));
            Assert.Equal(GameServer.StartDiamond, Data.player.diamond);
            // The second refresh names 10 diamonds; the wait ends when the client shows
            // StartDiamond minus FlushPrice.
            g.Click(Shop + "armPanel/btn_flush");
            Confirm(g, "是否消耗10钻石进行刷新?");
            g.WaitFor(() => Data.player.diamond == GameServer.StartDiamond - GameServer.FlushPrice, 10, "the paid refresh");
            Assert.Equal(Data.player.diamond, p.Diamond);

            // Offers are looked up again because the refresh replaced them; a gold slot is one
            // whose price type is "0".
            Transform gold = Slots(g, "armPanel", GameServer.ArmOffers).First(b => b.name.Split('_')[2] == "0");
            SoldierInfo info = Data.soldierCfg_2[int.Parse(gold.name.Split('_')[3])];
            g.Click(PathOf(gold));
            Confirm(g, "是否消耗" + info.price + "金币进行购买?");
            // Six soldiers: the player starts with five and this buy adds one.
            g.WaitFor(() => Data.propArmData.Count == 6, 10, "the new soldier");
            Assert.Equal(GameServer.StartGold - info.price, Data.player.gold);
            Assert.Equal(p.Gold, Data.player.gold);
            Assert.Equal(6, p.Soldiers.Count);
            Assert.Equal("欢迎" + info.name + "加入我们！", Text(Shop + "createboat/blackImage/messageText"));
            Assert.True(g.Logged("购买成功"));
            // The bought slot is hidden, not removed, which is why Slots filters by activeSelf.
            Assert.False(gold.parent.gameObject.activeSelf);
        }
    }

    // Job 2: the dock tab lists the boats the player does not own; one is bought for gold and joins
    // propBoatData; a refresh no longer offers it.
    [Fact]
    public void DockBuysAShip()
    {
        using (var g = new GameSession())
        {
            Player p = Enter(g, "docker");
            g.Click("UICanvas/btn_CityPanelScript");
            // Waiting for the recruit list first lets the shop finish loading before the dock tab
            // is opened.
            Slots(g, "armPanel", GameServer.ArmOffers);
            g.Click(Shop + "btn_buyboat");
            Transform[] slots = Slots(g, "boatPanel", 2);
            // Sorted ordinally so the check does not depend on the order the stub lists the two
            // boats in.
            Assert.Equal(new[] { "btn_20000_0_1002", "btn_200_1_1003" }, slots.Select(b => b.name).OrderBy(n => n, StringComparer.Ordinal).ToArray());
            g.Click(PathOf(slots.First(b => b.name == "btn_20000_0_1002")));
            Confirm(g, "是否消耗20000金币进行购买?");
            g.WaitFor(() => Data.propBoatData.Contains(1002), 10, "the new boat");
            // The start gold of 20000 minus the 20000 price leaves 0.
            Assert.Equal(0, Data.player.gold);
            Assert.Contains(1002, p.Boats);
            Assert.Equal("新船(快速帆船)已经被运送到港口啦！", Text(Shop + "createboat/blackImage/messageText"));
            g.Click(Shop + "boatPanel/btn_flush");
            Confirm(g, "是否进行刷新？");
            g.WaitFor(() => g.Active(Shop + "boatPanel/btn_flush/text"), 10, "the refreshed list");
            // After the refresh only 1003 is left, since the player now owns 1002.
            Assert.Equal("btn_200_1_1003", Slots(g, "boatPanel", 1)[0].name);
        }
    }

    // Job 3: the flag panel opens on the player's camp with the flags by price; the client's refusals;
    // a flag bought with diamonds changes the player's flag, the hull bonus and the port's header.
    [Fact]
    public void FlagPanelChangesTheFlag()
    {
        using (var g = new GameSession())
        {
            Player p = Enter(g, "flagger");
            g.Click("UICanvas/btn_FlagPanel");
            Transform content = EngineRuntime.FindPath("UICanvas/FlagPanel/content").transform;
            // Slot names are flag_id_camp; camp 1 is the tab that opens for this player.
            g.WaitFor(() => content.childCount == 4, 5, "the navy flags");
            Assert.True(EngineRuntime.FindPath("UICanvas/FlagPanel/tabs/tab_1").GetComponent<Toggle>().isOn);
            Assert.Equal(new[] { "flag_10000_1", "flag_10001_1", "flag_10002_1", "flag_10003_1" },
                Enumerable.Range(0, 4).Select(i => content.GetChild(i).name).ToArray());
            // With nothing selected the client refuses, and choosing the flag already flown
            // (10000) is refused too, both without a prompt.
            g.Click("UICanvas/FlagPanel/btn_save");
            Assert.True(g.Logged("先选中所要购买的旗帜"));
            g.Click("UICanvas/FlagPanel/content/flag_10000_1");
            g.Click("UICanvas/FlagPanel/btn_save");
            Assert.True(g.Logged("无法更换相同的旗帜"));

            g.Click("UICanvas/FlagPanel/content/flag_10001_1");
            Assert.Equal("50", Text("UICanvas/FlagPanel/infoPanel/flagprice"));
            Assert.Equal("20", Text("UICanvas/FlagPanel/infoPanel/Hp"));
            Assert.Equal("navyflag_2", EngineRuntime.FindPath("UICanvas/FlagPanel/infoPanel/preIcon").GetComponent<Image>().sprite.name);
            g.Click("UICanvas/FlagPanel/btn_save");
            // The prompt joins price and hull bonus; 200 diamonds minus 50 leaves the 150 checked
            // below.
            Confirm(g, "是否消耗50钻石进行更换? \n\n效果:战船木板生命 +20");
            g.WaitFor(() => Data.player.face == "navyflag_2", 10, "the new flag");
            Assert.True(g.Logged("更换成功"));
            Assert.Equal(20, Data.FlagHp);
            Assert.Equal(150, p.Diamond);
            Assert.Equal("150", Text("UICanvas/head/_diamond"));
            Assert.Equal("navyflag_2", EngineRuntime.FindPath("UICanvas/head/_flag").GetComponent<Image>().sprite.name);

            // Tab 2 holds the other camp's flags; the client refuses to fly one.
            g.Click("UICanvas/FlagPanel/tabs/tab_2");
            g.Click("UICanvas/FlagPanel/content/flag_10007_2");
            g.Click("UICanvas/FlagPanel/btn_save");
            Assert.True(g.Logged("无法更换敌方阵营旗帜"));
        }
    }

    // Job 4: the recharge panel asks getinfo and lists the packs the paystate names with their bonus
    // labels; buying goes to the channel SDK, which answers unpaid: no diamonds arrive.
    [Fact]
    public void RechargeListsPacksAndStaysUnpaid()
    {
        using (var g = new GameSession())
        {
            Player p = Enter(g, "payer");
            g.Click("UICanvas/btn_RechargePanel");
            Transform grid = EngineRuntime.FindPath("UICanvas/RechargePanel/grid").transform;
            g.WaitFor(() => grid.childCount == 6, 10, "the packs");
            // Each pack:state pair names a pack in display order; the three rows checked below
            // show the labels that go with states 0, 1 and 2.
            Assert.Equal("1:0;2:1;3:2;4:0;5:0;6:0", Data.player.paystate);
            // Rows share the clone name, so "[1]" and "[2]" address the second and third.
            string row = "UICanvas/RechargePanel/grid/RechargeInfo(Clone)";
            Assert.Equal("￥6", Text(row + "/RMB"));
            Assert.Equal("60", Text(row + "/Diamonds"));
            Assert.Equal("送6", Text(row + "/getDiamond"));
            Assert.Equal("送20K", Text(row + "[1]/getGold"));
            Assert.True(g.Active(row + "[2]/song"));

            // Counting SDK calls before the click proves that exactly one Pay call is made.
            int calls = PlatformSDK.calls.Count;
            g.Click(row + "/btn_Buy");
            Assert.StartsWith("PlatformSDK.Pay(BDJT, 6, 钻石, ", PlatformSDK.calls.Last());
            Assert.Equal(calls + 1, PlatformSDK.calls.Count);
            // Waiting a second leaves room for any late credit; the diamonds must stay at the
            // start value.
            g.Run(1);
            Assert.Equal(GameServer.StartDiamond, Data.player.diamond);
            Assert.Equal(GameServer.StartDiamond, p.Diamond);
        }
    }

    // Rule of job 4: a paystate that names fewer packs than the table lists just those.
    [Fact]
    public void RechargeListsOnlyThePaystatePacks()
    {
        using (var g = new GameSession())
        {
            // The handler replaces getinfo before log-in and names only packs 2 and 3.
            g.Server.On("getinfo", GameServer.Kind.Player, (f, p) => LitJson.JsonMapper.ToObject("{\"paystate\":\"2:1;3:2\"}"));
            Enter(g, "fewpacks");
            g.Click("UICanvas/btn_RechargePanel");
            Transform grid = EngineRuntime.FindPath("UICanvas/RechargePanel/grid").transform;
            g.WaitFor(() => grid.childCount == 2, 10, "the two packs");
            // The first row is now pack 2, so it carries the gold bonus.
            Assert.Equal("送20K", Text("UICanvas/RechargePanel/grid/RechargeInfo(Clone)/getGold"));
            Assert.True(g.Active("UICanvas/RechargePanel/grid/RechargeInfo(Clone)[1]/song"));
        }
    }

    // Rule: a purchase the player cannot afford is refused by the client, and nothing is asked of the server.
    [Fact]
    public void UnaffordablePurchasesAreRefusedBeforeAnyRequest()
    {
        using (var g = new GameSession())
        {
            g.Server.NewPlayersGuideDone = true;
            Player p = g.Server.AddAccount("pauper", null);
            // With 0 gold and 5 diamonds, every offer checked below is beyond reach.
            p.Gold = 0;
            p.Diamond = 5;
            // Marks the free refresh as used, so the next refresh costs diamonds, like the second
            // one in the recruit test.
            g.Server.Shop(p).ArmFlush = 1;
            g.EnterPort("pauper");
            g.Click("UICanvas/btn_CityPanelScript");
            Transform gold = Slots(g, "armPanel", GameServer.ArmOffers).First(b => b.name.Split('_')[2] == "0");
            // The stub's log is captured only from here, so the requests made at log-in do not
            // count.
            var log = new StringWriter();
            g.Server.Log = log;
            g.Click(Shop + "armPanel/btn_flush");
            Assert.True(g.Logged("钻石不足"));
            g.Click(PathOf(gold));
            Assert.True(g.Logged("金币不足"));
            g.Click(Shop + "btn_buyboat");
            g.Click(PathOf(Slots(g, "boatPanel", 2).First(b => b.name == "btn_200_1_1003")));
            // The 200-diamond boat is refused without a question box being opened.
            Assert.False(g.Active("UICanvas/MessageBox"));
            g.Click(Shop + "btn_close");
            g.Click("UICanvas/btn_FlagPanel");
            g.Click("UICanvas/FlagPanel/content/flag_10001_1");
            g.Click("UICanvas/FlagPanel/btn_save");
            g.Click("UICanvas/MessageBox/btn_ok");
            g.Run(0.5f);
            // Three diamond refusals: the refresh, the boat and the 50-diamond flag.
            Assert.Equal(3, g.Log.Count(l => l == "钻石不足"));
            Assert.DoesNotContain("buy", log.ToString());
            // Neither a buy nor a refresh request reached the stub.
            Assert.DoesNotContain("flusharm", log.ToString());
        }
    }

    // Rule: the server's refusal reaches the player as its message. The barracks fill up (as many
    // soldiers as places) after the log-in, so the client still lets the player buy; the server refuses.
    [Fact]
    public void ServerRefusalIsShown()
    {
        using (var g = new GameSession())
        {
            g.Server.NewPlayersGuideDone = true;
            Player p = g.Server.AddAccount("crowded", null);
            g.EnterPort("crowded");
            // Filling the barracks after log-in leaves the client with the old limit, so it still
            // lets the purchase through.
            p.ArmsNum = p.Soldiers.Count;
            g.Click("UICanvas/btn_CityPanelScript");
            g.Click(PathOf(Slots(g, "armPanel", GameServer.ArmOffers).First(b => b.name.Split('_')[2] == "0")));
            g.Click("UICanvas/MessageBox/btn_ok");
            g.WaitFor(() => g.Active("UICanvas/Message"), 10, "the refusal");
            Assert.Equal("兵营仓库已达上限，请升级仓库后购买", Text("UICanvas/Message/Text"));
            // After the refusal the client keeps the soldier count and the gold it had.
            Assert.Equal(p.ArmsNum, Data.propArmData.Count);
            Assert.Equal(GameServer.StartGold, Data.player.gold);
        }
    }
}
