using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens and closes the UI forms and shows the floating messages, the message box and the waiting
/// overlay. Forms are registered by name in UIFormMap; the message, box and overlay go under the
/// current scene's "UICanvas", so they go away with the scene.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    private const string MessagePath = "Prefabs/UIForms/Message";
    private const string MessageBoxPath = "Prefabs/UIForms/MessageBox";
    private const string LoadingPath = "Prefabs/UIForms/Loading";

    public Dictionary<string, GameObject> UIFormMap = new Dictionary<string, GameObject>();

    private GameObject waiting;

    /// <summary>
    /// Opens the form formName from the prefab at prefabPath under parent. A form of that name that
    /// is still open is brought to the front and returned instead of a second copy.
    /// </summary>
    public GameObject CreateForm(Transform parent, string formName, string prefabPath)
    {
        GameObject form;
        if (UIFormMap.TryGetValue(formName, out form) && form != null)
        {
            form.SetActive(true);
            form.transform.SetAsLastSibling();
            return form;
        }
        form = Instantiate(Resources.Load(prefabPath) as GameObject, parent);
        form.name = formName;
        GsUIForm script = form.GetComponent<GsUIForm>();
        if (script != null)
        {
            script.formName = formName;
            script.myParentPanel = parent;
        }
        UIFormMap[formName] = form;
        return form;
    }

    public void CloseForm(string formName)
    {
        GameObject form;
        if (UIFormMap.TryGetValue(formName, out form))
        {
            UIFormMap.Remove(formName);
            if (form != null)
            {
                Destroy(form);
            }
        }
    }

    /// <summary>
    /// Closes every open form the way its own close button does: OnDestory first, then the object.
    /// </summary>
    public void CloseAllForm()
    {
        foreach (GameObject form in UIFormMap.Values)
        {
            if (form != null)
            {
                GsUIForm script = form.GetComponent<GsUIForm>();
                if (script != null)
                {
                    script.OnDestory();
                }
                Destroy(form);
            }
        }
        UIFormMap.Clear();
    }

    /// <summary>
    /// Finds an active object by hierarchy path, e.g. a guide's highlightpath.
    /// </summary>
    public GameObject Find(string path)
    {
        return GameObject.Find(path);
    }

    /// <summary>
    /// Shows msg as a floating message for two seconds, after delay seconds (several rewards are
    /// shown one after another this way), raised by y. The text also goes to the log.
    /// </summary>
    public void ShowMessage(string msg, float delay = 0, float y = 0)
    {
        if (delay > 0)
        {
            StartCoroutine(ShowMessageLater(msg, delay, y));
            return;
        }
        Debug.Log(msg);
        GameObject canvas = GameObject.Find("UICanvas");
        GameObject prefab = Resources.Load(MessagePath) as GameObject;
        if (canvas == null || prefab == null)
        {
            return;
        }
        GameObject message = Instantiate(prefab, canvas.transform);
        message.name = "Message";
        message.transform.localPosition = new Vector3(0, y, 0);
        message.GetComponentInChildren<Text>().text = msg;
        Destroy(message, 2f);
    }

    private IEnumerator ShowMessageLater(string msg, float delay, float y)
    {
        yield return new WaitForSeconds(delay);
        ShowMessage(msg, 0, y);
    }

    /// <summary>
    /// Shows a message box with content. showToggle above 0 shows its "don't ask again" toggle,
    /// which writes GsGameData.IsPrompt[showToggle]. onOk runs on OK, onClose when the box closes.
    /// </summary>
    public void ShowMessageBox(string content, int showToggle, MessageBox.OnClick onOk, MessageBox.OnClickClose onClose = null)
    {
        Debug.Log(content);
        GameObject box = Instantiate(Resources.Load(MessageBoxPath) as GameObject, GameObject.Find("UICanvas").transform);
        box.name = "MessageBox";
        MessageBox script = box.GetComponent<MessageBox>();
        script.Init(content, showToggle);
        if (onOk != null)
        {
            script.OnClickOK += onOk;
        }
        if (onClose != null)
        {
            script.OnClick_Close += onClose;
        }
    }

    /// <summary>
    /// Covers the screen while a request is answered. type is Loading.InitInfo's time: 0 shows the
    /// spinner at once, a positive number keeps the cover clear for that many seconds.
    /// </summary>
    public void StartWaiting(int type = 0)
    {
        if (waiting != null)
        {
            return;
        }
        waiting = Instantiate(Resources.Load(LoadingPath) as GameObject, GameObject.Find("UICanvas").transform);
        waiting.name = "Loading";
        waiting.GetComponent<Loading>().InitInfo(type);
    }

    public void EndWaiting()
    {
        if (waiting != null)
        {
            Destroy(waiting);
        }
        waiting = null;
    }
}
