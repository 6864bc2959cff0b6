using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script of the port scene GsMain: shows the player's name, gold and diamonds, the sign-in red
/// point, and leads to the port's panels (opened as forms named as their prefabs under
/// Prefabs/UIForms) and to the other scenes.
/// </summary>
public class GsMainPage : MonoBehaviour
{
    /// <summary>
    /// The latest pay state from a recharge reply.
    /// </summary>
    public static string payData;

    public Transform UICanvas;
    public Text _name;
    public Text _gold;
    public Text _diamond;
    public Image _flag;
    public GameObject goRegisterPoint;

    void Awake()
    {
        Messenger.AddListener("glodNum", setGold);
        Messenger.AddListener("diamondNum", setDiamond);
        Messenger.AddListener("flagChange", setFlag);
        Messenger.AddListener("RegisterRedPoint", HideRegisterPoint);
        Messenger.AddListener("flagBtn", OpenBtn);
    }

    void Start()
    {
        // The drill's return button leaves the game paused.
        Time.timeScale = 1;
        _name.text = Singleton<GsGameData>.Instance.player.nickname;
        setGold();
        setDiamond();
        setFlag();
        goRegisterPoint.SetActive(Singleton<GsGameData>.Instance.cansign == 1);
        OpenBtn();
        // The guide resumes here, at the port or, waiting for its object, on the screen of its step.
        Singleton<ToolCode>.Instance.StartGuide();
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("glodNum", setGold);
        Messenger.RemoveListener("diamondNum", setDiamond);
        Messenger.RemoveListener("flagChange", setFlag);
        Messenger.RemoveListener("RegisterRedPoint", HideRegisterPoint);
        Messenger.RemoveListener("flagBtn", OpenBtn);
        // As the other scenes do: the next screen starts its guide step.
        Singleton<GsGameData>.Instance.IsGuide = true;
    }

    private void setGold()
    {
        _gold.text = Singleton<GsGameData>.Instance.player.gold.ToString();
    }

    private void setDiamond()
    {
        _diamond.text = Singleton<GsGameData>.Instance.player.diamond.ToString();
    }

    /// <summary>
    /// The player's flag, as the world map shows it; ShowIconFlags also sets the camp (faceType)
    /// that the flag panel opens on.
    /// </summary>
    private void setFlag()
    {
        _flag.sprite = Singleton<GsResourceManager>.Instance.IconFlags[Config.Instance.ShowIconFlags(Singleton<GsGameData>.Instance.player.face)];
    }

    /// <summary>
    /// The novice guide opens the port's buttons step by step ("flagBtn" after a step): a button of
    /// the port or its panels that a step opens (openbtn 1) shows from the first such step on.
    /// </summary>
    private void OpenBtn()
    {
        List<Transform> opened = new List<Transform>();
        foreach (Assets.Scripts.Game.Framework.zGuideCfg cfg in Singleton<GsGameData>.Instance.guideCfgMap.Values)
        {
            Transform btn = cfg.openbtn == 1 && cfg.highlightpath.StartsWith("UICanvas/") ? UICanvas.Find(cfg.highlightpath.Substring("UICanvas/".Length)) : null;
            if (btn != null)
            {
                if (Singleton<GsGameData>.Instance.IsNoviceGuide || cfg.id <= Singleton<GsGameData>.Instance.nStep)
                {
                    opened.Add(btn);
                }
                btn.gameObject.SetActive(opened.Contains(btn));
            }
        }
    }

    private void HideRegisterPoint()
    {
        goRegisterPoint.SetActive(false);
    }

    /// <summary>
    /// Opens the port panel formName from Prefabs/UIForms/formName (each port button passes its
    /// panel's name).
    /// </summary>
    public void OnClickForm(string formName)
    {
        Singleton<UIManager>.Instance.CreateForm(UICanvas, formName, "Prefabs/UIForms/" + formName);
    }

    public void OnClickHome()
    {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsHome, true);
    }

    /// <summary>
    /// ChangeScene records the port in GsGameData.Scene, where the ship builder's cancel returns.
    /// </summary>
    public void OnClickCreateBoat()
    {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsCreateBoat, true);
    }

    public void OnClickWorldMap()
    {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsWorldMap, true);
    }

    /// <summary>
    /// A drill: with no enemy formation GsAttack fights the attack formation against the player's
    /// own defence.
    /// </summary>
    public void OnClickDrill()
    {
        Singleton<GsGameData>.Instance.offenBoatData = string.Empty;
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsAttack, true);
    }
}
