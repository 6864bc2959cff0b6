using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

/// <summary>
/// Shows a novice-guide step: the form "GuidePanel" with the step's text, the maid, the frame and
/// the hand at the positions of its conf_guide row, pointed at the object at a hierarchy path. The
/// panel is kept on this object across scene loads, so a step begun while its screen is still
/// loading waits, hidden, until the object appears. The object is then raised above the panel (its
/// own Canvas and GraphicRaycaster). A step with openbtn 1 opens that object as a button: clicking
/// it does the step, which the panel reports (ToolCode.RQGuide); the other steps are reported by
/// their screens (a purchase, a drag, a save, a sail). A step with a closepos is an explanation that
/// its close button reports; one with a breakguide shows the skip button there, which skips on the
/// world map (GsWorldMap.Breakguide). A step that highlights an ef_guide marker shows the markers of
/// the four tiles next to the start (50,50), which the updateguide reply hides again.
/// </summary>
public class GuideManager : Singleton<GuideManager>
{
    private GameObject panel;
    private string highlightPath;
    private int step;
    private GameObject target;
    private bool raised;
    private bool openbtn;

    void Awake()
    {
        // The guide is drawn over every screen.
        gameObject.AddComponent<Canvas>().sortingOrder = 100;
    }

    public void StartGuide(string highlightPath, int step)
    {
        zGuideCfg cfg;
        if (!Singleton<GsGameData>.Instance.guideCfgMap.TryGetValue(step, out cfg))
        {
            return;
        }
        if (panel != null && this.step == step && this.highlightPath == highlightPath)
        {
            return;
        }
        Release();
        this.highlightPath = highlightPath;
        this.step = step;
        openbtn = cfg.openbtn == 1;
        GameObject form = Singleton<UIManager>.Instance.CreateForm(transform, "GuidePanel", "Prefabs/UIForms/GuidePanel");
        if (form != panel)
        {
            panel = form;
            panel.transform.Find("close").GetComponent<Button>().onClick.AddListener(() => OnClickTarget(null));
            panel.transform.Find("breakguide").GetComponent<Button>().onClick.AddListener(OnClickBreakguide);
        }
        panel.transform.Find("text").GetComponent<Text>().text = cfg.describe;
        Place("Maidicon", cfg.Maidiconpos);
        Place("frame", cfg.framepos);
        Place("hand", cfg.handpos);
        Place("text", cfg.textpos);
        Place("close", cfg.closepos);
        Place("breakguide", cfg.breakguide);
        panel.SetActive(string.IsNullOrEmpty(highlightPath));
        Update();
    }

    /// <summary>
    /// Shows a child of the panel at "x,y", or hides it when pos is empty.
    /// </summary>
    private void Place(string child, string pos)
    {
        Transform t = panel.transform.Find(child);
        t.gameObject.SetActive(!string.IsNullOrEmpty(pos));
        if (!string.IsNullOrEmpty(pos))
        {
            string[] xy = pos.Split(',');
            t.localPosition = new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0);
        }
    }

    /// <summary>
    /// Looks for the highlighted object until it appears, and again when its screen is left; lets
    /// go of it when the panel is closed.
    /// </summary>
    void Update()
    {
        if (panel == null && target != null)
        {
            Release();
        }
        if (panel == null || string.IsNullOrEmpty(highlightPath) || target != null)
        {
            return;
        }
        panel.SetActive(false);
        if (highlightPath.EndsWith("ef_guide"))
        {
            ShowGuideMarks();
        }
        target = GameObject.Find(highlightPath);
        if (target == null)
        {
            return;
        }
        raised = target.transform is RectTransform && target.GetComponent<Canvas>() == null;
        if (raised)
        {
            Canvas canvas = target.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 101;
            target.AddComponent<GraphicRaycaster>();
        }
        if (openbtn)
        {
            EventTriggerListener.Get(target).onClick += OnClickTarget;
        }
        panel.SetActive(true);
    }

    /// <summary>
    /// The ef_guide markers on the four tiles next to the start, on those of them the world map
    /// shows.
    /// </summary>
    public void ShowGuideMarks()
    {
        string[] tiles = { "50,51", "50,49", "49,50", "51,50" };
        foreach (string tile in tiles)
        {
            GameObject go = GameObject.Find(tile);
            if (go != null && go.GetComponent<IPoolObject>() != null)
            {
                go.GetComponent<IPoolObject>().ShowEffects();
            }
        }
    }

    /// <summary>
    /// The skip is the world map's (its private Breakguide, reached as Unity reaches it, by
    /// message); elsewhere the button does nothing.
    /// </summary>
    private void OnClickBreakguide()
    {
        GsWorldMap map = FindObjectOfType<GsWorldMap>();
        if (map != null)
        {
            map.SendMessage("Breakguide");
        }
    }

    /// <summary>
    /// The step shown is done (its object or its close button clicked): reported while it is the
    /// current step.
    /// </summary>
    private void OnClickTarget(GameObject go)
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        if (panel != null && data.nStep == step && !data.IsNoviceGuide)
        {
            Release();
            Singleton<ToolCode>.Instance.RQGuide();
        }
    }

    /// <summary>
    /// Lets go of the highlighted object: its click no longer reports, and it is lowered again.
    /// </summary>
    private void Release()
    {
        if (target != null)
        {
            if (openbtn)
            {
                EventTriggerListener.Get(target).onClick -= OnClickTarget;
            }
            if (raised)
            {
                Destroy(target.GetComponent<GraphicRaycaster>());
                Destroy(target.GetComponent<Canvas>());
            }
        }
        target = null;
        highlightPath = null;
    }
}
