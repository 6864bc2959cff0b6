/*
 * Shows exploration progress and lets the player claim its diamond rewards. Start fills the
 * slider, the opened-cell count and one prefab item per DicXploreCfg entry. A claim sends
 * "getgift" when IsReceive is set; the reply's ids credit diamonds, are appended to strGuideid and
 * trigger a rebuild of the list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using LitJson;

public class CompletionDegree : GsUIForm
{

    public Slider slider;                            //完成度滑动条
    public GameObject prefab;                        //克隆试用物体
    public Text Completion;                          //已开启海域格数
    public Button btn_close;

    private Hashtable table;
    public GridLayoutGroup Content;

    void Awake()
    {
        table = new Hashtable();
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
        Messenger.AddListener<JsonData>("getgift", OnCompleteReceive);
    }

    // Use this for initialization
    void Start()
    {
        slider.value = Singleton<GsGameData>.Instance.fDegree;
        Completion.text = "当前探索" + Singleton<GsGameData>.Instance.openMapList.Count.ToString() + "格海域"; 
        Init();
    }

    public void Init()
    {
        for (int i =0;i< Content.transform.childCount;i++)
        {
            // Destroy takes effect at the end of the frame, so the new items are added beside the
            // old ones, which disappear afterwards.
            Destroy(Content.transform.GetChild(i).gameObject);
        }
        foreach(XploreCfg info in Singleton<GsGameData>.Instance.DicXploreCfg.Values)
        {
            GameObject item = Instantiate(prefab);
            
            if (item != null)
            {
                item.SetActive(true);
                item.transform.SetParent(Content.transform, false);
                item.GetComponent<Completioninfo>().InitInfo(info);
            }
        }
        Content.constraintCount = Singleton<GsGameData>.Instance.DicXploreCfg.Count;
    }

    public void OnClickReceive()
    {
        // IsReceive gates the request and is cleared once the reply has been handled.
        if(!Singleton<GsGameData>.Instance.IsReceive)
        {
            Singleton<UIManager>.Instance.ShowMessage("当前不可领取");
            return;
        }
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("getgift", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }
    private void OnCompleteReceive(JsonData json)
    {
        Singleton<GsGameData>.Instance.strGuideid += json.ToString();
        // The reply text is split on commas and its last piece is skipped: "3,7," yields "3", "7"
        // and "", and only ids 3 and 7 are processed.
        string[] ids= json.ToString().Split(',');
        float time = 0f;
        for(int i=0;i<ids.Length-1;i++)
        {
           int diamond = Singleton<GsGameData>.Instance.DicXploreCfg[int.Parse(ids[i])].diamond;
            if(diamond>0)
            {
                // The delay grows by 0.4 s only for ids that grant diamonds, so two such ids show
                // their toasts at 0.4 s and 0.8 s.
                Singleton<UIManager>.Instance.ShowMessage("获得钻石："+diamond,time+=0.4f);
                Singleton<GsGameData>.Instance.player.diamond += diamond;
            }
        }
        Messenger.Broadcast("flagSpecialEffects");
        Init();
        Singleton<GsGameData>.Instance.IsReceive = false;
        Singleton<UIManager>.Instance.EndWaiting();
    }
    public void OnDestroy()
    {
        table.Clear();
        Messenger.RemoveListener<JsonData>("getgift", OnCompleteReceive);
    }
}
