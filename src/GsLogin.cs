/*
 * Runs the login screen. On start it shows the input panel for the running platform and the
 * selected server's name. It then collects a username and sign from the editor text field, the
 * WebGL inputs, or string callbacks from native platform code. Login sends them as a "login"
 * request through GsGameNet. The reply reaches onCompleteLogin through the Messenger "login"
 * listener, which copies the player record into the GsGameData singleton and then either opens
 * character creation or requests more data and enters the main scene. A native callback must set
 * username and sign before Login runs.
 */
using System.Collections;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class GsLogin : Singleton<GsLogin>
{
    public Button btn_login;

    public InputField txt_username;

    /// <summary>
    /// Set by onBtnClick in the editor, by comleteLogin, or by platformLoginSuccess, and read by
    /// Login.
    /// </summary>
    private string username;

    private string password;

    /// <summary>
    /// One parameter table is shared by every request sent from this screen, so each sender clears
    /// it before adding keys. Hashtable.Add throws on a key that is already present.
    /// </summary>
    private Hashtable table;

    bool Logined = false;

    /// <summary>
    /// Start activates at most one of these panels, chosen by platform, and Login hides all three.
    /// </summary>
    public Transform windows, android, WebGL;

    public InputField inpAccountNumber, inpPassword;

    public Transform UICanvas;

    public Text ServerName;

    public GameObject Constituency;

    public GameObject goUI;

    /// <summary>
    /// Stays empty until comleteLogin or platformLoginSuccess sets it. It is sent as "loginsign"
    /// and, escaped, as the pwd token in some platform URLs.
    /// </summary>
    private string sign = string.Empty;

    public Animation ani;

    // Use this for initialization
    void Awake()
    {
        // The listener is added in Awake so it is in place before any request is sent.
        // onCompleteLogin removes it on the first reply, so only one login reply is handled.
        Messenger.AddListener<JsonData>("login", onCompleteLogin);

        table = new Hashtable();
    }

    public void ShowServerName()
    {
        // Reads the entry for the current serverCode and assumes it exists. The same entry sets
        // postUrl, so later requests go to the chosen server.
        ServerName.text = Singleton<GsGameData>.Instance.dicServerInfo[Singleton<GsGameData>.Instance.serverCode].serverName;
        Singleton<GsGameData>.Instance.postUrl = Singleton<GsGameData>.Instance.dicServerInfo[Singleton<GsGameData>.Instance.serverCode].serverUrl;
    }

    public GameObject BeforeLogin;

    public GameObject AfterLogin;

    void Start()
    {
        // Platforms other than these three get no input panel, but ShowServerName and InitTip
        // still run for all of them.
        if (Application.platform == RuntimePlatform.Android)
        {
            android.gameObject.SetActive(true);
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            windows.gameObject.SetActive(true);
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            WebGL.gameObject.SetActive(true);

            // Restores the account name saved by an earlier WebGL login. Newlines are stripped so
            // a stored trailing line break does not end up in the field.
            var account = Singleton<FileUtils>.Instance.ReadFile("Account");
            if (account != string.Empty && account != null)
            {
                inpAccountNumber.text = account.Replace("\n", string.Empty);
            }
        }
        ShowServerName();
        InitTip();
    }

    /// <summary>
    /// Adds prompt flags 1 and 2 as true only when they are absent, so values set earlier in the
    /// session survive a return to this screen.
    /// </summary>
    private void InitTip()
    {
        if (!Singleton<GsGameData>.Instance.IsPrompt.ContainsKey(1))
        {
            Singleton<GsGameData>.Instance.IsPrompt.Add(1, true);
        }
        if (!Singleton<GsGameData>.Instance.IsPrompt.ContainsKey(2))
        {
            Singleton<GsGameData>.Instance.IsPrompt.Add(2, true);
        }
    }

    public void Login()
    {
        table.Clear();
        table.Add("username", username);
        table.Add("come", Singleton<GsGameData>.Instance.apkChannel);
        table.Add("loginsign", sign);
        // Dropping the button's listeners keeps a second click from sending another login request
        // while this one is pending.
        btn_login.onClick.RemoveAllListeners();
        Singleton<GsGameNet>.Instance.GetGameData("login", table);
        // Shows the loading animation before the panels are hidden, so the screen is never left
        // blank while the reply is awaited.
        AfterClickLogin();
        WebGL.gameObject.SetActive(false);
        windows.gameObject.SetActive(false);
        android.gameObject.SetActive(false);
    }

    public void onBtnClick()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // The editor logs in at once with the typed name and whatever sign is already held,
            // which is empty unless a callback set it.
            username = txt_username.text;
            Singleton<GsGameData>.Instance.useraccount.userName = username;
            Login();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // On Android this only starts the platform SDK. Login continues when native code calls
            // comleteLogin or platformLoginSuccess.
            PlatformSDK.Init();

            //华为WEBGL登录是在Unity工程制作
            if (Singleton<GsGameData>.Instance.platform != "huawei")
            {
                BeforeLogin.SetActive(false);
            }
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            // Both fields must be non-empty; otherwise a message is shown and nothing is sent. The
            // account name is saved so Start can refill it next time.
            if (inpAccountNumber.text != null && inpAccountNumber.text != string.Empty && inpPassword.text != null && inpPassword.text != string.Empty)
            {
                username = inpAccountNumber.text;
                password = inpPassword.text;
                Singleton<FileUtils>.Instance.WriteFile("Account.txt", username);
            }
            else
            {
                Singleton<UIManager>.Instance.ShowMessage("账号密码不能为空！", 0, 0);
                return;
            }

            // The WebGL path sends its own "weblogin" request with username and password, and does
            // not go through Login.
            table.Clear();
            table.Add("username", inpAccountNumber.text);
            table.Add("password", inpPassword.text);
            Singleton<GsGameNet>.Instance.GetGameData("weblogin", table);
        }
    }

    public void OnClickRegister()
    {
        // Calls the page's JavaScript function "toreg".
        Application.ExternalCall("toreg");
    }

    public void onCompleteLogin(JsonData json)
    {
        // Unregisters first, so a later "login" message does not fill the player data twice.
        Messenger.RemoveListener<JsonData>("login", onCompleteLogin);

        // Each field is read by key with an explicit LitJson cast. A missing key or a value of
        // another JSON type throws, and everything after it is skipped.
        Singleton<GsGameData>.Instance.player.uid = json["uid"].ToString();
        Singleton<GsGameData>.Instance.player.nickname = (string)json["nickname"];
        Singleton<GsGameData>.Instance.player.integral = (int)json["integral"];
        Singleton<GsGameData>.Instance.player.gold = (int)json["glod"];
        Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
        Singleton<GsGameData>.Instance.player.face = (string)json["face"];
        Singleton<GsGameData>.Instance.auth = (string)json["auth"];
        Singleton<GsGameData>.Instance.player.posx = (int)json["posx"];
        Singleton<GsGameData>.Instance.player.posy = (int)json["posy"];
        Singleton<GsGameData>.Instance.player.nCount = (int)json["togoldnum"];
        Singleton<GsGameData>.Instance.player.nTotal = (int)json["togoldtolnum"];
        Singleton<GsGameData>.Instance.player.Warehouse = (int)json["armsnum"];
        Singleton<GsGameData>.Instance.player.scnum = (int)json["scnum"];
        Singleton<GsGameData>.Instance.player.hzhjnum = (int)json["hzhjnum"];
        Singleton<GsGameData>.Instance.strGuideid = (string)json["guideids"];
        Singleton<GsGameData>.Instance.lasttime = (int)json["lasttime"];
        string warState = (string)json["warState"];
        // warState holds comma-separated parts: the first is kept as a string, the second is
        // parsed as an int. For example, "3,1" gives PVPCount "3" and IsCampWin 1. Fewer than two
        // parts throws.
        string[] warStateData = warState.Split(',');
        Singleton<GsGameData>.Instance.PVPCount = warStateData[0];
        Singleton<GsGameData>.Instance.IsCampWin = int.Parse(warStateData[1]);

        Singleton<GsGameData>.Instance.IsCampReceive = (int)json["holdmapstate"];


        // Each gift entry is a comma string and is kept only when neither of its first two fields
        // is "-1". For example, "5,2" is added and "5,-1" is dropped. Entries are appended to
        // whatever BoxGiftList already holds.
        for (int i = 0; i < json["giftsmaps"].Count; i++)
        {
            var str = json["giftsmaps"][i].ToString();
            string[] values = str.Split(',');
            if (values[0] != "-1" && values[1] != "-1")
                Singleton<GsGameData>.Instance.BoxGiftList.Add(str);
        }
        Singleton<ToolCode>.Instance.IsGuideComplete();
        Singleton<GsGameData>.Instance.IsGuide = false;

        for (int i = 0; i < json["mzlist"].Count; i++)
        {
            // JsonUtility fills GirlInfo from the entry's JSON text. The nested state object is
            // parsed separately whenever that text contains "state" anywhere.
            var girl = JsonUtility.FromJson<GirlInfo>(json["mzlist"][i].ToJson());
            var strjson = json["mzlist"][i].ToJson();
            if (strjson.Contains("state"))
            {
                girl.state = JsonUtility.FromJson<GirlState>(json["mzlist"][i]["state"].ToJson());
            }
            Singleton<GsGameData>.Instance.girlList.Add(girl);
        }

        for (int i = 0; i < json["signdata"].Count; i++)
        {
            var register = JsonUtility.FromJson<RegisterInfo>(json["signdata"][i].ToJson());
            // Sign-in records are keyed by their date field.
            Singleton<GsGameData>.Instance.DicRegister.Add(register.date, register);
        }

        Singleton<GsGameData>.Instance.nRegister = (int)json["signnum"];
        Singleton<GsGameData>.Instance.cansign = (int)json["cansign"];
        Singleton<GsGameData>.Instance.lotterynum = (int)json["lotterynum"];
        Singleton<GsGameData>.Instance.sharetype = (string)json["sharetype"];
        Singleton<GsGameData>.Instance.player.eventnum = (int)json["eventnum"];

        Singleton<GsGameData>.Instance.holdtime = (int)json["holdtime"];

        // Counts are summed per id, including onto counts already stored. For example, two entries
        // with id 4 and nums 2 and 3 add 5 to id 4.
        for (int i = 0; i < json["fragmentlist"].Count; i++)
        {
            if (Singleton<GsGameData>.Instance.ListFragment.ContainsKey((int) json["fragmentlist"][i]["id"]))
            {
                Singleton<GsGameData>.Instance.ListFragment[(int) json["fragmentlist"][i]["id"]] +=
                    (int) json["fragmentlist"][i]["num"];
            }
            else
            {
                Singleton<GsGameData>.Instance.ListFragment.Add((int) json["fragmentlist"][i]["id"],
                    (int) json["fragmentlist"][i]["num"]);
            }
        }
        // An empty nickname sends the player to character creation, and none of the follow-up
        // requests below are made.
        if (json["nickname"].ToString().Length == 0)
        {
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsCreatePlayer, true, false);
        }
        else
        {
            Singleton<GsGameData>.Instance.payids = json["payids"].ToString();
            table.Clear();
            // The follow-up data requests go out in a fixed order, each with a freshly cleared
            // table. getformation is sent twice, first with type "attack", then with "deffend".
            Singleton<GsGameNet>.Instance.GetGameData("soldierlist", table);
            Debug.Log("加载用户信息： soldierlist");
            table.Clear();
            table.Add("type", "attack");
            Singleton<GsGameNet>.Instance.GetGameData("getformation", table);
            Debug.Log("加载用户信息： getformation（attack）");
            table.Clear();
            Singleton<GsGameNet>.Instance.GetGameData("boatlist", table);
            Debug.Log("加载用户信息： boatlist");
            table.Clear();
            Singleton<GsGameNet>.Instance.GetGameData("openmaplist", table);
            Debug.Log("加载用户信息： openmaplist");
            table.Clear();
            table.Add("type", "deffend");
            Singleton<GsGameNet>.Instance.GetGameData("getformation", table);
            Debug.Log("加载用户信息： getformation（deffend）");
            // For some platform values, role data is reported to the platform SDK after login.
            if (Singleton<GsGameData>.Instance.platform == "360")
            {
                PlatformSDK.UploadLoginUserInfo_360(Singleton<GsGameData>.Instance.player.uid, Singleton<GsGameData>.Instance.player.nickname, "0", Singleton<GsGameData>.Instance.player.diamond.ToString(), "0");
            }
            if (Singleton<GsGameData>.Instance.platform == "dangle")
            {
                PlatformSDK.submitGameRoleData_dl(Singleton<GsGameData>.Instance.serverCode, Singleton<GsGameData>.Instance.dicServerInfo[Singleton<GsGameData>.Instance.serverCode].serverName, Singleton<GsGameData>.Instance.player.uid, Singleton<GsGameData>.Instance.player.nickname, "1480747870001", "1480747870001", "0");
            }
            if (Singleton<GsGameData>.Instance.platform == "aligames")
            {
                PlatformSDK.submitRoleData_ali(Singleton<GsGameData>.Instance.player.uid, Singleton<GsGameData>.Instance.player.nickname, Singleton<GsGameData>.Instance.player.integral.ToString(), Singleton<GsGameData>.Instance.serverCode, Singleton<GsGameData>.Instance.dicServerInfo[Singleton<GsGameData>.Instance.serverCode].serverName);
            }

            table.Clear();
            // The table is released just before leaving for the main scene.
            table = null;
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain, false, true);
        }
    }

    public void OnRegBtnClick()
    {
        // Calls startRegisterActivity on the current Android activity through JNI. The using
        // blocks dispose both Java references afterwards.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("startRegisterActivity");
            }
        }
    }

    public void OnBackBtnClick()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Calls startLogout on the current Android activity, in the same way as
                // OnRegBtnClick.
                jo.Call("startLogout");
            }
        }
    }

    public void OnClickConstituency()
    {
        // Opens the server selection form under UICanvas from its prefab path.
        Singleton<UIManager>.Instance.CreateForm(UICanvas, "ConstituencyPanel", "Prefabs/UIForms/ConstituencyPanel");
    }

    public void comleteLogin(string message)
    {
        // The message is split on '|'. Part 2 becomes the user name, and part 1 serves as both the
        // secret user name and the sign; part 0 is not read. For example, "x|tok|bob" gives
        // username "bob" and sign "tok". Fewer than three parts throws.
        string[] messages = message.Split('|');

        username = messages[2];
        Singleton<GsGameData>.Instance.useraccount.userName = messages[2];
        Singleton<GsGameData>.Instance.useraccount.secretUserName = messages[1];
        sign = messages[1];

        // Swaps to the after-login panel, where the player presses login to call Login with the
        // values just stored.
        BeforeLogin.SetActive(false);
        AfterLogin.SetActive(true);
    }

    public void completeLogout(string str)
    {
        // Restores the before-login panel; the argument is not read.
        BeforeLogin.SetActive(true);
        AfterLogin.SetActive(false);
    }

    private void AfterClickLogin()
    {
        // Hides server selection and starts the looping loading animation while the login reply is
        // awaited.
        Constituency.SetActive(false);
        goUI.SetActive(true);
        ani.Play("Ani_Gsloading");
        ani.wrapMode = WrapMode.Loop;
    }

    public void platformLoginSuccess(string str)
    {
        print("登录成功");
        print("platform :" + Singleton<GsGameData>.Instance.platform);

        //小米，百度，当乐登录
        if (Singleton<GsGameData>.Instance.platform == "xiaomi" || Singleton<GsGameData>.Instance.platform == "baidu" ||
            Singleton<GsGameData>.Instance.platform == "dangle")
        {
            // For this platform group, str is split on '_': part 0 is prefixed with usercode and
            // "_", and part 1 becomes the sign. For example, usercode "u" and str "42_abc" give
            // username "u_42" and sign "abc". A str without '_' throws at part 1.
            username = Singleton<GsGameData>.Instance.usercode + "_" + str.Split('_')[0];
            sign = str.Split('_')[1];

            Singleton<GsGameData>.Instance.useraccount.userName = Singleton<GsGameData>.Instance.usercode + "_" + str.Split('_')[0];
            Singleton<GsGameData>.Instance.useraccount.secretUserName = str.Split('_')[1];
        }

        //阿里，魅族，oppo，vivo，联想，华为，360登录
        if (Singleton<GsGameData>.Instance.platform == "aligames" ||
            Singleton<GsGameData>.Instance.platform == "meizu" ||
            Singleton<GsGameData>.Instance.platform == "oppo" ||
            Singleton<GsGameData>.Instance.platform == "vivo" ||
            Singleton<GsGameData>.Instance.platform == "lenovo" ||
            Singleton<GsGameData>.Instance.platform == "huawei" ||
            Singleton<GsGameData>.Instance.platform == "360")
        {
            // For this group, the whole str is appended after usercode and "_", and sign keeps its
            // earlier value.
            username = Singleton<GsGameData>.Instance.usercode + "_" + str;

            Singleton<GsGameData>.Instance.useraccount.userName = Singleton<GsGameData>.Instance.usercode + "_" + str;
        }

        string url = string.Empty;
        // The query string carries the name and token escaped, as the login server reads them back.
        string user = System.Uri.EscapeDataString(username ?? string.Empty), token = System.Uri.EscapeDataString(sign);

        // Every case fills the same template. Only three cases send the escaped sign as pwd, and
        // the sign parameter is always empty. A platform value with no case leaves url empty, so
        // no request is made.
        switch (Singleton<GsGameData>.Instance.platform)
        {
            case "lenovo":
                url = string.Format("http://login.example/login.aspx?username={0}&pwd={1}&sign={2}&opendev={3}", user, token, string.Empty, Singleton<GsGameData>.Instance.platform);
                break;
            case "meizu":
                url = string.Format("http://login.example/login.aspx?username={0}&pwd={1}&sign={2}&opendev={3}", user, string.Empty, string.Empty, Singleton<GsGameData>.Instance.platform);
                break;
            case "xiaomi":
                url =
                    string.Format("http://login.example/login.aspx?username={0}&pwd={1}&sign={2}&opendev={3}", user,
                        string.Empty, string.Empty, Singleton<GsGameData>.Instance.platform);
                break;
            case "vivo":
                url = string.Format("http://login.example/login.aspx?username={0}&pwd={1}&sign={2}&opendev={3}", user, string.Empty, string.Empty, Singleton<GsGameData>.Instance.platform);
                break;
            case "huawei":
                url = string.Format("http://login.example/login.aspx?username={0}&pwd={1}&sign={2}&opendev={3}", user, string.Empty, string.Empty, Singleton<GsGameData>.Instance.platform);
                break;
            case "dangle":
                url = string.Format("http://login.example/login.aspx?username={0}&pwd={1}&sign={2}&opendev={3}", user, token, string.Empty, Singleton<GsGameData>.Instance.platform);
                break;
            case "aligames":
                url = string.Format("http://login.example/login.aspx?username={0}&pwd={1}&sign={2}&opendev={3}", user, string.Empty, string.Empty, Singleton<GsGameData>.Instance.platform);
                break;
            case "360":
                url = string.Format("http://login.example/login.aspx?username={0}&pwd={1}&sign={2}&opendev={3}", user, string.Empty, string.Empty, Singleton<GsGameData>.Instance.platform);
                break;
            case "baidu":
                url = string.Format("http://login.example/login.aspx?username={0}&pwd={1}&sign={2}&opendev={3}", user, token, string.Empty, Singleton<GsGameData>.Instance.platform);
                break;

            case "oppo":
                url =
                    string.Format("http://login.example/login.aspx?username={0}&pwd={1}&sign={2}&opendev={3}", user,
                        string.Empty, string.Empty, Singleton<GsGameData>.Instance.platform);

                break;

        }

        if (!string.IsNullOrEmpty(url))
        {
            // Constructing WWW starts the request, and the coroutine waits for its reply.
            WWW w = new WWW(url);

            StartCoroutine(WaitForLogin(w));
        }

        print("username:" + username);
    }

    /// <summary>
    /// Yielding the WWW resumes only once the download has finished, so the loop body runs once. A
    /// reply of "0" means the login was refused. Any other reply calls Login, which sends the
    /// game-server "login" request with username and sign.
    /// </summary>
    private IEnumerator WaitForLogin(WWW w)
    {
        while (!w.isDone)
        {
            yield return w;
            if (w.error != null)
            {
                Debug.Log("错误:" + w.error);
            }
            else
            {
                print(w.text);
                string result = w.text;
                if (result == "0")
                {
                    print("用户名或密码不正确");
                }
                else
                {
                    string[] splitSession = result.Split(',');
                    string userCode = string.Empty;
                    if (splitSession.Length > 2)
                    {
                        userCode = splitSession[2];
                    }
                    print("平台登录成功，进入游戏");
                    Login();
                }
            }
        }
        // Disposes the WWW once its reply has been handled.
        w.Dispose();
    }
}
