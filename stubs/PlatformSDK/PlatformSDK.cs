// Stand-in for the channel SDKs (PlatformSDK): the sign-in, payment, logout and role reports of
// the Android channels (xiaomi, baidu, dangle, aligames, meizu, oppo, vivo, lenovo, huawei, 360).
// Only the members the game's scripts call. Each call is recorded in PlatformSDK.calls and logged
// as "PlatformSDK.<Method>(args)". The channel services are not here: Init signs in the channel
// account named by `user` (the host's --channel-user) with a token made here, and answers as the SDK
// does, by sending "comleteLogin" ("login|token|user") to the GsLogin object on the next frame;
// Logout (also the activity's startLogout) drops the token and answers "completeLogout". Pay answers
// unpaid, so nothing is bought and no callback comes. Only a test may set Paid (internal, visible to
// the Tests assembly alone); then Pay answers as the channel SDK does after a payment, by sending
// "comleteRecharge" with the order number to the GsHome object on the next frame. Written from the
// callers in src, not from any SDK's source.
using System;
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

    /// <summary>The channel account that Init signs in.</summary>
    public static string user = "player";

    private static string s_token = string.Empty;

    static PlatformSDK()
    {
        AndroidJavaObject.java["com.unity3d.player.UnityPlayer.currentActivity.startLogout"] = args => Logout();
    }

    /// <summary>The channel's login token: made at sign-in, empty when nobody is signed in.</summary>
    public static string token
    {
        get { return s_token; }
    }

    public static void Init()
    {
        Record("Init");
        s_token = Guid.NewGuid().ToString("N");
        Reply.Send("GsLogin", "comleteLogin", "login|" + s_token + "|" + user);
    }

    public static void Logout()
    {
        Record("Logout");
        s_token = string.Empty;
        Reply.Send("GsLogin", "completeLogout", string.Empty);
    }

    public static void Pay(string subject, string price, string productName, string body, string outTradeNo, string serverCode, string serverName, string userName, string loginUin, string goodsId)
    {
        Record("Pay", subject, price, productName, body, outTradeNo, serverCode, serverName, userName, loginUin, goodsId);
        if (Paid)
        {
            Reply.Send("GsHome", "comleteRecharge", outTradeNo);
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

    /// <summary>Delivers one answer of the SDK a frame after the call, then removes itself. Like the
    /// SDK's message, it reaches its object only while that object's scene is loaded.</summary>
    private class Reply : MonoBehaviour
    {
        private string target, method, message;

        public static void Send(string target, string method, string message)
        {
            Reply reply = new GameObject("[PlatformSDK]").AddComponent<Reply>();
            reply.target = target;
            reply.method = method;
            reply.message = message;
        }

        private void Update()
        {
            GameObject go = GameObject.Find(target);
            if (go)
            {
                go.SendMessage(method, message);
            }
            else
            {
                Debug.Log("PlatformSDK: no " + target + " object for " + method + "(" + message + ")");
            }
            Destroy(gameObject);
        }
    }
}
