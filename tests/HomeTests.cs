// The home characters (GsHome, Homeland, homeInfo) against the server stand-in.
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    /// <summary>
    /// A card's path is this root plus the character id, then open/ for an owned character, or
    /// notActivated/ or progress/ for a locked one.
    /// </summary>
    const string Grid = "UICanvas/Homeland/grid/";

    static string Text(string path)
    {
        return EngineRuntime.FindPath(path).GetComponent<Text>().text;
    }

    static void EnterHome(GameSession g, string name)
    {
        g.EnterPort(name);
        g.Click("UICanvas/btn_Home");
        // The cards of the login's list first, then those of the meizilist reply, which ends the waiting.
        g.WaitFor(() => g.Scene == "GsHome" && g.Active(Grid + "1010") && !g.Active("UICanvas/Loading"), 30, "the home cards");
    }

    // A new player's own characters and the locked ones, as meizilist sends them.
    [Fact]
    public void HomeShowsOwnedAndLockedCharacters()
    {
        using (GameSession g = new GameSession())
        {
            EnterHome(g, "home01");
            Assert.Equal("每6小时领取金币：500", Text(Grid + "1005/open/tExplain"));
            // mz1005 starts at level 1 and shows both the foster and the use buttons; mz1003
            // further down has a foster button but no use button.
            Assert.Equal("1", Text(Grid + "1005/open/tLevel"));
            Assert.True(g.Active(Grid + "1005/open/btnFoster") && g.Active(Grid + "1005/open/btnUseGirl"));
            Assert.True(g.Active(Grid + "1008/open/btnEat") && g.Active(Grid + "1012/open/btnUseGirl"));
            Assert.Equal("出战小兵血量+2%", Text(Grid + "1003/open/tExplain"));
            Assert.True(g.Active(Grid + "1003/open/btnFoster1") && !g.Active(Grid + "1003/open/btnUseGirl"));
            // mz1009 is locked behind opening 10 sea tiles; its progress reads 5 of 10 for a new
            // player.
            Assert.Equal("开启10块海域", Text(Grid + "1009/notActivated/tNOExplain"));
            Assert.Equal("5", Text(Grid + "1009/progress/curnum"));
            Assert.Equal("10", Text(Grid + "1009/progress/maxnum"));
        }
    }

    [Fact]
    public void FosterRaisesLevelForGold()
    {
        using (GameSession g = new GameSession())
        {
            EnterHome(g, "home02");
            g.Click(Grid + "1005/open/btnFoster");
            // Fostering asks first, naming the 1000-gold cost and the next level.
            Assert.StartsWith("是否消耗1000金币\n升级至等级2", Text("UICanvas/MessageBox/Mask/content"));
            // A second tap before the reply is refused.
            Assert.Null(EngineRuntime.Click("UICanvas/MessageBox/btn_ok"));
            Assert.Null(EngineRuntime.Click(Grid + "1005/open/btnFoster"));
            Assert.True(g.Logged("点击的太快了！！"));
            g.WaitFor(() => Text(Grid + "1005/open/tLevel") == "2", 10, "level 2");
            Assert.Equal("每6小时领取金币：1000", Text(Grid + "1005/open/tExplain"));
            // 20000 starting gold minus 1000 for the foster gives 19000 on the client and the
            // server alike.
            Assert.Equal(19000, Singleton<GsGameData>.Instance.player.gold);
            Player p = g.Server.FindPlayer("home02");
            Assert.Equal(2, p.Girls["mz1005"].Level);
            Assert.Equal(19000, p.Gold);
        }
    }

    [Fact]
    public void UpgradeStopsAtLevelCapAndWithoutGold()
    {
        using (GameSession g = new GameSession())
        {
            Player p = g.Server.AddAccount("home03", null);
            // The test uses level 200 as mz1003's cap; 500 gold is below mz1005's 1000-gold foster
            // cost.
            p.Girls["mz1003"].Level = 200;
            p.Gold = 500;
            EnterHome(g, "home03");
            g.Click(Grid + "1003/open/btnFoster1");
            // At the cap, the refusal comes before any confirmation box.
            Assert.True(g.Logged("等级已达到上限，无法升级"));
            Assert.False(g.Active("UICanvas/MessageBox"));
            g.Click(Grid + "1005/open/btnFoster");
            g.Click("UICanvas/MessageBox/btn_ok");
            // Without enough gold, the refusal follows the confirmation; after a second the server
            // still has level 1 and 500 gold.
            Assert.True(g.Logged("金币不足！"));
            g.Run(1);
            Assert.Equal(1, p.Girls["mz1005"].Level);
            Assert.Equal(500, p.Gold);
        }
    }

    // mz1008 restores the moods of tired soldiers, mz1005 gives gold and mz1012 diamonds; each starts its cooldown.
    [Fact]
    public void BonusesGiveGoldDiamondsAndMood()
    {
        using (GameSession g = new GameSession())
        {
            Player p = g.Server.AddAccount("home04", null);
            // Every soldier starts at mood 10, so the ones restored by mz1008 show up as exactly
            // three at 15.
            foreach (Soldier s in p.Soldiers.Values)
            {
                s.Mood = 10;
            }
            EnterHome(g, "home04");
            g.Click(Grid + "1008/open/btnEat");
            g.WaitFor(() => g.Logged("随机恢复3个小兵5点心情！"), 10, "the mood message");
            Assert.Equal(3, Singleton<GsGameData>.Instance.propArmData.Values.Count(a => a.mood == 15));
            // After use, the card shows its timer and its red dot goes away.
            Assert.True(g.Active(Grid + "1008/open/teTime") && !g.Active(Grid + "1008/open/btnEat/eatRedPoint"));
            g.Click(Grid + "1005/open/btnUseGirl");
            g.WaitFor(() => g.Logged("获得金币：500"), 10, "the gold");
            g.Click(Grid + "1012/open/btnUseGirl");
            g.WaitFor(() => g.Logged("获得钻石：5"), 10, "the diamonds");
            // 20000 + 500 gold and 200 + 5 diamonds, with the gold matching on the server.
            Assert.Equal(20500, Singleton<GsGameData>.Instance.player.gold);
            Assert.Equal(205, Singleton<GsGameData>.Instance.player.diamond);
            Assert.Equal(20500, p.Gold);
        }
    }

    [Fact]
    public void CooldownRefusesSecondUse()
    {
        using (GameSession g = new GameSession())
        {
            EnterHome(g, "home05");
            g.Click(Grid + "1005/open/btnUseGirl");
            g.WaitFor(() => g.Logged("获得金币：500"), 10, "the gold");
            g.Click(Grid + "1005/open/btnUseGirl");
            // The refusal message is matched by its prefix only.
            g.WaitFor(() => g.Logged("技能冷却中，还需0"), 10, "the refusal");
            // The gold stays at 20500, so only the first use paid out.
            Assert.Equal(20500, Singleton<GsGameData>.Instance.player.gold);
            Assert.Equal(20500, g.Server.FindPlayer("home05").Gold);
        }
    }

    // A met condition leads to the channel payment, which answers unpaid; an unmet one is refused.
    [Fact]
    public void BuyingAsksPaymentOnlyWhenConditionMet()
    {
        using (GameSession g = new GameSession())
        {
            EnterHome(g, "home06");
            // mz1009's condition is unmet (5 of 10 tiles), so activation is refused and no box
            // opens.
            g.Click(Grid + "1009/notActivated/btnActivate");
            Assert.True(g.Logged("人物开启条件尚未达成"));
            Assert.False(g.Active("UICanvas/MessageBox"));
            // Counting the SDK calls first lets the test prove that exactly one payment request
            // was made.
            int calls = PlatformSDK.calls.Count;
            g.Click(Grid + "1002/notActivated/btnActivate");
            Assert.Equal("获得人物需要支付6元同时她会给你带来60钻石", Text("UICanvas/MessageBox/Mask/content"));
            g.Click("UICanvas/MessageBox/btn_ok");
            // Only the start of the payment call's arguments is checked: the 6-unit price and the
            // item label.
            Assert.StartsWith("PlatformSDK.Pay(BDJT, 6, 家园人物,", PlatformSDK.calls.Last());
            Assert.Equal(calls + 1, PlatformSDK.calls.Count);
            // The channel answers unpaid, so after a second the server still lacks mz1002 and its
            // card stays locked.
            g.Run(1);
            Assert.False(g.Server.FindPlayer("home06").Girls.ContainsKey("mz1002"));
            Assert.True(g.Active(Grid + "1002/notActivated"));
        }
    }

    [Fact]
    public void ReturnGoesBackToPort()
    {
        using (GameSession g = new GameSession())
        {
            EnterHome(g, "home07");
            g.Click("UICanvas/Homeland/btnReturn");
            g.WaitScene("GsMain");
        }
    }
}
