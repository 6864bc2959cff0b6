// Issue 12: the novice guide (ToolCode's guide methods, GuideManager, GuidePanel, updateguide).
using System.IO;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Issue12Tests
{
    [Fact]
    public void Debug1()
    {
        using (GameSession g = new GameSession(guide: true))
        {
            g.Server.AddAccount("guide01", null).Nickname = "guide01";
            g.Server.FindPlayer("guide01").GuideIds = "1,2,";
            g.EnterPort("guide01");
            GsGameData d = Singleton<GsGameData>.Instance;
            string s = "nStep=" + d.nStep + " nov=" + d.IsNoviceGuide + " ids=" + d.strGuideid + "\n" + g.Show();
            File.WriteAllText("/tmp/i12/d1.txt", s);
        }
    }
}
