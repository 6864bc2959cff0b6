using System;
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
    /// Shows the guide step GsGameData.nStep. Part of the novice guide, not written yet.
    /// </summary>
    public void StartGuide()
    {
    }

    /// <summary>
    /// Reports the finished guide step to the server. Part of the novice guide, not written yet.
    /// </summary>
    public void RQGuide()
    {
    }

    /// <summary>
    /// Leaves the guide when the player breaks away from it. Part of the novice guide, not written
    /// yet.
    /// </summary>
    public void OnBreakguide()
    {
    }

    /// <summary>
    /// Sets GsGameData.IsNoviceGuide, true when the guide is finished: the comma list strGuideid
    /// holds the last guide step, the highest id in conf_guide. A new player's empty list is not
    /// finished; with no guide table loaded there is no guide to show, so it counts as finished.
    /// </summary>
    public void IsGuideComplete()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        if (data.guideCfgMap.Count == 0)
        {
            data.IsNoviceGuide = true;
            return;
        }
        int last = 0;
        foreach (int id in data.guideCfgMap.Keys)
        {
            last = Math.Max(last, id);
        }
        string[] ids = (data.strGuideid ?? string.Empty).Split(',');
        data.IsNoviceGuide = Array.IndexOf(ids, last.ToString()) >= 0;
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
    /// Sets GsGameData.fDegree, the exploration progress bar from 0 to 1. The config_explore
    /// rewards, ordered by percent (the opened-tile count each needs), sit at equal steps along
    /// the bar, and the opened-tile count moves between them: with rewards at 10 and 30 tiles, 20
    /// opened tiles give 0.75.
    /// </summary>
    public void SeaCompletionDegree()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        List<float> marks = new List<float>();
        foreach (XploreCfg cfg in data.DicXploreCfg.Values)
        {
            marks.Add(cfg.percent);
        }
        marks.Sort();
        int opened = data.openMapList.Count;
        float degree = marks.Count == 0 ? 0 : 1;
        float low = 0;
        for (int i = 0; i < marks.Count; i++)
        {
            if (opened < marks[i])
            {
                degree = (i + (opened - low) / (marks[i] - low)) / marks.Count;
                break;
            }
            low = marks[i];
        }
        data.fDegree = degree;
    }
}
