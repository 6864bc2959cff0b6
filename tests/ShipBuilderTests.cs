// The ship builder (GsCreateBoat, CreatBoat and its panels) against the server stand-in.
using System.Linq;
using GameServerStub;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test opens its own GameSession with its own account name and drives the ship builder
/// through clicks, presses and timed Run calls. The assertions then read UI labels, active boat
/// pieces and the Player object the server holds, so client and server state are checked side by
/// side.
/// </summary>
public class ShipBuilderTests
{
    /// <summary>
    /// Barracks items sit under this path, named after the soldiers they hold. The last part of a
    /// name matches the Soldiers key the tests edit: soldier 5's low mood is what refuses item
    /// 10003_1_5.
    /// </summary>
    const string List = "BottomCanvas/list/content/";
    /// <summary>
    /// The shared message box's OK button; reset, save, expand, boat swap, eat, advance and dismiss
    /// act only after it is clicked.
    /// </summary>
    const string Ok = "UICanvas/MessageBox/btn_ok";

    static string Text(string path)
    {
        // Tests compare this label with the exact strings the game writes, counters such as crew
        // over capacity included.
        return EngineRuntime.FindPath(path).GetComponent<Text>().text;
    }

    static Transform Arm(string name)
    {
        GameObject go = EngineRuntime.FindPath("Boat/" + name);
        // Only a piece active in the hierarchy counts, so Assert.Null(Arm(...)) passes both when
        // the piece is gone and when it or a parent is hidden.
        return go != null && go.activeInHierarchy ? go.transform : null;
    }

    // A new account past the novice guide: archers 1 and 3, knife 2, sickle 4, flying knife 5;
    // 1 and 2 on the attack boat, 3 and 4 on the defence boat.
    static Player Account(GameSession g, string name)
    {
        // The flag is set on the server before the account is added, which gives the account past
        // the guide that the comment above describes.
        g.Server.NewPlayersGuideDone = true;
        return g.Server.AddAccount(name, null);
    }

    static void EnterBuilder(GameSession g, string name)
    {
        g.EnterPort(name);
        g.Click("UICanvas/btn_CreateBoat");
        // Both the scene name and an active hull piece are required, so tests start only once the
        // boat is built; after 30 the wait fails naming the ship builder.
        g.WaitFor(() => g.Scene == "GsCreateBoat" && Arm("10100_1_0") != null, 30, "the ship builder");
        // One more second of run time lets the panels settle before the first assertion.
        g.Run(1);
    }

    // Long press on a barracks item, drag it to the screen point (x, y), release.
    static void Drag(GameSession g, string item, float x, float y)
    {
        // Press must return null; anything else fails the drag at its start rather than later.
        Assert.Null(EngineRuntime.Press(List + item));
        // Held for 0.3 s, the press counts as a long press that lifts the soldier; the 0.05 s taps
        // later in this class open the aim arrow instead.
        g.Run(0.3f);
        // In these tests x = 800 lands on the deck and x = 1200 is off the boat.
        EngineRuntime.Mouse(x, y);
        g.Run(0.2f);
        EngineRuntime.Release();
        // Two seconds let a dropped piece fall and settle before its position or removal is
        // asserted.
        g.Run(2);
    }

    static string[] Items()
    {
        // Transform enumeration includes inactive children in sibling order, so an item leaves
        // this array only when it leaves the list content.
        return EngineRuntime.FindPath("BottomCanvas/list/content").transform.Cast<Transform>().Select(t => t.name).ToArray();
    }

    // A value of the first term of that armid in the saved attack formation.
    static double Term(Player p, int armid, string key)
    {
        JsonData t = p.Formations["attack"].Terms;
        // A linear search over the JSON array. First throws if no term has that armid, which fails
        // the test, and the cast needs armid stored as an integer.
        JsonData e = Enumerable.Range(0, t.Count).Select(i => t[i]).First(x => (int)x["armid"] == armid);
        // The value's JSON text is parsed with the invariant culture, so values such as -1.0 read
        // the same under any machine locale.
        return double.Parse(e[key].ToJson(), System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void EnterShowsAttackFormationAndCancelReturns()
    {
        using (GameSession g = new GameSession())
        {
            Account(g, "boat01");
            EnterBuilder(g, "boat01");
            // Soldier 1 is aboard the attack boat, so the list holds only soldiers 3, 4 and 5.
            Assert.NotNull(Arm("10001_1_1"));
            Assert.Equal(new[] { "10001_1_3", "10007_1_4", "10003_1_5" }, Items());
            // Five soldiers in a barracks of 20, and two of them aboard out of a crew limit of 20.
            Assert.Equal("军队 5/20", Text("BottomCanvas/Warehouse"));
            Assert.Equal("船员 2/20", Text("BottomCanvas/limitnum"));
            // Cancel leaves the builder for the main port scene.
            g.Click("UICanvas/btn_cancel");
            g.WaitScene("GsMain");
        }
    }

    [Fact]
    public void TabsSwitchFormation()
    {
        using (GameSession g = new GameSession())
        {
            Account(g, "boat02");
            EnterBuilder(g, "boat02");
            // The defence tab loads the other formation: soldier 4 appears on deck, and soldier 1
            // leaves the boat and shows again in the list.
            g.Click("UICanvas/btn_deffend");
            g.Run(0.5f);
            Assert.NotNull(Arm("10007_1_4"));
            Assert.Null(Arm("10001_1_1"));
            Assert.True(g.Active(List + "10001_1_1"));
            // A second click on the tab already shown does not reload anything and only logs a
            // notice.
            g.Click("UICanvas/btn_deffend");
            Assert.True(g.Logged("已经加载当前阵型"));
        }
    }

    // Dragged onto the deck a soldier lands and stays; dropped off the boat it falls into the
    // water and is back in the barracks list.
    [Fact]
    public void LongPressPlacesSoldierOnDeck()
    {
        using (GameSession g = new GameSession())
        {
            Account(g, "boat03");
            EnterBuilder(g, "boat03");
            // Tab x_2 narrows the three list items to two.
            g.Click("BottomCanvas/tabs/x_2");
            Assert.Equal(new[] { "10001_1_3", "10003_1_5" }, Items());
            Drag(g, "10001_1_3", 800, 400);
            // A y between -0.5 and -0.4 means the soldier stands on the deck.
            Assert.InRange(Arm("10001_1_3").position.y, -0.5f, -0.4f);
            Assert.Equal(new[] { "10003_1_5" }, Items());
            // The list's ScrollRect must be enabled again once the drag ends.
            Assert.True(EngineRuntime.FindPath("BottomCanvas/list").GetComponent<ScrollRect>().enabled);
            // The dropped soldier's sprite is back on the Default sorting layer.
            Assert.Equal("Default", Arm("10001_1_3").GetChild(0).GetComponent<SpriteRenderer>().sortingLayerName);
            // The crew counter goes from 2 to 3.
            Assert.Equal("船员 3/20", Text("BottomCanvas/limitnum"));
            g.Run(3);
            // After three more seconds the soldier is still at deck height and has not kept
            // falling.
            Assert.InRange(Arm("10001_1_3").position.y, -0.5f, -0.4f);
            Drag(g, "10003_1_5", 1200, 400);
            // Dropped at x = 1200, the piece is removed, and the item's info child is active again
            // in the list.
            Assert.Null(Arm("10003_1_5"));
            Assert.True(g.Active(List + "10003_1_5/info"));
        }
    }

    [Fact]
    public void PlacingRefusesFullBoatAndUnhappySoldier()
    {
        using (GameSession g = new GameSession())
        {
            Player p = Account(g, "boat04");
            // Soldier 5 gets mood 1, low enough to be refused when placed.
            p.Soldiers[5].Mood = 1;
            // Eighteen extra soldiers of kind 10006 join the attack formation; with the two
            // already aboard, the crew is 20 of 20.
            for (int i = 0; i < 18; i++)
            {
                Soldier s = g.Server.AddSoldier(p, 10006, 1);
                p.Formations["attack"].Terms.Add(GameServer.Term(s.Id, 1, 10006, 1, i % 2 == 0 ? -2 : 2, i));
            }
            EnterBuilder(g, "boat04");
            Assert.Equal("船员 20/20", Text("BottomCanvas/limitnum"));
            // With the boat full, soldier 3 is refused and not placed.
            Drag(g, "10001_1_3", 800, 400);
            Assert.True(g.Logged("船上人数已达上限！"));
            Assert.Null(Arm("10001_1_3"));
            // Reset, confirmed with OK, empties the boat, so the next refusal can only come from
            // soldier 5's mood.
            g.Click("UICanvas/btn_reset");
            g.Click(Ok);
            Drag(g, "10003_1_5", 800, 400);
            Assert.True(g.Logged("士兵心情太低,无法出战"));
            Assert.Null(Arm("10003_1_5"));
            // The ScrollRect is enabled again even after a refused drag.
            Assert.True(EngineRuntime.FindPath("BottomCanvas/list").GetComponent<ScrollRect>().enabled);
        }
    }

    // A click on a placed soldier opens the aim arrow; the angle chosen is kept and saved with
    // every piece of the boat. The box in the water refuses the save; reset clears the crew.
    [Fact]
    public void SaveSendsEveryPieceWithTheAim()
    {
        using (GameSession g = new GameSession())
        {
            Player p = Account(g, "boat05");
            EnterBuilder(g, "boat05");
            // A 0.05 s tap on a placed soldier is short enough to open the aim arrow rather than
            // lift the soldier.
            Assert.Null(EngineRuntime.Press("Boat/10001_1_1"));
            g.Run(0.05f);
            EngineRuntime.Release();
            g.Run(0.2f);
            Assert.True(g.Active("UICanvas/Arrow"));
            // Dragging the arrow head tou to (300, 500) sets the angle, and ok keeps it.
            Assert.Null(EngineRuntime.Press("UICanvas/Arrow/tou"));
            EngineRuntime.Mouse(300, 500);
            g.Run(0.2f);
            EngineRuntime.Release();
            g.Click("UICanvas/Arrow/ok");
            g.Click("UICanvas/btn_save");
            // Save first asks for confirmation; nothing is sent until OK.
            Assert.Equal("确定上传保存吗?", Text("UICanvas/MessageBox/Mask/content"));
            g.Click(Ok);
            g.WaitFor(() => g.Logged("保存成功"), 10, "the save");
            // After the save, eleven terms are stored for the attack formation.
            Assert.Equal(11, p.Formations["attack"].Terms.Count);
            // Soldier 1's term is saved with scale -1 and with a rotation from the arrow drag
            // between 320 and 340.
            Assert.Equal(-1.0, Term(p, 10001, "scale"));
            Assert.InRange(Term(p, 10001, "rotation"), 320, 340);
            // Piece 10000 is saved at a height near -0.6.
            Assert.InRange(Term(p, 10000, "y"), -0.65, -0.55);
            // Piece 10000_1_0 is then dragged off the boat to x = 1200 and left there for the next
            // save.
            Assert.Null(EngineRuntime.Press("Boat/10000_1_0"));
            EngineRuntime.Mouse(1200, 400);
            g.Run(0.2f);
            EngineRuntime.Release();
            g.Run(2);
            g.Click("UICanvas/btn_save");
            g.Click(Ok);
            // The save is refused while that piece is in the water.
            Assert.True(g.Logged("宝箱不能放置水中"));
            g.Click("UICanvas/btn_reset");
            g.Click(Ok);
            // After the reset, soldier 1 is off the boat and back in the list, and the crew reads
            // 0 of 20.
            Assert.Null(Arm("10001_1_1"));
            Assert.True(g.Active(List + "10001_1_1"));
            Assert.Equal("船员 0/20", Text("BottomCanvas/limitnum"));
        }
    }

    // A hold on another piece of the boat does not spoil the next quick tap on a soldier.
    [Fact]
    public void TapAfterHoldingAnotherPieceOpensAim()
    {
        using (GameSession g = new GameSession())
        {
            Account(g, "boat14");
            EnterBuilder(g, "boat14");
            // A 0.5 s hold on a hull piece, then a release, before the tap.
            Assert.Null(EngineRuntime.Press("Boat/10000_1_0"));
            g.Run(0.5f);
            EngineRuntime.Release();
            g.Run(0.2f);
            // The quick tap on soldier 1 must still open the arrow, so the earlier hold leaves no
            // press state behind.
            Assert.Null(EngineRuntime.Press("Boat/10001_1_1"));
            g.Run(0.05f);
            EngineRuntime.Release();
            g.Run(0.2f);
            Assert.True(g.Active("UICanvas/Arrow"));
        }
    }

    [Fact]
    public void SavedFormationComesBackAtNextLogin()
    {
        // The server outlives the first session, so the second session logs in to the same stored
        // formation.
        GameServer server;
        using (GameSession g = new GameSession())
        {
            server = g.Server;
            Account(g, "boat06");
            EnterBuilder(g, "boat06");
            // Soldier 4 is dropped on deck and then saved.
            Drag(g, "10007_1_4", 800, 400);
            g.Click("UICanvas/btn_save");
            g.Click(Ok);
            g.WaitFor(() => g.Logged("保存成功"), 10, "the save");
        }
        // The server is started again before the second session, which is handed this same server.
        server.Start(0);
        using (GameSession g = new GameSession(server: server))
        {
            EnterBuilder(g, "boat06");
            // An x between 2 and 2.5 puts soldier 4 where it was saved. It is out of the list, and
            // the crew of 3 is soldiers 1, 2 and 4.
            Assert.InRange(Arm("10007_1_4").position.x, 2f, 2.5f);
            Assert.False(g.Active(List + "10007_1_4"));
            Assert.Equal("船员 3/20", Text("BottomCanvas/limitnum"));
        }
    }

    [Fact]
    public void BoatsTabChangesHull()
    {
        using (GameSession g = new GameSession())
        {
            // Owning boat 1002 beside the current 1001 lets the boats tab offer a swap.
            Account(g, "boat07").Boats.Add(1002);
            EnterBuilder(g, "boat07");
            g.Click("BottomCanvas/tabs/x_5");
            Assert.Equal("快速帆船", Text("BottomCanvas/list/content_1/boat_1002/name"));
            // Choosing the hull already fitted is refused.
            g.Click("BottomCanvas/list/content_1/boat_1001");
            Assert.True(g.Logged("无法替换相同船只"));
            g.Click("BottomCanvas/list/content_1/boat_1002");
            g.Click(Ok);
            // Counted by activeSelf, not activeInHierarchy: five active 10012_1_0 pieces make up
            // the new hull, and soldier 1 is no longer aboard.
            Assert.Equal(5, EngineRuntime.FindPath("Boat").transform.Cast<Transform>().Count(t => t.name == "10012_1_0" && t.gameObject.activeSelf));
            Assert.Null(Arm("10001_1_1"));
        }
    }

    [Fact]
    public void ExpandBarracksCostsDiamonds()
    {
        using (GameSession g = new GameSession())
        {
            Player p = Account(g, "boat08");
            // With 29 cells, the next expansion is cell 30, as the prompt states, at a cost of 200
            // diamonds.
            p.ArmsNum = 29;
            EnterBuilder(g, "boat08");
            g.Click("UICanvas/btn_expand");
            Assert.Equal("扩充第30格兵营需要消耗200钻石，是确定扩充？", Text("UICanvas/MessageBox/Mask/content"));
            g.Click(Ok);
            g.WaitFor(() => g.Logged("扩建成功"), 10, "the expansion");
            // The new account's 200 diamonds pay for it: 200 - 200 = 0, and the barracks reads
            // 5/30. The second try is refused, and ArmsNum stays at 30.
            Assert.Equal("军队 5/30", Text("BottomCanvas/Warehouse"));
            Assert.Equal("0", Text("UICanvas/top/diamond/Text"));
            g.Click("UICanvas/btn_expand");
            g.Click(Ok);
            Assert.True(g.Logged("钻石不足！"));
            Assert.Equal(30, p.ArmsNum);
        }
    }

    [Fact]
    public void QuickEatFeedsBoatOrBarracks()
    {
        using (GameSession g = new GameSession())
        {
            Player p = Account(g, "boat09");
            // Soldier 1, aboard, starts at mood 10; soldier 3, in the barracks, at 15; gold is set
            // to 120.
            p.Soldiers[1].Mood = 10;
            p.Soldiers[3].Mood = 15;
            p.Gold = 120;
            EnterBuilder(g, "boat09");
            g.Click("UICanvas/btn_eat");
            // The prices match 10 gold per mood point below 20: the boat needs (20 - 10) × 10 =
            // 100, and the barracks needs (20 - 15) × 10 = 50.
            Assert.Equal("100", Text("UICanvas/quickEat/BoatGold"));
            Assert.Equal("50", Text("UICanvas/quickEat/BarracksGold"));
            g.Click("UICanvas/quickEat/btn_boat");
            g.WaitFor(() => g.Logged("全船小兵心情愉悦"), 10, "the meal");
            // Feeding the boat raises soldier 1 to 20 and leaves 120 - 100 = 20 gold.
            Assert.Equal(20, p.Soldiers[1].Mood);
            Assert.Equal("20", Text("UICanvas/top/gold/Text"));
            // The boat is now fully happy, and 20 gold is below the barracks price of 50, so both
            // meals are refused.
            g.Click("UICanvas/quickEat/btn_boat");
            Assert.True(g.Logged("它们现在很开心，不用吃饭"));
            g.Click("UICanvas/quickEat/btn_barracks");
            Assert.True(g.Logged("金币不足无法加满军营小兵心情"));
            g.Click("UICanvas/quickEat/btn_close");
            // After a reset the boat is empty, so feeding it is refused.
            g.Click("UICanvas/btn_reset");
            g.Click(Ok);
            g.Click("UICanvas/btn_eat");
            g.Click("UICanvas/quickEat/btn_boat");
            Assert.True(g.Logged("船上没有小兵!"));
        }
    }

    // Feed, advance (which needs a second soldier of the same kind and level) and dismiss.
    [Fact]
    public void SoldierDetailsFeedAdvanceDismiss()
    {
        using (GameSession g = new GameSession())
        {
            Player p = Account(g, "boat10");
            // Soldier 3 at mood 12 costs (20 - 12) × 10 = 80 gold to fill, the price the panel
            // shows.
            p.Soldiers[3].Mood = 12;
            EnterBuilder(g, "boat10");
            g.Click(List + "10003_1_5");
            // Soldier 5 has no partner of the same kind and level, so advancing it is refused.
            g.Click("UICanvas/ArmInfoPanel/arminfo/btn_up");
            g.Click(Ok);
            Assert.True(g.Logged("兵营里没有同类型同等级的小兵！"));
            g.Click("UICanvas/ArmInfoPanel/arminfo/btn_close");
            g.Click(List + "10001_1_3");
            Assert.Equal("弓箭手", Text("UICanvas/ArmInfoPanel/arminfo/name"));
            Assert.Equal("80", Text("UICanvas/ArmInfoPanel/arminfo/eat_price/price"));
            g.Click("UICanvas/ArmInfoPanel/arminfo/btn_eat");
            Assert.Equal("恢复开心值需要消耗80金币,是否加满心情?", Text("UICanvas/MessageBox/Mask/content"));
            g.Click(Ok);
            g.WaitFor(() => g.Logged("吃饭成功，它很开心"), 10, "the meal");
            // 20000 - 80 = 19920 gold is left.
            Assert.Equal(19920, p.Gold);
            Assert.Equal(20, p.Soldiers[3].Mood);
            // Soldier 1 shares soldier 3's kind and level, so the advance succeeds and consumes
            // it. Soldier 3 reaches level 2, and soldier 1 leaves both the Soldiers map and the
            // boat.
            g.Click("UICanvas/ArmInfoPanel/arminfo/btn_up");
            g.Click(Ok);
            g.WaitFor(() => g.Logged("进阶成功！"), 10, "the advance");
            Assert.Equal(2, p.Soldiers[3].Level);
            Assert.False(p.Soldiers.ContainsKey(1));
            Assert.Null(Arm("10001_1_1"));
            // Dismissal removes soldier 3 and closes the details panel.
            g.Click("UICanvas/ArmInfoPanel/arminfo/btn_delete");
            g.Click(Ok);
            g.WaitFor(() => g.Logged("解雇成功"), 10, "the dismissal");
            Assert.False(p.Soldiers.ContainsKey(3));
            Assert.False(g.Active("UICanvas/ArmInfoPanel"));
        }
    }

    [Fact]
    public void FragmentsAreGivenAndMerged()
    {
        using (GameSession g = new GameSession())
        {
            // The friend's account is created first so its Uid can be typed as the gift target.
            Player friend = Account(g, "boat11b");
            Player p = Account(g, "boat11");
            // The player holds two of each of the four fragments 101 to 104.
            foreach (int id in new[] { 101, 102, 103, 104 })
            {
                p.Fragments[id] = 2;
            }
            EnterBuilder(g, "boat11");
            g.Click("BottomCanvas/tabs/x_6");
            g.Click("BottomCanvas/list/content_Fragment/1");
            const string F = "UICanvas/FragmentPanel/fragment/";
            // Giving checks for a selected fragment first and then for a target number, refusing
            // whichever is missing.
            g.Click(F + "btn_give");
            Assert.True(g.Logged("请选择赠送的碎片！"));
            g.Click(F + "101");
            g.Click(F + "btn_give");
            Assert.True(g.Logged("请输入赠送对象的编号！"));
            g.Type(F + "input", friend.Uid.ToString());
            g.Click(F + "btn_give");
            g.WaitFor(() => g.Logged("赠送成功"), 10, "the gift");
            // One fragment 101 moves: the friend holds 1, and the label shows the 1 that remains.
            Assert.Equal(1, friend.Fragments[101]);
            Assert.Equal("1", Text(F + "101/Text"));
            // Exchange takes one of each of the four: 101 falls to 0, 104 falls to 1, and 200 +
            // 100 = 300 diamonds.
            g.Click(F + "btn_exchange");
            g.WaitFor(() => g.Logged("获得钻石X100"), 10, "the merge");
            Assert.Equal(300, p.Diamond);
            Assert.Equal(0, p.Fragments[101]);
            Assert.Equal(1, p.Fragments[104]);
            // With 101 at 0 the set is incomplete, so the second exchange is refused.
            g.Click(F + "btn_exchange");
            Assert.True(g.Logged("集齐碎片后才可兑换奖励"));
        }
    }

    [Fact]
    public void TitlePanelShowsScoreAndNearbyTitles()
    {
        using (GameSession g = new GameSession())
        {
            Account(g, "boat12");
            EnterBuilder(g, "boat12");
            g.Click("UICanvas/top/TitleIcon");
            const string T = "UICanvas/TitlePanel/";
            // A new account's score is 0, so the lit entry is the first navy title, 1001. Names
            // further along both the navy and pirate rows are shown as well.
            Assert.Equal("0", Text(T + "integral"));
            Assert.Equal("列兵", Text(T + "TitleName"));
            Assert.True(g.Active(T + "navy/1001/lightUP"));
            Assert.Equal("少尉", Text(T + "navy/1005/name"));
            Assert.Equal("海贼船长", Text(T + "pirates/1016/name"));
        }
    }

    [Fact]
    public void GoldExchangeCostsHundredDiamonds()
    {
        using (GameSession g = new GameSession())
        {
            Player p = Account(g, "boat13");
            EnterBuilder(g, "boat13");
            g.Click("UICanvas/top/goldAdd");
            // The exchange counter goes from 5/5 to 4/5 after one use.
            Assert.Equal("5/5", Text("UICanvas/ExchangeMoney/count"));
            g.Click("UICanvas/ExchangeMoney/btn_exchange");
            g.WaitFor(() => g.Logged("获得金币：100000"), 10, "the exchange");
            Assert.Equal("4/5", Text("UICanvas/ExchangeMoney/count"));
            // One exchange turns 100 diamonds into 100000 gold: 20000 + 100000 = 120000 gold and
            // 200 - 100 = 100 diamonds.
            Assert.Equal("120000", Text("UICanvas/top/gold/Text"));
            Assert.Equal(100, p.Diamond);
            g.Click("UICanvas/ExchangeMoney/btn_exchange");
            // The second exchange spends the last 100 diamonds, so the third is refused.
            g.WaitFor(() => p.Diamond == 0, 10, "the second exchange");
            g.Click("UICanvas/ExchangeMoney/btn_exchange");
            Assert.True(g.Logged("钻石不足！"));
        }
    }
}
