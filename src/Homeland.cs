/*
 * Fills a grid with one card per girl entry from GsGameData after sorting them, and returns to the
 * main scene when the return button is pressed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using Assets.Scripts.Data;


public class Homeland : Singleton<Homeland>
{
    public homeInfo goHomeInfo;
    public GridLayoutGroup UIgrid;
    public Button btnReturn;
    Hashtable table;

    void Awake()
    {
        UIgrid = this.transform.GetComponentInChildren<GridLayoutGroup>();
        goHomeInfo = this.transform.Find("homeInfo").GetComponentInChildren<homeInfo>();
        btnReturn = this.transform.Find("btnReturn").GetComponentInChildren<Button>();
        btnReturn.onClick.AddListener(Return);
        table = new Hashtable();
    }

    void Start()
    {
        OnLoadmeizilist();
    }

    private int SortHomeList(GirlInfo info1, GirlInfo info2)
    {
        // Orders by isme descending, then type descending, then icon as an integer ascending, so
        // icons "3" and "12" sort 3 before 12. Each icon must parse as an integer.
        if (info1.isme > info2.isme) return -1;
        else if (info1.isme < info2.isme) return 1;

        if (info1.type > info2.type) return -1;
        else if (info1.type < info2.type) return 1;

        else if (int.Parse(info1.icon) > int.Parse(info2.icon)) return 1;
        else if (int.Parse(info1.icon) < int.Parse(info2.icon)) return -1;
        return 0;
    }


    //美女列表
    public void OnLoadmeizilist()
    {
        Singleton<ToolCode>.Instance.GridClear(UIgrid.transform);
        // Sorts the shared girlList in place, so the new order is also seen by other users of
        // GsGameData.
        Singleton<GsGameData>.Instance.girlList.Sort(SortHomeList);
        for (int i = 0; i < Singleton<GsGameData>.Instance.girlList.Count; i++)
        {
            CreateHomeInfo(Singleton<GsGameData>.Instance.girlList[i]);
        }
    }


    public void CreateHomeInfo(GirlInfo info)
    {
        // Clones the goHomeInfo template; SetParent with false keeps its local values so the grid
        // layout places the card.
        GameObject card = Instantiate(goHomeInfo.gameObject, goHomeInfo.transform.position, goHomeInfo.transform.rotation);
        if (card != null)
        {
            card.transform.SetParent(UIgrid.transform, false);
            card.GetComponent<homeInfo>().HomeInfoInit(info);
            card.gameObject.SetActive(true);
            card.name = info.icon;
        }
    }

    public void Return()
    {
        // The waiting state is shown before the scene change starts.
        Singleton<UIManager>.Instance.StartWaiting();
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain, true);
    }

    public void OnDestroy()
    {
        Resources.UnloadUnusedAssets();
        btnReturn.onClick.RemoveListener(Return);

        table.Clear();
    }
}
