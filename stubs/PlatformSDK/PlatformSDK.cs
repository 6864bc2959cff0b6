// Stand-in for the channel SDKs (PlatformSDK): the sign-in, payment, logout and role reports of
// the Android channels (xiaomi, baidu, dangle, aligames, meizu, oppo, vivo, lenovo, huawei, 360).
// Only the members the game's scripts call. Each call is recorded in PlatformSDK.calls and logged
// as "PlatformSDK.<Method>(args)". The channel services are not here: Init signs nobody in and the
// token stays empty; Pay answers unpaid, so nothing is bought and no callback comes. Only a test
// may set Paid (internal, visible to the Tests assembly alone); then Pay answers as the channel
// SDK does after a payment, by sending "comleteRecharge" with the order number to the GsHome
// object on the next frame. Written from the callers in src, not from any SDK's source.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

public static class PlatformSDK
{
    /// <summary>Every call made to the SDK in this process, oldest first, as logged.</summary>
    public static readonly List<string> calls = new List<string>();

    /// <summary>Test switch: when true, Pay reports the payment as completed.</summary>
    internal static bool Paid;

    /// <summary>The channel's login token. Nobody signs in here, so it is empty.</summary>
    public static string token
    {
        get { return string.Empty; }
    }

    public static void Init()
    {
        Record("Init");
    }

    public static void Logout()
    {
        Record("Logout");
    }

    public static void Pay(string subject, string price, string productName, string body, string outTradeNo, string serverCode, string serverName, string userName, string loginUin, string goodsId)
    {
        Record("Pay", subject, price, productName, body, outTradeNo, serverCode, serverName, userName, loginUin, goodsId);
        if (Paid)
        {
            GameObject go = new GameObject("[PlatformSDK]");
            go.AddComponent<PayResult>().outTradeNo = outTradeNo;
        }
    }

    public static void submitGameRoleData_dl(string serverCode, string serverName, string uid, string nickname, string time1, string time2, string extra)
    {
        Record("submitGameRoleData_dl", serverCode, serverName, uid, nickname, time1, time2, extra);
    }

    public static void submitRoleData_ali(string uid, string nickname, string integral, string serverCode, string serverName)
    {
        Record("submitRoleData_ali", uid, nickname, integral, serverCode, serverName);
    }

    public static void UploadCreateRoleUserInfo_360(string uid, string nickname, string extra1, string diamond, string extra2)
    {
        Record("UploadCreateRoleUserInfo_360", uid, nickname, extra1, diamond, extra2);
    }

    public static void UploadLoginUserInfo_360(string uid, string nickname, string extra1, string diamond, string extra2)
    {
        Record("UploadLoginUserInfo_360", uid, nickname, extra1, diamond, extra2);
    }

    private static void Record(string method, params string[] args)
    {
        string line = "PlatformSDK." + method + "(" + string.Join(", ", args) + ")";
        calls.Add(line);
        Debug.Log(line);
    }

    /// <summary>Delivers one completed payment a frame after Pay, then removes itself. Like the
    /// SDK's message, it reaches GsHome.comleteRecharge only while the GsHome scene is loaded.</summary>
    private class PayResult : MonoBehaviour
    {
        public string outTradeNo;

        private void Update()
        {
            GameObject home = GameObject.Find("GsHome");
            if (home)
            {
                home.SendMessage("comleteRecharge", outTradeNo);
            }
            else
            {
                Debug.Log("PlatformSDK: no GsHome object for comleteRecharge(" + outTradeNo + ")");
            }
            Destroy(gameObject);
        }
    }
}
