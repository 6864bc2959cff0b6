/*
 * Builds the recharge list after asking the server for the player's pay states. Awake registers
 * the "getinfo" handler before Start sends the request, so the reply reaches OnLoadPaystate, which
 * stores the state string and calls Load. Load splits it into the static arr, and InitRecharge
 * clones the template row once for each config that has an entry there.
 */
using System.Collections;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class RechargePanel : Singleton<RechargePanel>
{
    public GridLayoutGroup UIgrid; //充值面板
    public RechargeInfo rechargeinfo;
    Hashtable table;
    public static string[] arr;
    public static int num;
    void Awake()
    {
        table = new Hashtable();
        table.Clear();
        Messenger.AddListener<JsonData>("getinfo", OnLoadPaystate);
    }
    void Start()
    {
        Singleton<GsGameNet>.Instance.GetGameData("getinfo", table);
    }

    public void Load()
    {
        print("GsGameData.Instance.rechargeCfg.Values.Count:" + Singleton<GsGameData>.Instance.rechargeCfg.Values.Count);
        print("GsGameData.Instance.player.paystate" + Singleton<GsGameData>.Instance.player.paystate);
        // The string is a list of "code:state" pairs separated by ';'; a code's state later
        // selects the bonus label in RechargeInfo.
        string[] strArray = Singleton<GsGameData>.Instance.player.paystate.Split(';');
        // Sized by the config count, and entries are copied in their server order.
        arr = new string[Singleton<GsGameData>.Instance.rechargeCfg.Values.Count];
        print("arrlength:" + arr.Length + "  times" + strArray.Length);
        for (int i = 0; i < strArray.Length; i++)
        {
            arr[i] = strArray[i];
        }
        InitRecharge();
    }
    //获取充值状态
    public void OnLoadPaystate(JsonData json)
    {
        // The same string is kept on the main page and in the player data, and Load reads it from
        // the player data.
        GsMainPage.payData = (string)json["paystate"];
        Singleton<GsGameData>.Instance.player.paystate = GsMainPage.payData;
        Load();
    }

    //初始化充值表
    public void InitRecharge()
    {
        // Removes the rows from any earlier load so a repeated reply does not list each option
        // twice.
        if (UIgrid.transform.childCount > 0)
            Singleton<ToolCode>.Instance.GridClear(UIgrid.transform);
        foreach (var info in Singleton<GsGameData>.Instance.rechargeCfg.Values)
        {
            // The first paystate entry with a matching code decides the bonus label. Configs with
            // no entry get no row, and rows follow rechargeCfg order. Slots past the paystate
            // entries stay null.
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] != null && info.code == int.Parse(arr[i].Split(':')[0]))
                {
                    num = int.Parse(arr[i].Split(':')[1]);
                    CreateRechargeInfo(info, num);
                    break;
                }
            }
        }
    }

    public void CreateRechargeInfo(Assets.Scripts.Game.Framework.Recharge info, int num)
    {
        print("info.diamond" + info.diamond);
        // The template row is copied and left as it is; only the clone is filled and shown.
        GameObject clone = Instantiate(rechargeinfo.gameObject, rechargeinfo.transform.position, rechargeinfo.transform.rotation) as GameObject;
        if (clone != null)
        {
            // Passing false keeps the clone's local transform so the grid layout places it.
            clone.transform.SetParent(UIgrid.transform, false);
            clone.GetComponent<RechargeInfo>().InitInfo(info, num);
            clone.gameObject.SetActive(true);
        }
    }
    public void OnDestroy()
    {
        Messenger.RemoveListener<JsonData>("getinfo", OnLoadPaystate);
        table.Clear();
    }
}
