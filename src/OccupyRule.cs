/*
 * Rules form that closes on its close button; when the guide is at step 38, it starts the guide on
 * opening and calls RQGuide after closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class OccupyRule : GsUIForm
{
    public GameObject goClose;


    void Start()
    {
        EventTriggerListener.Get(goClose).onClick = OnClose;

        if (Singleton<GsGameData>.Instance.nStep == 38)
        {
            Singleton<ToolCode>.Instance.StartGuide();
        }
    }

    public override void OnClose(GameObject go)                   //关闭界面
    {
        OnDestory();
        Singleton<UIManager>.Instance.CloseForm(name);
        Resources.UnloadUnusedAssets();
        if (Singleton<GsGameData>.Instance.nStep == 38)
        {
            Singleton<ToolCode>.Instance.RQGuide();
        }
    }
}
