// The port's daily sign-in, daily tasks, activities and ranking.
using System.Collections;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PortTests
{
    static string Text(string path) { return EngineRuntime.FindPath(path).GetComponent<Text>().text; }

    // Job 1: opening the sign-in claims today's reward (day 1: 1000 gold), ticks the day and hides the red
    // point; opened again the same day it claims nothing.
    [Fact]
    public void SignInClaimsTodaysRewardOnOpening()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("signer");
            Assert.True(g.Active("UICanvas/btn_RegisterPanel/RegisterRedPoint"));
            g.Click("UICanvas/btn_RegisterPanel");
            g.WaitFor(() => g.Logged("获得金币X1000"), 10, "the reward");
            Assert.Equal("21000", Text("UICanvas/head/_gold"));
            Assert.True(g.Active("UICanvas/RegisterPanel/top/item_1/gou"));
            Assert.False(g.Active("UICanvas/RegisterPanel/top/item_2/gou"));
            Assert.Equal("1", Text("UICanvas/RegisterPanel/nCount"));
            Assert.False(g.Active("UICanvas/btn_RegisterPanel/RegisterRedPoint"));
            g.Click("UICanvas/RegisterPanel/btn_close");
            g.Click("UICanvas/btn_RegisterPanel");
            g.Run(1);
            Assert.Equal(21000, Singleton<GsGameData>.Instance.player.gold);
            Assert.Equal(1, g.Server.FindPlayer("signer").SignNum);
        }
    }

    // Rule of job 1: the server gives one claim a day; a client that still believes it may sign is refused.
    [Fact]
    public void SecondSignInTheSameDayIsRefused()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("signer2");
            g.Click("UICanvas/btn_RegisterPanel");
            g.WaitFor(() => g.Logged("获得金币X1000"), 10, "the reward");
            g.Click("UICanvas/RegisterPanel/btn_close");
            Singleton<GsGameData>.Instance.cansign = 1;
            g.Click("UICanvas/btn_RegisterPanel");
            g.WaitFor(() => g.Logged("今天已经签到过了"), 10, "the refusal");
            Assert.Equal(21000, g.Server.FindPlayer("signer2").Gold);
            Assert.Equal("1", Text("UICanvas/RegisterPanel/nCount"));
        }
    }

    // Job 2: with the guide done the port lists the tasks; entering the port completed task 1, whose Claim
    // pays 500 gold and turns the row to Done; a claimed task is refused the second time; Go of task 2
    // goes to its scene (GsHome), which counts it.
    [Fact]
    public void DailyTaskIsClaimedOnceAndGoChangesScene()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("tasker");
            Player p = g.Server.FindPlayer("tasker");
            g.WaitFor(() => EngineRuntime.FindPath("UICanvas/DailyTasks/list").transform.childCount == 5, 10, "the summary");
            Assert.Equal("完成", EngineRuntime.FindPath("UICanvas/DailyTasks/list").transform.GetChild(0).Find("count").GetComponent<Text>().text);
            g.Click("UICanvas/DailyTasks/btn_Open");
            string row = "UICanvas/DailyTasks/trDailyTasks/scrollPanel/content/" + (p.Uid * 100 + 1);
            g.Click(row + "/btn_reward");
            g.WaitFor(() => g.Logged("获得金币：500"), 10, "the reward");
            Assert.True(g.Active(row + "/btn_already"));
            Assert.False(g.Active(row + "/btn_reward"));
            Assert.Equal("20500", Text("UICanvas/head/_gold"));
            Hashtable t = new Hashtable();
            t.Add("id", (p.Uid * 100 + 1).ToString());
            Singleton<GsGameNet>.Instance.GetGameData("getdaytaskgift", t);
            g.WaitFor(() => g.Logged("奖励已经领取过了"), 10, "the refusal");
            Assert.Equal(20500, p.Gold);
            g.Click("UICanvas/DailyTasks/trDailyTasks/scrollPanel/content/" + (p.Uid * 100 + 2) + "/btn_go");
            g.WaitScene("GsHome");
            g.WaitFor(() => p.Tasks[1].HasGet == 0, 10, "task 2 counted");
        }
    }

    // Job 3: the activities are listed with their dates, the first one open; a click opens another.
    [Fact]
    public void ActivitiesListAndOpenOnClick()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("reader");
            g.Click("UICanvas/btn_ActivityPanel");
            g.WaitFor(() => g.Active("UICanvas/ActivityPanel/list/2"), 10, "the rows");
            Assert.Equal("七日签到", Text("UICanvas/ActivityPanel/list/1/title"));
            Assert.Contains("-", Text("UICanvas/ActivityPanel/list/1/time"));
            Assert.StartsWith("每天登录签到", Text("UICanvas/ActivityPanel/details/dec"));
            g.Click("UICanvas/ActivityPanel/list/2");
            Assert.StartsWith("每天三次翻牌抽奖", Text("UICanvas/ActivityPanel/details/dec"));
        }
    }

    // Job 4 and its rule: the ranking opens on the player's camp (navy), ranks by score with the title, marks
    // the player's own row red; the pirate tab lists the pirates.
    [Fact]
    public void RankingListsTheCampAndMarksOwnRow()
    {
        using (var g = new GameSession())
        {
            Player navy = g.Server.AddAccount("navyace", null);
            navy.Nickname = "NavyAce";
            navy.Integral = 300;
            Player pirate = g.Server.AddAccount("pirate", null);
            pirate.Nickname = "Pirate";
            pirate.Integral = -200;
            g.EnterPort("ranker");
            g.Click("UICanvas/btn_RankingEditionPanel");
            Transform list = EngineRuntime.FindPath("UICanvas/RankingEditionPanel/list").transform;
            g.WaitFor(() => list.childCount == 2, 10, "the navy rows");
            Assert.Equal("正义·荣誉", Text("UICanvas/RankingEditionPanel/integral"));
            Assert.Equal("1", list.GetChild(0).Find("teRanking").GetComponent<Text>().text);
            Assert.Equal("NavyAce", list.GetChild(0).Find("teName").GetComponent<Text>().text);
            Assert.Equal("中士 300", list.GetChild(0).Find("teIntegral").GetComponent<Text>().text);
            Assert.False(list.GetChild(0).Find("goRed").gameObject.activeSelf);
            Assert.Equal("ranker", list.GetChild(1).Find("teName").GetComponent<Text>().text);
            Assert.True(list.GetChild(1).Find("text_rangk").gameObject.activeSelf);
            Assert.True(list.GetChild(1).Find("goRed").gameObject.activeSelf);
            g.Click("UICanvas/RankingEditionPanel/btnPirates");
            g.WaitFor(() => list.childCount == 1 && list.GetChild(0).Find("teName").GetComponent<Text>().text == "Pirate", 10, "the pirate rows");
            Assert.Equal("海贼 200", list.GetChild(0).Find("teIntegral").GetComponent<Text>().text);
        }
    }
}
