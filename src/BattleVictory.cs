/*
 * Victory screen that hides its reward slots on start and lets the player share the game to one of
 * five social platforms through ShareSDK. A click stores the clicked button in CurrObj and asks
 * the server to record a share ("toshare"). The reply stores the share type, the claim state and
 * the share id, then picks the platform share by the button's name. ShareSDK reports the result to
 * OnShareResultHandler. On success with the reward unclaimed, a "shared" request follows, and its
 * reply grants 5 diamonds and marks the reward claimed.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using cn.sharesdk.unity3d;

/***********************************************
 * 功能：战斗胜利脚本
 * *********************************************/
public class BattleVictory : Singleton<BattleVictory> {

    //分享按钮
    public GameObject sinaweibo;
    public GameObject QQ;
    public GameObject QZone;
    public GameObject WeChat;
    public GameObject WeChatMoments;
    //插件控制类
    public cn.sharesdk.unity3d.ShareSDK ssdk;
    //当前点击按钮
    private GameObject CurrObj;
    public Transform reward; //战斗结束奖励

    public Sprite[] sprite;

    public GameObject share;
    public GameObject dec;

    int id;
    private static Dictionary<string, int> cr;

    #region 外部接口
    /// <summary>
    /// 初始化战斗结束奖励，UI面板
    /// </summary>
    public void Init()
    {
        // Hides every reward slot. If reward has no children, nothing happens.
        for (int i = 0; i < reward.childCount; i++)
        {
            reward.GetChild(i).gameObject.SetActive(false);
        }
    }
    #endregion
    void Awake()
    {
        EventTriggerListener.Get(sinaweibo).onClick = OnShareWeiBoContent;
        EventTriggerListener.Get(QQ).onClick = OnShareQQContent;
        EventTriggerListener.Get(QZone).onClick = OnShareQZoneContent;
        EventTriggerListener.Get(WeChat).onClick = OnShareWeChatContent;
        EventTriggerListener.Get(WeChatMoments).onClick = OnShareWeChatMomentsContent;

        Messenger.AddListener("shared", OnShareCompetle);
        Messenger.AddListener<JsonData>("toshare", OnToShareCompelte);
        // On the aligames platform the share area and its description are hidden.
        if (Singleton<GsGameData>.Instance.platform == "aligames") {
            share.SetActive(false);
            dec.SetActive(false);
        }
    }

    void Start()
    {
        // Every ShareContent call reports its result through this handler.
        ssdk.shareHandler = OnShareResultHandler;
        Init();
    }

    /// <summary>
    /// 请求记录分享
    /// </summary>
    private void ToShare() {
        // The request is sent with an empty table. The waiting indicator started here is ended in
        // OnToShareCompelte.
        Hashtable table = new Hashtable();
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("toshare", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }
    /// <summary>
    /// 记录分享回调
    /// </summary>
    /// <param name="json"></param>
    private void OnToShareCompelte(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        
        Singleton<GsGameData>.Instance.sharetype = (string)json["sharetype"];
        Singleton<GsGameData>.Instance.sharehasget = (int)json["sharehasget"];
        // The share id is kept in a field so the success handler can send it back with the
        // "shared" request.
        id = (int)json["shareid"];

        // CurrObj is the button clicked before ToShare, and its GameObject name selects the
        // platform in Share.
        Share(CurrObj.name, id);
    }

    /// <summary>
    /// 分享
    /// </summary>
    /// <param name="str"></param>
    private void Share(string str, int id) {
        // The choice is made by button name. The two WeChat targets use a different page URL from
        // the other three, and an unknown name does nothing.
        switch (str) {
            case "sinaweibo":
                ShareWeiBoContent("http://game.example/");
                break;
            case "QQ":
                ShareQQContent("http://game.example/");
                break;
            case "QZone":
                ShareQZoneContent("http://game.example/");
                break;
            case "WeChat":
                ShareWeChatContent("http://api.game.example:808/1.html");
                break;
            case "WeChatMoments":
                ShareWeChatMomentsContent("http://api.game.example:808/1.html");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 新浪微博分享事件
    /// </summary>
    /// <param name="go"></param>
    public void OnShareWeiBoContent(GameObject go)
    {
        // Each of the five click handlers only records the button and requests a share record. The
        // actual share waits for the server's reply.
        CurrObj = go;
        ToShare();
    }

    /// <summary>
    /// QQ分享事件
    /// </summary>
    /// <param name="go"></param>
    public void OnShareQQContent(GameObject go)
    {
        CurrObj = go;
        ToShare();
    }

    /// <summary>
    /// Qzone分享事件
    /// </summary>
    /// <param name="go"></param>
    public void OnShareQZoneContent(GameObject go)
    {
        CurrObj = go;
        ToShare();
    }

    /// <summary>
    /// 微信分享
    /// </summary>
    /// <param name="go"></param>
    public void OnShareWeChatContent(GameObject go)
    {
        CurrObj = go;
        ToShare();
    }

    /// <summary>
    /// 微信朋友圈分享
    /// </summary>
    /// <param name="go"></param>
    public void OnShareWeChatMomentsContent(GameObject go)
    {
        CurrObj = go;
        ToShare();
    }

    /// <summary>
    /// 分享微博的内容
    /// </summary>
    public void ShareWeiBoContent(string url)
    {
        ShareContent content = new ShareContent();

        // Only the Weibo text appends the url. The other platforms get the plain text.
        content.SetText("萌将阵营，开启一场别样的海洋之战 " + url);
        content.SetImageUrl("http://api.game.example:808/img/share.png");
        content.SetTitle("爆蛋军团");
        content.SetTitleUrl(url);
        content.SetUrl(url);
        // The Webpage type makes the share a link built from the title, text, image and url.
        content.SetShareType((int)cn.sharesdk.unity3d.ContentType.Webpage);
        ssdk.ShareContent(cn.sharesdk.unity3d.PlatformType.SinaWeibo, content);
    }

    /// <summary>
    /// 分享QQ的内容
    /// </summary>
    public void ShareQQContent(string url)
    {
        ShareContent content = new ShareContent();

        content.SetText("萌将阵营，开启一场别样的海洋之战");
        content.SetImageUrl("http://api.game.example:808/img/share.png");
        content.SetTitle("爆蛋军团");
        content.SetTitleUrl(url);
        content.SetUrl(url);
        content.SetShareType((int)cn.sharesdk.unity3d.ContentType.Webpage);
        ssdk.ShareContent(cn.sharesdk.unity3d.PlatformType.QQ, content);
    }

    /// <summary>
    /// 分享QZone的内容
    /// </summary>
    public void ShareQZoneContent(string url)
    {
        ShareContent content = new ShareContent();

        content.SetText("萌将阵营，开启一场别样的海洋之战");
        content.SetImageUrl("http://api.game.example:808/img/share.png");
        content.SetTitle("爆蛋军团");
        content.SetTitleUrl(url);
        content.SetUrl(url);
        content.SetShareType((int)cn.sharesdk.unity3d.ContentType.Webpage);
        ssdk.ShareContent(cn.sharesdk.unity3d.PlatformType.QZone, content);
    }

    /// <summary>
    /// 分享微信内容
    /// </summary>
    /// <param name="url"></param>
    public void ShareWeChatContent(string url)
    {
        // WeChat and Moments use a longer title than the QQ and QZone shares.
        ShareContent content = new ShareContent();
        content.SetText("萌将阵营，开启一场别样的海洋之战");
        content.SetImageUrl("http://api.game.example:808/img/share.png");
        content.SetTitle("爆蛋军团，开启一场别样的海洋之战");
        content.SetTitleUrl(url);
        content.SetUrl(url);
        content.SetShareType((int)cn.sharesdk.unity3d.ContentType.Webpage);
        //调用微信分享
        ssdk.ShareContent(cn.sharesdk.unity3d.PlatformType.WeChat, content);
    }

    /// <summary>
    /// 分享朋友圈
    /// </summary>
    /// <param name="url"></param>
    public void ShareWeChatMomentsContent(string url)
    {
        ShareContent content = new ShareContent();
        content.SetText("萌将阵营，开启一场别样的海洋之战");
        content.SetImageUrl("http://api.game.example:808/img/share.png");
        content.SetTitle("爆蛋军团，开启一场别样的海洋之战");
        content.SetTitleUrl(url);
        content.SetUrl(url);
        content.SetShareType((int)cn.sharesdk.unity3d.ContentType.Webpage);
        //调用微信分享
        ssdk.ShareContent(cn.sharesdk.unity3d.PlatformType.WeChatMoments, content);
    }

    /// <summary>
    /// 回调Handler
    /// </summary>
    /// <param name="reqID"></param>
    /// <param name="state"></param>
    /// <param name="type"></param>
    /// <param name="result"></param>
    void OnShareResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result)
    {
        // Success, Fail and Cancel are handled, and any other state does nothing.
        if(state == cn.sharesdk.unity3d.ResponseState.Success)
        {
            // sharehasget 1 means the reward has already been claimed, so another successful share
            // sends no request.
            if (Singleton<GsGameData>.Instance.sharehasget != 1) {
                // The reward request sends the clicked button's name as the share type, together
                // with the id from the toshare reply.
                Hashtable table = new Hashtable();
                table.Add("sharetype", CurrObj.name);
                table.Add("id", id.ToString());
                Singleton<GsGameNet>.Instance.GetGameData("shared", table);
                Singleton<UIManager>.Instance.StartWaiting(0);
            }
        }
        else if(state == cn.sharesdk.unity3d.ResponseState.Fail)
        {
            // Every failure shows the same message to the player.
            Singleton<UIManager>.Instance.ShowMessage("请先安装应用程序！", 0f, 0f);
        }
        else if(state == cn.sharesdk.unity3d.ResponseState.Cancel)
        {
            // Cancel logs to the console and tells the player the share was cancelled.
            print("cancel !");
            Singleton<UIManager>.Instance.ShowMessage("您已取消分享！", 0f, 0f);
        }
    }

    /// <summary>
    /// 分享完成后
    /// </summary>
    private void OnShareCompetle()
    {
        // Diamonds are increased locally by 5 rather than read from the reply. sharehasget is set
        // to 1, so later successful shares skip the request.
        Singleton<GsGameData>.Instance.player.diamond += 5;
        Singleton<UIManager>.Instance.ShowMessage("获得钻石X5", 0f, 0f);
        Singleton<GsGameData>.Instance.sharehasget = 1;
        // Ends the waiting indicator that OnShareResultHandler started for the "shared" request.
        Singleton<UIManager>.Instance.EndWaiting();
    }

    /// <summary>
    /// Removes both Messenger listeners that Awake added.
    /// </summary>
    void OnDestroy() {
        Messenger.RemoveListener("shared", OnShareCompetle);
        Messenger.RemoveListener<JsonData>("toshare", OnToShareCompelte);
    }
}
