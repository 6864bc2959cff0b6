/*
 * Shows the seven-day sign-in panel and claims today's reward. Start first draws the rewards and
 * checkmarks, then sends a "sign" request when the shared data allows signing. The reply arrives
 * in OnRrgisterSuccess, which advances the sign-in count, credits the reward to the player data,
 * redraws the checkmarks and broadcasts refresh messages.
 */
using Assets.Scripts.Game.Framework;
using LitJson;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RegisterPanel : GsUIForm
{
    public Transform top;
    public Text nCount;
    public Button btn_close;
    public Sprite[] spList;
    Hashtable table;
    public Animation ani;
    void Awake()
    {
        table = new Hashtable();
        Messenger.AddListener<JsonData>("sign", OnRrgisterSuccess);
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
    }
    void Start()
    {
        RegisterInfo();
        OnClickRegister();          //默认签到
    }
    private void RegisterInfo()
    {
        // Item names are 1-based ("item_1" to "item_7"), and rewards are assigned in the
        // dictionary's value order.
        int count = 1;
        IsRegister();
        foreach (var value in Singleton<GsGameData>.Instance.DicRegister.Values)
        {
            // The seventh reward is always drawn as an arm icon, whatever its goods type, and its
            // count text is not set.
            if (count == 7)
            {
                top.Find("item_" + count + "/Box_Arm").GetComponent<ArmIcon>().Init(Singleton<GsGameData>.Instance.soldierCfg_2[value.code].armid, Singleton<GsGameData>.Instance.soldierCfg_2[value.code].level);  //第7天奖励
                break;
            }

            // A goods type matching none of these branches keeps whatever sprite the item already
            // had.
            if (value.goodstype == (int)Assets.Scripts.Game.Framework.GoodsType.Gold)
            {
                top.Find("item_" + count + "/Image").GetComponent<Image>().sprite = spList[0];
            }
            else if (value.goodstype == (int)Assets.Scripts.Game.Framework.GoodsType.Diamond)
            {
                top.Find("item_" + count + "/Image").GetComponent<Image>().sprite = spList[1];
            }
            else if (value.goodstype == (int)Assets.Scripts.Game.Framework.GoodsType.Arm)
            {
                top.Find("item_" + count + "/Image").GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconArms["pic_" + Singleton<GsGameData>.Instance.soldierCfg_2[value.code].armid];
            }
            else if (value.goodstype == (int)Assets.Scripts.Game.Framework.GoodsType.StGold)
            {
                top.Find("item_" + count + "/Image").GetComponent<Image>().sprite = spList[2];
            }
            else if (value.goodstype == (int)Assets.Scripts.Game.Framework.GoodsType.StDiamond)
            {
                top.Find("item_" + count + "/Image").GetComponent<Image>().sprite = spList[3];
            }
            // This reaches the same item by child index, so the children of top must be in item
            // order for the count to land on the right slot.
            top.GetChild(count - 1).GetChild(1).GetComponent<Text>().text = value.num.ToString();
            count++;
        }
    }

    private void IsRegister()
    {
        // Ticks the first nRegister items; for example nRegister 3 ticks items 1 to 3 and clears
        // the rest.
        for (int i = 1; i <= top.childCount; ++i)
        {
            if (i <= Singleton<GsGameData>.Instance.nRegister)
            {
                top.Find("item_" + i + "/gou").gameObject.SetActive(true);
            }
            else
            {
                top.Find("item_" + i + "/gou").gameObject.SetActive(false);
            }
        }
        nCount.text = Singleton<GsGameData>.Instance.nRegister.ToString();
    }

    public void OnClickRegister()
    {
        // With cansign not 1, nothing is sent and the panel only shows the existing state.
        if (Singleton<GsGameData>.Instance.cansign == 1)
        {
            table.Clear();
            Singleton<GsGameNet>.Instance.GetGameData("sign", table);
            // The waiting indicator is ended in OnRrgisterSuccess.
            Singleton<UIManager>.Instance.StartWaiting(0);
        }
    }

    private void OnRrgisterSuccess(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        Singleton<GsGameData>.Instance.cansign = 0;
        Singleton<GsGameData>.Instance.nRegister++;
        // Wraps the count after a full week: 8 becomes 1, so only the first item is ticked again.
        if (Singleton<GsGameData>.Instance.nRegister > 7)
        {
            Singleton<GsGameData>.Instance.nRegister = Singleton<GsGameData>.Instance.nRegister % 7;
        }
        // Plain and St gold are credited the same way, and the broadcast lets gold displays
        // refresh.
        if ((int)json["goodstype"] == (int)Assets.Scripts.Game.Framework.GoodsType.Gold || (int)json["goodstype"] == (int)Assets.Scripts.Game.Framework.GoodsType.StGold)
        {
            Singleton<UIManager>.Instance.ShowMessage("获得金币X" + (int)json["num"], 0, 0);
            Singleton<GsGameData>.Instance.player.gold += (int)json["num"];
            Messenger.Broadcast("glodNum");
        }
        else if ((int)json["goodstype"] == (int)Assets.Scripts.Game.Framework.GoodsType.Diamond || (int)json["goodstype"] == (int)Assets.Scripts.Game.Framework.GoodsType.StDiamond)
        {
            Singleton<UIManager>.Instance.ShowMessage("获得钻石X" + (int)json["num"], 0, 0);
            Singleton<GsGameData>.Instance.player.diamond += (int)json["num"];
            Messenger.Broadcast("diamondNum");
        }
        else if ((int)json["goodstype"] == (int)Assets.Scripts.Game.Framework.GoodsType.Arm)
        {
            // The arm comes back as its own JSON object, and its soldier type is looked up by the
            // "armid_level" key before it is stored under its id.
            Assets.Scripts.Game.Framework.PropInfo p = JsonUtility.FromJson<Assets.Scripts.Game.Framework.PropInfo>(json["arm"].ToJson());
            p.type = Singleton<GsGameData>.Instance.soldierCfg_1[p.armid + "_" + p.level].soldierType;
            Singleton<GsGameData>.Instance.propArmData.Add(p.id, p);
            Singleton<UIManager>.Instance.ShowMessage("获得" + p.level + "级" + Singleton<GsGameData>.Instance.soldierCfg_1[p.armid + "_" + p.level].name + "X1", 0, 0);
        }
        // Redraws the checkmarks with the new count, then plays the panel animation and refreshes
        // the sign-in red point.
        IsRegister();
        ani.Play();
        Messenger.Broadcast("RegisterRedPoint");
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<JsonData>("sign", OnRrgisterSuccess);
        table.Clear();
    }
}
