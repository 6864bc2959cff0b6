/*
 * Fetches the daily task list from the server and shows one DailyTasksInfo row per task, while
 * also caching each task in GsGameData.DicTask for other panels. Awake subscribes to the daytask
 * message that carries the reply, Start sends the request only when IsNoviceGuide is set, and
 * OnDestroy unsubscribes. The task panel slides in and out with tweens, and its close button is
 * wired on each open and unwired when the close tween ends.
 */
using System.Collections;
using Assets.Plugins;
using Assets.Scripts.Game.Framework;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class DailyTasks : MonoBehaviour
{
    public DailyTasksInfo prefab;
    public Transform parent;

    public Button btn_Open;
    private Hashtable table;

    public Transform trDailyTasks;
    public Transform scrollPanel;
    public Button btn_CloseDailyTasks;
    public JsonData data;

    private void Awake()
    {
        table = new Hashtable();
        Messenger.AddListener<JsonData>("daytask", OnCompleteTask);
    }

    private void Start()
    {
        if (Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            table.Clear();
            Singleton<GsGameNet>.Instance.GetGameData("daytask", table);
            Singleton<UIManager>.Instance.StartWaiting(0);
        }
    }

    private void OnDestroy()
    {
        table.Clear();
        Messenger.RemoveListener<JsonData>("daytask", OnCompleteTask);
    }

    public void OnCompleteTask(JsonData json)
    {
        // The cache and the grid are both cleared first, so a repeated reply replaces the list
        // instead of adding to it.
        Singleton<GsGameData>.Instance.DicTask.Clear();
        Singleton<UIManager>.Instance.EndWaiting();
        Singleton<ToolCode>.Instance.GridClear(parent);
        for (int i = 0; i < json.Count; i++)
        {
            DailyTask task = JsonUtility.FromJson<DailyTask>(json[i].ToJson());
            Singleton<GsGameData>.Instance.DicTask.Add(task.id, task);
            DailyTasksInfo item = Instantiate(prefab);
            if (item != null)
            {
                item.gameObject.SetActive(true);
                item.transform.SetParent(parent, false);
                // The index lets the row pick its alternating background.
                item.Initinfo(i, json[i]);
            }
        }
    }

    public void OnDailyTasks()
    {
        trDailyTasks.gameObject.SetActive(true);
        scrollPanel.GetComponent<RectTransform>().DOLocalMoveX(650, 0.5f).SetEase(Ease.InOutQuad);
        // Paired with the removal in OnCompleteCloseDailyTasks.
        btn_CloseDailyTasks.onClick.AddListener(closeDailyTasks);
    }

    private void closeDailyTasks()
    {
        // Slides the panel back to x 1272 and hides the root only after the half-second tween
        // completes.
        scrollPanel.GetComponent<RectTransform>()
            .DOLocalMoveX(1272, 0.5f)
            .SetEase(Ease.Linear)
            .OnComplete(OnCompleteCloseDailyTasks);
    }

    private void OnCompleteCloseDailyTasks()
    {
        trDailyTasks.gameObject.SetActive(false);
        btn_CloseDailyTasks.onClick.RemoveListener(closeDailyTasks);
    }
}
