using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Game.Framework;

/// <summary>
/// Helpers shared by the screens, and the entry points of the novice guide.
/// </summary>
public class ToolCode : Singleton<ToolCode>
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Shows the guide step GsGameData.nStep: the GuidePanel pointed at the object its conf_guide row
    /// highlights.
    /// </summary>
    public void StartGuide()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        zGuideCfg cfg;
        if (!data.IsNoviceGuide && data.guideCfgMap.TryGetValue(data.nStep, out cfg))
        {
            Singleton<GuideManager>.Instance.StartGuide(cfg.highlightpath, data.nStep);
        }
    }

    /// <summary>
    /// Reports the step GsGameData.nStep done (updateguide with its guideid); the reply records the
    /// done ids and begins the next step.
    /// </summary>
    public void RQGuide()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        if (data.IsNoviceGuide || !data.guideCfgMap.ContainsKey(data.nStep))
        {
            return;
        }
        Hashtable table = new Hashtable();
        table.Add("guideid", data.nStep.ToString());
        Singleton<UIManager>.Instance.StartWaiting(0);
        Singleton<GsGameNet>.Instance.GetGameData("updateguide", table);
    }

    /// <summary>
    /// Skips the rest of the guide (GsWorldMap.Breakguide): the server records every step, and its
    /// reply closes the guide and hides the world map's ef_guide markers, so they are shown first.
    /// </summary>
    public void OnBreakguide()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        if (data.IsNoviceGuide)
        {
            return;
        }
        data.Isbreakguide = true;
        Singleton<GuideManager>.Instance.ShowGuideMarks();
        Hashtable table = new Hashtable();
        table.Add("breakguide", "1");
        Singleton<UIManager>.Instance.StartWaiting(0);
        Singleton<GsGameNet>.Instance.GetGameData("updateguide", table);
    }

    /// <summary>
    /// Sets GsGameData.nStep to the first conf_guide step (by id) that the comma list strGuideid
    /// does not hold (the list also holds the claimed explore rewards), and IsNoviceGuide, true when
    /// every step is done; nStep is then one past the last step, so the screens' step checks treat
    /// the player as beyond the guide. With no guide table there is no guide. Isbreakguide, which
    /// holds the world map's guide back, is cleared while the guide runs.
    /// </summary>
    public void IsGuideComplete()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        List<string> done = new List<string>((data.strGuideid ?? string.Empty).Split(','));
        List<int> ids = new List<int>(data.guideCfgMap.Keys);
        ids.Sort();
        data.nStep = ids.Count == 0 ? 0 : ids[ids.Count - 1] + 1;
        foreach (int id in ids)
        {
            if (!done.Contains(id.ToString()))
            {
                data.nStep = id;
                break;
            }
        }
        data.IsNoviceGuide = ids.Count == 0 || data.nStep > ids[ids.Count - 1];
        data.Isbreakguide = data.IsNoviceGuide;
    }

    /// <summary>
    /// Destroys every child of parent (at the end of the frame, like any Destroy).
    /// </summary>
    public void GridClear(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Unix time in seconds, the unit of the server's timestamps.
    /// </summary>
    public int ConvertDateTimeInt(DateTime time)
    {
        return (int)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
    }

    /// <summary>
    /// Index in GsGameData.girlList of the first owned girl (isme 1) with this id and effect type,
    /// or -1.
    /// </summary>
    public int IsExist(string id, int effectType)
    {
        List<GirlInfo> girls = Singleton<GsGameData>.Instance.girlList;
        for (int i = 0; i < girls.Count; i++)
        {
            if (girls[i].id == id && girls[i].isme == 1 && girls[i].effectType == effectType)
            {
                return i;
            }
        }
        return -1;
    }

    public bool IsNumber(string s, out int n)
    {
        return int.TryParse(s, out n);
    }

    /// <summary>
    /// A bonus rate as a whole percentage: 0.55 gives "55%".
    /// </summary>
    public string Convertf0(float f)
    {
        return (f * 100).ToString("f0") + "%";
    }

    /// <summary>
    /// Seconds as "hh:mm:ss"; below zero shows "00:00:00".
    /// </summary>
    public string GenerateCoolDownTime_hms(int seconds)
    {
        seconds = Math.Max(seconds, 0);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    /// <summary>
    /// Sets GsGameData.fDegree, the share of the sea explored: the opened tiles over the tiles of
    /// the map table.
    /// </summary>
    public void SeaCompletionDegree()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        data.fDegree = data.mapitemCfg.Count == 0 ? 0 : (float)data.openMapList.Count / data.mapitemCfg.Count;
    }
}
