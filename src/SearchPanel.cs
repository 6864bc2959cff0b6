using UnityEngine;
using LitJson;
using Assets.Scripts.Game.Framework;

/// <summary>
/// World-map form for the tile the boat is on: the sea's information, the boat found there and
/// the start of an attack. The panel itself is still to be written; for now it keeps what it is
/// given.
/// </summary>
public class SearchPanel : GsUIForm
{
    /// <summary>
    /// The tile this panel is about (wrapped, 0 to 100).
    /// </summary>
    public Point cuurentPoint;
    public bool IsShowNum = true;

    private JsonData seaInfo;
    private JsonData found;

    /// <summary>
    /// Opened on the boat's own tile.
    /// </summary>
    public void Init(Point point)
    {
        cuurentPoint = point;
    }

    /// <summary>
    /// Hides the panel's content while an explore request is answered.
    /// </summary>
    public void HideUI()
    {
        ShowContent(false);
    }

    /// <summary>
    /// The posinfo reply for the tile, or none when the tile was just explored.
    /// </summary>
    public void InitSeaInfo(JsonData data = null)
    {
        seaInfo = data;
    }

    /// <summary>
    /// The boat found on the tile (openmap, findformation and findformationbyuid replies).
    /// </summary>
    public void OnCompleteFound(JsonData data)
    {
        found = data;
        ShowContent(true);
    }

    /// <summary>
    /// Which camp holds the tile at pos ("x,y") and since when.
    /// </summary>
    public void ShowCamp(int holdtype, int time, string pos)
    {
    }

    /// <summary>
    /// The tile's difficulty.
    /// </summary>
    public void ShowEasy(string easy)
    {
    }

    private void ShowContent(bool show)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(show);
        }
    }
}
