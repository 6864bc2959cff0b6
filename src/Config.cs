/*
 * Maps a player's integral score to title data from GsGameData.integCfg and keeps the player's
 * flag icon in line with their side. The four title lookups share one pattern: sort the titles by
 * integral, treat scores beyond plus or minus 999999 as special cases, then scan for a title whose
 * dec and integral bounds contain the score, in either order. getTitleByIntegral writes its
 * results into GsGameData. The other three return a single field, with a fallback when nothing
 * matches. ShowIconFlags and GetFlagHp read and change the shared player record.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;
using Assets.Scripts.Game.Framework;
using System.Security.Authentication.ExtendedProtection;


public class Config : Singleton<Config>
{
    private static Config _instance;

    [SerializeField]
    public bool GAME_LOG = true;

    public Config()
    {
    }

    /// <summary>
    /// Returns only the _instance field, which stays null until Awake has run.
    /// </summary>
    public static Config Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Fills _instance once, with a newly constructed Config rather than this object, so Instance
    /// and the running object can differ.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
            _instance = new Config();

    }

    //获取积分对应的称号
    public void getTitleByIntegral(int integ)
    {
        // ToList gives a sorted copy, so integCfg itself is not reordered.
        List<Integral> integrals = Singleton<GsGameData>.Instance.integCfg
            .OrderBy(o => o.integral)
            .ToList();
        // Scores above 999999 get title 1011, rank 11, limit 40 and bonus 0.55. The loop below
        // still runs, and any matching title overwrites these values.
        if (integ > 999999)
        {
            Singleton<GsGameData>.Instance.IntegAddattack = 0.55f;
            Singleton<GsGameData>.Instance.IntegId = 1011;
            Singleton<GsGameData>.Instance.limitnum = 40;
            Singleton<GsGameData>.Instance.Ranking = 11;
        }
        if (integ < -999999)
        {
            Singleton<GsGameData>.Instance.IntegAddattack = 0.55f;
            Singleton<GsGameData>.Instance.IntegId = 1022;
            Singleton<GsGameData>.Instance.limitnum = 40;
            Singleton<GsGameData>.Instance.Ranking = 11;
        } 
       // The loop never stops early, so when ranges overlap the last matching title in ascending
       // integral order wins.
       for (int i = 0; i < integrals.Count; i++)
        {
            // The bounds may be stored either way round. For example, dec 100 and integral 500
            // match 300 here, and dec -100 and integral -500 match -300 in the next test.
            if (integ >= integrals[i].dec && integ <= integrals[i].integral)
            {
                Singleton<GsGameData>.Instance.IntegAddattack = integrals[i].addattack;
                Singleton<GsGameData>.Instance.IntegId = integrals[i].id;
                Singleton<GsGameData>.Instance.limitnum = integrals[i].limitnum;
                Singleton<GsGameData>.Instance.Ranking = integrals[i].rank;
            }
            if (integ <= integrals[i].dec && integ >= integrals[i].integral)
            {
                Singleton<GsGameData>.Instance.IntegAddattack = integrals[i].addattack;
                Singleton<GsGameData>.Instance.IntegId = integrals[i].id;
                Singleton<GsGameData>.Instance.limitnum = integrals[i].limitnum;
                Singleton<GsGameData>.Instance.Ranking = integrals[i].rank;
            }
        }
    }
    //得到当前积分对应的id
    public int getIntegralID(int integ)
    {
        // Returns the first title whose bounds contain the score. Where ranges overlap, this can
        // differ from getTitleByIntegral, which keeps the last match. Returns 0 when nothing
        // matches or the list is empty.
        List<Integral> integrals = Singleton<GsGameData>.Instance.integCfg
            .OrderBy(o => o.integral)
            .ToList();
        // For example, 1000000 returns 1011 and -1000000 returns 1022 without reading the table.
        if (integ > 999999)
        {
            return 1011;
        }
        if (integ < -999999)
        {
            return 1022;
        }
        for (int i = 0; i < integrals.Count; i++)
        {
            if (integ >= integrals[i].dec && integ <= integrals[i].integral)
            {
                return integrals[i].id;
            }
            if (integ <= integrals[i].dec && integ >= integrals[i].integral)
            {
                return integrals[i].id;
            }
        }
        return 0;
    }
    //获取积分所对应的称号的排名
    public int getTitleByIntegralRanking(int integ)
    {
        // Both extreme scores give rank 11, while a score in range that matches no title falls
        // back to rank 1.
        List<Integral> integrals = Singleton<GsGameData>.Instance.integCfg
            .OrderBy(o => o.integral)
            .ToList();
        if (integ > 999999)
        {
            return 11;
        }
        if (integ < -999999)
        {
            return 11;
        }
        for (int i = 0; i < integrals.Count; i++)
        {
            if (integ >= integrals[i].dec && integ <= integrals[i].integral)
            {
                return integrals[i].rank;
            }
            if (integ <= integrals[i].dec && integ >= integrals[i].integral)
            {
                return integrals[i].rank;
            }
        }
        return 1;
    }

    //获取积分对应的称号名字
    public string getTitleByIntegralname(int integ)
    {
        // Scores beyond either extreme return a fixed name without reading the table; a score that
        // matches no title yields an empty string.
        List<Integral> integrals = Singleton<GsGameData>.Instance.integCfg
            .OrderBy(o => o.integral)
            .ToList();
        if (integ > 999999)
        {
            return "元帅";
        }
        if (integ < -999999)
        {
            return "航海王";
        }
        for (int i = 0; i < integrals.Count; i++)
        {
            if (integ >= integrals[i].dec && integ <= integrals[i].integral)
            {
                return integrals[i].nickname;
            }
            if (integ <= integrals[i].dec && integ >= integrals[i].integral)
            {
                return integrals[i].nickname;
            }
        }
        return string.Empty;
    }

    //根据阵营显示系统默认国旗图标
    public string ShowIconFlags(string face)
    {
        // The side comes from the sign of the player's integral: zero or more is 1, negative is 2.
        // Every call overwrites faceType.
        if (Singleton<GsGameData>.Instance.player.integral >= 0)
        {
            Singleton<GsGameData>.Instance.player.faceType = 1;
        }
        else
        {
            Singleton<GsGameData>.Instance.player.faceType = 2;
        }

        int type;
        // face must not be null. Only the text before the first underscore counts: navyflag means
        // side 1, and anything else, including a face with no underscore, means side 2.
        string[] flag = face.Split('_');
        if (flag[0] == "navyflag")
        {
            type = 1;
        }
        else
        {
            type = 2;
        }
        // On a mismatch, the player's face is replaced by their side's flag icon (key 10000 for
        // side 1, 10006 for side 2) and that icon is returned. Otherwise face comes back
        // unchanged.
        if (type != Singleton<GsGameData>.Instance.player.faceType)
        {
            if (Singleton<GsGameData>.Instance.player.faceType == 1)
            {
                Singleton<GsGameData>.Instance.player.face = Singleton<GsGameData>.Instance.flagCfg[10000].icon;
                return Singleton<GsGameData>.Instance.flagCfg[10000].icon;
            }
            Singleton<GsGameData>.Instance.player.face = Singleton<GsGameData>.Instance.flagCfg[10006].icon;
            return Singleton<GsGameData>.Instance.flagCfg[10006].icon;

        }
        return face;
    }
    //得到旗帜的加成属性
    public int GetFlagHp()
    {
        // The returned num is always 0; the bonus is delivered through FlagHp instead.
        int num = 0;
        foreach (var item in Singleton<GsGameData>.Instance.flagCfg.Values)
        {
            // FlagHp is written only when some flag icon equals the player's face, so it otherwise
            // keeps its earlier value; with several matches the last one wins.
            if (item.icon == Singleton<GsGameData>.Instance.player.face)
            {
                Singleton<GsGameData>.Instance.FlagHp = item.addhp;
            }
        }
        return num;
    }
}
