using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Assets.Scripts.Game.Framework;

/// <summary>
/// World-map form for one tile: the sea's information (position, difficulty, camp), the search for
/// an enemy boat there, the boat found (the private ship of an explored tile, another player's
/// defence, or the attacker to revenge) and the start of the attack on it.
/// </summary>
public class SearchPanel : GsUIForm
{
    /// <summary>
    /// The tile this panel is about (wrapped, 0 to 100).
    /// </summary>
    public Point cuurentPoint;
    /// <summary>
    /// Shows the enemy-search count; false for an explored tile, whose boat was found already.
    /// </summary>
    public bool IsShowNum = true;

    public Text seaInfo;                        //海域坐标
    public Text easy;                           //难度
    public Text camp;                           //占领阵营
    public Text searchNum;                      //剩余搜索次数
    public GameObject goSea;                    //海域信息
    public GameObject goEnemy;                  //发现的船
    public Text enemyName;
    public Text enemyIntegral;
    public Image enemyFlag;
    public Button btn_search;
    public Button btn_attack;
    public Button btn_close;

    private Hashtable table = new Hashtable();
    private JsonData found;

    public override void Awake()
    {
        base.Awake();
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
        btn_search.onClick.AddListener(OnClickSearch);
        btn_attack.onClick.AddListener(OnClickAttack);
    }

    /// <summary>
    /// Opened on the boat's own tile: asks the server about it.
    /// </summary>
    public void Init(Point point)
    {
        cuurentPoint = new Point();
        cuurentPoint.x = (point.x % 101 + 101) % 101;
        cuurentPoint.y = (point.y % 101 + 101) % 101;
        InitSeaInfo();
        table.Clear();
        table.Add("posx", cuurentPoint.x.ToString());
        table.Add("posy", cuurentPoint.y.ToString());
        Singleton<GsGameNet>.Instance.GetGameData("posinfo", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }

    /// <summary>
    /// Hides the panel's content while an explore or revenge request is answered.
    /// </summary>
    public void HideUI()
    {
        goSea.SetActive(false);
        goEnemy.SetActive(false);
        btn_search.gameObject.SetActive(false);
        btn_attack.gameObject.SetActive(false);
    }

    /// <summary>
    /// The posinfo reply for the tile (camp and search count), or none: then the position only.
    /// </summary>
    public void InitSeaInfo(JsonData data = null)
    {
        goSea.SetActive(true);
        searchNum.gameObject.SetActive(IsShowNum);
        if (cuurentPoint != null)
        {
            seaInfo.text = "坐标：" + cuurentPoint.x + "," + cuurentPoint.y;
        }
        if (data == null)
        {
            return;
        }
        Singleton<UIManager>.Instance.EndWaiting();
        ShowEasy(data["easy"].ToString());
        ShowCamp((int)data["holdtype"], (int)data["time"], (string)data["pos"]);
        ShowNum((int)data["hzhjnum"]);
        btn_search.gameObject.SetActive(true);
    }

    /// <summary>
    /// The boat found on the tile (openmap, findformation and findformationbyuid replies).
    /// </summary>
    public void OnCompleteFound(JsonData data)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        found = data;
        goEnemy.SetActive(true);
        enemyName.text = (string)data["nickname"];
        enemyIntegral.text = "荣誉：" + (int)data["integral"];
        if (Singleton<GsResourceManager>.Instance.IconFlags.ContainsKey((string)data["flag"]))
        {
            enemyFlag.sprite = Singleton<GsResourceManager>.Instance.IconFlags[(string)data["flag"]];
        }
        if (data.ContainsKey("hzhjnum"))
        {
            ShowNum((int)data["hzhjnum"]);
        }
        if (data.ContainsKey("scnum"))
        {
            Singleton<GsGameData>.Instance.player.scnum = (int)data["scnum"];
        }
        // Revenge names its log entry; the battle result sends it back.
        Singleton<GsGameData>.Instance.AttlogID = data.ContainsKey("logid") ? (int)data["logid"] : 0;
        btn_attack.gameObject.SetActive(true);
    }

    /// <summary>
    /// Which camp holds the tile at pos ("x,y") and since when.
    /// </summary>
    public void ShowCamp(int holdtype, int time, string pos)
    {
        goSea.SetActive(true);
        seaInfo.text = "坐标：" + pos;
        string str = holdtype == 1 ? "海军占领" : holdtype == 0 ? "海盗占领" : "无人占领";
        // As on the map: a tile taken less than three hours ago is still covered in smoke.
        if (holdtype >= 0 && Singleton<ToolCode>.Instance.ConvertDateTimeInt(System.DateTime.Now) - time < 3 * 60 * 60)
        {
            str += "（硝烟弥漫）";
        }
        camp.text = str;
    }

    /// <summary>
    /// The tile's difficulty.
    /// </summary>
    public void ShowEasy(string easy)
    {
        this.easy.text = "难度：X" + easy;
    }

    private void ShowNum(int num)
    {
        Singleton<GsGameData>.Instance.player.hzhjnum = num;
        searchNum.text = "敌船搜索次数：" + num;
    }

    /// <summary>
    /// Searches the tile for an enemy boat.
    /// </summary>
    public void OnClickSearch()
    {
        table.Clear();
        table.Add("posx", cuurentPoint.x.ToString());
        table.Add("posy", cuurentPoint.y.ToString());
        Singleton<GsGameNet>.Instance.GetGameData("findformation", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }

    /// <summary>
    /// Attacks the boat found: the battle scene reads its formation, flag and owner from GsGameData.
    /// </summary>
    public void OnClickAttack()
    {
        if (found == null)
        {
            return;
        }
        GsGameData data = Singleton<GsGameData>.Instance;
        data.searchinfo.x = (int)found["x"];
        data.searchinfo.y = (int)found["y"];
        data.searchinfo.uid = (int)found["uid"];
        data.searchinfo.data = (string)found["data"];
        data.searchinfo.flag = (string)found["flag"];
        data.offenBoatData = data.searchinfo.data;
        data.offenBoatFlag = data.searchinfo.flag;
        data.strPos = (string)found["pos"];
        Singleton<UIManager>.Instance.StartWaiting(0);
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsAttack, true);
    }

    public override void OnDestory()
    {
        table.Clear();
        btn_search.onClick.RemoveListener(OnClickSearch);
        btn_attack.onClick.RemoveListener(OnClickAttack);
    }
}
