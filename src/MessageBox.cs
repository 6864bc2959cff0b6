/*
 * Modal confirm dialog. Init sets its text, shows or hides an optional toggle and binds the three
 * buttons. OK raises OnClickOK, and every close path then raises OnClick_Close and destroys the
 * dialog. Changes to the toggle are written to GsGameData.IsPrompt under the key given to Init.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 弹出对话框
/// </summary>
public class MessageBox : MonoBehaviour
{

    [SerializeField]
    private Button btn_ok;                              //确定按钮
    [SerializeField]
    private Button btn_cancel;                          //取消按钮
    [SerializeField]
    private Button btn_close;                           //关闭按钮
    public Toggle toggle;                              //是否每次都执行

    public delegate void OnClick(GameObject go);
    public event OnClick OnClickOK;

    public delegate void OnClickClose(GameObject go);
    public event OnClickClose OnClick_Close;

    private Text info;                                  //消息内容

    /// <summary>
    /// Key under which the toggle's state is stored in IsPrompt; it also decides whether the toggle
    /// is shown.
    /// </summary>
    public int IsShowToggle;

    void Awake()
    {
        info = transform.Find("Mask/content").GetComponent<Text>();
        // Fires on every change to the toggle, including changes made from code.
        toggle.onValueChanged.AddListener((b) => {
            OnPrompt();
        });
    }

    // Use this for initialization
    void Start()
    {
        // Outside the novice guide, only the OK button stays visible.
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            btn_cancel.gameObject.SetActive(false);
            btn_close.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 弹出对话框初始化
    /// </summary>
    /// <param name="content">内容</param>
    /// <param name="showToggle">是否显示</param>
    public void Init(string content,int showToggle)
    {
        info.text = content;
        IsShowToggle = showToggle;

        // Any positive key shows the toggle; zero or a negative key hides it.
        if(showToggle>0)
        {
            toggle.gameObject.SetActive(true);
        }else
        {
            toggle.gameObject.SetActive(false);
        }

        // The buttons do nothing until Init binds them. Assigning onClick replaces any earlier
        // handler, so calling Init again does not stack handlers.
        EventTriggerListener.Get(btn_ok.gameObject).onClick = OnOK;
        EventTriggerListener.Get(btn_cancel.gameObject).onClick = OnClose;
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;

    }

    public void OnPrompt()                                          //提示
    {
        // Stores the inverse of the toggle: checked writes false and unchecked writes true. The
        // key is added when it is missing.
        if(toggle.isOn)
        {
            if (!Singleton<GsGameData>.Instance.IsPrompt.ContainsKey(IsShowToggle))
            {
                Singleton<GsGameData>.Instance.IsPrompt.Add(IsShowToggle, false);                   //添加对应的提示框提示
            }
            else
            {
                Singleton<GsGameData>.Instance.IsPrompt[IsShowToggle] = false;                      //更改其值为false
            }
        }
        else
        {
            if (!Singleton<GsGameData>.Instance.IsPrompt.ContainsKey(IsShowToggle))
            {
                Singleton<GsGameData>.Instance.IsPrompt.Add(IsShowToggle, true);
            }
            else
            {
                Singleton<GsGameData>.Instance.IsPrompt[IsShowToggle] = true;
            }
        }
    }

    private void OnOK(GameObject go)                         //点击确定按钮
    {
        if (OnClickOK != null)
        {
            OnClickOK(go);
        }
        // OK also goes through OnClose, so OnClick_Close is raised after OnClickOK, with the
        // dialog's own GameObject rather than the button.
        OnClose(gameObject);
    }

    void OnClose(GameObject go)                             //关闭
    {
        if(OnClick_Close!=null)
        {
            OnClick_Close(go);
        }
        // The close and cancel buttons also end here, so the dialog is destroyed after any button
        // is pressed.
        Destroy(gameObject);
    }

}
