/*
 * Rebuilds a task list from the tasks already cached in GsGameData.DicTask, without asking the
 * server, with one DailyTasksprefabs row per cached task.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;

public class DailyTasksPanel : MonoBehaviour
{
    public DailyTasksprefabs prefab;
    public Transform parent;

    private void Start()
    {
        InitInfo();
    }

    public void InitInfo()
    {
        // Clearing first keeps a second InitInfo call from duplicating rows.
        Singleton<ToolCode>.Instance.GridClear(parent);

        foreach (var dailyTask in Singleton<GsGameData>.Instance.DicTask.Values)
        {
            DailyTasksprefabs item = Instantiate(prefab);
            if (item != null)
            {
                item.gameObject.SetActive(true);
                item.transform.SetParent(parent, false);
                item.Initinfo(dailyTask);
            }
        }
    }
}
