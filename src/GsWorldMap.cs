/*
 * Runs the world sea map, a wrapping grid of 101 by 101 tiles spaced 150 local units apart, on
 * which the player's boat sails, explores and collects rewards. A tap arrives through the
 * Messenger "goahead" event in gotoPoint, which then opens the search panel, offers a go button,
 * or picks a neighbouring open tile to sail from. OnClickGoAheah finds a path and tweens the boat
 * and the map, and OnCompleteGo then sends "openmap" or "moveto" to the server. Server replies
 * come back through other Messenger events to handlers that update the shared GsGameData singleton
 * and the UI. loadMapByPos keeps a pooled window of tiles around the current position, and the
 * listeners added in Awake are removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
using Assets.Scripts.Game.Framework;

/// <summary>
/// Scene controller held as a Singleton. It keeps the boat's position in two forms, one wrapped and
/// one raw, and keeps the target of the last voyage in a third, so each caller must read the one
/// that matches its use.
/// </summary>
public class GsWorldMap : Singleton<GsWorldMap> {

    /// <summary>
    /// Screen-side position, wrapped into 0..100 after each voyage. It drives the position label
    /// and the box arrow, and gotoPoint compares taps against it to detect a tap on the current
    /// tile.
    /// </summary>
    Point cuurentPoint = new Point();
    /// <summary>
    /// Raw, unwrapped stop position left by the last tween, so it can fall outside 0..100 after the
    /// boat crosses an edge. Path finding and neighbour distances start from it.
    /// </summary>
    Point currPoint = new Point();								//船的位置
    /// <summary>
    /// Exposes posx, the wrapped x of the tile last acted on in OnCompleteGo. CompleteMovePos uses
    /// that value as the new player position.
    /// </summary>
    public int GetPosx
    {
        get { return posx; }
        set { posx = value; }
    }

    public int GetPosy
    {
        get { return posy; }
        set { posy = value; }
    }
    [SerializeField]
    private GameObject prefab;                                  //海域预设体
    [SerializeField]
    private Transform parent;                                   //对象池父级
    [SerializeField]
    private Transform mapTrans;									//海域对象挂载的父级
    [SerializeField]
    private Transform content;									//所有海域
    [SerializeField]
    private Transform playerboat;                               //玩家的船
    [SerializeField]
    private Transform MyBoat;                                   //我的船
    [SerializeField]
    private Button btn_goto;                                    //是否航行按钮
    public Transform UICanvas;
    /// <summary>
    /// Keyed "x|y" with raw tile coordinates, as loadMapByPos builds them, and holds only the tiles
    /// currently taken from the pool.
    /// </summary>
    private Dictionary<string, GameObject> mapObjs;             //存储海域对象
    /// <summary>
    /// Scratch lists used by loadMapByPos and rebuilt on every call.
    /// </summary>
    private List<string> objKeys;								//匹配海域标识
    private List<string> moveKeys;                              //需要删除海域标识
    private Transform _uipanel;                                 //UI根节点
    private Transform searchpanel;
    private Image _flag;                                        //头像
    private Text _name;                                         //昵称
    private Text _gold;                                         //金币
    private Text _diamond;                                      //钻石
    private Button btn_goback;                                  //返回按钮
    /// <summary>
    /// Path nodes are pushed end-first while walking the ParentPoint links, so popping returns them
    /// from start to end.
    /// </summary>
    private Stack<Vector3> pathStack;                            //传过来的路径的节点
    private Vector3[] path;									//当前使用的路径
    private AudioSource cameraSource;
    private AudioSource BGSource;
    /// <summary>
    /// A single Hashtable is reused for most requests, and each sender clears it before adding its
    /// own fields.
    /// </summary>
    private Hashtable table;                                          //用于协议返回
    /// <summary>
    /// Wrapped coordinates of the target tile of the last voyage. The getmapboat and moveto
    /// handlers read it to know which tile a reply is about.
    /// </summary>
    Point attPoint;
    public GameObject ef_wave_left;
    public GameObject ef_wave_right;
    public Slider SailBG;										//完成度滑条
    public Button btn_boat;
    public Text Schedule;										//完成度值
    public GameObject goBoat;									//进度船
    public Transform trPrompt;
    public Transform trTip;
    public Text textPrompt;
    public Transform trMessageBoard;
    public Slider NavalPirateSlider;
    public Text PirateCampCount;
    public Text NavalCampCount;
    public Transform trArrow;
    public Text PVPCount;
    public Image PVPImage;
    public GameObject BoxSpecialEffects;
    public Button Btn_CampReward;
    public GameObject goMood;
    public Transform midPanel;									//中层
    public Transform midMask;									//中层遮罩
    public Transform logPanel;									//动态面板
    public GameObject LogTips;
    private GameObject goCampExplain;
    public GameObject effect_cloud;
    public Transform PointParent;
    public Transform btn_point;
    public GameObject goMask;                                    //航行中进度遮罩
    public Image TitleIcon;
    public Text myPos;                                          //显示所在位置

    /// <summary>
    /// Set in OnCompleteGo to the same wrapped target as attPoint.
    /// </summary>
    private int posx;
    private int posy;
    /// <summary>
    /// Hold timestamp parsed from a camp dictionary and compared with ToolCode.ConvertDateTimeInt
    /// of the current time.
    /// </summary>
    private int holdtime;
    /// <summary>
    /// The "x,y" key form used by openMapList and by both camp dictionaries.
    /// </summary>
    private string StrPos;

    /// <summary>
    /// Wires every Messenger listener and caches UI references before Start runs. The lookups
    /// depend on the exact child paths under "UICanvas" and on a camera named "Main Camera", so
    /// renaming either object makes these lookups fail.
    /// </summary>
    private void Awake()
    {
        Screen.SetResolution(Screen.width, Screen.height, true);
        // The tweens and WaitForSeconds calls in this class run on scaled time, so a zero
        // timeScale left over from elsewhere would freeze voyages and the tip cycle.
        Time.timeScale = 1;

        // Each AddListener here has a matching RemoveListener in OnDestroy, and a new listener
        // needs both to avoid calls into a destroyed object.
        Messenger.AddListener<Point>("goahead", gotoPoint);                                                     //点击海域
        Messenger.AddListener<JsonData>("getmapboat", OnCompleteGetWarInfo);                                    //寻找私船
        Messenger.AddListener<JsonData>("getleavemsg", OnCompleteMessageBoard);                                 //请求留言板消息成功
        Messenger.AddListener<JsonData>("getholdmapgift", OnCompleteGift);                                      //领取宝箱 成功
        Messenger.AddListener<JsonData>("moveto", OnCompleteMoveto);                                            //航行成功
        Messenger.AddListener<JsonData>("getattacklog", showLog);
        EventTriggerListener.Get(midMask.gameObject).onClick = closeLog;
        Btn_CampReward.onClick.AddListener(OnClickCampExplain);                                                 //对战奖励预览点击事件
        table = new Hashtable();

        mapObjs = new Dictionary<string, GameObject>();
        objKeys = new List<string>();
        moveKeys = new List<string>();
        pathStack = new Stack<Vector3>();
        attPoint = new Point();

        _uipanel = GameObject.Find("UICanvas").transform;
        searchpanel = _uipanel.Find("SearchPanel");
        _flag = _uipanel.Find("topPanel/headPanel/head").GetComponent<Image>();
        _name = _uipanel.Find("topPanel/headPanel/name").GetComponent<Text>();
        _gold = _uipanel.Find("topPanel/Gold/Text").GetComponent<Text>();
        _diamond = _uipanel.Find("topPanel/Diamond/Text").GetComponent<Text>();
        btn_goback = _uipanel.Find("bottomPanel/btn_go").GetComponent<Button>();
        btn_goback.onClick.AddListener(OnClickGoBack);
        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
        BGSource = GameObject.Find("UICanvas").GetComponent<AudioSource>();
        // IsSail true means the boat is idle and may accept a voyage. OnClickGoAheah clears it
        // while a tween runs.
        Singleton<GsGameData>.Instance.IsSail = true;
        btn_boat.onClick.AddListener(OnClickCompletionDegree);

        Messenger.AddListener("flagSpecialEffects", SpecialEffects);
    }

    private void Start()
    {
        Singleton<SoundManage>.Instance.playAudio(BGSource, "SetSailBG", 1, true);
        // Preloads 150 tile instances under parent, and loadMapByPos pops tiles from this pool and
        // pushes them back.
        ObjectPool.Instance.AddToPool(prefab, 150, parent);

        // cuurentPoint and currPoint both start from the stored player position, so the two are
        // equal until the first voyage.
        cuurentPoint.x = Singleton<GsGameData>.Instance.player.posx;
        cuurentPoint.y = Singleton<GsGameData>.Instance.player.posy;
        FingerBox(cuurentPoint.x, cuurentPoint.y);

        currPoint.x = Singleton<GsGameData>.Instance.player.posx;//位置
        currPoint.y = Singleton<GsGameData>.Instance.player.posy;
        // The map container moves opposite to the boat, which keeps the boat's tile at the view
        // centre. For example, position (50,50) puts the map at (-7500,-7500) and the boat at
        // (7500,7500).
        mapTrans.transform.localPosition = new Vector3(cuurentPoint.x * 150 * -1, cuurentPoint.y * 150 * -1);
        MyBoat.transform.localPosition = new Vector3(cuurentPoint.x * 150, cuurentPoint.y * 150);
        _flag.sprite = Singleton<GsResourceManager>.Instance.IconFlags[Config.Instance.ShowIconFlags(Singleton<GsGameData>.Instance.player.face)];
        _flag.SetNativeSize();
        _name.text = Singleton<GsGameData>.Instance.player.nickname;
        Config.Instance.getTitleByIntegral(Singleton<GsGameData>.Instance.player.integral);
        TitleIcon.sprite = Singleton<GsResourceManager>.Instance.IconTitle[Singleton<GsGameData>.Instance.IntegId.ToString()];
        _gold.text = Singleton<GsGameData>.Instance.player.gold.ToString();
        _diamond.text = Singleton<GsGameData>.Instance.player.diamond.ToString();

        GetAttackFormation(); //取出战斗船
        Singleton<ToolCode>.Instance.SeaCompletionDegree();
        SpecialEffects();
        //进度条
        if (Singleton<GsGameData>.Instance.fDegree <= 0.05f)
        {
            SailBG.value = 0.05f;
        }
        else {
            SailBG.value = Singleton<GsGameData>.Instance.fDegree;
        }

        StartCoroutine(Prompt());//小贴士
        BattleAward();//对战奖励
        goMood.SetActive(IsMood());
        // PosInit redraws any saved route, then CurrPos and loadMapByPos fill in the label and the
        // tiles around the start tile.
        PosInit();
        CurrPos();
        loadMapByPos(cuurentPoint.x, cuurentPoint.y);
        NavalPirateCamp(Singleton<GsGameData>.Instance.NavalCamp.Count, Singleton<GsGameData>.Instance.PirateCamp.Count);//海军海盗阵营
        NewLog();//显示动态
        // Offers the box on the starting tile if an unclaimed one is there.
        ReceiveGift(currPoint.x, currPoint.y);//我的当前位置领取宝箱
        // The guide starts 0.2 seconds later through Invoke, after the rest of Start has set up
        // the UI.
        Invoke("TriggerGuide", 0.2f);
    }
    //触发新手
    private void TriggerGuide()
    {
        // Resumes the tutorial at the saved step. It does nothing once the novice guide is
        // finished, when IsGuide is false, or when the guide was broken off. The checks below are
        // separate ifs, so only the value of nStep decides which branch fires.
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            if (!Singleton<GsGameData>.Instance.IsGuide)
            {
                return;
            }
            if (Singleton<GsGameData>.Instance.Isbreakguide)
            {
                return;
            }
            if (Singleton<GsGameData>.Instance.nStep == 27 || Singleton<GsGameData>.Instance.nStep == 31 || 
                Singleton<GsGameData>.Instance.nStep == 35 || Singleton<GsGameData>.Instance.nStep == 37||
                Singleton<GsGameData>.Instance.nStep == 39 || Singleton<GsGameData>.Instance.nStep == 40 ||
                Singleton<GsGameData>.Instance.nStep == 42)
            {
                Singleton<ToolCode>.Instance.StartGuide();
            }
            if (Singleton<GsGameData>.Instance.nStep == 28 || Singleton<GsGameData>.Instance.nStep == 29)
            {
                // Steps 28 and 29 both restart at 28 and sail to tile (50,50). The tile
                // restriction in gotoPoint applies only at step 30, so this call passes it.
                Singleton<GsGameData>.Instance.nStep = 28;
                Point point = new Point();
                point.x = 50;
                point.y = 50;
                gotoPoint(point);//航行
                Singleton<ToolCode>.Instance.StartGuide();

            }
            if (Singleton<GsGameData>.Instance.nStep == 32)
            { 
                // Step 32 sails to the neighbouring tile (49,50).
                Point point = new Point();
                point.x = 49;
                point.y = 50;
                gotoPoint(point);//航行
            }
            //称号
            if (Singleton<GsGameData>.Instance.nStep == 36)
            {
                onClickTitle();
            }
            //占领规则
            if (Singleton<GsGameData>.Instance.nStep == 38)
            {
                OnClickOccupyRule();
            }
            //对战系统
            if (Singleton<GsGameData>.Instance.nStep == 41)
            {
                OnClickCampExplain();
            }
        }
    }

    //请求世界动态消息
    private void NewLog()
    {
        // Asks for world log entries newer than CurrLogId. The reply reaches showLog through
        // "getattacklog", and showLog advances CurrLogId when newer entries arrive.
        table.Clear();
        table.Add("maxid", Singleton<GsGameData>.Instance.CurrLogId.ToString());
        Singleton<GsGameNet>.Instance.GetGameData("getattacklog", table);
    }


    //判断船的士气
    private bool IsMood()
    {
        // Returns true as soon as any formation entry of type 1 points to an arm whose mood is 5
        // or less. For example, moods of 12 and 4 give true. The propArmData indexer throws if a
        // term's code has no arm.
        foreach (TermInfo term in Singleton<GsGameData>.Instance.attackTerms)
        {
            if (term.type == 1)
            {
                if (Singleton<GsGameData>.Instance.propArmData[term.code].mood <= 5)
                {
                    return true;
                }
            }
        }
        return false;
    }

    //阵营奖励总值
    public void NavalPirateCamp(int NavalCamp, int PirateCamp)
    {
        // The slider shows the naval share of all camp holds, so 3 naval and 1 pirate gives 0.75.
        // With both at zero the float division would be 0/0, which is NaN, so 0.5 is shown
        // instead.
        NavalCampCount.text = NavalCamp.ToString();
        PirateCampCount.text = PirateCamp.ToString();
        if (NavalCamp == 0 && PirateCamp == 0)
        {
            NavalPirateSlider.value = 0.5f;
        }
        else {
            NavalPirateSlider.value = (float)NavalCamp / (PirateCamp + NavalCamp);
        }
    }


    //小贴士点击
    IEnumerator Prompt()
    {
        // Endless loop in which num runs 2, 3, 4 and so on. The tip shows for 10 seconds on even
        // counts and hides for 3 seconds on odd ones, starting in the shown state.
        int num = 1;
        while (true)
        {
            num++;
            if (num % 2 == 0)
            {
                trPrompt.gameObject.SetActive(true);
                // The int overload of Random.Range excludes its upper bound, so keys from 1 to
                // Count-1 are drawn, and the draw relies on DicFAQCfg using those integer keys.
                int ran = Random.Range(1, Singleton<GsGameData>.Instance.DicFAQCfg.Count);
                textPrompt.text = Singleton<GsGameData>.Instance.DicFAQCfg[ran].picdesc;
                // The tip background width follows the text, at its preferred width plus 20, with
                // the height fixed at 50.
                trTip.GetComponent<RectTransform>().sizeDelta = new Vector2(textPrompt.preferredWidth + 20, 50);
                yield return new WaitForSeconds(10f);
            }
            else {
                trPrompt.gameObject.SetActive(false);
                yield return new WaitForSeconds(3f);
            }

        }
        
        
    }

    private void GetAttackFormation()
    {
        // Sends the getformation request with type "attack" through the shared table.
        table.Clear();
        table.Add("type", "attack");
        Singleton<GsGameNet>.Instance.GetGameData("getformation", table);
    }

    //加载海域
    private void loadMapByPos(int x, int y)
    {
        // Keeps the pooled tiles matching a 21 by 15 window around (x,y): columns x-10 to x+10 and
        // rows y+7 down to y-7, which makes 315 keys in "x|y" form with raw coordinates. For
        // example, x=50 and y=50 give keys from "40|57" to "60|43". Shown tiles still inside the
        // window are re-initialised and struck from objKeys, tiles outside it go back to the pool,
        // and whatever remains in objKeys is popped fresh.
        objKeys.Clear();
        //所有海域存入objkeys
        for (int i = y + 7; i >= y - 7; i--)
        {
            for (int j = x - 10; j <= x + 10; j++)
            {
                objKeys.Add(j + "|" + i);
            }
        }
        moveKeys.Clear();
        //刷新海域对象
        foreach (var key in mapObjs.Keys)
        {
            if (objKeys.Contains(key))
            {
                mapObjs[key].GetComponent<IPoolObject>().Init(key);
                objKeys.Remove(key);
            }
            else
            {
                GameObject one = mapObjs[key];
                ObjectPool.Instance.PushToPool(ref one, true, parent);
                // Removal waits for the loop below, because removing from mapObjs while
                // enumerating its Keys throws InvalidOperationException.
                moveKeys.Add(key);
            }
        }
        for (int k = 0; k < moveKeys.Count; k++)
        {
            mapObjs.Remove(moveKeys[k]);
        }
        foreach (var item in objKeys)
        {
            // Each new tile comes from the pool under content, and its key is passed to
            // PopFromPool.
            GameObject one = ObjectPool.Instance.PopFromPool(prefab, false, true, content, item);
            mapObjs.Add(item, one);
        }
        // Step 43 of the novice guide resumes once the tiles are in place.
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            if (Singleton<GsGameData>.Instance.nStep == 43)
            {
                Singleton<ToolCode>.Instance.StartGuide();
            }
        }
    }
    private void Breakguide()
    {
        Singleton<ToolCode>.Instance.OnBreakguide();
    }
    //移动至点 航行
    private void gotoPoint(Point point)
    {
        // Handles a tap on a tile whose coordinates may be raw. The target is wrapped into 0..100,
        // and because C# % keeps the sign, -1 % 101 is -1 and becomes 100, while 102 becomes 1. A
        // tap on the current screen tile opens SearchPanel, and a tap on an open tile shows the go
        // button. Any other tap uses the nearest open neighbour to decide whether to explore at
        // once or sail first.
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            // At guide step 30 only tile (50,50) is accepted, and any other tap is dropped without
            // a message.
            if (Singleton<GsGameData>.Instance.nStep == 30)
            {
                if ((point.x != 50 || point.y != 50))
                {
                    return;
                }
            }

            if (Singleton<GsGameData>.Instance.nStep == 27 || Singleton<GsGameData>.Instance.nStep == 31 ||
                Singleton<GsGameData>.Instance.nStep == 43)
            {
                Singleton<ToolCode>.Instance.RQGuide();
            }
        }
        //正在航行中屏蔽点击
        if (!Singleton<GsGameData>.Instance.IsSail)
        {
            Singleton<UIManager>.Instance.ShowMessage("船还在航行中不能点击", 0, 0);
            return;
        }

        int x = point.x;
        int y = point.y;
        x %= 101;
        y %= 101;
        x = x >= 0 ? x : 101 + x;
        y = y >= 0 ? y : 101 + y;


        if (x == cuurentPoint.x && y == cuurentPoint.y)
        {
            GameObject form = Singleton<UIManager>.Instance.CreateForm(_uipanel, "SearchPanel", "Prefabs/UIForms/SearchPanel");
            SearchPanel script = form.GetComponent<SearchPanel>();
            script.Init(point);
        }
        else if (Singleton<GsGameData>.Instance.openMapList.Contains(x + "," + y))
        {
            // Clears any pending auto-hide and its click listener first, so one tap never leaves
            // two listeners on btn_goto.
            if (IsInvoking("InvokeDo"))
            {
                CancelInvoke("InvokeDo");
                btn_goto.onClick.RemoveAllListeners();
            }
            // The button sits at the raw tap point, 150 units per tile, and becomes the last
            // sibling so it draws above the tiles. Its label shows "X" and the easy value from
            // mapitemCfg, keyed "x_y" with wrapped coordinates.
            btn_goto.transform.localPosition = new Vector3(point.x * 150, point.y * 150);
            btn_goto.transform.SetAsLastSibling();
            btn_goto.transform.Find("img/Text").GetComponent<Text>().text = "X" + Singleton<GsGameData>.Instance.mapitemCfg[x + "_" + y].easy;
            btn_goto.gameObject.SetActive(true);
            btn_goto.onClick.AddListener(() =>
            {
                // Sailing to an open tile passes the same point as both the stop and the target,
                // with attack false, so OnCompleteGo sends "moveto".
                OnClickGoAheah(point, point);
            });
            // The button hides itself after 2 seconds through InvokeDo unless it is clicked first.
            Invoke("InvokeDo", 2);
        }
        else
        {
            // For an unexplored tile the voyage must stop on an open neighbour, and the target
            // itself is then explored from there.
            Point NearbyPoint = NearbyExist(point);//获取发起航行点
            if (NearbyPoint != null)
            {
                if (NearbyPoint.x == currPoint.x && NearbyPoint.y == currPoint.y)
                {
                    // The boat already sits on that neighbour, so no tween runs and OnCompleteGo
                    // sends "openmap" for the target directly.
                    OnCompleteGo(NearbyPoint, point, true);//发起航行点位置与船的位置相同，直接探索目的地攻击
                }
                else
                {
                    if (IsInvoking("InvokeDo"))
                    {
                        CancelInvoke("InvokeDo");
                        btn_goto.onClick.RemoveAllListeners();
                    }
                    btn_goto.transform.localPosition = new Vector3(point.x * 150, point.y * 150);
                    btn_goto.transform.SetAsLastSibling();
                    btn_goto.transform.Find("img/Text").GetComponent<Text>().text = "X" + Singleton<GsGameData>.Instance.mapitemCfg[x + "_" + y].easy;
                    btn_goto.gameObject.SetActive(true);
                    btn_goto.onClick.AddListener(() =>
                    {
                        OnClickGoAheah(NearbyPoint, point, true);//发起航行点位置与船的位置不相同，连续航行
                    });
                    Invoke("InvokeDo", 2);
                }
            }
            else
            {
                // Reached when no open tile borders the target.
                Singleton<UIManager>.Instance.ShowMessage("距离太远不能探索", 0, 0);
            }


        }

    }

    private void InvokeDo()
    {
        // Auto-hides btn_goto and also removes its click listeners, so a later tap starts with
        // none attached.
        CancelInvoke("InvokeDo");
        btn_goto.gameObject.SetActive(false);
        btn_goto.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Finds an open tile next to point. For each openMapList entry it tests the right, left, lower
    /// and upper neighbours of the wrapped target against "x,y" strings, wrapping 101 to 0 and -1
    /// to 100. Each match is stored as a raw point (point.x ± 1 or point.y ± 1) together with its
    /// Manhattan distance from currPoint. A match on the boat's own tile wins, then the closest
    /// match, and the result is null when nothing matches. For example, with target (10,5), the
    /// boat at (9,5) and "9,5" open, the method returns (9,5).
    /// </summary>
    public Point NearbyExist(Point point)
    {
        int x = point.x;
        int y = point.y;
        x %= 101;
        y %= 101;
        x = x >= 0 ? x : 101 + x;
        y = y >= 0 ? y : 101 + y;
        Point p1 = new Point();
        Point p2 = new Point();
        Point p3 = new Point();
        Point p4 = new Point();
        Dictionary<Point, int> dic = new Dictionary<Point, int>();
        int j1 = 0, j2 = 0, j3 = 0, j4 = 0;
        foreach (string item in Singleton<GsGameData>.Instance.openMapList)
        {
            if (x + 1 > 100)
            {
                // At the right edge the string test uses column 0, while the stored point keeps
                // x+1. A target at raw x=100 therefore yields raw 101 for the path.
                int x1 = ((x + 1) - 101);
                if (item == (x1 + "," + y))
                {
                    p1.x = point.x + 1;
                    p1.y = point.y;
                    j1 = Mathf.Abs(p1.x - currPoint.x) + Mathf.Abs(p1.y - currPoint.y);
                    dic.Add(p1, j1);
                }
            }
            else
            {
                if (item == ((x + 1) + "," + y))
                {
                    p1.x = point.x + 1;
                    p1.y = point.y;
                    j1 = Mathf.Abs(p1.x - currPoint.x) + Mathf.Abs(p1.y - currPoint.y);
                    dic.Add(p1, j1);
                }
            }
            if ((x - 1) < 0)
            {
                int x1 = (x - 1) + 101;
                if (item == (x1 + "," + y))
                {
                    p2.x = point.x - 1;
                    p2.y = point.y;
                    j2 = Mathf.Abs(p2.x - currPoint.x) + Mathf.Abs(p2.y - currPoint.y);
                    dic.Add(p2, j2);
                }
            }
            else {
                if (item == ((x - 1) + "," + y))
                {
                    p2.x = point.x - 1;
                    p2.y = point.y;
                    j2 = Mathf.Abs(p2.x - currPoint.x) + Mathf.Abs(p2.y - currPoint.y);
                    dic.Add(p2, j2);
                }
            }
            if ((y - 1) < 0)
            {
                int y1 = (y - 1) + 101;
                if (item == (x + "," + y1))
                {
                    p3.x = point.x;
                    p3.y = point.y - 1;
                    j3 = Mathf.Abs(p3.x - currPoint.x) + Mathf.Abs(p3.y - currPoint.y);
                    dic.Add(p3, j3);
                }
            }
            else {
                if (item == (x + "," + (y - 1)))
                {
                    p3.x = point.x;
                    p3.y = point.y - 1;
                    j3 = Mathf.Abs(p3.x - currPoint.x) + Mathf.Abs(p3.y - currPoint.y);
                    dic.Add(p3, j3);
                }
            }
            if ((y + 1) > 100)
            {
                int y1 = ((y + 1) - 101);
                if (item == (x + "," + y1))
                {
                    p4.x = point.x;
                    p4.y = point.y + 1;
                    j4 = Mathf.Abs(p4.x - currPoint.x) + Mathf.Abs(p4.y - currPoint.y);
                    dic.Add(p4, j4);
                }
            }
            else {
                if (item == (x + "," + (y + 1)))
                {
                    p4.x = point.x;
                    p4.y = point.y + 1;
                    j4 = Mathf.Abs(p4.x - currPoint.x) + Mathf.Abs(p4.y - currPoint.y);
                    dic.Add(p4, j4);
                }
            }

        }
        // A null result tells gotoPoint to show the too-far message.
        if (dic.Count == 0)
        {
            return null;
        }
        foreach (Point item in dic.Keys)
        {
            if (item.x == currPoint.x && item.y == currPoint.y)
            {
                return item;
            }
           
        }
        // Otherwise the match with the smallest distance from the boat is returned.
        return dic.Keys.Select(i => new { i, j = dic[i] }).OrderBy(i => i.j).First().i;
    }
    /// <summary>
    /// Sails from currPoint to point along a found path, and passes attackPoint through to
    /// OnCompleteGo as the tile to act on. A route with no path, or with more than 20 nodes
    /// counting both ends, is refused with a message before anything moves.
    /// </summary>
    private void OnClickGoAheah(Point point, Point attackPoint, bool attack = false)
    {
        btn_goto.gameObject.SetActive(false);
        CancelInvoke("InvokeDo");
        btn_goto.onClick.RemoveAllListeners();
        // The map container's target is the negated stop position, which keeps the boat centred as
        // in Start.
        Vector3 wantTopos = new Vector3(-point.x * 150, -point.y * 150);

        MapPoint startPoint = new MapPoint(currPoint.x, currPoint.y);
        MapPoint endPoint = new MapPoint(point.x, point.y);
        // FindPath returns the end node, and its ParentPoint links lead back to the start.
        MapPoint finalPoint = new PathFinding().FindPath(startPoint, endPoint, false, true);
        if (finalPoint == null)
        {
            Singleton<UIManager>.Instance.ShowMessage("目的地太远，航海需要循序渐进！", 0, 0);
            return;
        }
        pathStack.Clear();
        while (finalPoint != null)
        {
            // Pushing while walking from the end to the start makes Pop return the start node
            // first.
            pathStack.Push(new Vector3(finalPoint.X * 150, finalPoint.Y * 150));
            finalPoint = finalPoint.ParentPoint;
        }
        path = new Vector3[pathStack.Count];
        GameObject obj_point;
        int length = pathStack.Count;
        if (length > 20)
        {
            Singleton<UIManager>.Instance.ShowMessage("目的地太远，航海需要循序渐进！", 0, 0);
            return;
        }
        // Tiles around the destination load once the path is accepted, before the tween so the sea
        // is there when the map arrives.
        loadMapByPos(point.x, point.y);
        // The boat faces right only when moving to a larger x. An equal or smaller x flips it with
        // a -1 x scale and swaps the wave effect.
        if (currPoint.x < point.x)
        {
            playerboat.localScale = new Vector3(1, 1, 1);
            ef_wave_right.SetActive(true);
            ef_wave_left.SetActive(false);
        }
        else
        {
            playerboat.localScale = new Vector3(-1, 1, 1);
            ef_wave_left.SetActive(true);
            ef_wave_right.SetActive(false);
        }
        // Each node gets a marker, and the next loop adds one halfway between each pair, so n
        // nodes give 2n-1 markers. For example, 5 nodes give 9.
        for (int i = 0; i < length; i++)
        {
            path[i] = pathStack.Pop();
            obj_point = Instantiate(Resources.Load("Prefabs/Base/pathpoint")) as GameObject;
            obj_point.transform.SetParent(PointParent, false);
            obj_point.transform.localPosition = new Vector3(path[i].x, path[i].y);
        }
        for (int j = 0; j + 1 < path.Length; j++)
        {
            obj_point = Instantiate(Resources.Load("Prefabs/Base/pathpoint")) as GameObject;
            obj_point.transform.SetParent(PointParent, false);
            obj_point.transform.localPosition = new Vector3((path[j].x + path[j + 1].x) / 2, (path[j].y + path[j + 1].y) / 2);
        }
        goMask.SetActive(true);
        Singleton<SoundManage>.Instance.playAudio(cameraSource, "Sail", 1, true);
        // Blocks new taps until OnCompleteGo sets IsSail back to true.
        Singleton<GsGameData>.Instance.IsSail = false;
        // Both tweens last 0.6 seconds per node with the same easing, so the map and the boat move
        // together, and 5 nodes take 3 seconds. Only the completion of the boat tween continues
        // the flow.
        mapTrans.transform.DOLocalMove(wantTopos, length * 0.6f, false).SetEase(Ease.InOutQuad);//背景
        MyBoat.DOLocalPath(path, length * 0.6f, PathType.Linear, PathMode.Sidescroller2D, 10).SetEase(Ease.InOutQuad).OnComplete(() =>
        {
            OnCompleteGo(point, attackPoint, attack);
        });

    }

    //航行回调
    private void OnCompleteGo(Point point, Point attackPoint = null, bool attack = false)
    {
        // point is where the boat stopped; attackPoint is the tile to act on. attackPoint is
        // dereferenced below, so every caller passes it even though it defaults to null.
        Singleton<GsGameData>.Instance.nBoat = 0;//通用航船 初始化
        // Ends a voyage or an exploration from where the boat stands. It restores the idle state,
        // then records positions in three forms: cuurentPoint and the player save get the wrapped
        // stop tile, currPoint keeps the raw stop tile for the next path, and posx, posy and
        // attPoint get the wrapped target tile.
        Singleton<GsGameData>.Instance.IsSail = true;
        ef_wave_left.SetActive(false);
        ef_wave_right.SetActive(false);
        goMask.SetActive(false);
        Singleton<SoundManage>.Instance.stopPlayAudio(cameraSource);

        int x = point.x;
        int y = point.y;
        // Wraps the same way as gotoPoint, so a raw stop at (-1,50) becomes (100,50).
        x %= 101;
        y %= 101;
        x = x >= 0 ? x : x + 101;
        y = y >= 0 ? y : y + 101;
        FingerBox(x, y);
        posx = attackPoint.x;//发送的航行位置
        posy = attackPoint.y;
        posx = posx % 101;
        posy = posy % 101;
        posx = posx >= 0 ? posx : posx + 101;
        posy = posy >= 0 ? posy : posy + 101;
        cuurentPoint.x = x;//屏幕跟随
        cuurentPoint.y = y;
        currPoint.x = point.x;//船的 存储值
        currPoint.y = point.y;
        Singleton<GsGameData>.Instance.player.posx = x;//玩家存储 原始存储值
        Singleton<GsGameData>.Instance.player.posy = y;
        attPoint.x = posx;
        attPoint.y = posy;
        // StrPos is the "x,y" key of the target tile, checked against openMapList and the camp
        // dictionaries.
        StrPos = posx + "," + posy;
        CurrPos();

        // If the target is open and held by a camp within the last 3*60*60 of ConvertDateTimeInt's
        // units, a smoke message appears. Both camps are checked separately, so the message can
        // appear twice.
        if (Singleton<GsGameData>.Instance.openMapList.Contains(StrPos))
        {
            if (Singleton<GsGameData>.Instance.PirateCamp.ContainsKey(StrPos))
            {
                holdtime = int.Parse(Singleton<GsGameData>.Instance.PirateCamp[StrPos]);
                if (Singleton<ToolCode>.Instance.ConvertDateTimeInt(System.DateTime.Now) - holdtime < 3 * 60 * 60)
                {
                    Singleton<UIManager>.Instance.ShowMessage("前方硝烟弥漫，看起来这里刚刚发生了一场大战，什么都看不见", 0, 0);
                }
            }
            if (Singleton<GsGameData>.Instance.NavalCamp.ContainsKey(StrPos))
            {
                holdtime = int.Parse(Singleton<GsGameData>.Instance.NavalCamp[StrPos]);
                if (Singleton<ToolCode>.Instance.ConvertDateTimeInt(System.DateTime.Now) - holdtime < 3 * 60 * 60)
                {
                    Singleton<UIManager>.Instance.ShowMessage("前方硝烟弥漫，看起来这里刚刚发生了一场大战，什么都看不见", 0, 0);
                }
            }
        }
        // Reaching the saved destination, compared in wrapped coordinates, drops it and clears the
        // route markers under PointParent along with the marker button.
        if (x == Singleton<GsGameData>.Instance.WantToGoPoint.x && y == Singleton<GsGameData>.Instance.WantToGoPoint.y)
        {
            Singleton<GsGameData>.Instance.ClearPoint();
            Singleton<ToolCode>.Instance.GridClear(PointParent);
            btn_point.gameObject.SetActive(false);
        }

        // With attack set, the SearchPanel is created with its UI hidden, "openmap" is sent for
        // the target, and StartWaiting(0) runs while the reply is awaited.
        if (attack)
        {
            GameObject form = Singleton<UIManager>.Instance.CreateForm(_uipanel, "SearchPanel", "Prefabs/UIForms/SearchPanel");
            SearchPanel script = form.GetComponent<SearchPanel>();
            script.HideUI();
            table.Clear();
            table.Add("posx", posx.ToString());
            table.Add("posy", posy.ToString());
            Singleton<GsGameNet>.Instance.GetGameData("openmap", table);
            Singleton<UIManager>.Instance.StartWaiting(0);
        }
        else
        {
            // Without attack, the move is reported with "moveto", which OnCompleteMoveto answers,
            // and any unclaimed box on the target tile is offered.
            table.Clear();
            table.Add("posx", posx.ToString());
            table.Add("posy", posy.ToString());
            Singleton<GsGameNet>.Instance.GetGameData("moveto", table);
            Singleton<UIManager>.Instance.StartWaiting(2);
            ReceiveGift(posx, posy);
        }
    }

    //收到搜索私船回调
    private void OnCompleteGetWarInfo(JsonData json)
    {
        // Reply to "getmapboat". It reads the SearchPanel from UIFormMap, so that form must
        // already exist, as it does after gotoPoint or OnCompleteGo has created it. The panel is
        // pointed at attPoint and filled from the reply, with the difficulty read from mapitemCfg
        // by posx and posy. AttlogID is then reset and the log is refreshed.
        Singleton<UIManager>.Instance.EndWaiting();
        Singleton<UIManager>.Instance.ShowMessage("用望远镜发现一艘无势力的私船路过", 0, 0);
        Singleton<GsGameData>.Instance.strPos = (string)json["pos"];
        SearchPanel script = Singleton<UIManager>.Instance.UIFormMap["SearchPanel"].GetComponent<SearchPanel>();
        script.cuurentPoint = attPoint;
        script.IsShowNum = false;
        script.InitSeaInfo();
        script.OnCompleteFound(json);
        script.ShowCamp((int)json["holdtype"], (int)json["time"], attPoint.x + "," + attPoint.y);
        script.ShowEasy(Singleton<GsGameData>.Instance.mapitemCfg[posx + "_" + posy].easy.ToString());
        Singleton<GsGameData>.Instance.AttlogID = 0;
        NewLog();
    }

    //收到航行协议
    private void OnCompleteMoveto(JsonData json)
    {
        // Reply to "moveto" for the tile in attPoint. A holdtype of 1 records a naval hold and 0 a
        // pirate hold, in each case only if the tile has no entry yet, and the tile is then
        // marked. In the reward part, a negative goodstype with num 0 means nothing was found: -1
        // and -2 show a message, while -3 and -4 return without one.
        Singleton<UIManager>.Instance.EndWaiting();
        int type = (int)json["holdtype"];
        string p = attPoint.x + "," + attPoint.y;
        int time = (int)json["time"];
        if (type == 1)
        {
            if (!Singleton<GsGameData>.Instance.NavalCamp.ContainsKey(p))
            {
                Singleton<GsGameData>.Instance.NavalCamp.Add(p, time.ToString());
                LoadOccupyIcon(p, type, time);
            }
        }
        else if (type == 0)
        {
            if (!Singleton<GsGameData>.Instance.PirateCamp.ContainsKey(p))
            {
                Singleton<GsGameData>.Instance.PirateCamp.Add(p, time.ToString());
                LoadOccupyIcon(p, type, time);
            }
        }
        //是否发生采木单
        if ((int)json["goto"] == 1)
        {
            // A goto value of 1 takes 2 diamonds from the local balance.
            Singleton<GsGameData>.Instance.player.diamond -= 2;
        }
        int goodstype = (int)json["data"]["goodstype"];
        int num = (int)json["data"]["num"];
        if (goodstype == -3 && num == 0)
        {
            return;
        }
        if (goodstype == -4 && num == 0)
        {
            return;
        }
        if (goodstype == -2 && num == 0)
        {
            Singleton<UIManager>.Instance.ShowMessage("今天奇遇够多了，有点累了呢，明天继续吧~", 0, 0);
            return;
        }
        if (goodstype == -1 && num == 0)
        {
            Singleton<UIManager>.Instance.ShowMessage("这里什么宝贝都没发现，明天再来看看吧", 0, 0);
            return;
        }
        string ico = (string)json["ico"];
        // Every other result spends one daily event before the switch, so the messages below show
        // the count after the deduction. A negative goodstype with a nonzero num also reaches this
        // point and falls to default.
        Singleton<GsGameData>.Instance.player.eventnum--;
        switch (goodstype)
        {
            case 0:
                // For fragments, a new id is added with num, and a known id has num added to its
                // count.
                if (!Singleton<GsGameData>.Instance.ListFragment.ContainsKey((int)json["data"]["fragmentid"]))
                {
                    Singleton<GsGameData>.Instance.ListFragment.Add((int)json["data"]["fragmentid"], num);
                    Singleton<UIManager>.Instance.ShowMessage("获得" + Singleton<GsGameData>.Instance.DicFragment[(int)json["data"]["fragmentid"]].title + "X" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum,0,0);
                }
                else//原来有这种碎片
                {
                        Singleton<GsGameData>.Instance.ListFragment[(int)json["data"]["fragmentid"]] += num;//给对应的碎片加数
                        Singleton<UIManager>.Instance.ShowMessage("获得" + Singleton<GsGameData>.Instance.DicFragment[(int)json["data"]["fragmentid"]].title + "X" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum,0,0);
                }
                break;
            case (int)GoodsType.Arm:
                // The soldier's type comes from soldierCfg_1, keyed "armid_level". Dictionary.Add
                // throws if the id is already in propArmData.
                PropInfo prop_soldier = JsonUtility.FromJson<PropInfo>(json["soldier"].ToJson());
                prop_soldier.type =Singleton<GsGameData>.Instance.soldierCfg_1[prop_soldier.armid + "_" + prop_soldier.level].soldierType;
                Singleton<GsGameData>.Instance.propArmData.Add(prop_soldier.id, prop_soldier);
                Singleton<UIManager>.Instance.ShowMessage("获得" + Singleton<GsGameData>.Instance.soldierCfg_1[prop_soldier.armid + "_" + prop_soldier.level].name + "X1", 0, 0);
                break;
            case (int)GoodsType.Diamond:
                GoldAndDiamondPrompt(goodstype, ico, num);
                break;
            case (int)GoodsType.Gold:
                GoldAndDiamondPrompt(goodstype,ico,num);
                break;
            case 4:
                int boatid = (int)json["boatid"];
                // A boat reward adds the boat id to propBoatData and takes its name from boatCfg.
                Singleton<GsGameData>.Instance.propBoatData.Add(boatid);
                Singleton<UIManager>.Instance.ShowMessage("获得" + Singleton<GsGameData>.Instance.boatCfg[boatid].name + "X1",0,0);
                break;
            case 5:
                // Cases 5 to 8 raise per-player counters by num.
                Singleton<GsGameData>.Instance.player.scnum += num;
                Singleton<UIManager>.Instance.ShowMessage("增加私船搜索次数+" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum,0,0);
                break;
            case 6:
                Singleton<GsGameData>.Instance.player.hzhjnum += num;
                Singleton<UIManager>.Instance.ShowMessage("增加敌船搜索次数+" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum,0,0);
                break;
            case 7:
                Singleton<GsGameData>.Instance.player.nTotal += num;
                Singleton<UIManager>.Instance.ShowMessage("增加敌船搜索次数+" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum,0,0);
                break;
            case 8:
                Singleton<GsGameData>.Instance.player.eventnum += num;
                Singleton<UIManager>.Instance.ShowMessage("增加今日奇遇次数+" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum,0,0);
                break;
            default:
                break;
        }
        // Refreshes the world log so the event shows up in it.
        NewLog();//添加消息
    }

    //金币与钻石领取提示
    private void GoldAndDiamondPrompt(int type,string ico,int num) {
        string str = (type == (int)GoodsType.Diamond) ? "钻石" : "金币";
        if (type == (int)GoodsType.Diamond)
        {
            Singleton<GsGameData>.Instance.player.diamond += num;
        }
        else if(type == (int)GoodsType.Gold)
        {
            Singleton<GsGameData>.Instance.player.gold += num;
        }
        switch (ico)
        {
            case "sea1001":
                if (num >= 0)
                {
                    Singleton<UIManager>.Instance.ShowMessage("漩涡中发现幽灵船，发现" + str + "X" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum, 0, 0);
                }
                else
                {
                    Singleton<UIManager>.Instance.ShowMessage("深陷漩涡，损失" + str + "-" + Mathf.Abs(num) + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum, 0, 0);
                }
                break;
            case "sea1002":
                if (num >= 0)
                {
                    Singleton<UIManager>.Instance.ShowMessage("鲨鱼群中发现了" + str + "X" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum, 0, 0);
                }
                else
                {
                    Singleton<UIManager>.Instance.ShowMessage("被鲨鱼群围攻，损失" + str + "-" + Mathf.Abs(num) + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum, 0, 0);
                }
                break;
            case "sea1003":
                if (num >= 0)
                {
                    Singleton<UIManager>.Instance.ShowMessage("战胜海怪，获得" + str + "X" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum, 0, 0);
                }
                else
                {
                    Singleton<UIManager>.Instance.ShowMessage("被鲸鱼攻击损失" + str + "-" + Mathf.Abs(num) + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum, 0, 0);
                }
                break;
            case "sea1004":
                if (num >= 0)
                {
                    Singleton<UIManager>.Instance.ShowMessage("礁石上发现" + str + "X" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum, 0, 0);
                }
                else
                {
                    Singleton<UIManager>.Instance.ShowMessage("撞上礁石，船只损坏，维修后花费" + str + "-" + Mathf.Abs(num) + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum, 0, 0);
                }
                break;
            case "sea1005":
                if (num >= 0)
                {
                    Singleton<UIManager>.Instance.ShowMessage("发现沉船，获取" + str + "X" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum, 0, 0);
                }
                break;
            case "sea1008":
                if (num >= 0)
                {
                    Singleton<UIManager>.Instance.ShowMessage("海岛上发现宝藏，拾取" + str + "X" + num + "，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum,0,0);
                }
                else
                {
                    Singleton<UIManager>.Instance.ShowMessage("停靠港口，支付" + str + "-" + Mathf.Abs(num) + "停靠费用，今日奇遇次数：" + Singleton<GsGameData>.Instance.player.eventnum, 0, 0);
                }
                break;
            default:
                break;
        }
    }


    //游戏中跟随船移动
    public void CompleteMovePos()
    {
        // Snaps to posx and posy, the wrapped target of the last voyage, without a tween. The
        // save, both points, the label, the box arrow and the tiles all switch to that position,
        // and the map and boat are placed as in Start. In this path currPoint also becomes the
        // wrapped value. The cloud effect is hidden 5 seconds later.
        Singleton<GsGameData>.Instance.player.posx = posx;
        Singleton<GsGameData>.Instance.player.posy = posy;
        cuurentPoint.x = Singleton<GsGameData>.Instance.player.posx;
        cuurentPoint.y = Singleton<GsGameData>.Instance.player.posy;
        FingerBox(cuurentPoint.x, cuurentPoint.y);
        CurrPos();

        currPoint.x = Singleton<GsGameData>.Instance.player.posx;
        currPoint.y = Singleton<GsGameData>.Instance.player.posy;
        loadMapByPos(cuurentPoint.x, cuurentPoint.y);
        mapTrans.transform.localPosition = new Vector3(cuurentPoint.x * 150 * -1, cuurentPoint.y * 150 * -1);
        MyBoat.transform.localPosition = new Vector3(cuurentPoint.x * 150, cuurentPoint.y * 150);
        Invoke("HideCloud", 5);
    }
    //隐藏移动后的云特效
    private void HideCloud()
    {
        effect_cloud.SetActive(false);
    }
    //退出海面返回主界面
    private void OnClickGoBack()
    {
        // Shows the wait indicator and asks SceneManage to switch to GsMain.
        Singleton<UIManager>.Instance.StartWaiting(0);
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain, true, false);
    }

    //点击完成度按钮
    public void OnClickCompletionDegree()
    {
        Singleton<UIManager>.Instance.CreateForm(UICanvas, "CompletionDegree", "Prefabs/UIForms/CompletionDegree");
    }

    //判断特效
    private bool IsSpecialEffects()
    {
        // Returns true when some exploration milestone is reached but not yet claimed. A milestone
        // counts as reached when its percent is no more than the number of open tiles, and as
        // claimed when its id appears in the comma-separated strGuideid. For example, percent 10,
        // 12 open tiles, strGuideid "1,2" and id 3 give true.
        foreach (XploreCfg item in Singleton<GsGameData>.Instance.DicXploreCfg.Values)
        {
            if (item.percent <= Singleton<GsGameData>.Instance.openMapList.Count)
            {
                bool isreceive = false;
                string[] state = Singleton<GsGameData>.Instance.strGuideid.Split(',');
                for (int i = 0; i < state.Length; i++)
                {
                    if (state[i] == item.id.ToString())
                    {
                        isreceive = true;
                    }
                }
                if (!isreceive)
                {
                    return true;
                }

            }
        }
        return false;
    }
    //刷新探索进度显示
    public void SpecialEffects()
    {
        if (IsSpecialEffects())
        {
            goBoat.SetActive(true);
            Schedule.text = "可领取奖励！";
        }
        else
        {
            goBoat.SetActive(false);
            Schedule.text = "当前探索" + Singleton<GsGameData>.Instance.openMapList.Count + "格海域";
        }
        // The label background width follows the text, at its preferred width minus 10, with the
        // height fixed at 72.
        Schedule.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(Schedule.preferredWidth - 10, 72);
    }

    //点击留言板按钮
    public void OnClickMessageBoard()
    {
        // A maxid of 0 asks for the board from its start, and OnCompleteMessageBoard handles the
        // reply.
        table.Clear();
        table.Add("maxid", 0.ToString());
        Singleton<GsGameNet>.Instance.GetGameData("getleavemsg", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }

    //请求留言板消息成功
    public void OnCompleteMessageBoard(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        trMessageBoard.parent.gameObject.SetActive(true);
        trMessageBoard.parent.GetComponent<MessageBoard>().InitInfo(json);
        // Slides the board in to x 8. OnClickCloseBoard slides it out to 738 and deactivates its
        // parent only after that tween ends.
        trMessageBoard.GetComponent<RectTransform>().DOLocalMoveX(8, 0.5f, false).SetEase(Ease.InOutQuad);
        BoxSpecialEffects.SetActive(false);
    }

    //留言板关闭
    public void OnClickCloseBoard()
    {
        trMessageBoard.GetComponent<RectTransform>().DOLocalMoveX(738, 0.5f, false).SetEase(Ease.Linear).OnComplete(OnCompleteCloseBoard);
    }

    private void OnCompleteCloseBoard()
    {
        trMessageBoard.parent.gameObject.SetActive(false);
        // BattleAward runs again after closing, because opening the board hid the reward effect.
        BattleAward();
    }

    //点击动态
    public void onClickLog()
    {
        midPanel.gameObject.SetActive(true);
        LogTips.SetActive(false);
        // Slides the log panel to x 688. closeLog, which Awake hooks to the mask click, moves it
        // back to 1272 and hides midPanel when the tween ends.
        logPanel.GetComponent<RectTransform>().DOLocalMoveX(688, 0.5f, false).SetEase(Ease.InOutQuad);
        BoxSpecialEffects.SetActive(false);
    }
    //添加动态
    private void showLog(JsonData json)
    {
        // Merges a "getattacklog" reply into DicLog. For each incoming entry it first removes
        // DicLog.Last(), the final entry in enumeration order, then adds the new entries keyed by
        // id, and Add throws if an id is already present. When the batch holds an id above
        // NewLogId, NewLogId and CurrLogId both move to it, "uid,maxid" is written to LogId.txt,
        // and the new-log tip shows.
        int maxid = 0;
        for (int i = 0; i < json["logs"].Count; i++)
        {
            if (Singleton<GsGameData>.Instance.DicLog.Count > 0)
            {
                if (Singleton<GsGameData>.Instance.DicLog.ContainsKey(Singleton<GsGameData>.Instance.DicLog.Last().Key))
                {
                    Singleton<GsGameData>.Instance.DicLog.Remove(Singleton<GsGameData>.Instance.DicLog.Last().Key);
                }
            }
        }

        for (int i = 0; i < json["logs"].Count; i++)
        {
            LogInfo data = JsonUtility.FromJson<LogInfo>(json["logs"][i].ToJson());
            Singleton<GsGameData>.Instance.DicLog.Add(data.id, data);
            if (maxid < data.id)
            {
                maxid = data.id;
            }
        }
        if (Singleton<GsGameData>.Instance.NewLogId < maxid)
        {
            Singleton<GsGameData>.Instance.NewLogId = maxid;
            Singleton<GsGameData>.Instance.CurrLogId = maxid;
            Singleton<FileUtils>.Instance.WriteFile("LogId.txt", Singleton<GsGameData>.Instance.player.uid + "," + maxid);
            LogTips.SetActive(true);
        }
        // The dictionary is rebuilt in descending id order.
        Singleton<GsGameData>.Instance.DicLog = DictonarySort(Singleton<GsGameData>.Instance.DicLog);
    }

    //排序
    private Dictionary<int, LogInfo> DictonarySort(Dictionary<int, LogInfo> dic)
    {
        // Returns a new dictionary filled from the highest key down and leaves the argument
        // unchanged.
        return dic.OrderByDescending(r => r.Key).ToDictionary(r => r.Key, r => r.Value);
    }
    //关闭动态
    private void closeLog(GameObject go)
    {
        logPanel.GetComponent<RectTransform>().DOLocalMoveX(1272, 0.5f, false).SetEase(Ease.Linear).OnComplete(OnCompleteCloseLog);
    }

    private void OnCompleteCloseLog()
    {
        midPanel.gameObject.SetActive(false);
        BattleAward();
    }

    //小地图按钮打开
    public void OnClickPos()
    {
        Singleton<UIManager>.Instance.CreateForm(_uipanel, "PosPanel", "Prefabs/UIForms/PosPanel");
    }
    //第二次进入寻路 计算路径
    private void PosInit()
    {
        // Redraws a saved destination on entering the scene, but only when both coordinates are
        // non-negative and IsCreatePath is set. The flag is cleared here and set again in
        // OnDestroy, so this runs at most once per scene visit.
        if (Singleton<GsGameData>.Instance.WantToGoPoint.x >= 0 && Singleton<GsGameData>.Instance.WantToGoPoint.y >= 0)
        {
            if (Singleton<GsGameData>.Instance.IsCreatePath)
            {
                BuildPath(Singleton<GsGameData>.Instance.WantToGoPoint.x, Singleton<GsGameData>.Instance.WantToGoPoint.y);
                Singleton<GsGameData>.Instance.IsCreatePath = false;
            }
        }
    }

    //创建路径
    public void BuildPath(int posX, int posY)
    {
        // Saves posX and posY as the destination, shows the marker button there, and draws
        // PosPoint markers for the path from currPoint, with nodes and midpoints as in
        // OnClickGoAheah. The last FindPath argument is true when the destination is open and
        // false otherwise. If FindPath returns null the stack stays empty and no markers appear.
        // No length limit applies here, and nothing moves.
        Singleton<GsGameData>.Instance.WantToGoPoint.x = posX;
        Singleton<GsGameData>.Instance.WantToGoPoint.y = posY;
        btn_point.transform.localPosition = new Vector3(posX * 150, posY * 150);
        btn_point.transform.SetAsLastSibling();
        btn_point.gameObject.SetActive(true);
        MapPoint startPoint = new MapPoint(currPoint.x, currPoint.y);
        MapPoint endPoint = new MapPoint(posX, posY);
        if (Singleton<GsGameData>.Instance.openMapList.Contains(posX + "," + posY))
        {
            MapPoint finalPoint = new PathFinding().FindPath(startPoint, endPoint, false, true);
            print("print path:");
            pathStack.Clear();
            while (finalPoint != null)
            {
                print(finalPoint.X + "," + finalPoint.Y);
                pathStack.Push(new Vector3(finalPoint.X * 150, finalPoint.Y * 150));
                finalPoint = finalPoint.ParentPoint;
            }
        }
        else
        {
            MapPoint finalPoint = new PathFinding().FindPath(startPoint, endPoint, false, false);
            print("print path:");
            pathStack.Clear();
            while (finalPoint != null)
            {
                print(finalPoint.X + "," + finalPoint.Y);
                pathStack.Push(new Vector3(finalPoint.X * 150, finalPoint.Y * 150));
                finalPoint = finalPoint.ParentPoint;
            }
        }

        path = new Vector3[pathStack.Count];
        GameObject obj_point;
        int length = pathStack.Count;
        for (int i = 0; i < length; i++)
        {
            path[i] = pathStack.Pop();
            obj_point = Instantiate(Resources.Load("Prefabs/Base/PosPoint")) as GameObject;
            obj_point.transform.SetParent(PointParent, false);
            obj_point.transform.localPosition = new Vector3(path[i].x, path[i].y);
        }
        for (int i = 0; i + 1 < path.Length; i++)
        {
            obj_point = Instantiate(Resources.Load("Prefabs/Base/PosPoint")) as GameObject;
            obj_point.transform.SetParent(PointParent, false);
            obj_point.transform.localPosition = new Vector3((path[i].x + path[i + 1].x) / 2, (path[i].y + path[i + 1].y) / 2);
        }
    }


    public void BattleAward()
    {
        // PVPCount has the form "done/total", so "3/10" fills the image to 0.3. The reward effect
        // shows when the reward is unclaimed (IsCampReceive 0) and the camp result matches the
        // sign of the player's integral: a result of 1 with an integral of 0 or more, or -1 with
        // an integral below 0.
        string num = Singleton<GsGameData>.Instance.PVPCount;
        PVPCount.text = num;
        string[] countarr = num.Split('/');
        PVPImage.fillAmount = float.Parse(countarr[0]) / float.Parse(countarr[1]);
        if (Singleton<GsGameData>.Instance.IsCampWin == 1 && Singleton<GsGameData>.Instance.player.integral >= 0 && Singleton<GsGameData>.Instance.IsCampReceive == 0)
        {
            BoxSpecialEffects.SetActive(true);
        }
        else if (Singleton<GsGameData>.Instance.IsCampWin == -1 && Singleton<GsGameData>.Instance.player.integral < 0 && Singleton<GsGameData>.Instance.IsCampReceive == 0)
        {
            BoxSpecialEffects.SetActive(true);
        }
        else
        {
            BoxSpecialEffects.SetActive(false);
        }

    }


    //对战奖励预览
    public void OnClickCampExplain()
    {
        // Opening the preview hides the reward effect, and the guide opens this preview at step
        // 41.
        goCampExplain = Singleton<UIManager>.Instance.CreateForm(UICanvas, "CampExplain", "Prefabs/UIForms/CampExplain");
        BoxSpecialEffects.SetActive(false);
    }

    //点击称号按钮
    public void onClickTitle()
    {
        Singleton<UIManager>.Instance.CreateForm(UICanvas, "TitlePanel", "Prefabs/UIForms/TitlePanel");
    }
    //领取宝箱
    public void ReceiveGift(int x, int y)
    {
        // BoxGiftList entries are "x,y,flag" strings. An entry with flag "0" at exactly (x,y)
        // triggers a confirm box, whose callback sends "getholdmapgift" with the captured x and y.
        for (int i = 0; i < Singleton<GsGameData>.Instance.BoxGiftList.Count; i++)
        {
            string item = Singleton<GsGameData>.Instance.BoxGiftList[i];
            string[] array = item.Split(',');
            if (array[2] == "0")
            {
                if (int.Parse(array[0]) == x && int.Parse(array[1]) == y)
                {
                    Singleton<UIManager>.Instance.ShowMessageBox("在海上找到一个宝箱，\n是否开启？\n\n（我方占领获得更多奖励）", 0, (b) =>
                    {
                        Hashtable ht = new Hashtable();
                        ht.Add("x", x.ToString());
                        ht.Add("y", y.ToString());
                        Singleton<GsGameNet>.Instance.GetGameData("getholdmapgift", ht);
                        Singleton<UIManager>.Instance.StartWaiting(0);
                    }, null);
                }
            }
        }
    }

    //收到领取宝箱信息回调
    private void OnCompleteGift(JsonData json)
    {
        // Applies each gift in turn. Arms are built locally with mood 20 and with level and type
        // from soldierCfg_2, diamonds and gold are added, and type 4 adds gold as a camp reward. A
        // single type-4 gift turns the whole reply into a camp claim: the effect hides,
        // IsCampReceive becomes 1, "RefreshCampExplain" is broadcast, and the box-list branch
        // below is skipped.
        Singleton<UIManager>.Instance.EndWaiting();
        string str = string.Empty;
        int goodstype = 0;
        for (int i = 0; i < json["gifts"].Count; i++)
        {
            if ((int)json["gifts"][i]["goodstype"] == (int)GoodsType.Arm)
            {
                PropInfo item = new PropInfo();
                item.id = (int)json["gifts"][i]["id"];
                item.armid = (int)json["gifts"][i]["configid"];
                item.level = Singleton<GsGameData>.Instance.soldierCfg_2[item.armid].level;
                item.mood = 20;
                item.isUsed = 0;
                item.type = Singleton<GsGameData>.Instance.soldierCfg_2[item.armid].soldierType;
                str += item.level + "级" + Singleton<GsGameData>.Instance.soldierCfg_2[item.armid].name + "X1";
                Singleton<GsGameData>.Instance.propArmData.Add(item.id, item);
            }
            else if ((int)json["gifts"][i]["goodstype"] == (int)GoodsType.Diamond)
            {
                int diamond = (int)json["gifts"][i]["num"];
                Singleton<GsGameData>.Instance.player.diamond += diamond;
                str += "钻石X" + diamond;
            }
            else if ((int)json["gifts"][i]["goodstype"] == (int)GoodsType.Gold)
            {
                int gold = (int)json["gifts"][i]["num"];
                Singleton<GsGameData>.Instance.player.gold += gold;
                str += "金币X" + gold;
            }
            else if ((int)json["gifts"][i]["goodstype"] == 4)//阵营宝箱领取
            {
                goodstype = 4;
                int num = (int)json["gifts"][i]["num"];
                Singleton<GsGameData>.Instance.player.gold += num;
                Singleton<UIManager>.Instance.ShowMessage("获得金币：" + num,0,0);
            }

        }
        if (goodstype == 4)//阵营宝箱领取
        {
            BoxSpecialEffects.SetActive(false);
            Singleton<GsGameData>.Instance.IsCampReceive = 1;
            Messenger.Broadcast("RefreshCampExplain");
        }
        else {
            Singleton<UIManager>.Instance.ShowMessage(str,0,0);
            Singleton<GsGameData>.Instance.BoxGiftList.Clear();
            // The box list is rebuilt from giftsmaps, dropping every entry whose x or y is "-1".
            for (int j = 0; j < json["giftsmaps"].Count; j++)
            {
                string itm = json["giftsmaps"][j].ToString();
                string[] array = itm.Split(',');
                if (array[0] != "-1" && array[1] != "-1")
                {
                    Singleton<GsGameData>.Instance.BoxGiftList.Add(itm);
                }
            }

            // Hides the CampBox child of the tile named "x,y" under content, at the player's saved
            // position. content.Find returns null when no child has that path.
            string strpos = Singleton<GsGameData>.Instance.player.posx + "," + Singleton<GsGameData>.Instance.player.posy + "/CampBox";
            content.Find(strpos).gameObject.SetActive(false);
            // Re-aims the arrow now that the box list has changed.
            FingerBox(cuurentPoint.x, cuurentPoint.y);
        }
    }


    //判断宝箱位置
    public static Vector3 BoxPos(int x, int y)
    {
        // Finds the unclaimed box (flag "0") nearest to (x,y) by straight-line distance, without
        // wrapping, and returns (-1,-1,-1) when there is none. Two boxes on the same tile would
        // make Dictionary.Add throw.
        Dictionary<Vector3, float> dic = new Dictionary<Vector3, float>();
        for (int i = 0; i < Singleton<GsGameData>.Instance.BoxGiftList.Count; i++)
        {
            string item = Singleton<GsGameData>.Instance.BoxGiftList[i];
            string[] array = item.Split(',');
            if (array[2] == "0")
            {
                Vector3 pos = new Vector3(int.Parse(array[0]), int.Parse(array[1]));
                Vector3 playerPos = new Vector3(x, y);
                dic.Add(pos, Vector3.Distance(pos, playerPos));
            }
        }
        if (dic.Count <= 0)
        {
            return new Vector3(-1, -1, -1);
        }
        return dic.Keys.Select(i => new { i, j = dic[i] }).OrderBy(i => i.j).First().i;
    }



    /// <summary>
    /// Hides the arrow when BoxPos reports no box, and otherwise turns it toward the nearest box.
    /// Atan2(x, y) measures the angle from the +y axis toward +x, and negating it gives Unity's
    /// counter-clockwise z rotation. For example, a box straight to the right gives 90 degrees and
    /// a z rotation of -90.
    /// </summary>
    public void FingerBox(int x,int y)
    {
        Vector3 pos = BoxPos(x, y);
        if (pos.x == -1 && pos.y == -1 && pos.z == -1)
        {
            trArrow.gameObject.SetActive(false);
            return;
        }
        Vector3 playerPos = new Vector3(x, y);
        Vector3 offset = pos - playerPos;
        offset = offset.normalized;
        float angle = Mathf.Atan2(offset.x, offset.y);
        angle *= Mathf.Rad2Deg;
        trArrow.rotation = Quaternion.Euler(new Vector3(0, 0, -angle));
    }
    public void OnClickOccupyRule()
    {
        Singleton<UIManager>.Instance.CreateForm(UICanvas, "OccupyRule", "Prefabs/UIForms/OccupyRule");
    }

    private void CurrPos()
    {
        myPos.text = cuurentPoint.x + "," + cuurentPoint.y;
    }

    public void LoadOccupyIcon(string str, int type, int time)
    {
        // Marks the child of content named str. The camp icon shows only if time lies within
        // 3*60*60 of now in ConvertDateTimeInt's units, while the fog turns on for any tile that
        // is found. If there is no such child, nothing happens.
        Transform tr = content.Find(str);
        if (tr != null)
        {             
            if (Singleton<ToolCode>.Instance.ConvertDateTimeInt(System.DateTime.Now) - time < 3 * 60 * 60)
            {
                tr.GetComponent<IPoolObject>().ShowIcon(type);
            }
            tr.GetComponent<IPoolObject>().Fog.SetActive(true);
        }
    }

    //析构临死时 关闭所有监听的事件
    public void OnDestroy()
    {
        // Undoes the Messenger and camp-reward button registrations from Awake, releases the tile
        // pool and empties the caches. IsGuide and IsCreatePath go back to true, so the next visit
        // runs the guide check again and redraws a saved route.
        Messenger.RemoveListener("flagSpecialEffects", SpecialEffects);
        Messenger.RemoveListener<Point>("goahead", gotoPoint);                                                     //点击海域
        Messenger.RemoveListener<JsonData>("getmapboat", OnCompleteGetWarInfo);                                    //寻找私船
        Messenger.RemoveListener<JsonData>("getleavemsg", OnCompleteMessageBoard);                                 //请求留言板消息成功
        Messenger.RemoveListener<JsonData>("getholdmapgift", OnCompleteGift);                                      //领取宝箱 成功
        Messenger.RemoveListener<JsonData>("moveto", OnCompleteMoveto);                                            //航行成功
        Messenger.RemoveListener<JsonData>("getattacklog", showLog);
        Btn_CampReward.onClick.RemoveListener(OnClickCampExplain);                                                 //对战奖励预览点击事件
        ObjectPool.Instance.ReleasePool();
        mapObjs.Clear();
        objKeys.Clear();
        pathStack.Clear();
        attPoint = null;
        currPoint = null;
        cuurentPoint = null;
        Singleton<GsGameData>.Instance.IsGuide = true;
        table.Clear();
        Singleton<GsGameData>.Instance.IsCreatePath = true;
    }
}
