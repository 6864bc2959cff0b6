/*
 * Runs the lottery panel. Picking a card checks the remaining draws and diamonds, sends a
 * "lottery" request and remembers the picked card number. The "lottery" reply is handed with that
 * number to LuckDrawItemIcon before the flip animation plays. The refresh button returns the cards
 * to their face-down starting state for another draw. aniMask is raised when a draw starts or the
 * cards reset, and the item-icon end handlers lower it.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Game.Framework;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

public class LuckDrawPanel : GsUIForm 
{
    public Transform itemList;
    public Transform itemIconList;
    public Text dec_text;//提示文字
    public Text Count_text;//抽奖次数
    public Animation ani;
    /// <summary>
    /// One request table, cleared before each use.
    /// </summary>
    Hashtable table;
    /// <summary>
    /// Set in OnClickItem and read in LuckDrawComplete when the reply comes back.
    /// </summary>
    int CurrNum;//当前卡牌ID
    public Button btn_close;
    public GameObject aniMask;
    public Button btn_Refresh;//刷新按钮

    void Awake()
    {
        // Card-back clicks are wired once, using the children present at Awake.
        ListenBtn();
        table = new Hashtable();
        Messenger.AddListener<JsonData>("lottery", LuckDrawComplete);
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
        EventTriggerListener.Get(btn_Refresh.gameObject).onClick=OnClickUpdateUI;
    }

    void Start()
    {
        ani.Play("LuckDraw_ani");
        dec_text.text = "点击空白处返回";
        btn_Refresh.gameObject.SetActive(false);
        Count_text.text = "今日抽奖次数:" + Singleton<GsGameData>.Instance.lotterynum;
    }

    void ListenBtn()
    {
        for (int i = 0; i < itemIconList.childCount; i++)
        {
            EventTriggerListener.Get(itemIconList.GetChild(i).gameObject).onClick = OnClickItem;
        }
    }

    //刷新
    public void OnClickUpdateUI(GameObject go)
    {
        // Indexes itemList with the itemIconList count, so both lists need the same number of
        // cards.
        for (int i = 0; i < itemIconList.childCount; i++)
        {
            // Resetting the rotation puts each back face-down before the intro animation replays.
            itemIconList.GetChild(i).transform.rotation = Quaternion.identity;//卡牌旋转初始化
            itemList.GetChild(i).GetChild(2).gameObject.SetActive(false);//图标
            itemList.GetChild(i).GetChild(3).gameObject.SetActive(false);//物品名称
        }

        dec_text.text = "点击空白处返回";
        ani.Play("LuckDraw_ani");
        itemList.gameObject.SetActive(false);//重置翻卡
        btn_Refresh.gameObject.SetActive(false);
        aniMask.SetActive(true);
        Count_text.gameObject.SetActive(true);
        // lotterynum here is the value FlopEndEvent took from the last reply.
        Count_text.text = "今日抽奖次数:" + Singleton<GsGameData>.Instance.lotterynum;
    }

    void OnClickItem(GameObject go)
    {
        //点击卡牌
        if (Singleton<GsGameData>.Instance.lotterynum <= 0)
        {
            Singleton<UIManager>.Instance.ShowMessage("今日抽奖次数:" + Singleton<GsGameData>.Instance.lotterynum, 0, 0);
            return;
        }
        // Draws are free while lotterynum is 10 or more and cost 10 diamonds below that. Example:
        // lotterynum 12 takes the free branch; lotterynum 5 with 8 diamonds is rejected;
        // lotterynum 5 with 20 diamonds pays and is left with 10.
        if (Singleton<GsGameData>.Instance.player.diamond < 10 && Singleton<GsGameData>.Instance.lotterynum<10)
        {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足:10",0,0);
            return;
        }

        if (Singleton<GsGameData>.Instance.lotterynum < 10)
        {
            // IsPrompt[1] decides whether a confirmation box comes first; both paths then run the
            // same steps.
            if (Singleton<GsGameData>.Instance.IsPrompt[1])
            {
                Singleton<UIManager>.Instance.ShowMessageBox("需要消耗10钻石，是否确定翻开?", 1,
               delegate(GameObject g)
               {
                   table.Clear();
                   Singleton<GsGameNet>.Instance.GetGameData("lottery", table);
                   // Diamonds are taken locally as soon as the request is sent, without waiting
                   // for the reply.
                   Singleton<GsGameData>.Instance.player.diamond -= 10;
                   Messenger.Broadcast("diamondNum");
                   Singleton<UIManager>.Instance.StartWaiting(0);
                   aniMask.SetActive(true);
                   Count_text.gameObject.SetActive(false);
                   dec_text.text = "点击任意处刷新";
                   string[] num = go.name.Split('_');//"Item_""num"
                   // "Item_4" gives 4. This number is matched against itemList names, so back and
                   // face cards must share numbering.
                   CurrNum = int.Parse(num[1]);
               }
               , null);
            }
            else
            {
                table.Clear();
                Singleton<GsGameNet>.Instance.GetGameData("lottery", table);
                Singleton<GsGameData>.Instance.player.diamond -= 10;
                Messenger.Broadcast("diamondNum");
                Singleton<UIManager>.Instance.StartWaiting(0);
                aniMask.SetActive(true);
                Count_text.gameObject.SetActive(false);
                dec_text.text = "点击任意处刷新";
                string[] num = go.name.Split('_');//"Item_""num"
                CurrNum = int.Parse(num[1]);
            }
         
        }
        else
        {
            // Free draw: the same steps with no diamond cost.
            table.Clear();
            Singleton<GsGameNet>.Instance.GetGameData("lottery", table);
            Singleton<UIManager>.Instance.StartWaiting(0);
            aniMask.SetActive(true);
            Count_text.gameObject.SetActive(false);
            dec_text.text = "点击任意处刷新";
            string[] num = go.name.Split('_');//"Item_""num"
            CurrNum = int.Parse(num[1]);
        }
    }

	//网络数据返回
    void LuckDrawComplete(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        // FlopComplete has to receive the data before Flop_ani starts, because the flip's end
        // handler reads it.
        Singleton<LuckDrawItemIcon>.Instance.FlopComplete(CurrNum,json);
        ani.Play("Flop_ani");
    }

    void OnDestroy()
    {
        table.Clear();
        // The shared table is cleared again afterwards, so nothing is left in it.
        Singleton<GsGameNet>.Instance.GetGameData("maillist", table);
        table.Clear();
        Messenger.RemoveListener<JsonData>("lottery", LuckDrawComplete);
    }
}
