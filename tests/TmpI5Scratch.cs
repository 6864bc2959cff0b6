using GameServerStub;
using UnityEngine;
using Xunit;
public class TmpI5Scratch
{
    [Fact]
    public void FullBarracksGoesToMail()
    {
        using (var g = new GameSession())
        {
            Player p = g.Server.AddAccount("fullb", null);
            p.ArmsNum = 5;
            g.EnterPort("fullb");
            p.LotteryNum = 12;
            Singleton<GsGameData>.Instance.lotterynum = 12;
            g.Click("UICanvas/btn_LuckDrawPanel");
            g.Run(1.2f);
            for (int i = 0; i < 12 && !g.Logged("仓库已满，请在邮件查收奖励"); i++)
            {
                g.Click("UICanvas/LuckDrawPanel/itemIconList/Item_2");
                g.Run(1.5f);
                g.Click("UICanvas/LuckDrawPanel/btn_Refresh");
                g.Run(1.2f);
            }
            Assert.True(g.Logged("仓库已满，请在邮件查收奖励"));
            Assert.Equal(5, p.Soldiers.Count);
            Assert.Contains(p.Mails, m => m.Attach.StartsWith("s:"));
            System.Console.WriteLine("diamonds " + p.Diamond + " client " + Singleton<GsGameData>.Instance.player.diamond);
        }
    }
}
