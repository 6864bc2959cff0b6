using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Switches scenes. The SceneId names are the scene names, and their numbers are the trigger ids of
/// the task table (DailyTasksprefabs casts triggerid to SceneId).
/// </summary>
public class SceneManage : Singleton<SceneManage>
{
    public enum SceneId
    {
        GsCommon = 0,
        GsLogo = 1,
        GsLogin = 2,
        GsCreatePlayer = 3,
        GsLoading = 4,
        GsMain = 5,
        GsHome = 6,
        GsCreateBoat = 7,
        GsWorldMap = 8,
        GsAttack = 9,
    }

    /// <summary>
    /// The scene being switched to; GsLoading loads it behind the loading screen.
    /// </summary>
    public SceneId m_NextSceneId;

    /// <summary>
    /// Leaves the current scene for id, and records the scene left in GsGameData.Scene so a screen
    /// can return to where it was opened from. closeForms closes every open UI form first.
    /// showLoading goes through the GsLoading scene, which loads id in the background and lets it in
    /// only once the start-up requests after login have all answered; every other change loads id
    /// directly.
    /// </summary>
    public void ChangeScene(SceneId id, bool closeForms = false, bool showLoading = false)
    {
        SceneId current;
        if (Enum.TryParse(SceneManager.GetActiveScene().name, out current))
        {
            Singleton<GsGameData>.Instance.Scene = current;
        }
        m_NextSceneId = id;
        if (closeForms)
        {
            Singleton<UIManager>.Instance.CloseAllForm();
        }
        SceneManager.LoadScene(showLoading ? SceneId.GsLoading.ToString() : id.ToString());
    }
}
