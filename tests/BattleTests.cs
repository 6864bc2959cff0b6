// The battle (GsAttack and the unit scripts) against the server stand-in. The fights are real:
// the physics stand-in carries the bullets, and the outcome comes from box hits, deaths, the sea and the clock.
using System.Linq;
using cn.sharesdk.unity3d;
using GameServerStub;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    // A player whose formations the test sets before the first log-in (soldiers of the attack formation
    // and of the defence formation: null keeps the server's own).
    static Player Prepare(GameSession g, string name, JsonData attack = null, JsonData deffend = null)
    {
        Player p = g.Server.AddAccount(name, null);
        if (attack != null) p.Formations["attack"].Terms = attack;
        if (deffend != null) p.Formations["deffend"].Terms = deffend;
        return p;
    }

    // The hull of boat 1001 with the soldiers given as (code, level, armid, x).
    static JsonData Boat(GameSession g, params (int code, int level, int armid, double x)[] soldiers)
    {
        JsonData terms = JsonMapper.ToObject((string)g.Server.Row("config_boat", "id", 1001)["data"]);
        foreach (var s in soldiers) terms.Add(GameServer.Term(s.code, s.level, s.armid, 1, s.x, 0.0));
        return terms;
    }

    // What SearchPanel's attack does for a private ship guarding the unexplored tile pos.
    static void SeaBattle(GameSession g, string name, JsonData enemy, string pos = "50,51")
    {
        g.EnterPort(name);
        GsGameData d = Singleton<GsGameData>.Instance;
        d.searchinfo.uid = 0;
        d.offenBoatData = enemy.ToJson();
        d.offenBoatFlag = "pirflag_1";
        d.strPos = pos;
        d.nBoat = 0;
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsAttack, true);
        g.WaitScene("GsAttack");
        g.WaitFor(() => GsAttack.Instance.StartWar, 10, "the boats loaded");
    }

    static int BoxHp(Transform boat)
    {
        HealthOfBoatScript box = boat.GetComponentInChildren<HealthOfBoatScript>();
        return (int)typeof(HealthOfBoatScript).GetField("_currentHP", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
    }

    static int Mood(int code) { return Singleton<GsGameData>.Instance.propArmData[code].mood; }

    // J51: the port's drill button; both formations of the player fight it out; the return button goes home.
    [Fact]
    public void DrillFightsToItsEndAndReturnsToPort()
    {
        using (GameSession g = new GameSession())
        {
            g.EnterPort("drill01");
            g.Click("UICanvas/btn_Drill");
            g.WaitScene("GsAttack");
            g.WaitFor(() => GsAttack.Instance.StartWar, 10, "the boats loaded");
            Assert.True(g.Active("UICanvas/ActingReturn") && !g.Active("UICanvas/goAttack"));
            Assert.Equal(2, GsAttack.Instance.attackTerms.Count);
            Assert.Equal(2, GsAttack.Instance.offenTerms.Count);
            g.WaitFor(() => g.Log.Any(l => l == "演习结束，进攻方获得胜利" || l == "演习结束，防守方获得胜利"), 320, "the end of the drill");
            Assert.False(GsAttack.Instance.StartWar);
            Assert.False(g.Active("UICanvas/Win") || g.Active("UICanvas/fail"));
            g.Click("UICanvas/ActingReturn");
            g.WaitScene("GsMain");
        }
    }

    // Pooled shots and effects in a drill against an empty defence: an archer aiming up shoots at nothing, so
    // its arrows expire in flight and the pool hands them out again, each for its full life; a bomber facing
    // left throws to the left; a healer with a 1.5 s cooldown puts each heal effect back 2 s after showing it.
    [Fact]
    public void PooledShotsLiveTheirTimeFlyTheirWayAndComeBack()
    {
        using (GameSession g = new GameSession())
        {
            Player p = Prepare(g, "pool01", null, Boat(g));
            int archer = (int)p.Formations["attack"].Terms[9]["code"];
            int bomber = g.Server.AddSoldier(p, 10004, 1).Id, medic = g.Server.AddSoldier(p, 10002, 1).Id;
            JsonData attack = Boat(g, (archer, 1, 10001, 2.25), (bomber, 1, 10004, -0.75), (medic, 1, 10002, 0.75));
            attack[attack.Count - 3]["rotation"] = 60.0;
            attack[attack.Count - 2]["scale"] = -1.0;
            p.Formations["attack"].Terms = attack;
            g.EnterPort("pool01");
            Singleton<GsGameData>.Instance.weaponCfg[100021].attackCD = 1.5f;
            g.Click("UICanvas/btn_Drill");
            g.WaitScene("GsAttack");
            g.WaitFor(() => GsAttack.Instance.StartWar, 10, "the boats loaded");
            Transform shots = GameObject.Find("BulletParent").transform;
            Transform heal = GsAttack.Instance.attackTerms[medic].transform.Find("body/weapon/shotPos");
            GameObject Shown(Transform parent, string name)
            {
                foreach (Transform t in parent) if (t.name == name + "(Clone)" && t.gameObject.activeSelf) return t.gameObject;
                return null;
            }
            GameObject bomb = null, arrow = null, effect = null;
            g.WaitFor(() => (bomb = Shown(shots, "bomb")) != null, 5, "a bomb");
            float x = bomb.transform.position.x;
            g.Run(0.3f);
            Assert.True(bomb.transform.position.x < x, "the bomb flies left");
            g.WaitFor(() => (arrow = Shown(shots, "arrow")) != null, 5, "an arrow");
            g.WaitFor(() => !arrow.activeSelf, 5, "the arrow expired");
            g.WaitFor(() => arrow.activeSelf, 5, "the arrow shot again");
            g.Run(1);
            Assert.True(arrow.activeSelf, "the arrow shot again flies on");
            g.WaitFor(() => (effect = Shown(heal, "healeffect")) != null, 5, "a heal effect");
            g.WaitFor(() => !effect.activeSelf, 2.1f, "the heal effect back in the pool");
        }
    }

    // J50 against a private ship, with the rule it rests on: each hit on the box takes 1; the enemy box at 0
    // wins, and saveresult brings gold with the sea's difficulty counted up, moods and the explored tile
    // opened; the Win panel closes to the map.
    [Fact]
    public void SeaBattleWonOnTheBoxReportsTheResult()
    {
        using (GameSession g = new GameSession())
        {
            // The boat has sailed to 50,47 (difficulty 2) and explores 50,46.
            Player p = Prepare(g, "sea01");
            p.PosX = 50;
            p.PosY = 47;
            SeaBattle(g, "sea01", Boat(g), "50,46");
            Transform enemy = GsAttack.Instance.EnemyBoat;
            g.WaitFor(() => BoxHp(enemy) < 10, 60, "a hit on the enemy box");
            Assert.Equal(9, BoxHp(enemy));
            g.WaitFor(() => g.Active("UICanvas/Win"), 120, "the Win panel");
            GsGameData d = Singleton<GsGameData>.Instance;
            int easy = d.mapitemCfg["50_47"].easy;
            Assert.Equal(2, easy);
            Assert.Equal(0, p.Integral);
            // The navy (score >= 0) holds the won tile and leads the camp war.
            Assert.Equal(1, d.IsCampWin);
            Assert.False(g.Active("UICanvas/Win/lawful"));
            Assert.Equal(20000 + GameServer.WinGold * easy, p.Gold);
            Assert.Equal(p.Gold, d.player.gold);
            Assert.Contains("50,46", p.OpenTiles);
            Assert.Contains("50,46", d.openMapList);
            Assert.Contains(g.Log, l => l == "探索成功，开启新海域（50,46）");
            g.WaitFor(() => g.Log.Contains("海域难度X" + easy + "额外获得金币：" + GameServer.WinGold * (easy - 1)), 5, "the difficulty bonus");
            g.WaitFor(() => EngineRuntime.FindPath("UICanvas/Win/gold").GetComponent<Text>().text == (GameServer.WinGold * easy).ToString(), 5, "the gold counted up");
            foreach (int code in GsAttack.Instance.attackTerms.Keys)
            {
                Assert.Equal(19, Mood(code));
                Assert.Equal(19, p.Soldiers[code].Mood);
            }
            g.Click("UICanvas/Win/close");
            g.WaitScene("GsWorldMap");
            g.WaitFor(() => g.Active("UICanvas/campPanel/Btn_CampReward/effect"), 5, "the camp reward's chest effect");
        }
    }

    // J53 with the mood rule: retreat asks, counts as a loss; a survivor loses 1 mood, a lost soldier 2
    // (the archer is set on the sea's far edge, whose ObjOfBorder kills it as the battle loads).
    [Fact]
    public void RetreatIsALossAndTiresTheSoldiers()
    {
        using (GameSession g = new GameSession())
        {
            Player p = Prepare(g, "sea02");
            p.Formations["attack"].Terms[9]["x"] = -14.5;
            int archer = (int)p.Formations["attack"].Terms[9]["code"], knife = (int)p.Formations["attack"].Terms[10]["code"];
            SeaBattle(g, "sea02", Boat(g, (1, 1, 10001, 0.75)));
            g.WaitFor(() => !GsAttack.Instance.attackTerms.ContainsKey(archer), 5, "the archer lost");
            g.Click("UICanvas/goAttack/btn_return");
            Assert.Equal("战斗未结束，现在返航战斗失败 是否选择返航?", EngineRuntime.FindPath("UICanvas/MessageBox/Mask/content").GetComponent<Text>().text);
            g.Click("UICanvas/MessageBox/btn_ok");
            g.WaitFor(() => g.Active("UICanvas/fail"), 10, "the fail panel");
            Assert.Equal(0, p.Integral);
            Assert.Equal(20000, p.Gold);
            Assert.DoesNotContain("50,51", p.OpenTiles);
            Assert.Equal(18, Mood(archer));
            Assert.Equal(19, Mood(knife));
            Assert.Equal(18, p.Soldiers[archer].Mood);
            Assert.Equal(19, p.Soldiers[knife].Mood);
        }
    }

    // Own box at 0: a boat with no soldiers against archers loses on its box, and the server hears iswin 0.
    [Fact]
    public void OwnBoxDestroyedLosesTheBattle()
    {
        using (GameSession g = new GameSession())
        {
            Player p = Prepare(g, "sea03", Boat(g));
            SeaBattle(g, "sea03", Boat(g, (1, 5, 10001, 0.75), (2, 5, 10001, -0.75)));
            g.WaitFor(() => g.Active("UICanvas/fail"), 120, "the fail panel");
            Assert.Contains(g.Log, l => l == "销毁宝箱");
            Assert.Null(GsAttack.Instance.PlayerBoat.GetComponentInChildren<HealthOfBoatScript>());
            Assert.Equal(0, p.Integral);
            Assert.DoesNotContain("50,51", p.OpenTiles);
        }
    }

    // J52 and the clock: fast-forward runs the drill at 4x (speech off, water effect off) and back; with no
    // soldiers on either side nothing breaks a box, and the 300-second clock ends the drill as a loss.
    [Fact]
    public void FastForwardAndTheClockEndTheDrillAsALoss()
    {
        using (GameSession g = new GameSession())
        {
            Prepare(g, "drill02", Boat(g), Boat(g));
            g.EnterPort("drill02");
            g.Click("UICanvas/btn_Drill");
            g.WaitScene("GsAttack");
            g.WaitFor(() => GsAttack.Instance.StartWar, 10, "the boats loaded");
            Water2D water = GameObject.Find("WaterPlane").GetComponent<Water2D>();
            g.Click("UICanvas/toPlay");
            float t = Time.time;
            g.Run(1);
            Assert.Equal(4f, Time.timeScale);
            Assert.InRange(Time.time - t, 3.9f, 4.1f);
            Assert.True(GsAttack.Instance.FastForward && !water.enabled && g.Active("UICanvas/toPlay/quick") && !g.Active("UICanvas/toPlay/play"));
            g.Click("UICanvas/toPlay");
            g.Run(1);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(!GsAttack.Instance.FastForward && water.enabled && g.Active("UICanvas/toPlay/play"));
            g.Click("UICanvas/toPlay");
            g.WaitFor(() => g.Log.Contains("演习结束，防守方获得胜利"), 90, "the clock");
            Assert.Equal("00:00:00", EngineRuntime.FindPath("UICanvas/timer/Text").GetComponent<Text>().text);
        }
    }

    // J50 from SearchPanel, and J54: another player's boat (a defence without soldiers) is beaten: the score
    // moves towards the pirates (荣誉-1) and the beaten player gets a log entry; a share button of the Win panel
    // sends toshare, shares through ShareSDK, and only the first success brings 5 diamonds through shared.
    [Fact]
    public void VictoryOverAPlayerIsSharedForFiveDiamondsOnce()
    {
        using (GameSession g = new GameSession())
        {
            g.Server.NewPlayersGuideDone = true;
            Player e = Prepare(g, "victim", null, Boat(g));
            e.Nickname = "victim";
            g.EnterPort("raider");
            g.Click("UICanvas/btn_WorldMap");
            g.WaitScene("GsWorldMap");
            g.Click("UICanvas/WorldMap/Map/MapItemList/50,50");
            g.WaitFor(() => g.Active("UICanvas/SearchPanel/btn_search"), 10, "SearchPanel");
            g.Click("UICanvas/SearchPanel/btn_search");
            g.WaitFor(() => g.Active("UICanvas/SearchPanel/btn_attack"), 10, "the enemy found");
            g.Click("UICanvas/SearchPanel/btn_attack");
            g.WaitScene("GsAttack");
            g.WaitFor(() => g.Active("UICanvas/Win"), 120, "the Win panel");
            Player p = g.Server.FindPlayer("raider");
            Assert.Equal("荣誉-1", EngineRuntime.FindPath("UICanvas/Win/lawful/count").GetComponent<Text>().text);
            Assert.Equal(-1, p.Integral);
            Assert.Equal(p.Uid, e.Logs.Single().AttUid);
            int shares = ShareSDK.shares.Count;
            g.Click("UICanvas/Win/share/QQ");
            g.WaitFor(() => g.Log.Contains("获得钻石X5"), 10, "the share reward");
            Assert.Equal(PlatformType.QQ, ShareSDK.shares.Last().platform);
            Assert.Equal("爆蛋军团", ShareSDK.shares.Last().content.title);
            Assert.Equal(205, p.Diamond);
            Assert.Equal(205, Singleton<GsGameData>.Instance.player.diamond);
            g.Click("UICanvas/Win/share/WeChat");
            g.WaitFor(() => ShareSDK.shares.Count == shares + 2, 10, "the second share");
            g.Run(2);
            Assert.Equal(PlatformType.WeChat, ShareSDK.shares.Last().platform);
            Assert.Equal(205, p.Diamond);
            Assert.Equal(205, Singleton<GsGameData>.Instance.player.diamond);
        }
    }
}
