/*
 * Runs the startup loading screen. It asks the server for the game version and, if a required
 * update is needed, opens the download and stops; otherwise it requests the config versions.
 * Meanwhile LoadCfg loads each config by index, one per frame, and Update advances a randomized
 * progress bar, and both write the same slider. The login scene opens once IsLoad has been set by
 * startLoadCfg.
 */
using System.Collections;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class GsLogo : MonoBehaviour
{

    public Slider slider;
    public Text text;
    /// <summary>
    /// Only the length of this array is used here; its indexes are passed to loadGameCfg.
    /// </summary>
    public string[] configs;

    public int currentNum;

    /// <summary>
    /// Set by startLoadCfg. It releases the wait in LoadCfg and lifts the 87 cap in Update.
    /// </summary>
    public bool IsLoad;

    public Animation ani;

    Hashtable table;

    /// <summary>
    /// time counts down to the next random progress step, and Count is the shown percentage out of
    /// 100.
    /// </summary>
    private float time = 0;
    private float Count = 0;

    /// <summary>
    /// Next config index loaded by Update once IsLoad is set.
    /// </summary>
    private int nLoadCfg;

    private bool IsUpdate = true;

    public static GsLogo Instance { get; private set; }

    void Awake()
    {
        table = new Hashtable();
        // Removed in OnDestroy, so a reply after this screen has closed does not reach it.
        Messenger.AddListener<JsonData>("getversion", CompleteVerdion);
    }

    // Use this for initialization
    void Start()
    {
        Instance = this;
        Debug.Log("GsLogo");
        text.text = "0/" + configs.Length;

        SendVersion();

        ani.Play("Ani_Gsloading");
        ani.wrapMode = WrapMode.Loop;
        StartCoroutine(LoadCfg());
    }

    public void SendVersion()
    {
        table.Clear();
        table.Add("gamekey", Singleton<GsGameData>.Instance.apkChannel);
        Singleton<GsGameNet>.Instance.GetConfigDataVersion("getversion", table);
    }

    void CompleteVerdion(JsonData json)
    {
        VersionCfg versioninfo = JsonUtility.FromJson<VersionCfg>(json.ToJson());
        // The version check runs only when configCfgMap holds "conf_version"; otherwise the flow
        // goes straight to the config version request.
        if (Singleton<GsGameData>.Instance.configCfgMap.ContainsKey("conf_version"))
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                // An update is forced only when the version string differs and isMust is non-zero.
                // apkDownLoadUrl, when set, replaces the server's downurl. Returning here skips
                // SendGetClientVersion.
                if (versioninfo.version != Application.version && versioninfo.isMust != 0)
                {
                    if (Singleton<GsGameData>.Instance.apkDownLoadUrl == null)
                    {
                        Singleton<UIManager>.Instance.ShowMessageBox("发现新的版本，请下载更新", 0, (obj) => { Application.OpenURL(versioninfo.downurl); }, null);
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.ShowMessageBox("发现新的版本，请下载更新", 0, (obj) => { Application.OpenURL(Singleton<GsGameData>.Instance.apkDownLoadUrl); }, null);
                    }
                    return;
                }
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                if (versioninfo.version != Application.version && versioninfo.isMust != 0)
                {
                    // On Android, the download is passed to the activity's "download" method
                    // instead of a message box.
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            if (Singleton<GsGameData>.Instance.apkDownLoadUrl == null)
                            {
                                jo.Call("download", versioninfo.downurl);
                            }
                            else
                            {
                                jo.Call("download", Singleton<GsGameData>.Instance.apkDownLoadUrl);
                            }
                        }
                    }
                    return;
                }
            }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                if (versioninfo.version != Application.version && versioninfo.isMust != 0)
                {
                    if (Singleton<GsGameData>.Instance.apkDownLoadUrl == null)
                    {
                        Singleton<UIManager>.Instance.ShowMessageBox("发现新的版本，请下载更新", 0, (obj) => { Application.OpenURL(versioninfo.downurl); }, null);
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.ShowMessageBox("发现新的版本，请下载更新", 0, (obj) => { Application.OpenURL(Singleton<GsGameData>.Instance.apkDownLoadUrl); }, null);
                    }
                    return;
                }
            }
        }
        SendGetClientVersion();
    }

    public void SendGetClientVersion()
    {
        table.Clear();
        Singleton<GsGameNet>.Instance.GetConfigDataVersion("configversion", table);
    }

    public void startLoadCfg()
    {
        IsLoad = true;
    }

    IEnumerator LoadCfg()
    {
        //异步加载配置文件
        for (int i = 0; i < configs.Length; i++)
        {
            Singleton<GsGameData>.Instance.loadGameCfg(i);
            // Progress is the share of configs done. For example, with 10 configs, i = 2 gives 0.3
            // and "3/10".
            slider.value = (i + 1) / (float)configs.Length;
            text.text = i + 1 + "/" + configs.Length;
            yield return null;
        }
        StopCoroutine(LoadCfg());
        // GsLogin needs the server list, and a required update stops here: wait for the config flow.
        while (!IsLoad)
        {
            yield return null;
        }
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogin, true, false);
    }

    private void Update()
    {
        if (!IsUpdate)
            return;
        time -= Time.deltaTime;
        if (time <= 0)
        {
            // The integer Range excludes its upper bound, so each step adds 1 to 7. The next step
            // comes after 0.5 to 2 seconds.
            int rndStep = Random.Range(1, 8);
            float rndTime = Random.Range(0.5f, 2f);
            Count += rndStep;
            time = rndTime;
            if (!IsLoad)
            {
                // Until configs are ready, progress stops at 87. For example, 85 plus a step of 5
                // becomes 87.
                if (Count >= 87f)
                {
                    Count = 87;
                }
            }
            else
            {
                if (nLoadCfg < configs.Length)
                {
                    Singleton<GsGameData>.Instance.loadGameCfg(nLoadCfg);
                    nLoadCfg++;
                }
                // After IsLoad, time is reset to zero so a step runs every frame, each loading one
                // more config, until Count reaches 100.
                time = 0.0f;
            }
            slider.value = Count / 100f;
            if (Count >= 100f)
            {
                // IsUpdate is cleared so the scene change is requested only once from here.
                Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogin, true, false);
                IsUpdate = false;
            }
        }
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<JsonData>("getversion", CompleteVerdion);
    }

}
