// Mail, settings, exit and the luck draw.
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MailSettingsTests
{
    const string Content = "UICanvas/MailPanel/scrollPanel/scrollview/content/";

    static string Text(string path) { return EngineRuntime.FindPath(path).GetComponent<Text>().text; }

    // Job 1 and its rule: the port marks the unread welcome mail; the panel lists it, a click reads it and
    // shows its attachments, claiming adds them and clears the marker; a second claim is refused; delete
    // needs a selection, asks, and removes the mail.
    [Fact]
    public void MailIsReadClaimedOnceAndDeleted()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("mailer");
            Player p = g.Server.FindPlayer("mailer");
            g.WaitFor(() => g.Active("UICanvas/btn_MailPanel/MailPoint"), 10, "the mail marker");
            string id = p.Mails[0].Id.ToString();
            g.Click("UICanvas/btn_MailPanel");
            g.WaitFor(() => g.Active(Content + id), 10, "the mail row");
            g.Click(Content + id);
            g.WaitFor(() => p.Mails[0].AStatus == 1, 10, "readmail");
            Assert.Equal(GameServer.WelcomeMail, Text("UICanvas/MailPanel/" + id + "/detailsDec"));
            Assert.Equal("金币X1000, 钻石X20, 飞刀手X1, 钻石碎片1X1, ", Text("UICanvas/MailPanel/" + id + "/reward"));
            g.Click("UICanvas/MailPanel/" + id + "/Enclosure");
            g.WaitFor(() => g.Logged("获得钻石碎片1"), 10, "the attachments");
            GsGameData d = Singleton<GsGameData>.Instance;
            Assert.Equal(21000, d.player.gold);
            Assert.Equal(220, d.player.diamond);
            Assert.Equal(6, d.propArmData.Count);
            Assert.Equal(1, d.ListFragment[101]);
            Assert.False(g.Active("UICanvas/btn_MailPanel/MailPoint"));
            g.Click(Content + id + "/toggle");
            g.Click("UICanvas/MailPanel/btn_reward");
            g.WaitFor(() => g.Logged("附件已经领取过了"), 10, "the refusal");
            Assert.Equal(21000, p.Gold);
            g.Click(Content + id + "/toggle");
            g.Click("UICanvas/MailPanel/btn_delete");
            Assert.True(g.Logged("请选中邮件！"));
            g.Click(Content + id + "/toggle");
            g.Click("UICanvas/MailPanel/btn_delete");
            g.Click("UICanvas/MessageBox/btn_ok");
            g.WaitFor(() => g.Logged("删除成功"), 10, "the deletion");
            g.Run(0.2f);
            Assert.Empty(p.Mails);
            Assert.Equal(0, EngineRuntime.FindPath(Content.TrimEnd('/')).transform.childCount);
        }
    }

    // Rule of job 1: a mail list that comes a second late is shown, with what it lists.
    [Fact]
    public void LateMailListIsShown()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("latemail");
            g.Server.On("maillist", GameServer.Kind.Player, (f, p) =>
            {
                System.Threading.Thread.Sleep(1000);
                return LitJson.JsonMapper.ToObject("{\"errorno\":0,\"msg\":\"\",\"mlist\":[{\"msgid\":7,\"msg\":\"late\",\"hasget\":0,\"createtime\":0,\"attach\":\"\",\"astatus\":0}]}");
            });
            g.Click("UICanvas/btn_MailPanel");
            g.WaitFor(() => g.Active(Content + "7"), 10, "the late mail");
            Assert.Equal(1, EngineRuntime.FindPath(Content.TrimEnd('/')).transform.childCount);
        }
    }

    // Job 2 and its rules: settings show the id and switch the music; a gift code arrives as a mail once,
    // an empty or unknown one is refused; logging out goes back to the start and a second log-in in the same
    // run reaches the port.
    [Fact]
    public void SettingsGiftCodeOnceAndLogInAgain()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("setter");
            Player p = g.Server.FindPlayer("setter");
            g.Click("UICanvas/btn_SystemSettings");
            Assert.Equal(p.Uid.ToString(), Text("UICanvas/SystemSettings/myID"));
            g.Click("UICanvas/SystemSettings/tog_Music");
            Assert.False(Singleton<GsGameData>.Instance.bgmSwitch);
            Assert.True(g.Active("UICanvas/SystemSettings/tog_Music/musicClose"));
            g.Click("UICanvas/SystemSettings/btn_receive");
            Assert.True(g.Logged("兑换码不能为空！！"));
            g.Type("UICanvas/SystemSettings/code", "NOPE");
            g.Click("UICanvas/SystemSettings/btn_receive");
            g.WaitFor(() => g.Logged("兑换码无效"), 10, "the unknown code");
            g.Type("UICanvas/SystemSettings/code", "HAIZHAN888");
            g.Click("UICanvas/SystemSettings/btn_receive");
            g.WaitFor(() => g.Logged("物品发放至邮件，注意查收!"), 10, "the gift");
            g.WaitFor(() => Singleton<GsGameData>.Instance.DicMail.Count == 2, 10, "the mail list");
            g.Click("UICanvas/SystemSettings/btn_receive");
            g.WaitFor(() => g.Logged("该兑换码已经使用过了"), 10, "the used code");
            Assert.Equal(2, p.Mails.Count);
            g.Click("UICanvas/SystemSettings/btn_Relogin");
            g.WaitScene("GsLogin");
            Assert.Empty(Singleton<UIManager>.Instance.UIFormMap);
            g.Type("UICanvas/windows/txt_username", "setter");
            g.Click("UICanvas/windows/btn_login");
            g.WaitFor(() => g.Scene == "GsMain" && Text("UICanvas/head/_name") == "setter", 60, "the port again");
        }
    }

    // Job 3: Cancel closes the exit form, Confirm quits.
    [Fact]
    public void ExitCancelClosesAndConfirmQuits()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("leaver");
            g.Click("UICanvas/btn_ExitGame");
            g.Click("UICanvas/ExitGame/Cancel");
            Assert.False(g.Active("UICanvas/ExitGame"));
            g.Click("UICanvas/btn_ExitGame");
            g.Click("UICanvas/ExitGame/Confirm");
            Assert.True(EngineRuntime.QuitRequested);
        }
    }

    // Job 4: a card asks, costs 10 diamonds, turns and credits the chosen prize, the other cards show the
    // rest; the refresh resets the cards.
    [Fact]
    public void LuckDrawTurnsTheCardAndCreditsThePrize()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("drawer");
            Player p = g.Server.FindPlayer("drawer");
            g.Click("UICanvas/btn_LuckDrawPanel");
            g.Run(1.2f);
            Assert.Equal("今日抽奖次数:3", Text("UICanvas/LuckDrawPanel/Count_text"));
            g.Click("UICanvas/LuckDrawPanel/itemIconList/Item_4");
            Assert.True(g.Logged("需要消耗10钻石，是否确定翻开?"));
            g.Click("UICanvas/MessageBox/btn_ok");
            g.WaitFor(() => g.Active("UICanvas/LuckDrawPanel/btn_Refresh"), 10, "the turned card");
            GsGameData d = Singleton<GsGameData>.Instance;
            Assert.Equal(2, d.lotterynum);
            Assert.True(g.Active("UICanvas/LuckDrawPanel/itemList/Item_4/sel"));
            Assert.False(g.Active("UICanvas/LuckDrawPanel/itemList/Item_5/sel"));
            Assert.Equal(p.Diamond, d.player.diamond);
            Assert.Equal(p.Gold, d.player.gold);
            Assert.Equal(p.Soldiers.Count, d.propArmData.Count);
            Assert.Equal(p.Boats.Count, d.propBoatData.Count);
            g.Click("UICanvas/LuckDrawPanel/btn_Refresh");
            g.Run(1.2f);
            Assert.False(g.Active("UICanvas/LuckDrawPanel/itemList"));
            Assert.Equal("今日抽奖次数:2", Text("UICanvas/LuckDrawPanel/Count_text"));
        }
    }

    // Rule of job 4: a draw made while the last one still shows puts each card's new prize alone on it, here
    // fragments where gold was.
    [Fact]
    public void NextDrawHidesTheLastPrizes()
    {
        using (var g = new GameSession())
        {
            int draws = 0;
            g.Server.On("lottery", GameServer.Kind.Player, (f, p) =>
            {
                string e = ++draws == 1 ? "{\"code\":0,\"goodstype\":1,\"num\":5000,\"selecet\":" : "{\"code\":101,\"goodstype\":4,\"num\":1,\"selecet\":";
                return LitJson.JsonMapper.ToObject("{\"num\":" + (3 - draws) + ",\"list\":[" + e + "1}" + string.Concat(System.Linq.Enumerable.Repeat("," + e + "0}", 8)) + "]}");
            });
            g.EnterPort("redrawer");
            Singleton<GsGameData>.Instance.IsPrompt[1] = false;
            g.Click("UICanvas/btn_LuckDrawPanel");
            g.Run(1.2f);
            g.Click("UICanvas/LuckDrawPanel/itemIconList/Item_1");
            g.WaitFor(() => g.Active("UICanvas/LuckDrawPanel/itemList/Item_9/icon"), 10, "the gold");
            g.Click("UICanvas/LuckDrawPanel/itemIconList/Item_2");
            g.WaitFor(() => g.Active("UICanvas/LuckDrawPanel/itemList/Item_9/name"), 10, "the fragments");
            for (int i = 1; i <= 9; i++)
            {
                Assert.False(g.Active("UICanvas/LuckDrawPanel/itemList/Item_" + i + "/icon"));
            }
        }
    }

    // Rule of job 4: with no draw left the server refuses; the client then sends nothing.
    [Fact]
    public void DrawWithNoneLeftIsRefused()
    {
        using (var g = new GameSession())
        {
            g.EnterPort("nodraws");
            Player p = g.Server.FindPlayer("nodraws");
            p.LotteryNum = 0;
            Singleton<GsGameData>.Instance.IsPrompt[1] = false;
            g.Click("UICanvas/btn_LuckDrawPanel");
            g.Click("UICanvas/LuckDrawPanel/itemIconList/Item_1");
            g.WaitFor(() => g.Logged("今日抽奖次数已用完"), 10, "the refusal");
            Singleton<GsGameData>.Instance.lotterynum = 0;
            g.Click("UICanvas/LuckDrawPanel/itemIconList/Item_2");
            Assert.True(g.Logged("今日抽奖次数:0"));
            Assert.Equal(0, p.LotteryNum);
        }
    }
}
