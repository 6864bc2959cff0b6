/*
 * Ranking form with navy and pirate tabs. Each tab click highlights its tab, sets the title and
 * requests "topinfo" with way 1 or 2. The reply arrives through a Messenger listener added in
 * Awake and replaces the list with one RankingEditioninfo row per entry. Start opens the tab that
 * matches the player's faceType, where 1 means navy.
 */
using Assets.Scripts.Game.Framework;
using LitJson;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RankingEditionPanel : GsUIForm
{
    public RankingEditioninfo prefabs;

    public Transform parent;

    public Button btnNavy;
    public Button btnPirates;

    public GameObject navyOption1;
    public GameObject nacyOption2;
    public GameObject piratesOption1;
    public GameObject piratesOption2;

    public Button btn_close;

    public Text integral;

    /// <summary>
    /// Request parameters, cleared and refilled for each request.
    /// </summary>
    private Hashtable table;
    void Awake()
    {
        Messenger.AddListener<JsonData>("topinfo", OnRankingInfo);
        table = new Hashtable();
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
    }

    void Start()
    {
        if (Singleton<GsGameData>.Instance.player.faceType == 1)
        {
            OnClickNavy();
        }
        else
        {
            OnClickPirates();
        }
    }

    /// <summary>
    /// 点击海军
    /// </summary>
    public void OnClickNavy()
    {
        
        integral.text = "正义·荣誉";
        navyOption1.SetActive(true);
        nacyOption2.SetActive(false);
        // Each side has two option objects. The navy tab shows navyOption1 and piratesOption2, and
        // the pirate tab shows the other pair.
        piratesOption2.SetActive(true);
        piratesOption1.SetActive(false);
        table.Clear();
        table.Add("way", "1");
        // The waiting indicator is ended in OnRankingInfo when the reply arrives.
        Singleton<GsGameNet>.Instance.GetGameData("topinfo", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }

    /// <summary>
    /// 点击海盗
    /// </summary>
    public void OnClickPirates()
    {
        integral.text = "邪恶·荣誉";
        navyOption1.SetActive(false);
        nacyOption2.SetActive(true);
        piratesOption2.SetActive(false);
        piratesOption1.SetActive(true);
        table.Clear();
        table.Add("way", "2");
        Singleton<GsGameNet>.Instance.GetGameData("topinfo", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }


    /// <summary>
    /// 服务器返回数据
    /// </summary>
    /// <param name="json"></param>
    private void OnRankingInfo(JsonData json)
    {
        gridClear(parent);
        Singleton<UIManager>.Instance.EndWaiting();
        // Rows keep the server's order, and the index is passed on to drive the alternating
        // backgrounds.
        for (int i = 0; i < json["list"].Count; i++)
        {
            RankingEditioninfo item = Instantiate(prefabs);
            if (item != null)
            {
                item.transform.SetParent(parent, false);
                item.gameObject.SetActive(true);
                item.InitInfo(json["list"][i], i);
            }
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so rows added in the same frame sit beside the
    /// old ones until then.
    /// </summary>
    void gridClear(Transform trans)                     //把父物体下所有子物体删除
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Destroy(trans.GetChild(i).gameObject);
        }
    }

    public override void OnDestory()
    {
        base.OnDestory();
        table.Clear();
        // Removing the listener stops replies from reaching a destroyed panel.
        Messenger.RemoveListener<JsonData>("topinfo", OnRankingInfo);
    }
}
