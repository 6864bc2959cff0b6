// The boat layout editor (CreatBoatDomo) saves a layout with its picture and loads it back.
using System;
using System.Buffers.Binary;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the boat layout editor scene with simulated clicks, presses, mouse moves and typing.
/// Parts are taken from the icon list and dragged onto the boat. The layout is saved under a typed
/// name, which writes a PNG picture to the session's data folder; it is then cleared and loaded
/// back. Each test compares the loaded parts' local positions with the ones recorded before saving.
/// </summary>
public class BoatEditorTests
{
    /// <summary>
    /// Picks a part from the icon list, presses the new object under boat/ and moves the mouse to
    /// the screen point (x, y). Each engine input call must return null. The 0.2 s of running lets
    /// the part follow the mouse before the release drops it.
    /// </summary>
    static void Place(GameSession g, string icon, string part, float x, float y)
    {
        g.Click("UICanvas/content/" + icon);
        Assert.Null(EngineRuntime.Press("boat/" + part));
        Assert.Null(EngineRuntime.Mouse(x, y));
        g.Run(0.2f);
        Assert.Null(EngineRuntime.Release());
    }

    static Vector3 Pos(string path)
    {
        return EngineRuntime.FindPath(path).transform.localPosition;
    }

    [Fact]
    public void SavedLayoutOfTwoPartsLoadsBack()
    {
        using (GameSession g = new GameSession())
        {
            g.Load("CreatBoatDomo");
            g.Run(0.2f);
            // A plank dropped mid-screen, and an archer dropped above it that falls onto it.
            Place(g, "10012_1_0", "10012_1_0", 640, 360);
            Place(g, "10001_1_0", "10001_1_0", 640, 420);
            // 1.5 s lets the archer fall onto the plank and come to rest 0.5 to 0.6 above the
            // plank's origin.
            g.Run(1.5f);
            Vector3 archer = Pos("boat/10001_1_0");
            Assert.InRange(archer.y, 0.5f, 0.6f);
            g.Click("UICanvas/btn_save");
            // Saving with no name typed keeps the panel open and writes nothing to the data
            // folder.
            g.Click("UICanvas/savePanel/btn_saveOread");
            Assert.True(g.Active("UICanvas/savePanel"));
            Assert.Empty(Directory.GetFiles(g.DataDir));
            g.Type("UICanvas/savePanel/text_input", "two");
            g.Click("UICanvas/savePanel/btn_saveOread");
            byte[] png = File.ReadAllBytes(Path.Combine(g.DataDir, "two.png"));
            // A PNG's IHDR chunk holds the width at byte 16 and the height at byte 20, big-endian;
            // the saved picture is 240 by 135.
            Assert.Equal(240, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)));
            Assert.Equal(135, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
            // Reset removes every part, so the parts that follow come only from the saved file.
            g.Click("UICanvas/btn_reset");
            Assert.Equal(0, EngineRuntime.FindPath("boat").transform.childCount);
            g.Click("UICanvas/btn_load");
            g.Click("UICanvas/savePanel/btn_saveOread");
            g.Run(0.5f);
            // The plank loads at the boat's origin, and the archer at its saved height to 3
            // decimal places.
            Assert.Equal(Vector3.zero, Pos("boat/10012_1_0"));
            Assert.Equal(archer.y, Pos("boat/10001_1_0").y, 3);
            Assert.Equal(2, EngineRuntime.FindPath("boat").transform.childCount);
        }
    }

    // A part taken from the list and not yet dropped floats where it appeared, and loads back there.
    [Fact]
    public void FloatingPartLoadsWhereSaved()
    {
        using (GameSession g = new GameSession())
        {
            g.Load("CreatBoatDomo");
            g.Run(0.2f);
            // The part is only clicked, never pressed or dropped, so it stays where it appeared.
            g.Click("UICanvas/content/10001_1_0");
            g.Run(0.5f);
            Vector3 archer = Pos("boat/10001_1_0");
            g.Click("UICanvas/btn_save");
            g.Type("UICanvas/savePanel/text_input", "one");
            g.Click("UICanvas/savePanel/btn_saveOread");
            g.Click("UICanvas/btn_reset");
            g.Click("UICanvas/btn_load");
            g.Click("UICanvas/savePanel/btn_saveOread");
            g.Run(0.5f);
            Assert.Equal(archer.y, Pos("boat/10001_1_0").y, 3);
        }
    }
}
