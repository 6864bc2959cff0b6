/*
 * Fills one activity row with its title and date range and shows a detail view when the row is
 * clicked. The row at index 0 shows its details as soon as Init runs. A click first resets the
 * frame sprite and title colour of every sibling row, then applies the highlighted look and this
 * row's details, so only one row stays highlighted.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;

/************************************
 * 功能：活动列表脚本
 * *********************************/
public class ActivityInfo : MonoBehaviour {
    public Text title;
    public Text time;
    public GameObject details;
    public Text detailsTime;
    public Text dec;

    private Activity actInfo;
    private string actID;
    public Image bg;
    public Sprite whiteFrame;
    public Sprite coffeeFrame;

    void Start() {
    }

    public void Init(int num, Activity info) {
        actInfo = info;
        //第一个item显示大图
        if (num == 0) {
            detailsInfo(info);
        }
        title.text = info.title;
        time.text = info.begintime + "-" + info.endtime;
        //装填监听（点击事件)
        EventTriggerListener.Get(gameObject).onClick = OnClickItem;
    }

    //用来填充大图中的数据
    private void detailsInfo(Activity info) {
        details.SetActive(true);
        detailsTime.text = info.begintime + "-" + info.endtime;
        dec.text = info.content;
        // Child 1 is the frame image and child 2 the title text. OnClickItem resets these same
        // children on every sibling, so every row prefab must keep this child order.
        transform.GetChild(1).GetComponent<Image>().sprite = coffeeFrame;
        transform.GetChild(2).GetComponent<Text>().color = Color.white;
    }

    //点击item交换图片
    private void OnClickItem(GameObject obj) {
        for (int i = 0; i < obj.transform.parent.childCount; i++) {
            obj.transform.parent.GetChild(i).GetChild(1).GetComponent<Image>().sprite = whiteFrame;
            obj.transform.parent.GetChild(i).GetChild(2).GetComponent<Text>().color = new Color(0.18f, 0.03f, 0.03f);
        }
        detailsInfo(actInfo);
    }
}
