/*
 * Holds the game's shared client state in one singleton: account and server settings, the player
 * record, lookup tables built from local JSON config files, and assorted guide, mail, task, camp
 * and map-navigation fields. Awake creates all its lists and dictionaries, then reads the
 * config-version table, the version config and a server code from local files. The other tables
 * are filled one at a time through loadGameCfg. Each loader reads a file through FileUtils, parses
 * it with LitJson and turns every entry of its data array into a typed record. OnSubDiscard
 * empties the collections and resets the guide and load counters so the state can be built again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Assets.Scripts.Game.Framework;
using LitJson;

/// <summary>
/// Every field is public and mutable. The loaders add into the instances created in Awake, so a
/// table that is set to null before its loader runs makes that loader throw a
/// NullReferenceException.
/// </summary>
public class GsGameData : Singleton<GsGameData>
{
    // 玩家账号
    public string username;
    // 玩家服务器信息
    public Dictionary<string, ServerInfo> dicServerInfo;
    // 游戏属性
    public sGameProperty GameProperty;
    // 版本配置
    public VersionCfg versionCfg;

    //数据
    public PlayerInfo player;
    /// <summary>
    /// Keyed by armid and level joined with an underscore: armid 3 at level 2 becomes "3_2".
    /// </summary>
    public Dictionary<string, SoldierInfo> soldierCfg_1;
    /// <summary>
    /// Keyed by the record id. It holds the same SoldierInfo objects as soldierCfg_1, since
    /// LoadArmsCfg adds each parsed record to both.
    /// </summary>
    public Dictionary<int, SoldierInfo> soldierCfg_2;
    public Dictionary<int, WeaponInfo> weaponCfg;
    public Dictionary<int, BulletInfo> bulletCfg;
    public Dictionary<int, FlagInfo> flagCfg;
    public Dictionary<int, BoatInfo> boatCfg;
    /// <summary>
    /// Kept in file order with no duplicate check, unlike the dictionary tables.
    /// </summary>
    public List<Integral> integCfg;
    /// <summary>
    /// Keyed by map position as "posx_posy": an item at posx 10 and posy 4 is stored under "10_4".
    /// </summary>
    public Dictionary<string, MapItem> mapitemCfg;
    /// <summary>
    /// Keyed by the Recharge code field rather than an id.
    /// </summary>
    public Dictionary<int, Recharge> rechargeCfg;
    public Dictionary<int, XploreCfg> DicXploreCfg;
    public Dictionary<int, FAQCfg> DicFAQCfg;

    public int nAttackBoadId;

    public int nDefenseBoadId;

    //config配置的字符串
    public List<string> strConfig;

    /// <summary>
    /// Keyed by the ArmSound code field and filled by LoadArmSound.
    /// </summary>
    public Dictionary<int, ArmSound> DicArmSound;
	
	/// <summary>
	/// Set back to false by OnSubDiscard, together with nCanLoad being reset to 0; nothing else in
	/// this class writes either field.
	/// </summary>
	public bool IsCanLoad;
	
	public int nCanLoad;

    //旗帜标示
    public float IntegAddattack = 0;
    public int FlagHp = 0;
    public int IntegId = 0;
    public int limitnum = 0;
    public int Ranking = 0;

    // 海盗阵营 海战阵营
    public Dictionary<string, string> NavalCamp;
    public Dictionary<string, string> PirateCamp;

    //排行榜 时的记录
    public int lasttime;
    public string PVPCount;
    public int IsCampWin;
    public int IsCampReceive;

    public List<string> BoxGiftList;

    public Dictionary<int, DailyTask> DicTask;

    public Dictionary<int, Mail> DicMail;
    public List<int> MailIdList;
    public string payids;

    public int lotterynum;
    
    public Dictionary<int, RegisterInfo> DicRegister;
    public int nRegister;
    public int cansign;

    // 分享
    public string sharetype;
    public int sharehasget;

    /* 魔法相关 */
    // 攻城方战法放置
    public List<TermInfo> attackTerms;
    // 守城方战法放置
    public List<TermInfo> defendTerms;
    // 法术仓战法道具
    public Dictionary<int, PropInfo> propArmData;
    // 船战法道具
    public List<int> propBoatData;

    //开启地图未检查海波纹
    public List<string> openMapList;

    //保存自动搜索的信息
    public SearchInfo searchinfo;

    public string offenBoatData;
    public string offenBoatFlag;

    public bool IsSearch = true;
    public bool IsClickArm = true;
    public bool IsSail = true;
    public bool IsSpeak = true;

    public int nBoat = 1;//1代表主船2代表副船

    public bool bgmSwitch = true;
    public bool effetMusicSwitch = true;
    public bool IsGuide = true;
    public bool Isbreakguide = true;

    /* 小兵相关 */
    // 小兵库

    public List<GirlInfo> girlList;

    // 胜利返回
    public float fDegree;

    //发送地址
    public string postUrl = "http://api.example:808/api/game/";

    //服务器编号
    public string serverCode = "s1";

    // 消息验证符
    public string auth = string.Empty;

    // 渠道号
    public string apkChannel = "gw";

    // 使用下载网址
    public string apkDownLoadUrl = "http://download.example/game/app.apk";
    // 用户账号信息
    public UserAccount useraccount = new UserAccount();
    // 用户平台
    public string platform = string.Empty;

    public string usercode = "ali";

    //抓取奖励时间给轮船
    public bool IsReceive;
    //现实时间
    public int nCurtime;


    public string strPos;

    public SceneManage.SceneId Scene;



    /// <summary>
    /// Builds the empty tables before any loader runs, because every loader and OnSubDiscard assume
    /// the collections already exist. The order at the end matters: configCfgMap and WantToGoPoint
    /// are created above the calls that use them.
    /// </summary>
    void Awake()
    {
        // Keeps the game updating while the app is in the background and caps rendering at 30
        // frames per second.
        Application.runInBackground = true;
        Application.targetFrameRate = 30;
        // -1 is Unity's SleepTimeout.NeverSleep, which stops the screen from dimming while the
        // game is open.
        Screen.sleepTimeout = -1;
        // The player starts with an empty uid rather than null.
        player = new PlayerInfo();
        player.uid = string.Empty;
        soldierCfg_1 = new Dictionary<string, SoldierInfo>();
        soldierCfg_2 = new Dictionary<int, SoldierInfo>();
        weaponCfg = new Dictionary<int, WeaponInfo>();
        bulletCfg = new Dictionary<int, BulletInfo>();
        flagCfg = new Dictionary<int, FlagInfo>();
        integCfg = new List<Integral>();
        boatCfg = new Dictionary<int, BoatInfo>();
        mapitemCfg = new Dictionary<string, MapItem>();
        rechargeCfg = new Dictionary<int, Recharge>();
        DicFAQCfg = new Dictionary<int, FAQCfg>();
        dicServerInfo = new Dictionary<string, ServerInfo>();
        attackTerms = new List<TermInfo>();
        defendTerms = new List<TermInfo>();
        propArmData = new Dictionary<int, PropInfo>();
        propBoatData = new List<int>();
        openMapList = new List<string>();
        searchinfo = new SearchInfo();
        girlList = new List<GirlInfo>();

        // Must exist before LoadConfigCfg below, which adds into it.
        configCfgMap = new Dictionary<string, ConfigVersion>();
        strConfig = new List<string>();
        guideCfgMap = new Dictionary<int, zGuideCfg>();
        DicXploreCfg = new Dictionary<int, XploreCfg>();
        DicRegister = new Dictionary<int, RegisterInfo>();
        DicLog = new Dictionary<int, LogInfo>();
        PirateCamp = new Dictionary<string, string>();
        NavalCamp = new Dictionary<string, string>();
        BoxGiftList = new List<string>();
        DicTask = new Dictionary<int, DailyTask>();
        DicMail = new Dictionary<int, Mail>();
        MailIdList = new List<int>();
        DicFragment = new Dictionary<int, FragmentInfo>();
        ListFragment = new Dictionary<int, int>();
        DicArmSound = new Dictionary<int, ArmSound>();
        // Created here so that ClearPoint, two lines below, can write its coordinates.
        WantToGoPoint = new Point();
        IsPrompt = new Dictionary<int, bool>();
        LoadConfigCfg();
        ClearPoint();
        // A fresh default is kept whenever LoadVersionCfg finds an empty file.
        versionCfg = new VersionCfg();
        LoadVersionCfg();
        ReadConstituencyCode();
    }

    /// <summary>
    /// Overrides the default serverCode with the contents of the local "Constituency" file, if it
    /// has any.
    /// </summary>
    void ReadConstituencyCode()
    {
        string strcode = FileUtils.Instance.ReadFile("Constituency");
        if (!string.IsNullOrEmpty(strcode))
        {
            // Only line breaks are removed; other whitespace stays. For example, "s2\r\n" becomes
            // "s2".
            strcode = strcode.Replace("\n", string.Empty).Replace("\r", string.Empty);
            serverCode = strcode;
        }
    }

    /// <summary>
    /// Reads conf_version and converts each entry of its data array into a VersionCfg. Every entry
    /// replaces the one before it, so only the last entry in the array stays in versionCfg.
    /// </summary>
    public void LoadVersionCfg()
    {
        string txt = FileUtils.Instance.ReadFile("conf_version");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);
            for (int i = 0; i < Data["data"].Count; i++)
            {
                this.versionCfg = JsonUtility.FromJson<VersionCfg>(Data["data"][i].ToJson());
            }
        }
    }

    /// <summary>
    /// Fills configCfgMap from the configversion array, mapping each table name to its version
    /// record. Within this class it is called only from Awake.
    /// </summary>
    public void LoadConfigCfg()
    {
        string txt = FileUtils.Instance.ReadFile("configversion");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);
            JsonData cf = Data["configversion"];
            for (int i = 0; i < cf.Count; i++)
            {
                ConfigVersion cfg = new ConfigVersion();
                cfg.table = (string)cf[i]["table"];
                cfg.value = (string)cf[i]["value"];
                // Add throws an ArgumentException when two entries share a table name. This
                // happens on the second load into an uncleared map as well.
                this.configCfgMap.Add(cfg.table, cfg);
            }
        }
    }

    /// <summary>
    /// Sets the pattern the other loaders follow: read a file, take its data array, convert each
    /// entry and add it only if its key is absent. The first entry for each id wins, and calling
    /// the loader again never overwrites existing records.
    /// </summary>
    public void LoadWeaponCfg()
    {
        string txt = FileUtils.Instance.ReadFile("config_weapon");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                // Each LitJson node is written back to a JSON string because JsonUtility only
                // parses strings. Fields missing from the entry keep their default values.
                WeaponInfo cfg = JsonUtility.FromJson<WeaponInfo>(list[i].ToJson());
                if (!this.weaponCfg.ContainsKey(cfg.id))
                {
                    this.weaponCfg.Add(cfg.id, cfg);
                }
            }
        }
        Debug.Log("武器加载完毕");
    }

    public void LoadArmsCfg()
    {
        string txt = FileUtils.Instance.ReadFile("config_arms");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                SoldierInfo cfg = JsonUtility.FromJson<SoldierInfo>(list[i].ToJson());
                // The two keys are checked on their own. A record whose armid_level key already
                // exists can still be added under a new id, and the reverse also holds.
                if (!this.soldierCfg_1.ContainsKey(cfg.armid + "_" + cfg.level))
                {
                    this.soldierCfg_1.Add(cfg.armid + "_" + cfg.level, cfg);
                }
                if (!this.soldierCfg_2.ContainsKey(cfg.id))
                {
                    this.soldierCfg_2.Add(cfg.id, cfg);
                }
            }
        }
        Debug.Log("小兵加载完毕");
    }

    public void LoadBulletCfg()
    {
        string txt = FileUtils.Instance.ReadFile("config_bullet");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                BulletInfo cfg = JsonUtility.FromJson<BulletInfo>(list[i].ToJson());
                if (!this.bulletCfg.ContainsKey(cfg.id))
                {
                    this.bulletCfg.Add(cfg.id, cfg);
                }
            }
        }
        Debug.Log("子弹加载完毕");
    }

    public void LoadFlagCfg()
    {
        string txt = FileUtils.Instance.ReadFile("config_flag");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                // Parsed with LitJson's typed mapper instead of JsonUtility, so FlagInfo's members
                // must map cleanly under LitJson's rules.
                FlagInfo cfg = JsonMapper.ToObject<FlagInfo>(list[i].ToJson());


                if (!this.flagCfg.ContainsKey(cfg.id))
                {
                    this.flagCfg.Add(cfg.id, cfg);
                }
            }
        }
        Debug.Log("旗帜加载完毕");
    }

    public void LoadBoatCfg()
    {
        string txt = FileUtils.Instance.ReadFile("config_boat");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                BoatInfo cfg = JsonUtility.FromJson<BoatInfo>(list[i].ToJson());
                if (!this.boatCfg.ContainsKey(cfg.id))
                {
                    this.boatCfg.Add(cfg.id, cfg);
                }
            }
        }
        Debug.Log("船加载完毕");
    }

    /// <summary>
    /// Appends without any key check, so running it twice puts every integral entry into integCfg
    /// twice.
    /// </summary>
    public void LoadIntegralCfg()
    {
        string txt = FileUtils.Instance.ReadFile("config_integral");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                Integral cfg = JsonUtility.FromJson<Integral>(list[i].ToJson());

                this.integCfg.Add(cfg);
            }
        }
        Debug.Log("积分加载完毕");
    }

    public void LoadMapCfg()
    {
        string txt = FileUtils.Instance.ReadFile("config_map");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                MapItem cfg = JsonUtility.FromJson<MapItem>(list[i].ToJson());
                // Builds the same position key that mapitemCfg lookups must use: posx and posy
                // joined with "_".
                if (!this.mapitemCfg.ContainsKey(cfg.posx + "_" + cfg.posy))
                {
                    this.mapitemCfg.Add(cfg.posx + "_" + cfg.posy, cfg);
                }
            }
        }
        Debug.Log("地图加载完毕");
    }

    public void LoadRechargeCfg()
    {
        string txt = FileUtils.Instance.ReadFile("Conf_recharge");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                Recharge cfg = JsonUtility.FromJson<Recharge>(list[i].ToJson());
                // Duplicates are decided by code. A later entry with the same code is dropped,
                // even if its other fields differ.
                if (!this.rechargeCfg.ContainsKey(cfg.code))
                {
                    this.rechargeCfg.Add(cfg.code, cfg);
                }
            }
        }
        Debug.Log("充值加载完毕");
    }

    //新手指引
    public Dictionary<int, zGuideCfg> guideCfgMap;
    public string strGuideid;
    public bool IsNoviceGuide;
    public int nStep;
    public int nBreakguide;
    public string[] strBreakguide;

    /// <summary>
    /// Filled only once, in Awake. After OnSubDiscard clears it, it stays empty unless
    /// LoadConfigCfg is called again.
    /// </summary>
    public Dictionary<string, ConfigVersion> configCfgMap;

    // 新手引导
    public void LoadguideCfgMap()
    {
        string txt = FileUtils.Instance.ReadFile("conf_guide");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                zGuideCfg cfg = JsonUtility.FromJson<zGuideCfg>(list[i].ToJson());
                if (!this.guideCfgMap.ContainsKey(cfg.id))
                {
                    this.guideCfgMap.Add(cfg.id, cfg);
                }
            }
        }
        Debug.Log("新手引导加载完毕");
    }

    /// <summary>
    /// Fills DicXploreCfg by id, and the first entry per id wins.
    /// </summary>
    public void LoadeXplore()
    {
        string txt = FileUtils.Instance.ReadFile("config_explore");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                XploreCfg cfg = JsonUtility.FromJson<XploreCfg>(list[i].ToJson());
                if (!this.DicXploreCfg.ContainsKey(cfg.id))
                {
                    this.DicXploreCfg.Add(cfg.id, cfg);
                }
            }
        }
        Debug.Log("海域探索完成度配置加载完毕");
    }

    public void LoadeFaq()
    {
        string txt = FileUtils.Instance.ReadFile("config_faq");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);

            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                FAQCfg cfg = JsonUtility.FromJson<FAQCfg>(list[i].ToJson());
                if (!this.DicFAQCfg.ContainsKey(cfg.id))
                {
                    this.DicFAQCfg.Add(cfg.id, cfg);
                }
            }
        }
        Debug.Log("小提示配置加载完毕");
    }

    /// <summary>
    /// Only DicFragment is filled here, keyed by fragment id. ListFragment is created in Awake and
    /// cleared in OnSubDiscard but not written in this class.
    /// </summary>
    public Dictionary<int, FragmentInfo> DicFragment;
    public Dictionary<int, int> ListFragment;
    public void LoadeFragment()
    {
        string txt = FileUtils.Instance.ReadFile("conf_fragment");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);
            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                FragmentInfo info = JsonUtility.FromJson<FragmentInfo>(list[i].ToJson());
                if (!this.DicFragment.ContainsKey(info.id))
                {
                    this.DicFragment.Add(info.id, info);
                }
            }

        }
        Debug.Log("碎片配置加载完毕");
    }

    /// <summary>
    /// Works like the other loaders but writes no log message when it finishes.
    /// </summary>
    public void LoadArmSound()
    {
        string txt = FileUtils.Instance.ReadFile("config_armsound");
        if (txt != string.Empty)
        {
            JsonData Data = JsonMapper.ToObject(txt);
            JsonData list = Data["data"];
            for (int i = 0; i < list.Count; i++)
            {
                ArmSound info = JsonUtility.FromJson<ArmSound>(list[i].ToJson());
                if (!this.DicArmSound.ContainsKey(info.code))
                {
                    this.DicArmSound.Add(info.code, info);
                }
            }

        }
    }

    /// <summary>
    /// Lets a caller load the tables one step at a time by index, from 0 (weapons) to 12 (arm
    /// sounds). Stepping an index from 0 to 12 loads every table once. Calling the same index again
    /// leaves the dictionaries unchanged but adds a second copy of every entry to integCfg.
    /// </summary>
    public void loadGameCfg(int index)
    {
        switch (index)
        {
            case 0:
                this.LoadWeaponCfg();
                break;
            case 1:
                this.LoadArmsCfg();
                break;
            case 2:
                this.LoadBulletCfg();
                break;
            case 3:
                this.LoadFlagCfg();
                break;
            case 4:
                this.LoadBoatCfg();
                break;
            case 5:
                this.LoadIntegralCfg();
                break;
            case 6:
                this.LoadMapCfg();
                break;
            case 7:
                this.LoadRechargeCfg();
                break;
            case 8:
                this.LoadguideCfgMap();
                break;
            case 9:
                this.LoadeXplore();
                break;
            case 10:
                this.LoadeFaq();
                break;
            case 11:
                this.LoadeFragment();
                break;
            case 12:
                this.LoadArmSound();
                break;
            // Any index outside 0 to 12 loads nothing.
            default: break;
        }
    }

    /// <summary>
    /// Empties the collections so the same instance can be filled again. The player, versionCfg,
    /// searchinfo and scalar settings such as serverCode, auth and the sound switches are left
    /// untouched.
    /// </summary>
    public override void OnSubDiscard()
    {

        this.soldierCfg_1.Clear();
        this.soldierCfg_2.Clear();
        this.weaponCfg.Clear();
        this.bulletCfg.Clear();
        this.flagCfg.Clear();
        this.integCfg.Clear();
        this.boatCfg.Clear();
        this.mapitemCfg.Clear();
        this.rechargeCfg.Clear();
        this.DicFAQCfg.Clear();
        this.DicLog.Clear();
        this.dicServerInfo.Clear();
        this.PirateCamp.Clear();
        this.NavalCamp.Clear();
        this.BoxGiftList.Clear();
        this.DicTask.Clear();
        this.DicMail.Clear();
        this.MailIdList.Clear();
        this.DicRegister.Clear();
        this.DicFragment.Clear();
        this.ListFragment.Clear();
        this.DicArmSound.Clear();
        this.attackTerms.Clear();
        this.defendTerms.Clear();
        this.propArmData.Clear();
        this.propBoatData.Clear();
        this.openMapList.Clear();
        this.girlList.Clear();
        this.configCfgMap.Clear();
        this.strConfig.Clear();
        this.guideCfgMap.Clear();
        this.DicXploreCfg.Clear();
        // Resets the guide progress so a later session starts without a current guide id or step.
        this.IsNoviceGuide = false;
        this.strGuideid = null;
        this.nStep = 0;
        this.nCanLoad = 0;
        // Kills all running DOTween tweens. Tweens started before the reset would otherwise keep
        // running with stale state.
        DG.Tweening.DOTween.Clear(false);
        this.IsCanLoad = false;
        // Only NewLogId is reset. CurrLogId and AttlogID keep their values.
        NewLogId = 0;
        // Puts the click target back to the (-1, -1) sentinel, the same value Awake sets.
        ClearPoint();
        IsPrompt.Clear();
    }

    public int NewLogId;
    public int CurrLogId;

    //战报的ID在application初次加载
    public int AttlogID;
    public Dictionary<int, LogInfo> DicLog;

    // 点击后经过的路径
    public Point WantToGoPoint;
    public bool IsCreatePath;
    public int holdtime;
    public Dictionary<int, bool> IsPrompt;
    /// <summary>
    /// Marks that there is no pending click target by setting both coordinates to -1, a value that
    /// sits outside any non-negative map position. WantToGoPoint must already exist, so Awake
    /// creates it before calling this method.
    /// </summary>
    public void ClearPoint()
    {
        WantToGoPoint.x = -1;
        WantToGoPoint.y = -1;
    }
}
