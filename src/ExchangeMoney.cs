/*
 * Trades 100 diamonds for 100000 gold through the server and shows how many exchanges are left.
 * The request goes out only if the local diamond count is at least 100. The diamondtogold reply
 * updates the counters from the server, after which the balances are adjusted locally and
 * broadcast.
 */
using System.Collections;
using Assets.Plugins;
using LitJson;
using UnityEngine.UI;

public class ExchangeMoney : GsUIForm
{
    public Text teCount;
    private Text teDiamond;
    public Button btnClose;
    private Hashtable table;
    private int nCount;

    public override void Awake()
    {
        Messenger.AddListener<JsonData>("diamondtogold", OnMoneyInfo);
        table = new Hashtable();
        // The close button goes to the OnClose this form inherits.
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
    }

    private void Start()
    {
        ShowExchangeNumber();
    }

    private void ShowExchangeNumber()
    {
        // Remaining exchanges are total minus used: with nTotal 5 and nCount 2 the label reads
        // 3/5.
        nCount = Singleton<GsGameData>.Instance.player.nTotal - Singleton<GsGameData>.Instance.player.nCount;
        teCount.text = nCount + "/" + Singleton<GsGameData>.Instance.player.nTotal;
    }

    private void InitMoneyInfo()
    {
        if (Singleton<GsGameData>.Instance.player.diamond >= 100)
        {
            table.Clear();
            Singleton<GsGameNet>.Instance.GetGameData("diamondtogold", table);
            Singleton<UIManager>.Instance.StartWaiting(0);
        }
        else
        {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足！", 0f, 0f);
        }
    }

    private void OnMoneyInfo(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        Singleton<GsGameData>.Instance.player.nTotal = (int)json["tolnum"];
        Singleton<GsGameData>.Instance.player.nCount = (int)json["curnum"];
        ShowExchangeNumber();
        // The balances change by fixed amounts here, not by values from the reply.
        Singleton<GsGameData>.Instance.player.diamond -= 100;
        Singleton<GsGameData>.Instance.player.gold += 100000;
        Messenger.Broadcast("glodNum");
        Messenger.Broadcast("diamondNum");
        Singleton<UIManager>.Instance.ShowMessage("获得金币：100000", 0f, 0f);
    }

    public void OnClickExchange()
    {
        InitMoneyInfo();
    }

    public override void OnDestory()
    {
        base.OnDestory();
        table.Clear();
        Messenger.RemoveListener<JsonData>("diamondtogold", OnMoneyInfo);
    }
}
