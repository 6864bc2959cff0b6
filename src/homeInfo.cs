/*
 * Drives one character card on the home screen. HomeInfoInit copies a GirlInfo into fields. For an
 * owned character it fills in the description, icon and level and wires the upgrade and bonus
 * buttons; for other characters it shows the unlock condition, the progress and an activate
 * button. Upgrade and bonus requests go out through GsGameNet, and the replies arrive as
 * "upgrademeizi" and "usedmeizi" messages, which update this card, the shared girlList and the
 * player's currencies. Update shows the bonus cooldown, 21600 timestamp units after the last use,
 * and restores the ready look when it expires. OnClickActivate builds a payment body that depends
 * on the platform and passes it to PlatformSDK.Pay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using Assets.Scripts.Game.Framework;

public class homeInfo : MonoBehaviour {
    public GameObject goOpen;
    public GameObject goNotActivated;
    public GameObject goProgress;
    public Transform tUpLevel;//等级提升
    public Button btnFoster;
    public Button btnActivate;
    public Button btnUseGirl;
    public Button btnFoster1;
    public Button btnEat;
    public Image head;
    public Text tExplain;//说明
    public Text tNOExplain;//未开启说明
    public Text information;
    public Text tLevel;//等级
    public Text maxnum;//达成总数
    public Text curnum;//当前数量
    private string id;//人物id
    private int price;//激活价格
    private int upprice;//升级价格
    private int uppriceType;//升级价格类型
    /// <summary>
    /// The diamond amount named in the activation prompt.
    /// </summary>
    private int givePric;
    /// <summary>
    /// Cached current level, compared with the level caps and refreshed by each upgrade reply.
    /// </summary>
    private int nlevel;
    private bool IsLevel = true;//升级冷却时间
    /// <summary>
    /// Request parameters, reused and cleared before each request.
    /// </summary>
    private Hashtable table;
    private string effect; //影响
    private int effectType;
    /// <summary>
    /// Timestamp of the last bonus use, the base of the countdown.
    /// </summary>
    private int nTime;
    private int currentTime;
    public Text teTime;
    /// <summary>
    /// True means the cooldown has passed and the bonus can be used. While it is false, Update
    /// rewrites the countdown text every frame and sets it back to true when a shown countdown ends.
    /// </summary>
    private bool IsUse;

    private AudioSource cameraSource;
    public Image imEat;
    public Image imUseGirl;
    /// <summary>
    /// Sprite indices as used below: 0 and 1 are the button background for ready and cooling. 2 and
    /// 3 are the use-girl icon for ready and cooling. 5 and 4 are the eat icon for ready and
    /// cooling.
    /// </summary>
    public Sprite[] sprite;
    public GameObject redPoint;
    public GameObject eatRedPoint;
    void Awake()
    {
        table = new Hashtable();
        // Each card registers its own listeners, so every card receives every reply; the handlers
        // filter by id.
        Messenger.AddListener<JsonData>("upgrademeizi", OnmeiziInfo);
        Messenger.AddListener<JsonData>("usedmeizi", OnUsemeizi);
        // Needs a scene object named "Main Camera" with an AudioSource; sounds from the replies
        // play on it.
        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
    }

    public void HomeInfoInit(GirlInfo info)
    {
        id = info.id;
        price = info.price;
        uppriceType = info.uppriceType;
        upprice = info.upprice;
        givePric = info.givePric;
        nlevel = info.level;
        effect = info.effect;
        effectType = info.effectType;

        // With isme equal to 1 the card is shown open. Any other value takes the not-activated
        // branch.
        if (info.isme == 1)
        {
            goOpen.SetActive(true);
            
            // For these effect types the value is treated as a fraction and shown as a percentage,
            // so 0.5 becomes "50%". Other types append the raw number.
            if (info.effectType == 2 || info.effectType == 3 || info.effectType == 4 || info.effectType == 6 || info.effectType == 7 || info.effectType == 9 || info.effectType == 10)
            {
                tExplain.text = info.effect + Convert(info.effectvalue);
            }
            else
            {
                tExplain.text = info.effect + info.effectvalue;
            }
            
            head.sprite = Singleton<GsResourceManager>.Instance.IconGirl[info.icon];
            tLevel.text = info.level.ToString();
            information.text = info.information;
            // These three ids get a bonus button: mz1008 uses btnEat, the other two btnUseGirl,
            // and all three use btnFoster. Every other id uses btnFoster1 only.
            if (info.id == "mz1005" || info.id == "mz1008" || info.id == "mz1012")
            {
                if (info.id == "mz1008")
                {
                    btnEat.gameObject.SetActive(true);
                    btnEat.onClick.AddListener(OnClickUseGirl);
                }
                else
                {
                    btnUseGirl.gameObject.SetActive(true);
                    btnUseGirl.onClick.AddListener(OnClickUseGirl);
                }
                btnFoster.gameObject.SetActive(true);
                btnFoster.onClick.AddListener(OnClickFoster);
                if (info.lastusedtime > 0)
                {
                    // The bonus is ready only when more than 21600 units have passed. With now at
                    // 100000 and last use at 78400 the difference is exactly 21600, so the button
                    // is still cooling and the countdown shows 0.
                    IsUse = ((int)(Singleton<ToolCode>.Instance.ConvertDateTimeInt(System.DateTime.Now)) - info.lastusedtime) > 21600 ? true : false;
                    nTime = info.lastusedtime;
                    if (IsUse)
                    {
                        if (info.id == "mz1008")
                        {
                            imEat.sprite = sprite[0];
                            imEat.transform.GetChild(0).GetComponent<Image>().sprite = sprite[5];
                            eatRedPoint.SetActive(true);
                        }
                        else
                        {
                            imUseGirl.sprite = sprite[0];
                            imUseGirl.transform.GetChild(0).GetComponent<Image>().sprite = sprite[2];
                            redPoint.SetActive(true);
                        }
                        teTime.gameObject.SetActive(false);
                    }
                    else
                    {
                        if (info.id == "mz1008")
                        {
                            imEat.sprite = sprite[1];
                            imEat.transform.GetChild(0).GetComponent<Image>().sprite = sprite[4];
                            eatRedPoint.SetActive(false);
                        }
                        else
                        {
                            imUseGirl.sprite = sprite[1];
                            imUseGirl.transform.GetChild(0).GetComponent<Image>().sprite = sprite[3];
                            redPoint.SetActive(false);
                        }
                        teTime.gameObject.SetActive(true);

                    }

                }
                else if (info.lastusedtime == 0)
                {
                    teTime.gameObject.SetActive(false);
                }
            }
            else
            {
                btnFoster1.gameObject.SetActive(true);
                btnFoster1.onClick.AddListener(OnClickFoster);
            }
        }
        else
        {
            // Canopend 1 wires the paying activation; otherwise the button only shows a message.
            if (info.state.canopend == 1)
            {
                btnActivate.onClick.AddListener(OnClickActivate);
            }
            else
            {
                
                btnActivate.onClick.AddListener(OnClickNOActivate);
            }
            tNOExplain.text = info.condition;
            goProgress.SetActive(true);
            goNotActivated.SetActive(true);
            maxnum.text = info.state.maxnum.ToString();
            curnum.text = info.state.curnum.ToString();
        }

    }
    /// <summary>
    /// Multiplies by 100 and appends a percent sign, for example 0.25 gives "25%".
    /// </summary>
    private string Convert(float num)
    {
        return num * 100 + "%";
        
    }
    /// <summary>
    /// 点击培养按钮
    /// </summary>
    public void OnClickFoster()
    {
        // Any pending hide of the level-up banner is cancelled and the banner is hidden at once.
        // This happens even when the click is then rejected.
        if (IsInvoking("OnUpLevelShow"))
        {
            this.CancelInvoke("OnUpLevelShow");
        }
        OnUpLevelShow();
        //判断冷却时间
        if (!IsLevel)
        {
            Singleton<UIManager>.Instance.ShowMessage("点击的太快了！！");
            return;
        }
        // The level cap is 50 for mz1008 and 200 for the others. It is checked by equality against
        // the cached nlevel.
        if (id == "mz1008")
        {
            if (nlevel == 50)
            {
                Singleton<UIManager>.Instance.ShowMessage("等级已达到上限，无法升级");
                return;
            }
            
        }
        else
        {
            if (nlevel == 200)
            {
                Singleton<UIManager>.Instance.ShowMessage("等级已达到上限，无法升级");
                return;
            }
        }
        // The prompt names the cost and the next level. Currency is checked and deducted locally
        // in the confirm callback before the request is sent. An uppriceType of 1 means gold, and
        // any other value means diamonds.
        Singleton<UIManager>.Instance.ShowMessageBox("是否消耗" + upprice + (uppriceType == 1 ? "金币" : "钻石") + "\n升级至等级" + (nlevel + 1), 0,
                    delegate(GameObject b)
                    {
                        if (uppriceType == 1)
                        {
                            if (Singleton<GsGameData>.Instance.player.gold < upprice)
                            {
                             Singleton<UIManager>.Instance.ShowMessage("金币不足！"); 
                                return;
                            }
                            Singleton<GsGameData>.Instance.player.gold -= upprice;
                        }
                        else
                        {
                            if (Singleton<GsGameData>.Instance.player.diamond < upprice)
                            {
                                Singleton<UIManager>.Instance.ShowMessage("钻石不足！");
                                return;
                            }
                            Singleton<GsGameData>.Instance.player.diamond -= upprice;
                       
                        }

                        table.Clear();
                        table.Add("meiziid", id.ToString());
                        Singleton<GsGameNet>.Instance.GetGameData("upgrademeizi", table);
                        Singleton<UIManager>.Instance.StartWaiting();
                        // Set only after the request is sent, so a rejected payment leaves the
                        // button usable.
                        IsLevel = false;
                        // When the novice guide is not active and the guide step is 24, the guide
                        // advances.
                        if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep == 24)
                        {
                            Singleton<ToolCode>.Instance.RQGuide();
                        }
             
                        
          
                    }, null);

    }
    /// <summary>
    /// 点击激活女人
    /// </summary>
    public void OnClickActivate()
    {
        // The prompt shows the price and the diamond reward. Confirming builds the order fields
        // and calls PlatformSDK.Pay.
        Singleton<UIManager>.Instance.ShowMessageBox("获得人物需要支付" + price + "元同时她会给你带来" + givePric + "钻石", 0,
                        delegate(GameObject b)
                        {
                            string pay_for = price.ToString();
                            string roleId = Singleton<GsGameData>.Instance.useraccount.userName;
                            string rolename = "家园人物";
                            string server_id = Singleton<GsGameData>.Instance.serverCode;
                            // The order code is the prefix followed by local time to the
                            // millisecond in the form yyyyMMddHHmmssfff.
                            string out_trade_code = "BDJT" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff"); //订单号
                            string token = PlatformSDK.token;
                            string bodyKey = "BDJT";
                            string Pid = id;
                            string _body = string.Empty;
                            // The server name is looked up by the current server code and is also
                            // passed to Pay.
                            string serverName = Singleton<GsGameData>.Instance.dicServerInfo[Singleton<GsGameData>.Instance.serverCode].serverName;
                            print("服务器编号" + server_id + "服务器名称" + serverName);
                            // For one platform value the price string is mapped to a fixed product
                            // id. A price missing from the table keeps Pid as the character id.
                            if (Singleton<GsGameData>.Instance.platform == "lenovo")
                            {
                                switch (pay_for)
                                {
                                    case "1":
                                        Pid = "163104";
                                        break;
                                    case "6":
                                        Pid = "161664";
                                        break;
                                    case "30":
                                        Pid = "163105";
                                        break;
                                    case "98":
                                        Pid = "163106";
                                        break;
                                    case "198":
                                        Pid = "163107";
                                        break;
                                    case "328":
                                        Pid = "163108";
                                        break;
                                    case "648":
                                        Pid = "163109";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // The body is pipe-joined without the order code, pipe-joined with it,
                            // or comma-joined in a different order. A platform not listed leaves
                            // _body empty.
                            switch (Singleton<GsGameData>.Instance.platform)
                            {
                                case "xiaomi":
                                case "dangle":
                                    _body = bodyKey + "|" + server_id + "|" + roleId + "|" + Pid;
                                    break;
                                case "huawei":
                                case "lenovo":
                                case "oppo":
                                case "vivo":
                                case "meizu":
                                case "baidu":
                                case "aligames":
                                    _body = bodyKey + "|" + server_id + "|" + roleId + "|" + Pid + "|" + out_trade_code;
                                    break;
                                case "360":
                                    _body = server_id + "," + bodyKey + "," + Pid;
                                    break;
                            }
                            print("body:" + _body);
                            PlatformSDK.Pay(bodyKey, pay_for, rolename, _body, out_trade_code, server_id, serverName, roleId, token, Pid);
                        }, null);
    }
    public void OnClickNOActivate()
    {
        Singleton<UIManager>.Instance.ShowMessage("人物开启条件尚未达成");
    }
    /// <summary>
    /// 使用女人功能
    /// </summary>
    public void OnClickUseGirl()
    {
        // The request is sent straight away. OnUsemeizi applies the cooldown look and the rewards
        // when the reply arrives.
        table.Clear();
        table.Add("meiziid", id.ToString());
        Singleton<GsGameNet>.Instance.GetGameData("usedmeizi", table);
        Singleton<UIManager>.Instance.StartWaiting();
    }
    void Update()
    {
        // Refreshed every frame, because the expiry test below and the countdown both use it.
        currentTime = (int)Singleton<ToolCode>.Instance.ConvertDateTimeInt(System.DateTime.Now);
        if (!IsUse)
        {
            // The remaining time is nTime + 21600 - currentTime; with nTime 1000 and currentTime
            // 2000, 20600 goes to the formatter.
            teTime.text = Singleton<ToolCode>.Instance.GenerateCoolDownTime_hms((nTime + 21600) - currentTime);
            // When a shown cooldown runs out, the bonus is ready again, with the look HomeInfoInit gives it.
            if (teTime.gameObject.activeSelf && currentTime - nTime > 21600)
            {
                IsUse = true;
                teTime.gameObject.SetActive(false);
                Image im = id == "mz1008" ? imEat : imUseGirl;
                im.sprite = sprite[0];
                im.transform.GetChild(0).GetComponent<Image>().sprite = sprite[id == "mz1008" ? 5 : 2];
                (id == "mz1008" ? eatRedPoint : redPoint).SetActive(true);
            }
        }
       
    }
    /// <summary>
    /// Every card runs this handler for any upgrade reply, so each one ends the waiting screen and
    /// plays the sound. Only the card with the matching id updates its own fields and text, but
    /// every card updates matching girlList entries and resets IsLevel.
    /// </summary>
    private void OnmeiziInfo(JsonData json)
    {

        Singleton<UIManager>.Instance.EndWaiting();
        //添加声音
        Singleton<SoundManage>.Instance.playAudio(cameraSource, "level");
        GirlInfo info = JsonUtility.FromJson<GirlInfo>(json.ToJson());
        if (info.id == id)
        {

            uppriceType = info.uppriceType;
            upprice = info.upprice;

            nlevel = info.level;

            // The effect type and text come from the values cached at init, combined with the new
            // effect value.
            if (effectType == 2 || effectType == 3 || effectType == 4 || effectType == 6 || effectType == 7 || effectType == 9 || effectType == 10)
            {
                tExplain.text = effect + Convert(info.effectvalue);
            }
            else
            {
                tExplain.text = effect + info.effectvalue;
            }
            tUpLevel.gameObject.SetActive(true);
            // The banner shows now, the level text changes at 1.8 s and the banner hides at 2.2 s.
            this.Invoke("OnUpLevelShow", 2.2f);
            this.Invoke("ChangeLevel", 1.8f);
        }
        foreach (var item in Singleton<GsGameData>.Instance.girlList)//变更列表
        {
            if (item.id == info.id)
            {
                item.uppriceType = info.uppriceType;
                item.upprice = info.upprice;
                item.level = info.level;
                item.effectvalue = info.effectvalue;
            }
        }
        // This is reset whatever the id, so a reply for any character unblocks this card's
        // upgrade.
        IsLevel = true;
    }
    private void OnUpLevelShow()
    {
        tUpLevel.gameObject.SetActive(false);
    }
    private void ChangeLevel()
    {
        tLevel.text = nlevel.ToString();
    }

    //返回成功 直接修改界面 然后关闭等待界面
    private void OnUsemeizi(JsonData json)
    {

        Singleton<UIManager>.Instance.EndWaiting();
        int gold = 0;
        int diamond = 0;
        if (json["meiziid"].ToString() == id)
        {
            //添加当前的时间给修改掉
            for (int i = 0; i < Singleton<GsGameData>.Instance.girlList.Count; i++)
            {
                if (Singleton<GsGameData>.Instance.girlList[i].id == id)
                {
                    Singleton<GsGameData>.Instance.girlList[i].lastusedtime = (int)json["lastusedtime"];
                }
            }

            nTime = (int)json["lastusedtime"];
            if (id == "mz1008")
            {
                imEat.sprite = sprite[1];
                imEat.transform.GetChild(0).GetComponent<Image>().sprite = sprite[4];
                eatRedPoint.SetActive(false);
               
            }
            else
            {
                imUseGirl.sprite = sprite[1];
                imUseGirl.transform.GetChild(0).GetComponent<Image>().sprite = sprite[3];
                redPoint.SetActive(false);
            }
            // IsUse is set to false only when the label was hidden; a card that is already
            // counting down just continues from the new nTime.
            if (!teTime.gameObject.activeInHierarchy)
            {
                teTime.gameObject.SetActive(true);
                IsUse = false;
            }
            gold = (int)json["gold"];
            if (gold > 0)
            {
                Singleton<UIManager>.Instance.ShowMessage("获得金币：" + gold);
                Singleton<GsGameData>.Instance.player.gold += gold;
            }
             diamond = (int)json["diamond"];
            if (diamond > 0)
            {
                Singleton<UIManager>.Instance.ShowMessage("获得钻石：" + diamond);
                Singleton<GsGameData>.Instance.player.diamond += diamond;
               
          
            }
 
    
            int dMood = 0;
            //修改小兵的状态
            for (int i = 0; i < json["list"].Count; i++)
            {
                PropInfo info = JsonUtility.FromJson<PropInfo>(json["list"][i].ToJson());
                foreach (var item in Singleton<GsGameData>.Instance.propArmData.Values)
                {
                    if (info.id == item.id)
                    {
                        // DMood keeps the difference of the last matched entry only. With two
                        // entries whose moods rose by 5 and 3, the message reports 2 soldiers and
                        // 3 points.
                        dMood = info.mood - item.mood;
                        item.mood = info.mood;

                    }
                }
            }
            if (json["list"].Count > 0)
            {
                Singleton<UIManager>.Instance.ShowMessage("随机恢复" + json["list"].Count + "个小兵" + dMood + "点心情！");

            }
            Singleton<SoundManage>.Instance.playAudio(cameraSource, "gold");
        }
    }
    /// <summary>
    /// Removes the message listeners and the handlers on btnActivate, btnFoster and btnUseGirl.
    /// Removing a handler that was never added has no effect.
    /// </summary>
    public void OnDestroy()
    {
        Messenger.RemoveListener<JsonData>("upgrademeizi", OnmeiziInfo);
        Messenger.RemoveListener<JsonData>("usedmeizi", OnUsemeizi);
        btnActivate.onClick.RemoveListener(OnClickActivate);
        btnActivate.onClick.RemoveListener(OnClickNOActivate);
        btnFoster.onClick.RemoveListener(OnClickFoster);
        btnUseGirl.onClick.RemoveListener(OnClickUseGirl);
        table.Clear();
    }
}
