/*
 * Shows one purchasable recharge option and starts a platform payment when its button is pressed.
 * InitInfo fills the labels from a Recharge config and a per-option state, and it keeps the price
 * and code for OnClickBuy to read later, so it must run before the button can usefully be clicked.
 * OnClickBuy gathers the user, server and order fields from the shared game data, picks a goods ID
 * and a body string by platform, and hands everything to PlatformSDK.Pay.
 */
using Assets.Scripts.Game.Framework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RechargeInfo : MonoBehaviour
{
    public Text goldMoney;
    public Text RMB;
    public Text Diamonds;                           //钻石
    public Button btn_Buy;
    public GameObject song;
    public Text getGold;
    public Text getDiamond;
    /// <summary>
    /// Price copied from the config's amount in InitInfo; OnClickBuy sends it as a string and also
    /// uses that string to choose goods IDs.
    /// </summary>
    private int nRMB;
    private int id;
    /// <summary>
    /// Each Awake overwrites this, so when several rows are cloned it points at the one that awoke
    /// last.
    /// </summary>
    static RechargeInfo instance;
    static Dictionary<string, int> dl;
    public static RechargeInfo GetInstance()
    {
        return instance;
    }
    private void Awake()
    {
        instance = this;
        btn_Buy.onClick.AddListener(OnClickBuy);
    }
    public void InitInfo(Recharge info, int paystate)
    {
        // A state outside 0 to 2 shows no bonus label, but the price and diamond labels below are
        // still set.
        if (paystate >= 0 && paystate < 3)
        {
            if (paystate == 2)
                song.SetActive(true);
            if (paystate == 1)
            {
                getGold.gameObject.SetActive(true);
                // The config value is split on ':' and the part after it is scaled to thousands,
                // so "x:5000" gives 5 and the label ends in "5K".
                float gold = int.Parse(info.getgold.ToString().Split(':')[1]) * 0.001f;                            //送
                print("gold number"+gold);             
                getGold.text = "送"+gold+"K";                    //送
            }
            if (paystate == 0)
            {
                getDiamond.gameObject.SetActive(true);
                float diamond = int.Parse(info.getdiamond.ToString().Split(':')[1]);
                getDiamond.text = "送"+diamond;
            }
        }
        nRMB = info.amount;
        id = info.code;
        RMB.text = "￥" + nRMB.ToString();
        Diamonds.text = info.diamond.ToString();
    }
    public void OnClickBuy()
    {
        string payId = id.ToString();
        string price = nRMB.ToString();
        string userName = Singleton<GsGameData>.Instance.useraccount.userName;
        string productName = "钻石";
        string serverName = string.Empty;
        string serverCode = string.Empty;
        print("buy pay name :" + userName);
        // The order number is a fixed prefix plus local time to the millisecond (17 digits), so
        // two clicks within the same millisecond would share one number.
        string _outTradeNo = "BDJT" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
        string _loginUin = PlatformSDK.token;
        string subject = "BDJT";
        string goodsID = id.ToString();
        string body = string.Empty;
        serverCode = Singleton<GsGameData>.Instance.serverCode;
        serverName = Singleton<GsGameData>.Instance.dicServerInfo[Singleton<GsGameData>.Instance.serverCode].serverName;
        print("服务器编号" + serverCode + "服务器名称" + serverName);
        // Only one platform remaps the goods ID from the price; a price with no case there, and
        // every other platform, keeps the config code.
        switch (Singleton<GsGameData>.Instance.platform)
        {
            case "lenovo":

                switch (price)
                {
                    case "1":
                        goodsID = "163104";
                        break;
                    case "6":
                        goodsID = "161664";
                        break;
                    case "30":
                        goodsID = "163105";
                        break;
                    case "98":
                        goodsID = "163106";
                        break;
                    case "198":
                        goodsID = "163107";
                        break;
                    case "328":
                        goodsID = "163108";
                        break;
                    case "648":
                        goodsID = "163109";
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
        print("goodsID: " + goodsID);
        // The body layout depends on the platform, and a platform matching none of the three
        // checks sends an empty body.
        if (Singleton<GsGameData>.Instance.platform == "xiaomi" || Singleton<GsGameData>.Instance.platform == "dangle")
        {
            body = subject + "|" + serverCode + "|" + userName + "|" + goodsID;
        }
        if (Singleton<GsGameData>.Instance.platform == "huawei" || Singleton<GsGameData>.Instance.platform == "lenovo" || Singleton<GsGameData>.Instance.platform == "oppo"
            || Singleton<GsGameData>.Instance.platform == "vivo" || Singleton<GsGameData>.Instance.platform == "meizu" || Singleton<GsGameData>.Instance.platform == "baidu"||Singleton<GsGameData>.Instance.platform =="aligames")
        {
            // Same pipe-separated fields as above, with the order number added as a fifth.
            body = subject + "|" + serverCode + "|" + userName + "|" + goodsID + "|" + _outTradeNo;
        }
        if (Singleton<GsGameData>.Instance.platform == "360")
        {
            // This layout uses commas, puts the server code first and has only three fields.
            body = serverCode + "," + subject + "," + goodsID;
        }

        print("body:" + body);
        PlatformSDK.Pay(subject, price, productName, body, _outTradeNo, serverCode, serverName, userName, _loginUin, goodsID);
    }

    /// <summary>
    /// Detaches the handler added in Awake.
    /// </summary>
    public void OnDestroy()
    {
        btn_Buy.onClick.RemoveListener(OnClickBuy);
    }
}
