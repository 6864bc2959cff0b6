/*
 * Base component for UI panels: Awake calls the overridable OnLoad, and OnClose calls OnDestory,
 * closes the form through UIManager by GameObject name, then unloads unused assets.
 */
using UnityEngine;

public class GsUIForm : MonoBehaviour {

    public enum FORM_LV
    {
        LV1 = 1,
        LV2 = 2,
    }   

    public Transform myParentPanel;
    public string formName;
    public FORM_LV formLv = FORM_LV.LV2;


    public virtual void OnLoad()
    {

    }
    public virtual void Awake()
    {
        OnLoad();
    }
    void Start()
    {

    }

    void Update()
    {

    }

    public virtual void OnDestory()
    { 
    }


	public virtual void OnClose(GameObject go)
    {
		OnDestory ();
		Singleton<UIManager>.Instance.CloseForm(this.name);
		Resources.UnloadUnusedAssets();
    }
}
