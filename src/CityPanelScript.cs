/*
 * Drives a two-tab shop where units are recruited and ships are built. Opening a tab rebinds
 * shared fields (list, refresh button, price label) to that tab's panel and requests its list.
 * List replies arrive through Messenger and fill the rows in coroutines, one row per frame; each
 * buy button carries its price, currency type and id in its GameObject name. Clicks check funds,
 * may ask for confirmation, and send buy requests. The "buyarm" and "buyboat" replies add the item
 * to the player's data, update gold and diamonds and show a banner for 2 seconds. The novice-guide
 * step decides which tab opens first and when the guide advances.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using Assets.Scripts.Game.Framework;
using LitJson;

public class CityPanelScript : GsUIForm {
    public Sprite[] SpOfprice;                                         //招募费用类型对应的图片
    public Transform armPanel;
    public Transform boatPanel;
    public Button btn_buyboat;                                              //购买船按钮
    public Button btn_buyarm;                                               //购买兵种按钮
    public Button btn_close;                                                //关闭按钮

    private Transform listPanel;                                            //购买列表
    private Button btn_flush;                                               //招募刷新按钮
    private Text text;                                                      //刷新价格
    private GameObject goText;                                              //刷新价格
    private GameObject FreeOfCharge;                                        //免费刷新
    /// <summary>
    /// A single request table is cleared and refilled before each GetGameData call, so no entries
    /// carry over between requests.
    /// </summary>
    private Hashtable table;                                                //请求数据
    /// <summary>
    /// Holds the row of the item last clicked for purchase; the completion handler hides it and
    /// resets it to null.
    /// </summary>
    private GameObject currentObj;
    public GameObject ArmInfo;
    public Text ArmText;
    public GameObject createboat;
    private string flushPrompt;
    /// <summary>
    /// Banner size reused by OnCompleteBuy; only x is recomputed there, and y stays at -30.
    /// </summary>
    private Vector2 bannerSize = new Vector2(0, -30);

    /// <summary>
    /// The listeners are registered in Awake, before Start opens a tab and sends the first request;
    /// OnDestory removes the same four.
    /// </summary>
    void Awake()
    {
        Messenger.AddListener<JsonData>("getarmlist",OnLoadArmList);
        Messenger.AddListener<JsonData>("getboatlist", OnLoadBoatList);
        Messenger.AddListener<JsonData>("buyarm",OnCompleteRecruit);
        Messenger.AddListener<JsonData>("buyboat",OnCompleteBuild);
        table = new Hashtable();
        myParentPanel = transform;
        btn_buyarm.onClick.AddListener(OnClickJiuGuna);
        btn_buyboat.onClick.AddListener(OnClickDock);
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
    }
    void Start()
    {
        // Outside the novice guide, step 5 opens the ship tab and steps 4 and 6 open the recruit
        // tab, both starting the guide; every other step opens the recruit tab without it. The
        // step ranges don't overlap, so exactly one branch runs.
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            if(Singleton<GsGameData>.Instance.nStep>6 || Singleton<GsGameData>.Instance.nStep <= 3)
            {
                OnClickJiuGuna();
            }
            if (Singleton<GsGameData>.Instance.nStep == 4 || Singleton<GsGameData>.Instance.nStep == 6)
            {
                OnClickJiuGuna();
                Singleton<ToolCode>.Instance.StartGuide();
            }
            if (Singleton<GsGameData>.Instance.nStep == 5)
            {
                OnClickDock();
                Singleton<ToolCode>.Instance.StartGuide();
            }
        }
        else
        {
            OnClickJiuGuna();
        }
        
    }
    //招募界面
    private void OnClickJiuGuna()
    {
        // Rebinds the shared list, refresh button and price fields to the recruit panel. The list
        // handlers write through these fields, so they always point at the tab opened last. The
        // request below sends flush "0", unlike the "1" sent after the refresh dialog.
        armPanel.gameObject.SetActive(true);
        boatPanel.gameObject.SetActive(false);
        btn_buyarm.transform.Find("Image").gameObject.SetActive(false);
        btn_buyboat.transform.Find("Image").gameObject.SetActive(true);
        listPanel = armPanel.Find("listPanel");
        btn_flush = armPanel.Find("btn_flush").GetComponent<Button>();
        goText = armPanel.Find("btn_flush/text").gameObject;
        FreeOfCharge = armPanel.Find("btn_flush/FreeOfCharge").gameObject;
        text = armPanel.Find("btn_flush/text/Text").GetComponent<Text>();
        EventTriggerListener.Get(btn_flush.gameObject).onClick = OnClickFlushArm;
        table.Clear();
        table.Add("flush", "0");
        Singleton<GsGameNet>.Instance.GetGameData("flusharm",table);
        Singleton<UIManager>.Instance.StartWaiting(0);
        
    }
    private void OnLoadArmList(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        for (int i = 0; i < listPanel.childCount; i++)
        {
            listPanel.GetChild(i).gameObject.SetActive(false);
        }
        if((int)json["flush"]>0)
        {
            goText.SetActive(true);
            text.text = json["flushprice"].ToString();
            FreeOfCharge.SetActive(false);
        }
        else
        {
            // Writing "0" keeps OnClickFlushArm consistent: int.Parse("0") passes any diamond
            // count, and the "0" text selects the prompt without a price.
            text.text = "0";
            goText.SetActive(false);
            FreeOfCharge.SetActive(true);
        }
        if(json.ContainsKey("diamond"))
        {
            Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
            Messenger.Broadcast("diamondNum");
        }
        StartCoroutine(startLoadArm((string)json["ids"]));
    }

    private IEnumerator startLoadArm(string ids)
    {
        // RemoveEmptyEntries drops blanks, so "4,9," yields two ids. Row i of the recruit list
        // shows id i, so the list needs at least as many child rows as there are ids, or GetChild
        // throws.
        string[] idList = ids.Split(new[] { ','}, StringSplitOptions.RemoveEmptyEntries);
        for (int i=0;i< idList.Length; i++)
        {
            SoldierInfo info =Singleton<GsGameData>.Instance.soldierCfg_2[int.Parse(idList[i])];
            // The recruit tab's own list: listPanel moves to the ship tab when it opens meanwhile.
            Transform trans = armPanel.Find("listPanel").GetChild(i);
            trans.gameObject.SetActive(true);
            // The id is stored in the row name as "arm_<id>", which OnArmInfo splits on '_' to
            // read it back.
            trans.name = "arm_" + info.id;
            EventTriggerListener.Get(trans.gameObject).onClick = OnArmInfo;
            Button btn = trans.GetChild(0).GetComponent<Button>();
            // Encodes purchase data as "btn_<price>_<pricetype>_<id>". For example, "btn_500_1_7"
            // gives OnClickRecruit a price of 500, type 1 and id 7. The Find calls below use this
            // new name as part of the path.
            btn.name = "btn_" + info.price + "_" + info.pricetype +"_"+info.id;
            EventTriggerListener.Get(btn.gameObject).onClick = OnClickRecruit;
            // pricetype indexes SpOfprice, so it must be below that array's length.
            trans.Find(btn.name + "/image").GetComponent<Image>().sprite = SpOfprice[info.pricetype];
            trans.Find(btn.name + "/Text").GetComponent<Text>().text = info.price.ToString();
            trans.Find("name").GetComponent<Text>().text = info.name;
            trans.Find("head/icon").GetComponent<Image>().sprite= Singleton<GsResourceManager>.Instance.IconArms["pic_"+info.armid];
            setLevel(trans.Find("level"), 1);
            trans.gameObject.SetActive(true);
            // Yields once per row, so the filling is spread over frames.
            yield return 0;
        }
        yield return new WaitForSeconds(0.1f);
        //新手引导（招募兵种的引导）
        if (Singleton<GsGameData>.Instance.nStep == 3 || Singleton<GsGameData>.Instance.nStep == 2)
        {
            // Steps 2 and 3 both settle on 3, and the guide starts 0.1 s after the rows are drawn,
            // so it points at rows that are already filled.
            Singleton<GsGameData>.Instance.nStep = 3;
            Singleton<ToolCode>.Instance.StartGuide();
        }
        StopCoroutine(startLoadArm(ids));
    }
    //军队介绍
    private void OnArmInfo(GameObject go)
    {
        // Row descriptions stay closed until guide step 4.
        if(Singleton<GsGameData>.Instance.nStep<4)
        {
            return;
        }
        this.ArmInfo.SetActive(true);
        string[] str = go.name.Split('_');
        SoldierInfo info = Singleton<GsGameData>.Instance.soldierCfg_2[int.Parse(str[1])];
        ArmText.text = info.desc;
    }
    public void OnClickArmClose()
    {
        this.ArmInfo.SetActive(false);
    }
    /// <summary>
    /// Hides the "img" child of stars 1 through level and shows it for the rest, up to 10. With
    /// level 1, star_1/img is hidden and star_2 to star_10 show theirs. All ten star_n children
    /// must exist.
    /// </summary>
    private void setLevel(Transform trans, int level)
    {
        for (int i = 0; i < level; i++)
        {
            trans.Find("star_" + (i + 1) + "/img").gameObject.SetActive(false);
        }
        for (int i = level; i < 10; i++)
        {
            trans.Find("star_" + (i + 1) + "/img").gameObject.SetActive(true);
        }
    }
    private void OnClickFlushArm(GameObject go)
    {
        // The price is read back from the label set by the list handler, so it reflects the real
        // cost only after a list reply has arrived.
        if(Singleton<GsGameData>.Instance.player.diamond<int.Parse(text.text))
        {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足");
            return;
        }
        if (text.text == "0")
        {
            flushPrompt = "是否进行刷新？";
        }
        else
        {
            flushPrompt = "是否消耗" + text.text + "钻石进行刷新?";
        }
        // The flush "1" request is sent only after the player confirms.
        Singleton<UIManager>.Instance.ShowMessageBox(flushPrompt, 0, delegate (GameObject b)
        {
            table.Clear();
            table.Add("flush", "1");
            Singleton<GsGameNet>.Instance.GetGameData("flusharm", table);
            Singleton<UIManager>.Instance.StartWaiting(0);
        });
        
    }

    //兵船建造界面
    private void OnClickDock()
    {
        // Mirrors OnClickJiuGuna for the ship panel: the shared fields now point at the ship
        // controls, and the refresh button calls OnClickFlushBoat.
        armPanel.gameObject.SetActive(false);
        boatPanel.gameObject.SetActive(true);
        btn_buyarm.transform.Find("Image").gameObject.SetActive(true);
        btn_buyboat.transform.Find("Image").gameObject.SetActive(false);
        listPanel = boatPanel.Find("listPanel");
        btn_flush = boatPanel.Find("btn_flush").GetComponent<Button>();
        goText = boatPanel.Find("btn_flush/text").gameObject;
        FreeOfCharge = boatPanel.Find("btn_flush/FreeOfCharge").gameObject;
        text = boatPanel.Find("btn_flush/text/Text").GetComponent<Text>();
        EventTriggerListener.Get(btn_flush.gameObject).onClick = OnClickFlushBoat;
        table.Clear();
        table.Add("flush", "0");
        Singleton<GsGameNet>.Instance.GetGameData("flushboat", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }

    private void OnLoadBoatList(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        for (int i = 0; i < listPanel.childCount; i++)
        {
            listPanel.GetChild(i).gameObject.SetActive(false);
        }

        if ((int)json["flush"] > 0)
        {
            goText.SetActive(true);
            text.text = json["flushprice"].ToString();
            FreeOfCharge.SetActive(false);
        }
        else
        {
            text.text = "0";
            goText.SetActive(false);
            FreeOfCharge.SetActive(true);
        }
        if (json.ContainsKey("diamond"))
        {
            Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
            Messenger.Broadcast("diamondNum");
        }

        StartCoroutine(startLoadBoat((string)json["ids"]));
    }
   
    private IEnumerator startLoadBoat(string ids)
    {
        string[] idList = ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < idList.Length; i++)
        {
            BoatInfo info = Singleton<GsGameData>.Instance.boatCfg[int.Parse(idList[i])];
            // Rows are looked up under boatPanel directly. The buy button is the row's second
            // child, and its name uses the same "btn_<price>_<pricetype>_<id>" layout that
            // OnClickBuild reads.
            Transform trans = boatPanel.Find("listPanel").GetChild(i);
            trans.gameObject.SetActive(true);
            trans.Find("boat").GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconBoats[info.icon];
            trans.Find("name").GetComponent<Text>().text = info.name;
            Button btn = trans.GetChild(1).GetComponent<Button>();
            btn.name = "btn_" + info.price + "_" + info.pricetype +"_"+info.id;
            btn.transform.Find("price/image").GetComponent<Image>().sprite = SpOfprice[info.pricetype];
            btn.transform.Find("price/Text").GetComponent<Text>().text = info.price.ToString();
            EventTriggerListener.Get(btn.gameObject).onClick = OnClickBuild;
            trans.gameObject.SetActive(true);
            yield return 0;
        }
        StopCoroutine(startLoadBoat(ids));
    }
   
    private void OnClickFlushBoat(GameObject go)
    {
        if (Singleton<GsGameData>.Instance.player.diamond < int.Parse(text.text))
        {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足");
            return;
        }
        if(text.text =="0")
        {
            flushPrompt = "是否进行刷新？";
        }
        else
        {
            flushPrompt = "是否消耗" + text.text + "钻石进行刷新?";
        }
        // Unlike the recruit refresh, no waiting indicator is started here, though OnLoadBoatList
        // still calls EndWaiting.
        Singleton<UIManager>.Instance.ShowMessageBox(flushPrompt, 0, delegate (GameObject b)
        {
            table.Clear();
            table.Add("flush", "1");
            Singleton<GsGameNet>.Instance.GetGameData("flushboat", table);
        });
    }
    private void OnClickRecruit(GameObject go)
    {
        // Refused once propArmData holds as many entries as player.Warehouse.
        if (Singleton<GsGameData>.Instance.player.Warehouse <= Singleton<GsGameData>.Instance.propArmData.Count)
        {
            Singleton<UIManager>.Instance.ShowMessage("兵营仓库已达上限，请升级仓库后购买");
            return;
        }
        string[] str = go.name.Split('_');
        // The clicked button's parent is the item row, which OnCompleteRecruit hides after the
        // purchase reply.
        currentObj = go.transform.parent.gameObject;
        int price = int.Parse(str[1]);
        int priceType = int.Parse(str[2]);
        // priceType 0 is checked against gold and 1 against diamonds; any other type skips both
        // checks.
        if (priceType == 0 && Singleton<GsGameData>.Instance.player.gold < price)
        {
            Singleton<UIManager>.Instance.ShowMessage("金币不足");
            return;
        }
        if (priceType == 1 && Singleton<GsGameData>.Instance.player.diamond < price)
        {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足");
            return;
        }
        // IsPrompt[2] chooses between a confirmation dialog and buying at once; both paths send
        // the same "buyarm" request with the id from str[3].
        if (Singleton<GsGameData>.Instance.IsPrompt [2])
        {
            Singleton<UIManager>.Instance.ShowMessageBox("是否消耗" + price + (priceType == 0 ? "金币" : "钻石") + "进行购买?", 2, delegate (GameObject e)
            {
                Singleton<UIManager>.Instance.StartWaiting(0);
                table.Clear();
                table.Add("id", str[3]);
                Singleton<GsGameNet>.Instance.GetGameData("buyarm", table);
                //新手引导（）
                if (Singleton<GsGameData>.Instance.nStep == 3)
                {
                    // At guide step 3 the guide advances right after the purchase request is sent,
                    // inside the dialog callback.
                    Singleton<ToolCode>.Instance.RQGuide();
                }
            });
        }
        else
        {
            Singleton<UIManager>.Instance.StartWaiting(0);
            table.Clear();
            table.Add("id", str[3]);
            Singleton<GsGameNet>.Instance.GetGameData("buyarm", table);
        }

    }
    
    private void OnCompleteRecruit(JsonData json)
    {
        if(currentObj != null)
        {
            currentObj.SetActive(false);
        }
        PropInfo info = new PropInfo
        {
            id = (int)json["id"],
            level = (int)json["level"],
            armid = (int)json["armid"],
            mood = (int)json["mood"],
            isUsed = 0
        };
        // soldierCfg_1 is keyed "<armid>_<level>". For example, armid 12 at level 1 reads key
        // "12_1", used here for the type and below for the banner name.
        info.type = Singleton<GsGameData>.Instance.soldierCfg_1[info.armid + "_" + info.level].soldierType;
        Singleton<GsGameData>.Instance.propArmData.Add(info.id, info);
        // Each currency field is overwritten only when the reply carries it, then broadcast so the
        // counters refresh.
        if (json.ContainsKey("diamond"))
        {
            Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
            Messenger.Broadcast("diamondNum");
        }
        if (json.ContainsKey("gold"))
        {
            Singleton<GsGameData>.Instance.player.gold = (int)json["gold"];
            Messenger.Broadcast("glodNum");
        }
        OnCompleteBuy(1, Singleton<GsGameData>.Instance.soldierCfg_1[info.armid + "_" + info.level].name);
        Singleton<UIManager>.Instance.ShowMessage("购买成功");
        currentObj = null;
        Singleton<UIManager>.Instance.EndWaiting();
    }
    private void OnClickBuild(GameObject go)
    {
      
        // Reads the same name layout as OnClickRecruit, but with no warehouse limit and always
        // through a confirmation dialog.
        string[] str = go.name.Split('_');
        currentObj = go.transform.parent.gameObject;
        Debug.Log(str[2]);
        int price = int.Parse(str[1]);
        int priceType = int.Parse(str[2]);
        if (priceType == 0 && Singleton<GsGameData>.Instance.player.gold < price)
        {
            Singleton<UIManager>.Instance.ShowMessage("金币不足");
            return;
        }
        if (priceType == 1 && Singleton<GsGameData>.Instance.player.diamond < price)
        {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足");
            return;
        }
        Singleton<UIManager>.Instance.ShowMessageBox("是否消耗" + price + (priceType == 0 ? "金币" : "钻石") + "进行购买?", 0, delegate (GameObject e)
        {
            table.Clear();
            table.Add("id", str[3]);
            Singleton<GsGameNet>.Instance.GetGameData("buyboat", table);
            //新手引导（）
            if (Singleton<GsGameData>.Instance.nStep == 5)
            {
                Singleton<ToolCode>.Instance.RQGuide();
            }
        });
        
    }
    private void OnCompleteBuild(JsonData json)
    {
        if(currentObj != null)
        {
            currentObj.SetActive(false);
        }
        int boatId = (int)json["id"];
        // The reply's id both goes into propBoatData and serves as the boatCfg key for the banner
        // name.
        Singleton<GsGameData>.Instance.propBoatData.Add(boatId);
        if (json.ContainsKey("diamond"))
        {
            Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
            Messenger.Broadcast("diamondNum");
        }
        if (json.ContainsKey("gold"))
        {
            Singleton<GsGameData>.Instance.player.gold = (int)json["gold"];
            Messenger.Broadcast("glodNum");
        }
        OnCompleteBuy(2,Singleton<GsGameData>.Instance.boatCfg[boatId].name);
        Singleton<UIManager>.Instance.ShowMessage("购买成功");
        currentObj = null;
    }

    void OnCompleteBuy (int type, string name)
    {
        // Cancelling the pending Hide means a second purchase within 2 seconds keeps its banner
        // for a full 2 seconds instead of losing it early.
        CancelInvoke("Hide");
        createboat.SetActive(true);
        Image img = createboat.transform.Find("blackImage").GetComponent<Image>();
        Text text = img.transform.Find("messageText").GetComponent<Text>();
        if(type == 1)
        {
            text.text = "欢迎"+name+"加入我们！";
        }
        else
        {
            text.text = "新船("+name+")已经被运送到港口啦！";
        }
        // The banner is 270 narrower than the text's preferred width; a preferred width of 500
        // gives a sizeDelta of (230, -30).
        bannerSize.x = text.preferredWidth - 270f;
        img.GetComponent<RectTransform>().sizeDelta = bannerSize;
        Invoke("Hide", 2f);
    }

    private void Hide()
    {
        createboat.SetActive(false);
    }
    /// <summary>
    /// Clears the request table and drops the four listeners registered in Awake, after the base
    /// cleanup.
    /// </summary>
    public override void OnDestory()
    {
        base.OnDestory();
        table.Clear();
        Messenger.RemoveListener<JsonData>("getarmlist", OnLoadArmList);
        Messenger.RemoveListener<JsonData>("getboatlist", OnLoadBoatList);
        Messenger.RemoveListener<JsonData>("buyarm", OnCompleteRecruit);
        Messenger.RemoveListener<JsonData>("buyboat", OnCompleteBuild);
    }
}
