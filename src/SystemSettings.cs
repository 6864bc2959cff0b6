/*
 * Settings form that shows the player's uid, switches background music and sound effects, redeems
 * gift codes and logs the player out. Awake hooks up the buttons and toggles and subscribes
 * OnExchange to the "exchange" message, and Start then copies the saved switches in GsGameData
 * onto the toggles. Each toggle writes its switch flag back to GsGameData and swaps its open and
 * closed indicator objects. A code redeem and the reply that follows share the table field as the
 * request parameters: OnReceive sends "exchange", and OnExchange then asks for "maillist".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// 设置界面UGUI的脚本   
/// </summary>
public class SystemSettings : GsUIForm
{
    /// <summary>
    /// Shared parameter table for GsGameNet requests; it is cleared before each use so keys left
    /// from an earlier request are not sent again.
    /// </summary>
    private Hashtable table;
    public Text input;
    public Text myID;
    public Button btn_SettingClose;
    public Button btn_Relogin;
    public Button btn_receive;
    public Toggle tog_Music;
    public Toggle tog_Sound;
    public GameObject musicOpen;
    public GameObject musicClose;
    public GameObject SoundOpen;
    public GameObject soundClose;
    /// <summary>
    /// The Main Camera's AudioSource, which OnMusic pauses or resumes when background music is
    /// switched.
    /// </summary>
    private AudioSource cameraSource;
    public override void Awake()
    {
        table = new Hashtable();
        EventTriggerListener.Get(btn_SettingClose.gameObject).onClick = OnClose;
        tog_Music.onValueChanged.AddListener((b) => { OnMusic(); });
        tog_Sound.onValueChanged.AddListener((b) => { OnSound(); });
        btn_Relogin.onClick.AddListener(OnRelogin);
        btn_receive.onClick.AddListener(OnReceive);
        Messenger.AddListener<LitJson.JsonData>("exchange", OnExchange);
        // Looked up once by object name here, so later toggle changes do not have to search the
        // scene.
        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
    }

    void Start()
    {
        myID.text = Singleton<GsGameData>.Instance.player.uid.ToString();
        // Setting isOn to false fires the listener added in Awake only when the toggle was on,
        // which runs OnMusic to pause the camera source and swap the indicators; a true switch
        // leaves the toggle as the scene set it.
        if (!Singleton<GsGameData>.Instance.bgmSwitch)
        {
            tog_Music.isOn = false;
        }
        if (!Singleton<GsGameData>.Instance.effetMusicSwitch)
        {
            tog_Sound.isOn = false;
        }
    }
    void OnMusic()
    {
        // The toggle's current state is read here, and the bool passed by the listener is ignored.
        if (tog_Music.isOn)
        {
            Singleton<GsGameData>.Instance.bgmSwitch = true;
            Singleton<SoundManage>.Instance.continuePlayAudio(cameraSource);
            musicOpen.SetActive(true);
            musicClose.SetActive(false);
        }
        else {
            Singleton<GsGameData>.Instance.bgmSwitch = false;
            Singleton<SoundManage>.Instance.pausePlayAudio(cameraSource);
            musicClose.SetActive(true);
            musicOpen.SetActive(false);
        } 
    }
    /// <summary>
    /// Only the effects flag and indicators change here; no audio source is touched.
    /// </summary>
    void OnSound() {
       
        if (tog_Sound.isOn)
        {
            Singleton<GsGameData>.Instance.effetMusicSwitch  = true;
            SoundOpen.SetActive(true);
            soundClose.SetActive(false);
        }
        else {
            Singleton<GsGameData>.Instance.effetMusicSwitch = false;
            soundClose.SetActive(true);
            SoundOpen.SetActive(false);
        } 
    }
    void OnReceive()
    {
        table.Clear();
        string code = input.text;
        // An empty or null code shows a notice and sends no request.
        if (code == string.Empty || code == null)
        {
            Singleton<UIManager>.Instance.ShowMessage("兑换码不能为空！！");
            return;
        }  
        table.Add("code", code);
        // The server's reply comes back through the "exchange" message and is handled by
        // OnExchange.
        Singleton<GsGameNet>.Instance.GetGameData("exchange", table);
    }
    /// <summary>
    /// The JSON payload is not read: any "exchange" message shows the mail notice and then
    /// refreshes the mail list with an empty table.
    /// </summary>
    void OnExchange(LitJson.JsonData json)
    {
        Singleton<UIManager>.Instance.ShowMessage("物品发放至邮件，注意查收!");
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("maillist", table);
    }
    ///<summary>
    ///注销帐号
    ///</summary>
    void OnRelogin()
    {
        // On Android, on the Windows editor and on iPhone channels outside the listed three,
        // logout loads the GsLogo scene, closes all forms and calls OnSubDiscard; other platforms
        // do nothing.
        if (Application.platform == RuntimePlatform.Android)//Android平台强退
        {
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogo, true);
            Singleton<UIManager>.Instance.CloseAllForm();
            Singleton<GsGameData>.Instance.OnSubDiscard();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            print("region platform" + Singleton<GsGameData>.Instance.platform);
            //为当乐 vivo 阿里游戏 渠道登陆时
            if (Singleton<GsGameData>.Instance.platform == "dangle" ||
                Singleton<GsGameData>.Instance.platform == "vivo" ||
                Singleton<GsGameData>.Instance.platform == "aligames")
            {
                print("region run into");
                PlatformSDK.Logout();
            }
            else
            {
                print("region system setting logout");
                Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogo, true);
                Singleton<UIManager>.Instance.CloseAllForm();
                Singleton<GsGameData>.Instance.OnSubDiscard();
            }


         
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)//WindowsEditor平台强退
        {
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogo, true);
            Singleton<UIManager>.Instance.CloseAllForm();
            Singleton<GsGameData>.Instance.OnSubDiscard();
        }
    }

    /// <summary>
    /// Removes the relogin, receive and "exchange" listeners added in Awake and empties the shared
    /// table; the toggle listeners and close handler are not removed here.
    /// </summary>
    public override void OnDestory()
    {
        btn_Relogin.onClick.RemoveListener(OnRelogin);
        btn_receive.onClick.RemoveListener(OnReceive);
        Messenger.RemoveListener<LitJson.JsonData>("exchange", OnExchange);
        table.Clear();
    }
}
