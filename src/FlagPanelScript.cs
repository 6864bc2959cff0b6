/*
 * Lets the player browse flags by camp type and buy one with diamonds. Start turns on the tab for
 * the player's faceType, and SelectItem rebuilds the list for the chosen tab from flagCfg, sorted
 * by price. Clicking an item previews it and stores its id in currentFlag. Save checks the camp
 * and the current flag and asks for confirmation before sending buyflag. The buyflag message then
 * applies the new face, recomputes flag hp and broadcasts the change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;

public class FlagPanelScript : GsUIForm
{
    public Toggle[] toggles;                                    //旗帜类型切换
    public Transform _content;
    public Transform infoPanel;

    public Image preBgIcon;                                     //预购旗帜背景图
    public Image preIcon;                                       //预购旗帜
    public Text flagprice;                                      //旗帜花费
    public Sprite[] fgSprite;                                   //预购旗帜背景图片

    public Button btn_cancel;                                   //放弃按钮
    public Button btn_save;                                     //保存按钮
    public Button btn_close;                                    //关闭按钮

    private Toggle currentItem;                                 //当前选择切换按钮
    /// <summary>
    /// Items now in the list, kept so a tab switch can destroy them.
    /// </summary>
    private List<GameObject> contentObjs;
    private Hashtable table;
    /// <summary>
    /// flagCfg id of the previewed flag; 0 means none is picked.
    /// </summary>
    private int currentFlag;
    public Text Hp;

    private void Awake()
    {
        Messenger.AddListener("buyflag", OnCompleteBuy);
        myParentPanel = transform;
        contentObjs = new List<GameObject>();
        table = new Hashtable();
        btn_cancel.onClick.AddListener(OnClickCancel);
        btn_close.onClick.AddListener(OnClickCancel);
        btn_save.onClick.AddListener(OnClickSave);
    }

    private void Start()
    {
        // faceType 1 opens the first tab; any other value opens the second.
        if (Singleton<GsGameData>.Instance.player.faceType == 1)
        {
            toggles[0].isOn = true;
        }
        else
        {
            toggles[1].isOn = true;
        }
    }

    public void SelectItem(Toggle go)
    {
        // Repeat calls for the same toggle are ignored; a toggle being turned off also lands here
        // with isOn false and only becomes currentItem.
        if (go == currentItem)
        {
            return;
        }
        currentItem = go;
        if (go.isOn)
        {
            infoPanel.gameObject.SetActive(false);
            // Nothing is picked in the new list: Save asks for a pick, and a click shows the flag again.
            currentFlag = 0;
            string[] goName = go.name.Split('_');

            destroyListObj(contentObjs);
            // The tab's type comes from the second part of its name: a toggle named tab_2 lists
            // the flags of type 2, cheapest first.
            var flagList = from flag in Singleton<GsGameData>.Instance.flagCfg.Values
                where flag.type == int.Parse(goName[1])
                orderby flag.price
                select flag;
            foreach (var flagInfo in flagList)
            {
                GameObject item;
                if (flagInfo.type == 1)
                {
                    item = Instantiate(Resources.Load("Prefabs/UIForms/FlagPanel/flag_item_1")) as GameObject;
                }
                else
                {
                    item = Instantiate(Resources.Load("Prefabs/UIForms/FlagPanel/flag_item_2")) as GameObject;
                }
                item.transform.SetParent(_content, false);
                // The name flag_id_type carries what OnClickItem needs: flag_12_1 is id 12 of type
                // 1.
                item.name = "flag_" + flagInfo.id + "_" + flagInfo.type;
                // Joining the content group lets only one item be on at a time.
                item.GetComponent<Toggle>().group = _content.GetComponent<ToggleGroup>();
                item.transform.Find("icon").GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[flagInfo.icon];
                item.transform.Find("icon").GetComponent<Image>().SetNativeSize();
                contentObjs.Add(item);
                EventTriggerListener.Get(item).onClick = OnClickItem;
            }
        }
    }

    private void OnClickItem(GameObject go)
    {
        string[] goName = go.name.Split('_');
        // Clicking the flag already shown does nothing.
        if (currentFlag == int.Parse(goName[1]))
        {
            return;
        }
        currentFlag = int.Parse(goName[1]);
        //旗帜背景图片
        if (int.Parse(goName[2]) == 1)
        {
            preBgIcon.sprite = fgSprite[0];
        }
        else
        {
            preBgIcon.sprite = fgSprite[1];
        }
        preIcon.sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.flagCfg[currentFlag].icon];
        preIcon.SetNativeSize();
        flagprice.text = Singleton<GsGameData>.Instance.flagCfg[currentFlag].price.ToString();
        infoPanel.gameObject.SetActive(true);
        Hp.text = Singleton<GsGameData>.Instance.flagCfg[currentFlag].addhp.ToString();
    }

    private void destroyListObj(List<GameObject> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            Destroy(list[i]);
        }
        list.Clear();
    }

    public void OnClickCancel()
    {
        OnClose(gameObject);
    }

    public void OnClickSave()
    {
        if (currentFlag != 0)
        {
            // Flags of a type other than the player's faceType are refused.
            if (Singleton<GsGameData>.Instance.flagCfg[currentFlag].type != Singleton<GsGameData>.Instance.player.faceType)
            {
                Singleton<UIManager>.Instance.ShowMessage("无法更换敌方阵营旗帜", 0f, 0f);
                return;
            }
            // The check compares icons, so a flag with the same icon as the current face is
            // refused even under another id.
            if (Singleton<GsGameData>.Instance.player.face == Singleton<GsGameData>.Instance.flagCfg[currentFlag].icon)
            {
                Singleton<UIManager>.Instance.ShowMessage("无法更换相同的旗帜", 0f, 0f);
                return;
            }
            int price = Singleton<GsGameData>.Instance.flagCfg[currentFlag].price;
            int addhp = Singleton<GsGameData>.Instance.flagCfg[currentFlag].addhp;

            // The diamond check runs only after confirmation, inside the callback, against the
            // balance at that moment.
            Singleton<UIManager>.Instance.ShowMessageBox("是否消耗" + price + "钻石进行更换? \n\n效果:战船木板生命 +" + addhp, 0, (b) =>
            {
                if (Singleton<GsGameData>.Instance.player.diamond < price)
                {
                    Singleton<UIManager>.Instance.ShowMessage("钻石不足", 0f, 0f);
                    return;
                }
                table.Clear();
                table.Add("id", currentFlag.ToString());
                Singleton<GsGameNet>.Instance.GetGameData("buyflag", table);
                Singleton<UIManager>.Instance.StartWaiting(0);
            }, null);
        }
        else
        {
            Singleton<UIManager>.Instance.ShowMessage("先选中所要购买的旗帜", 0f, 0f);
        }
    }

    private void OnCompleteBuy()
    {
        Singleton<UIManager>.Instance.EndWaiting();
        Singleton<UIManager>.Instance.ShowMessage("更换成功", 0f, 0f);
        // currentFlag is read when the reply arrives, and face becomes that flag's icon.
        Singleton<GsGameData>.Instance.player.face = Singleton<GsGameData>.Instance.flagCfg[currentFlag].icon;
        Config.Instance.GetFlagHp();

        Messenger.Broadcast("flagChange");
        Messenger.Broadcast("diamondNum");
    }

    public override void OnDestory()
    {
        // Nulls the collections and removes every listener added in Awake before the base cleanup.
        contentObjs.Clear();
        contentObjs = null;
        table.Clear();
        table = null;

        Messenger.RemoveListener("buyflag", OnCompleteBuy);
        btn_cancel.onClick.RemoveListener(OnClickCancel);
        btn_close.onClick.RemoveListener(OnClickCancel);
        btn_save.onClick.RemoveListener(OnClickSave);
        base.OnDestory();
    }
}
