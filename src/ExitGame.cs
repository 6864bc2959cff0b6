/*
 * Confirmation dialog for leaving the game: confirm quits the application, while cancel and the
 * close button both close this form through UIManager and unload unused assets.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGame : MonoBehaviour
{
    public Button btnConfirm;
    public Button btnCancel;
    public Button btn_SettingClose;

    // Use this for initialization
    private void Start()
    {
        EventTriggerListener.Get(btn_SettingClose.gameObject).onClick = OnClose;
        // The buttons are looked up under the Confirm and Cancel children, replacing whatever
        // these fields held.
        btnConfirm = transform.Find("Confirm").GetComponentInChildren<Button>();
        btnConfirm.onClick.AddListener(confirm);
        btnCancel = transform.Find("Cancel").GetComponentInChildren<Button>();
        btnCancel.onClick.AddListener(cancel);
    }

    public void confirm()
    {
        Application.Quit();
    }

    public void cancel()
    {
        OnDestory();
        Singleton<UIManager>.Instance.CloseForm(name);
        Resources.UnloadUnusedAssets();
    }

    public virtual void OnClose(GameObject go)
    {
        OnDestory();
        Singleton<UIManager>.Instance.CloseForm(name);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Empty hook that runs before the form closes; subclasses may override it.
    /// </summary>
    public virtual void OnDestory()
    {
    }
}
