/*
 * Detail panel for one owned soldier that shows its icon, quality, mood, stars and prices and lets
 * the player dismiss, feed or advance it. InitArm loads the soldier from the shared propArmData by
 * id and its stats from soldierCfg_1 under an "armid_level" key. Each button confirms through a
 * message box, checks gold locally, then sends a GsGameNet request. The replies update the shared
 * game data, the boat view and this panel. InitArm must run before any button is used, because
 * every handler reads propInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Assets.Scripts.Game.Framework;
using System.Collections;
using System.Collections.Generic;

/************************************
 * 功能：小兵信息脚本
 * *********************************/
public class ArmInfo : GsUIForm {
    public Sprite[] qualitys;
    public Sprite[] moods;

    private PropInfo propInfo;
    private SoldierInfo soldierInfo;
    private SoldierInfo nextLevelInfo;
    private Image _icon;
    private Image _mood;
    private Image _quality;
    private Transform _level;
    private Text _name;
    private Text _desc;
    private Text _eatPrice;
    private Text _upPrice;

    Hashtable table;
    private Button btn_delete;
    private Button btn_up;
    private Button btn_eat;
    private Button btn_close;

    int _currentID;
    public AudioSource Source;

    void Awake() {
        myParentPanel = transform;
        _icon = myParentPanel.Find("arminfo/icon").GetComponent<Image>();
        _quality = myParentPanel.Find("arminfo/quality").GetComponent<Image>();
        _mood = myParentPanel.Find("arminfo/mood/img").GetComponent<Image>();
        _level = myParentPanel.Find("arminfo/level");
        _name = myParentPanel.Find("arminfo/name").GetComponent<Text>();
        _desc = myParentPanel.Find("arminfo/desc").GetComponent<Text>();
        _upPrice = myParentPanel.Find("arminfo/up_price/price").GetComponent<Text>();
        _eatPrice = myParentPanel.Find("arminfo/eat_price/price").GetComponent<Text>();
        btn_delete = myParentPanel.Find("arminfo/btn_delete").GetComponent<Button>();
        btn_delete.onClick.AddListener(DoDelete);
        btn_eat = myParentPanel.Find("arminfo/btn_eat").GetComponent<Button>();
        btn_eat.onClick.AddListener(DoEat);
        btn_up = myParentPanel.Find("arminfo/btn_up").GetComponent<Button>();
        btn_up.onClick.AddListener(OnClickAdvanced);
        btn_close = myParentPanel.Find("arminfo/btn_close").GetComponent<Button>();
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
        Messenger.AddListener<JsonData>("upgradearm", OnAdvanced);
        // IsClickArm stays false while this panel is open, and OnDestory sets it back to true.
        Singleton<GsGameData>.Instance.IsClickArm = false;
    }

    void Start() {
        // This one request table is shared by every handler, and each handler clears it before
        // adding its parameters.
        table = new Hashtable();

        // Outside the novice guide, guide steps 10 and 11 both resume the guide when this panel
        // opens.
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            if (Singleton<GsGameData>.Instance.IsGuide) {
                if (Singleton<GsGameData>.Instance.nStep == 11) {
                    Singleton<ToolCode>.Instance.StartGuide();
                } else if (Singleton<GsGameData>.Instance.nStep == 10) {
                    Singleton<ToolCode>.Instance.StartGuide();
                }
            }
        }
    }
    /// <summary>
    /// 初始化小兵信息
    /// </summary>
    /// <param name="id"></param>
    public void InitArm(int id, int animStar = 0) {
        _currentID = id;
        // propArmData is keyed by the soldier's own id, while the config key joins armid and
        // level, so soldier type 5 at level 3 reads "5_3".
        propInfo = Singleton<GsGameData>.Instance.propArmData[id];
        soldierInfo = Singleton<GsGameData>.Instance.soldierCfg_1[propInfo.armid + "_" + propInfo.level];
        _icon.sprite = Singleton<GsResourceManager>.Instance.IconArms["pic_" + propInfo.armid];
        _name.text = soldierInfo.name;
        _desc.text = soldierInfo.desc;
        setMood(propInfo.mood);
        // Quality is 1-based in the config, so quality 1 selects qualitys[0].
        _quality.sprite = qualitys[soldierInfo.quality - 1];
        setLevel(propInfo.level, animStar);
        // The feeding cost grows with the mood still missing below the cap of 20. For example,
        // moodprice 10 at mood 14 costs 10 × 6 = 60.
        _eatPrice.text = ((soldierInfo.moodprice) * (20 - propInfo.mood)).ToString();
        // Level 10 is the cap. At level 10 no next-level entry is read and the price text is not
        // updated.
        if (propInfo.level + 1 <= 10) {
            _upPrice.text = Singleton<GsGameData>.Instance.soldierCfg_1[propInfo.armid + "_" + (propInfo.level + 1)].price.ToString();
        }
    }
    /// <summary>
    /// 设置等级
    /// </summary>
    /// <param name="level"></param>
    private void setLevel(int level, int animStar) {
        // Only stars 1 to level are switched on. The star whose number equals animStar also plays
        // its animation, so animStar 0 plays none.
        for (int i = 0; i < level; i++) {
            GameObject _Star = _level.Find("star_" + (i + 1) + "/star").gameObject;
            if (_Star != null) {
                _Star.SetActive(true);
                if (animStar == i + 1) {
                    _Star.GetComponent<Animation>().Play();
                }
            }
        }
    }
    /// <summary>
    /// 设置心情
    /// </summary>
    /// <param name="mood"></param>
    private void setMood(int mood) {
        // Mood bands: 1 or less uses moods[0], 2-5 moods[1], 6-10 moods[2], 11-15 moods[3], and
        // above 15 moods[4], which includes a full mood of 20.
        if (mood <= 1) {
            _mood.sprite = moods[0];
        }
        else if (mood <= 5 && mood > 1) {
            _mood.sprite = moods[1];
        }
        else if (mood > 5 && mood <= 10) {
            _mood.sprite = moods[2];
        }
        else if (mood <= 15 && mood > 10) {
            _mood.sprite = moods[3];
        }
        else {
            _mood.sprite = moods[4];
        }
    }

    //当船员被解雇后执行
    void DoDelete() {
        Singleton<UIManager>.Instance.ShowMessageBox("解雇后【" + _name.text + "】将消失,是否解雇?", 0, (i) => {
            // The soldier is removed from local data as soon as the player confirms, before the
            // "dismiss" request gets its answer.
            Singleton<GsGameData>.Instance.propArmData.Remove(propInfo.id);
            table.Clear();
            table.Add("id", propInfo.id.ToString());
            Singleton<GsGameNet>.Instance.GetGameData("dismiss", table);
        }, null);
    }
    //显示解散成功，更改UI数据
    public void OnCompleteDelete() {
        // Closes this panel, then has GsCreateBoat rebuild its UI without the dismissed soldier.
        Singleton<UIManager>.Instance.ShowMessage("解雇成功", 0f, 0f);
        OnClose(gameObject);
        Singleton<GsCreateBoat>.Instance.ReFlushUI();
    }

    /// <summary>
    /// 喂食
    /// </summary>
    void DoEat() {
        // Mood 20 is the maximum, so there is nothing to pay for.
        if (propInfo.mood == 20) {
            Singleton<UIManager>.Instance.ShowMessage("它现在挺开心的，不用吃饭", 0f, 0f);
        } else {
            int money = (soldierInfo.moodprice) * (20 - propInfo.mood);
            Singleton<UIManager>.Instance.ShowMessageBox("恢复开心值需要消耗" + money + "金币,是否加满心情?", 0, (i) => {
                // Gold is checked on the client before the request is sent. The server's reply
                // sets the final gold in OnCompleteEat.
                if (Singleton<GsGameData>.Instance.player.gold >= money) {
                    table.Clear();
                    table.Add("ids", propInfo.id.ToString());
                    Singleton<GsGameNet>.Instance.GetGameData("eat", table);
                    Singleton<SoundManage>.Instance.playAudio(Source, "eat", 2, false);
                }
                else {
                    Singleton<UIManager>.Instance.ShowMessage("金币不够无法加满船员心情", 0f, 0f);
                }
            }, null);
        }
    }
    /// <summary>
    /// 完成喂食消息后
    /// </summary>
    /// <param name="json"></param>
    public void OnCompleteEat(JsonData json) {
        Singleton<UIManager>.Instance.EndWaiting();
        Singleton<UIManager>.Instance.ShowMessage("吃饭成功，它很开心", 0f, 0f);
        // Mood is set to the cap locally and gold is taken from the reply, so the eat price shown
        // afterwards is 0.
        propInfo.mood = 20;
        Singleton<GsGameData>.Instance.player.gold = (int)json["gold"];
        setMood(propInfo.mood);
        Singleton<GsCreateBoat>.Instance.setGold();
        _eatPrice.text = ((soldierInfo.moodprice) * (20 - propInfo.mood)).ToString();
        Messenger.Broadcast("selectItem");
    }
    /// <summary>
    /// 小兵进阶
    /// </summary>
    public void OnClickAdvanced() {
        // This check must come before AdvancedPrice, which reads the config entry for level + 1.
        if (propInfo.level + 1 > 10) {
            Singleton<UIManager>.Instance.ShowMessage("小兵等级已经达到上限！", 0f, 0f);
            return;
        }
        int nGold = AdvancedPrice();
        // The price is read once, before the dialog opens. The confirm callback checks for a
        // matching soldier and enough gold at the moment of the click.
        Singleton<UIManager>.Instance.ShowMessageBox("进阶需要消耗" + nGold + "金币与一个同类型同等级小兵，是否选择进阶？", 0, (i) => {
            if (IsAdvanced()) {
                // Gold must cover the price, as for feeding.
                if (nGold <= Singleton<GsGameData>.Instance.player.gold) {
                    table.Clear();
                    table.Add("id", _currentID.ToString());
                    if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep < 11) {
                        table.Add("guideid", "10");
                    }
                    Singleton<UIManager>.Instance.StartWaiting(0);
                    // The waiting indicator started here is ended by OnAdvanced when the
                    // "upgradearm" reply arrives.
                    Singleton<GsGameNet>.Instance.GetGameData("upgradearm", table);

                    //新手引导
                    if (Singleton<GsGameData>.Instance.nStep == 10) {
                        Singleton<ToolCode>.Instance.RQGuide();
                    }

                    Singleton<SoundManage>.Instance.playAudio(Source, "ArmLevel", 2, false);
                } else {
                    Singleton<UIManager>.Instance.ShowMessage("金币不够！", 0f, 0f);
                }
            } else {
                Singleton<UIManager>.Instance.ShowMessage("兵营里没有同类型同等级的小兵！", 0f, 0f);
            }
        }, null);
    }
    /// <summary>
    /// 小兵进阶价格
    /// </summary>
    /// <returns></returns>
    private int AdvancedPrice() {
        // Also stores the next-level entry in nextLevelInfo.
        nextLevelInfo = Singleton<GsGameData>.Instance.soldierCfg_1[propInfo.armid + "_" + (propInfo.level + 1)];
        return nextLevelInfo.price;
    }
    /// <summary>
    /// 完成进阶消息后改变信息参数
    /// </summary>
    /// <param name="json"></param>
    private void OnAdvanced(JsonData json) {
        Singleton<UIManager>.Instance.EndWaiting();
        Singleton<GsGameData>.Instance.player.gold = (int)json["gold"];
        #region 去掉进阶消耗的小兵
        // The reply names the consumed soldier as delid and the upgraded one as id. delid is
        // removed from propArmData, from the attack and defend teams and from the boat's building
        // list, and then the boat is redrawn.
        if (Singleton<GsGameData>.Instance.propArmData.ContainsKey((int)json["delid"]))
        {
            Singleton<GsGameData>.Instance.propArmData.Remove((int)json["delid"]);
        }

        if (Singleton<GsGameData>.Instance.propArmData.ContainsKey((int)json["id"]))
        {
            // The level is raised by one locally to match the upgrade.
            Singleton<GsGameData>.Instance.propArmData[(int)json["id"]].level++;
        }
        //部队数据刷新
        for (int i = 0; i < Singleton<GsGameData>.Instance.attackTerms.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.attackTerms[i].code == (int)json["delid"])
            {
                Singleton<GsGameData>.Instance.attackTerms.Remove(Singleton<GsGameData>.Instance.attackTerms[i]);
            }
        }

        for (int i = 0; i < Singleton<GsGameData>.Instance.defendTerms.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.defendTerms[i].code == (int)json["delid"])
            {
                Singleton<GsGameData>.Instance.defendTerms.Remove(Singleton<GsGameData>.Instance.defendTerms[i]);
            }
        }

        //船刷新数据
        if (Singleton<GsCreateBoat>.Instance.buildObjList.ContainsKey((int)json["delid"]))
        {
            Singleton<GsCreateBoat>.Instance.buildObjList.Remove((int)json["delid"]);
        }

        Singleton<GsCreateBoat>.Instance.FlushBoat((int)json["delid"]);

        Singleton<GsCreateBoat>.Instance.setGold();
        Singleton<GsCreateBoat>.Instance.ReFlushUI();
        #endregion

        Singleton<UIManager>.Instance.ShowMessage("进阶成功！", 0f, 0f);
        // Passing the new level as animStar plays the animation on the star just earned.
        InitArm(_currentID, Singleton<GsGameData>.Instance.propArmData[(int)json["id"]].level);
        Singleton<UIManager>.Instance.EndWaiting();
    }
    /// <summary>
    /// 可否进阶
    /// </summary>
    /// <returns></returns>
    private bool IsAdvanced() {
        // Advancing needs a second soldier with a different id but the same armid and level. For
        // example, a type-5 level-3 soldier needs another type-5 level-3 soldier.
        foreach (PropInfo info in Singleton<GsGameData>.Instance.propArmData.Values) {
            if (propInfo.id != info.id && info.armid == propInfo.armid && info.level == propInfo.level) {
                return true;
            }
        }
        return false;
    }

    public override void OnDestory() {
        // Restores IsClickArm, which Awake cleared, and releases the listeners and sprite arrays
        // this panel holds.
        Singleton<GsGameData>.Instance.IsClickArm = true;
        table.Clear();
        btn_up.onClick.RemoveListener(OnClickAdvanced);
        btn_eat.onClick.RemoveListener(DoEat);
        Messenger.RemoveListener<JsonData>("upgradearm", OnAdvanced);
        qualitys = null;
        moods = null;
    }
}
