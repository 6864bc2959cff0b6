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
            g.Server.FindPlayer("guide01").GuideIds = "1,2,3,4,5,6,7,";
            g.EnterPort("guide01");
            g.Click("UICanvas/btn_CreateBoat");
            g.WaitFor(() => g.Scene == "GsCreateBoat" && EngineRuntime.FindPath("Boat/10100_1_0") != null, 30, "the ship builder");
            g.Run(1);
            GsGameData d = Singleton<GsGameData>.Instance;
            string s = "nStep=" + d.nStep + " click=" + d.IsClickArm + "\n";
            Assert.Null(EngineRuntime.Press("Boat/10001_1_1"));
            g.Run(0.3f);
            EngineRuntime.Mouse(1200, 400);
            g.Run(0.3f);
            EngineRuntime.Release();
            g.Run(3);
            s += "nStep=" + d.nStep + "\n";
            g.Click("BottomCanvas/list/content/10001_1_3");
            g.Run(2);
            g.Click("UICanvas/ArmInfoPanel/arminfo/btn_up");
            g.Click("UICanvas/MessageBox/btn_ok");
            g.Run(2);
            s += "nStep=" + d.nStep + "\n";
            g.Click("UICanvas/ArmInfoPanel/arminfo/btn_close");
            g.Run(2);
            s += "nStep=" + d.nStep + "\n";
            Assert.Null(EngineRuntime.Press("BottomCanvas/list/content/10007_1_4"));
            g.Run(0.3f);
            EngineRuntime.Mouse(800, 400);
            g.Run(0.2f);
            EngineRuntime.Release();
            g.Run(3);
            s += "nStep=" + d.nStep + " click=" + d.IsClickArm + "\n";
            Assert.Null(EngineRuntime.Press("Boat/10006_1_2"));
            g.Run(0.05f);
            EngineRuntime.Release();
            g.Run(0.2f);
            Assert.Null(EngineRuntime.Press("Boat/10006_1_2"));
            g.Run(0.05f);
            s += "mouse=" + Input.GetMouseButton(0) + " pos=" + Input.mousePosition + "\n";
            var ca = GameObject.Find("Boat/10006_1_2").GetComponent<clickAugel>();
            s += "ca=" + (ca != null) + " en=" + (ca != null && ca.enabled) + " isClick=" + typeof(clickAugel).GetField("isClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ca) + "\n";
            EngineRuntime.Release();
            g.Run(0.2f);
            s += "nStep=" + d.nStep + " arrow=" + g.Active("UICanvas/Arrow") + "\n";
            File.WriteAllText("/tmp/i12/d1.txt", s + g.Show());
        }
    }
}
