/*
 * Runs one naval battle scene. Awake picks sunny or rainy weather and creates the unit
 * collections, and Start chooses between two loading modes and launches two coroutines that
 * instantiate unit prefabs under PlayerBoat and EnemyBoat. Each loader increments hasLoad when it
 * finishes, and Update starts the five-minute countdown once both have reported. While the battle
 * runs, random units on each side show speech bubbles. OnWarOver ends the battle, either with a
 * local message or, when _IsActing is true, by sending the result to the server; OnCompleteSaveWar
 * applies the reply to GsGameData, and WarOver then shows the win or fail panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Battle controller reached through Singleton&lt;GsAttack&gt;; Update reads StartWar through
/// Singleton&lt;GsAttack&gt;.Instance rather than the field directly.
/// </summary>
public class GsAttack : Singleton<GsAttack>
{
    /// <summary>
    /// 战斗相机
    /// </summary>
    public Camera myCamera;
    /// <summary>
    /// 战争时间
    /// </summary>
    private float warTime = 300;
    /// <summary>
    /// 当前战争时间
    /// </summary>
    private float currentWarTime;
    /// <summary>
    /// 战争开始
    /// </summary>
    private bool startWar = false;
    /// <summary>
    /// Set to true by Update once both loaders finish, and cleared when the countdown ends or
    /// OnWarOver runs.
    /// </summary>
    public bool StartWar
    {
        get { return startWar; }
        set { startWar = value; }
    }
    /// <summary>
    /// 碰撞开关
    /// </summary>
    public bool IsCollider = false;
    /// <summary>
    /// 攻击方兵种
    /// </summary>
    public Dictionary<int, GameObject> attackTerms;
     /// <summary>
    /// 防守方兵种
    /// </summary>
    public Dictionary<int, GameObject> offenTerms;
    /// <summary>
    /// 攻击方非兵种
    /// </summary>
    public List<GameObject> attackBox;
    /// <summary>
    /// 防守方非兵种
    /// </summary>
    public List<GameObject> offenBox;
    /// <summary>
    /// Value applied to Time.timeScale on every frame while startWar is true: 1 normally, 4 while
    /// the fast-forward toggle is on, and set to 0 when the countdown expires.
    /// </summary>
    private int nTimeScale = 1;
    /// <summary>
    /// 玩家船舰
    /// </summary>
    public Transform PlayerBoat;
    /// <summary>
    /// 敌方船舰
    /// </summary>
    public Transform EnemyBoat;

    /// <summary>
    /// Size delta for the speech bubble background; Speak overwrites only x from the text width, so
    /// the height delta stays -30.
    /// </summary>
    Vector2 bubbleSize = new Vector2(0, -30);
    /// <summary>
    /// 加载兵种完成
    /// </summary>
    private int hasLoad = 0;
    

    private bool _isEnemy = false;
    private int _code = 0;
    /// <summary>
    /// 哈希
    /// </summary>
    private Hashtable table;
    /// <summary>
    /// 失败面板
    /// </summary>
    public Transform Fail;
    /// <summary>
    /// 胜利面板
    /// </summary>
    public Transform Win;
    public Text gold;
    private int ngold;
    private bool IsWin;
    /// <summary>
    /// True when GsGameData holds non-empty offenBoatData; it selects the JSON enemy loader, the
    /// goAttack controls, sending the result to the server and the win or fail panels.
    /// </summary>
    private bool _IsActing = false;
    public GameObject ActingReturn;
    public GameObject goLawful;//法理增加修养减少
    public Text teCount;//声望文字
    public bool FastForward = false;

    private AudioSource cameraSource;
    private AudioSource shengli;
    private AudioSource shibai;
    public AudioSource audRain;
    private float nAttackTime;
    private float nDefenseTime;
    public Toggle toPlay;
    public GameObject goPlay;
    public GameObject goQuick;
    public GameObject goAttack;
    public GameObject timer;
    public Text Ttime;
    public Text faildec;
    public SpriteRenderer background;//背景贴图
    public Sprite background_1;//晴天背景
    public Sprite background_3;//下雨背景
    public GameObject rain;//下雨特效
    public GameObject Sun;//晴天太阳
    private int nExtraMoney;
    /// <summary>
    /// Set once the result request has been sent, so neither the countdown nor the return dialog
    /// calls OnWarOver a second time.
    /// </summary>
    public bool IsSend = false;
    public Transform WaterPlane;
    GameObject Parent;
    public Button Btn_ActingReturn;
    public GameObject BulletList;
    public GameObject SpeakList;
    /// <summary>
    /// Next offenTerms key in LoadEnemyBoat(TermInfo); it counts every enemy unit loaded, including
    /// those put in offenBox, so type-1 keys follow load position.
    /// </summary>
    private int nCount;
    void Awake()
    {
        // Each side gets its own speech timer of 10 to 19 seconds.
        nAttackTime = RandomTime();
        nDefenseTime = RandomTime();
        Parent = GameObject.Find("UICanvas/SpeakList");
        Btn_ActingReturn.onClick.AddListener(OnClickReturn);
        // The integer Range excludes the upper bound, so nWeather is 1 (sunny) or 2 (rainy), each
        // about half the time.
        int nWeather = UnityEngine.Random.Range(1, 3);
        Debug.Log("随机数：" + nWeather);
        if (nWeather == 1)//晴天
        {
            background.sprite = background_1;
            Sun.SetActive(true);
        }
        else//雨天
        {
            background.sprite = background_3;
            rain.SetActive(true);
            Singleton<SoundManage>.Instance.playAudio(audRain, "rain", 1, true);
        }
        // Created in Awake so they exist before Start's coroutines add units to them.
        table = new Hashtable();
        attackTerms = new Dictionary<int, GameObject>();
        offenTerms = new Dictionary<int, GameObject>();
        attackBox = new List<GameObject>();
        offenBox = new List<GameObject>();
        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
    }


    void Start()
    {
        Singleton<SoundManage>.Instance.playAudio(cameraSource, "zhandou", 1, true);
        currentWarTime = warTime;
        // The waiting overlay stays up until Update sees both loaders finished and calls
        // EndWaiting.
        Singleton<UIManager>.Instance.StartWaiting(0);
        // A non-empty enemy JSON string selects the server-reported mode; otherwise both sides
        // come from the GsGameData term lists.
        if(Singleton<GsGameData>.Instance.offenBoatData != string.Empty && Singleton<GsGameData>.Instance.offenBoatData != null)
        {
            _IsActing = true;
        }
        if(_IsActing)
        {
            StartCoroutine(LoadPlayerBoat(Singleton<GsGameData>.Instance.attackTerms));
            StartCoroutine(LoadEnemyBoat(Singleton<GsGameData>.Instance.offenBoatData));
            // goAttack holds the controls for this mode; ActingReturn is the return button for the
            // other mode.
            goAttack.SetActive(true);
        }
        else
        {
            StartCoroutine(LoadPlayerBoatActing(Singleton<GsGameData>.Instance.attackTerms));
            StartCoroutine(LoadEnemyBoatActing(Singleton<GsGameData>.Instance.defendTerms));
            ActingReturn.SetActive(true);
        }

        // The toggle callback ignores its argument, because Play reads toPlay.isOn itself.
        toPlay.onValueChanged.AddListener((b) =>
        {
            Play();
        });

    }

    /// <summary>
    /// Loads one player unit per frame, in descending armid order, then reports completion through
    /// hasLoad.
    /// </summary>
    IEnumerator LoadPlayerBoat(List<TermInfo> termlist)
    {
        termlist.Sort(SortList);
        for (int i = 0; i < termlist.Count;i++ )
        {
            TermInfo info = termlist[i];
            // Calls the single-unit overload; the yield below spreads instantiation over frames.
            LoadPlayerBoat(info);
            yield return 0;
        }
        hasLoad++;
    }

    /// <summary>
    /// Comparison for List.Sort that orders units by armid from highest to lowest, e.g. 10100,
    /// 10000, 9000; List.Sort does not guarantee the order of equal armids.
    /// </summary>
    private int SortList(TermInfo info1, TermInfo info2)
    {
        if(info1.armid > info2.armid)
        {
            return -1;
        }
        else if(info1.armid < info2.armid)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Parses the enemy JSON array into TermInfo entries, sorts them like the player list and
    /// builds one enemy unit per frame. hasLoad is incremented even when data is empty, so the
    /// battle still starts with no enemy units.
    /// </summary>
    IEnumerator LoadEnemyBoat(string data)
    {
        if (data != string.Empty && data != null)
        {
            List<TermInfo> termlist = new List<TermInfo>();
            JsonData json = JsonMapper.ToObject(data);
            for (int i = 0; i < json.Count; i++)
            {
                TermInfo info = JsonMapper.ToObject<TermInfo>(json[i].ToJson());
                termlist.Add(info);
            }
            termlist.Sort(SortList);
            for (int i = 0; i < termlist.Count; i++)
            {
                TermInfo info = termlist[i];

                // Spawned at this object's position, but SetParent with worldPositionStays false
                // and the localPosition set below decide where the unit ends up.
                GameObject obj = Instantiate(Resources.Load(string.Format("Prefabs/{0}/arm_{1}", "arms", info.armid)), transform.position, Quaternion.identity) as GameObject;
                obj.name = info.armid + "_" + info.level + "_" + info.code;
                obj.transform.SetParent(EnemyBoat, false);
                obj.tag = "Enemy";
                if (obj.GetComponent<PlayerManage>())
                {
                    obj.GetComponent<PlayerManage>().OnInit(info.code, true);
                }
                if (obj.GetComponent<HealthScript>())
                {
                    obj.GetComponent<HealthScript>().IsEnemy = true;
                }
                // The name is rebuilt with the loop index as its third part; Speak reads only the
                // first two parts, armid and level.
                obj.name = info.armid + "_" + info.level + "_" + i;
                obj.transform.localPosition = new Vector3(info.x, info.y, 0);
                if (info.type == 1)
                {
                    obj.transform.Find("body").localEulerAngles = new Vector3(0, 0, info.rotation);
                    obj.transform.Find("body").localScale = new Vector3(info.scale, 1, 1);
                    // Keyed by the loop index i here, while player units are keyed by code.
                    offenTerms.Add(i, obj);
                }
                else
                {
                    offenBox.Add(obj);
                }
                // Units with armid 9000 get a trigger collider, so they report overlaps without
                // physically blocking other bodies.
                if (info.armid == 9000)
                {
                    obj.GetComponent<BoxCollider2D>().isTrigger = true;
                }

                // Units with armid 10000 get hit points from soldierCfg_2 and the Boat tag, which
                // replaces the Enemy tag set above.
                if (info.armid == 10000)
                {
                    obj.GetComponent<HealthOfBoatScript>().Init(Singleton<GsGameData>.Instance.soldierCfg_2[10000].Hp);
                    obj.GetComponent<HealthOfBoatScript>().IsEnemy = true;
                    obj.tag = "Boat";
                }

                // For armid 10100 the flag colour comes from the part of offenBoatFlag before the
                // first underscore (white, black or grey), and the full flag string picks the icon
                // sprite.
                if (info.armid == 10100)
                {
                    string[] flag = Singleton<GsGameData>.Instance.offenBoatFlag.Split('_');
                    if (flag[0] == "navyflag")
                    {
                        obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
                    }
                    else if (flag[0] == "pirflag")
                    {
                        obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(0, 0, 0);
                    }
                    else
                    {
                        obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(0.453f, 0.453f, 0.453f);
                    }
                    obj.transform.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.offenBoatFlag];
                }
                yield return null;
            }
        }
        hasLoad++;
    }

    /// <summary>
    /// Builds one player unit from a TermInfo. Only objects with PlayerManage are tagged Player.
    /// Type-1 units go into attackTerms keyed by code, so each code must be unique or
    /// Dictionary.Add throws; other types go into attackBox.
    /// </summary>
    private void LoadPlayerBoat(TermInfo info)
    {

        GameObject obj = Instantiate(Resources.Load(string.Format("Prefabs/{0}/arm_{1}", "arms", info.armid))) as GameObject;
        obj.name = info.armid + "_" + info.level + "_" + info.code;
        obj.transform.SetParent(PlayerBoat, false);
        obj.transform.localPosition = new Vector3(info.x, info.y, 0);
        if (obj.GetComponent<PlayerManage>())
        {
            obj.GetComponent<PlayerManage>().OnInit(info.code, false);
            
             obj.tag = "Player";
        }
        if (obj.GetComponent<HealthScript>())
        {
            obj.GetComponent<HealthScript>().IsEnemy = false;
        }
        if (info.type == 1)
        {
            obj.transform.Find("body").localEulerAngles = new Vector3(0, 0, info.rotation);
            obj.transform.Find("body").localScale = new Vector3(info.scale, 1, 1);
            attackTerms.Add(info.code, obj);
        }
        else
        {
            attackBox.Add(obj);
        }
        if (info.armid == 9000)
        {
            obj.GetComponent<BoxCollider2D>().isTrigger = true;
        }

        if (info.armid == 10000)
        {
            obj.GetComponent<HealthOfBoatScript>().Init(Singleton<GsGameData>.Instance.soldierCfg_2[10000].Hp);
            obj.GetComponent<HealthOfBoatScript>().IsEnemy = false;
            obj.tag = "Boat";
        }

        // For armid 10100 the flag is white when the player's faceType is 1 and black otherwise,
        // and player.face picks the icon.
        if (info.armid == 10100)
        {
            if(Singleton<GsGameData>.Instance.player.faceType == 1)
                obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
            else
                obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(0, 0, 0);

            obj.transform.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
        }
    }

    /// <summary>
    /// Enemy counterpart used when results are not sent to the server. It mirrors the player
    /// loader, but keys type-1 units by nCount and styles the 10100 flag from the player's own face
    /// data.
    /// </summary>
    private void LoadEnemyBoat(TermInfo info)
    {
        GameObject obj = Instantiate(Resources.Load(string.Format("Prefabs/{0}/arm_{1}", "arms", info.armid))) as GameObject;
        obj.name = info.armid + "_" + info.level + "_" + info.code;
        obj.transform.SetParent(EnemyBoat, false);
        
        obj.transform.localPosition = new Vector3(info.x, info.y, 0);
        if (obj.GetComponent<PlayerManage>())
        {
            obj.GetComponent<PlayerManage>().OnInit(info.code, true);
            obj.tag = "Enemy";
        }
        if (obj.GetComponent<HealthScript>())
        {
            obj.GetComponent<HealthScript>().IsEnemy = true;
        }
        if (info.type == 1)
        {
            obj.transform.Find("body").localEulerAngles = new Vector3(0, 0, info.rotation);
            obj.transform.Find("body").localScale = new Vector3(info.scale, 1, 1);
            offenTerms.Add(nCount, obj);
        }
        else
        {
            offenBox.Add(obj);
        }
        if (info.armid == 9000)
        {
            obj.GetComponent<BoxCollider2D>().isTrigger = true;
        }

        if (info.armid == 10000)
        {
            obj.GetComponent<HealthOfBoatScript>().Init(Singleton<GsGameData>.Instance.soldierCfg_2[10000].Hp);
            obj.GetComponent<HealthOfBoatScript>().IsEnemy = true;
            obj.tag = "Boat";
        }

        if (info.armid == 10100)
        {
            if (Singleton<GsGameData>.Instance.player.faceType == 1)
                obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
            else
                obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(0, 0, 0);

            obj.transform.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
        }
        nCount++;
    }

    /// <summary>
    /// Both Acting loaders sort the given list in place, spawn one unit per frame and count toward
    /// hasLoad.
    /// </summary>
    IEnumerator LoadEnemyBoatActing(List<TermInfo> termlist)
    {
        termlist.Sort(SortList);
        for (int i = 0; i < termlist.Count; i++)
        {
            TermInfo info = termlist[i];
            LoadEnemyBoat(info);
            yield return null;
        }
        hasLoad++;
    }
    IEnumerator LoadPlayerBoatActing(List<TermInfo> termlist)
    {
        termlist.Sort(SortList);
        for (int i = 0; i < termlist.Count; i++)
        {
            TermInfo info = termlist[i];
            LoadPlayerBoat(info);
            yield return null;
        }
        hasLoad++;
    }

    void Update()
    {
        // Runs once after both loaders finish: it restores normal time, removes the waiting
        // overlay and starts both boats' movement.
        if(hasLoad == 2)
        {
            Time.timeScale = 1;
            Singleton<UIManager>.Instance.EndWaiting();
            startWar = true;
            hasLoad = 0;
            PlayerBoat.GetComponent<PlayerBoatMove>().Init();
            EnemyBoat.GetComponent<EnemyBoatMove>().Init();
        }

        if (startWar)
        {
            // The timer uses scaled deltaTime, so at nTimeScale 4 the 300-second countdown passes
            // in about 75 real seconds.
            Time.timeScale = nTimeScale;
            currentWarTime -= Time.deltaTime;
            // The cast truncates, so 59.7 remaining seconds displays as 59.
            Ttime.text = Singleton<ToolCode>.Instance.GenerateCoolDownTime_hms((int)currentWarTime);
            // On timeout the battle ends with isWin false, unless a result was already sent.
            if (currentWarTime <= 0)
            {
                nTimeScale = 0;
                startWar = false;
                if(!IsSend)
                {
                    OnWarOver(false);
                }
            }
        }
        // Speech bubbles pause during fast-forward. When a side's timer runs out, RandomArm runs
        // for that side's term dictionary and the timer is re-rolled to 10 to 19 seconds.
        if (Singleton<GsAttack>.Instance.StartWar)
        {
            if (FastForward)
                return;
            nAttackTime -= Time.deltaTime;
            nDefenseTime -= Time.deltaTime;
            if(nAttackTime <= 0)
            {
                RandomArm(attackTerms);
                nAttackTime = RandomTime();
            }
            if (nDefenseTime <= 0)
            {
                RandomArm(offenTerms);
                nDefenseTime = RandomTime();
            }
        }
    }

    /// <summary>
    /// Uses the int overload of Random.Range, so the result is a whole number of seconds from 10 to
    /// 19.
    /// </summary>
    float RandomTime()
    {
        return UnityEngine.Random.Range(10, 20);
    }
    /// <summary>
    /// Scratch state for RandomArm: the position in the dictionary walk and the chosen position.
    /// </summary>
    int count = 0;
    int num;
    /// <summary>
    /// Picks a random position in the dictionary's value order and makes that unit speak. If the
    /// unit there is inactive, num moves one further so the next unit is tried; e.g. with three
    /// units and num 1, an inactive second unit passes the turn to the third, and if the last unit
    /// tried is inactive, no one speaks.
    /// </summary>
    void RandomArm(Dictionary<int, GameObject> dic)
    {
        if (dic.Count > 0)
        {
            count = 0;
            num = UnityEngine.Random.Range(0, dic.Count);
            foreach (GameObject obj in dic.Values)
            {
                if (count == num)
                {
                    if (obj.transform != null && obj.activeInHierarchy) 
                    {
                        Speak(obj.transform);
                    }
                    else
                        num++;
                }
                    
                count++;
            }
        }
    }
    /// <summary>
    /// Shows a pooled speech bubble at a unit and plays a matching sound. The unit name must start
    /// with armid_level, which forms the soldierCfg_1 key; its soundid is a comma-separated list,
    /// and one id chosen at random must also be a DicArmSound key.
    /// </summary>
    void Speak(Transform speakPos)
    {
        string[] str = speakPos.name.Split('_');
        string speakID = Singleton<GsGameData>.Instance.soldierCfg_1[str[0] + "_" + str[1]].soundid;
        string[] listID = speakID.Split(',');
        int n = UnityEngine.Random.Range(0, listID.Length);
        GameObject speak = PoolBullet.GetObject("ArmSpeak");
        speak.transform.SetParent(Parent.transform, false);
        speak.transform.position = speakPos.position;
        Image blackImage = speak.transform.Find("blackImage").GetComponent<Image>();
        Text word = blackImage.transform.Find("messageText").GetComponent<Text>();
        word.text = Singleton<GsGameData>.Instance.DicArmSound[int.Parse(listID[n])].dec;
        // The background width tracks the text: a preferredWidth of 250 gives an x delta of 160.
        bubbleSize.x = word.preferredWidth - 90;
        blackImage.GetComponent<RectTransform>().sizeDelta = bubbleSize;
        Singleton<SoundManage>.Instance.playAudio(speak.GetComponent<AudioSource>(),
            "speak_" + listID[n], 2, false);
        // The bubble goes back to the pool after 2 seconds of scaled time.
        StartCoroutine(HideSpeakUI(speak));
    }
    IEnumerator HideSpeakUI(GameObject go)
    {
        yield return new WaitForSeconds(2.0f);
        PoolBullet.Return(go);
    }
    /// <summary>
    /// Ends the battle, and clearing startWar stops the countdown and the speech timers. Without
    /// _IsActing it only shows which side won; with it, it sends the result and freezes time until
    /// OnCompleteSaveWar sets the time scale back to 1.
    /// </summary>
    public void OnWarOver(bool isWin)
    {
        IsCollider = true;
        startWar = false;
        if(!_IsActing)
        {
            if (isWin)
            {
                Singleton<UIManager>.Instance.ShowMessage("演习结束，进攻方获得胜利");
            }
            else
            {
                Singleton<UIManager>.Instance.ShowMessage("演习结束，防守方获得胜利");
            }
        }
        else
        {
            IsSend = true;
            IsWin = isWin;
            string aliveIDs = string.Empty;
            // aliveids lists every code still in attackTerms, each followed by a comma, e.g.
            // "3,7,".
            foreach(int id in attackTerms.Keys)
            {
                aliveIDs += id + ",";
            }
            table.Clear();
            table.Add("attackuid", Singleton<GsGameData>.Instance.searchinfo.uid.ToString());
            table.Add("iswin", isWin ? "1" : "0");
            table.Add("aliveids", aliveIDs);//兵种id，以逗号隔开
            table.Add("pos", Singleton<GsGameData>.Instance.strPos);
            table.Add("lasttime", Singleton<GsGameData>.Instance.lasttime.ToString());

            table.Add("logid", Singleton<GsGameData>.Instance.AttlogID.ToString());
            Singleton<GsGameNet>.Instance.GetGameData("saveresult", table);
            Singleton<UIManager>.Instance.StartWaiting(0);
            Time.timeScale = 0;
        }
       
    }
    /// <summary>
    /// Applies the server's battle result to GsGameData and the gold label, then schedules WarOver.
    /// </summary>
    public void OnCompleteSaveWar(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        Singleton<GsGameData>.Instance.IsSearch = false;
        audRain.Stop();
        Time.timeScale = 1;
        string str = json.ToJson();
        // Every attacking unit with a non-zero code loses morale: 1 if its code is still in
        // attackTerms, 2 otherwise.
        foreach (TermInfo info in Singleton<GsGameData>.Instance.attackTerms)
        {
            if (info.code != 0)
            {
                if (attackTerms.ContainsKey(info.code))//降低士气
                {
                    Singleton<GsGameData>.Instance.propArmData[info.code].mood--;
                }
                else
                {
                    Singleton<GsGameData>.Instance.propArmData[info.code].mood -= 2;
                }
            }
        }

        Singleton<GsGameData>.Instance.player.integral = (int)json["integral"];
        string warState = (string)json["warState"];
        // warState is comma-separated: the first part is stored as the PVPCount text and the
        // second is parsed into IsCampWin.
        string[] stateArray = warState.Split(',');
        Singleton<GsGameData>.Instance.PVPCount = stateArray[0];
        Singleton<GsGameData>.Instance.IsCampWin = int.Parse(stateArray[1]);

        // The full gold amount is added to the player, but when the reply includes attglod the
        // label shows only the base part: gold 500 with attglod 200 shows 300, leaving JumpNumber
        // to count up the other 200.
        int gold = (int)json["gold"];
        Singleton<GsGameData>.Instance.player.gold += gold;
        if (str.Contains("attglod"))
        {
            nExtraMoney = (int)json["attglod"];
            ngold = gold - nExtraMoney;
        }
        else
        {
            ngold = gold;
        }
        this.gold.text = ngold.ToString();

        // When isok is 1, the pos object is also read as a Point and its coordinates are recorded
        // in openMapList as "x,y".
        if ((int)json["pos"]["isok"] == 1)//返回1说明开启新的海域
        {
            Point point = JsonUtility.FromJson<Point>(json["pos"].ToJson());
            Singleton<GsGameData>.Instance.openMapList.Add(point.x + "," + point.y);
        }

        string message = (string)json["alertmsg"];
        if (!String.IsNullOrEmpty(message))
        {
            Singleton<UIManager>.Instance.ShowMessage(message);
        }
        // Marks the log entry this battle came from as reattacked.
        if (Singleton<GsGameData>.Instance.AttlogID != 0 && Singleton<GsGameData>.Instance.DicLog.ContainsKey(Singleton<GsGameData>.Instance.AttlogID))
        {
            Singleton<GsGameData>.Instance.DicLog[Singleton<GsGameData>.Instance.AttlogID].isreattack = 1;
        }
        // Invoke uses scaled time, which was reset to 1 above, so the delay is 1.3 seconds.
        Invoke("WarOver", 1.3f);
    }
    /// <summary>
    /// Hides all battle objects and stops the music; the result panels appear only in the
    /// server-reported mode.
    /// </summary>
    private void WarOver()
    {
        goAttack.SetActive(false);
        timer.SetActive(false);
        EnemyBoat.gameObject.SetActive(false);
        PlayerBoat.gameObject.SetActive(false);
        BulletList.SetActive(false);
        SpeakList.SetActive(false);
        Singleton<SoundManage>.Instance.stopPlayAudio(cameraSource);
        if (_IsActing)
        {
            myCamera.orthographicSize = 5;
            if (IsWin)
            {
                Win.gameObject.SetActive(true);
                shengli = GameObject.Find("UICanvas/Win").GetComponent<AudioSource>();
                Singleton<SoundManage>.Instance.playAudio(cameraSource, "shengli", 1, false);
                // nBoat 0 hides goLawful and may animate the extra gold; for nBoat 1 and for other
                // values the sign of the honour change depends on faceType, and the two branches
                // give opposite signs.
                if (Singleton<GsGameData>.Instance.nBoat == 0)
                {
                    goLawful.SetActive(false);
                    if (nExtraMoney > 0)
                    {
                        StartCoroutine(JumpNumber());
                    }
                }
                else if (Singleton<GsGameData>.Instance.nBoat == 1)
                {
                    if (Singleton<GsGameData>.Instance.player.faceType == 1)
                    {
                        teCount.text = "荣誉-1";
                    }
                    else
                    {
                        teCount.text = "荣誉+1";
                    }
                }
                else
                {
                    if (Singleton<GsGameData>.Instance.player.faceType == 1)
                    {
                        teCount.text = "荣誉+1";
                    }
                    else
                    {
                        teCount.text = "荣誉-1";
                    }
                }
                // When IsNoviceGuide is false and the step is 30, the guide points at the panel's
                // close button.
                if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep == 30)
                {
                    Singleton<GuideManager>.Instance.StartGuide("UICanvas/Win/close", Singleton<GsGameData>.Instance.nStep);
                }
            }
            else
            {
                Fail.gameObject.SetActive(true);
                shibai = GameObject.Find("UICanvas/fail").GetComponent<AudioSource>();
                Singleton<SoundManage>.Instance.playAudio(cameraSource, "shibai", 1, false);
                if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep == 30)
                {
                    Singleton<GuideManager>.Instance.StartGuide("UICanvas/fail/close", Singleton<GsGameData>.Instance.nStep);
                }
            }
        }
    }

    /// <summary>
    /// Waits 1.5 seconds, announces the map difficulty and the extra gold, then raises the label in
    /// steps of 123. With ngold 300 and 500 extra it shows 423, 546, 669, 792 and finally the exact
    /// total 800, since 500/123 is 4.
    /// </summary>
    public IEnumerator JumpNumber()
    {
        yield return new WaitForSeconds(1.5f);
        Singleton<UIManager>.Instance.ShowMessage("海域难度X" + Singleton<GsGameData>.Instance.mapitemCfg[Singleton<GsGameData>.Instance.player.posx
            + "_" + Singleton<GsGameData>.Instance.player.posy].easy + "额外获得金币：" + nExtraMoney);
        int total = ngold + nExtraMoney;
        for (int i = 1; i <= nExtraMoney / 123; i++)
        {
            ngold += 123;
            gold.text = ngold.ToString();
            yield return new WaitForSeconds(0.001f);
        }
        gold.text = total.ToString();
        StopCoroutine(JumpNumber());
    }

    //点退出按钮
    public void Return()
    {
        // Goes to the world map with the waiting overlay shown.
        Singleton<UIManager>.Instance.StartWaiting(0);
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsWorldMap);
    }

    /// <summary>
    /// Handler for the return button in the other mode: it freezes time, loads the main scene and
    /// unhooks itself.
    /// </summary>
    public void OnClickReturn()
    {
        Time.timeScale = 0;
        Singleton<UIManager>.Instance.StartWaiting(0);
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain);
        Btn_ActingReturn.onClick.RemoveListener(OnClickReturn);
    }
    /// <summary>
    /// At 4x speed the Water2D effect is turned off and FastForward stops the speech bubbles;
    /// switching back restores both.
    /// </summary>
    public void Play()
    {
        if (toPlay.isOn)
        {
            Debug.Log("快进！");
            nTimeScale = 4;
            goQuick.SetActive(true);
            goPlay.SetActive(false);
            WaterPlane.GetComponent<Water2D>().enabled = false;
            FastForward = true;
        }
        else
        {
            nTimeScale = 1;
            goQuick.SetActive(false);
            goPlay.SetActive(true);
            WaterPlane.GetComponent<Water2D>().enabled = true;
            FastForward = false;
        }
    }

    public void OnClickAttackReturn()
    {
        // Confirming counts as a loss. IsSend prevents a second send if the result is already on
        // its way or answered.
        Singleton<UIManager>.Instance.ShowMessageBox("战斗未结束，现在返航战斗失败 是否选择返航?", 0, (obj) =>
        {
            if (!IsSend)
            {
                OnWarOver(false);
            }
        }, null);
    }

    /// <summary>
    /// Clears the unit collections and resets _IsActing, and leaves GsGameData.IsGuide set to true.
    /// </summary>
    void OnDestroy()
    {
        OnDiscard();
        attackTerms.Clear();
        offenTerms.Clear();
        attackBox.Clear();
        offenBox.Clear();
        _IsActing = false;
        table.Clear();
        Singleton<GsGameData>.Instance.IsGuide = true;
        Btn_ActingReturn.onClick.RemoveListener(OnClickReturn);
    }

    public override void OnSubDiscard()
    {
    }
}
