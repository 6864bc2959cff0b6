/*
 * Asks the server for the activity list when the panel starts, and builds one ActivityInfo row per
 * entry when the "activitylist" reply arrives. Awake subscribes before Start sends the request, so
 * the reply is not missed, and OnDestroy unsubscribes. Each reply replaces any rows already in the
 * list.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Assets.Scripts.Game.Framework;
using System.Collections;

/************************************
 * 功能：活动面板脚本
 * *********************************/
public class ActivityPanel : GsUIForm {
    public ActivityInfo prefabs;
    public Transform parent;
    Hashtable table;
    public Button btn_close;

    void Awake() {
        table = new Hashtable();
        Messenger.AddListener<JsonData>("activitylist",OnCompleteActivity);
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
    }

    void Start() {
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("activitylist", table);
        // The waiting indicator stays up until OnCompleteActivity ends it.
        Singleton<UIManager>.Instance.StartWaiting(0);
    }

    public void Init() {
        
    }

    //将活动列表的数据装载到UI上
    private void OnCompleteActivity(JsonData json) {
        Singleton<UIManager>.Instance.EndWaiting();
        // Rows left from an earlier reply are cleared, so a second response does not add a second
        // copy of the list.
        if (parent.childCount > 0) {
            Singleton<ToolCode>.Instance.GridClear(parent);
        }
        for (int i = 0; i < json.Count; i++) {
            Activity info = JsonUtility.FromJson<Activity>(json[i].ToJson());
            ActivityInfo obj = Instantiate(prefabs);
            if (obj != null) {
                obj.gameObject.SetActive(true);
                obj.transform.SetParent(parent, false);
                obj.gameObject.name = info.id.ToString();
                if (Singleton<GsGameData>.Instance.platform == "aligames") {
                    // Passing the loop index means the row at index 0 starts with its details
                    // shown.
                    obj.Init(i, info);
                } else {
                    obj.Init(i, info);
                }
            }
        }
    }

    void OnDestroy() {
        table.Clear();
        Messenger.RemoveListener<JsonData>("activitylist", OnCompleteActivity);
    }
}
