using UnityEngine;
using System.Collections;

public class CampBoxScripts : MonoBehaviour {
    int posx;
    int posy;

    /// <summary>
    /// This is the box's map cell, sent as x and y.
    /// </summary>
    public void Init(int x,int y)
    {
        posx = x;
        posy = y;
    }

    public void OnClickGetGift()
    {
        Hashtable table = new Hashtable();
        table.Clear();
        table.Add("x", posx.ToString());
        table.Add("y", posy.ToString());
        // The waiting indicator is started here, but this script never ends it.
        Singleton<GsGameNet>.Instance.GetGameData("getholdmapgift", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }
}
