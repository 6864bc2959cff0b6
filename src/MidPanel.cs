/*
 * Battle-report list. Every time the panel is enabled, it destroys the old rows and builds one
 * MidItem per entry in GsGameData.DicLog, in the dictionary's enumeration order. Rows are stacked
 * by the height of each row's description text, and the container is resized after a delay.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 消息中心 战报
/// </summary>
public class MidPanel : MonoBehaviour
{

    public MidItem prefabs;

    public Transform parent;

    void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        Singleton<ToolCode>.Instance.GridClear(parent);

        float Initposx = 320;                       //初始坐标
        // Rows start at y -70, and each row moves the next one down by its description height plus
        // 80. For example, a 40-high description puts the next row at -190.
        float tempHeight = -70;                     //获取高度
        foreach (LogInfo info in Singleton<GsGameData>.Instance.DicLog.Values)
        {
            MidItem item = Instantiate(prefabs);
            if (item != null)
            {
                item.Init(info);
                item.gameObject.SetActive(true);
                item.transform.SetParent(parent, false);
                Text dec= item.transform.Find("dec").GetComponent<Text>();
                if (dec != null)
                {
                    // The position is set after parenting, so it is local to parent.
                    item.transform.localPosition = new Vector3(Initposx, tempHeight, 0);
                    tempHeight -= (dec.preferredHeight + 80f);
                }
            }
        }
        Invoke("UpdateHeight", 0.3f);
    }

    /// <summary>
    /// 跟新content高度
    /// </summary>
    private void UpdateHeight()
    {
        float tempheight = 0;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = this.parent.GetChild((i));
            tempheight += child.Find("dec").GetComponent<Text>().preferredHeight + 80;
        }

        // Container height is the same per-row sum plus 50; the width is fixed at 590.
        this.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(590, tempheight+50f);
    }
}
