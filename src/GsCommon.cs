/*
 * On Start, this scene script switches straight to the GsLogo scene.
 */
using UnityEngine;

public class GsCommon : SceneBehaviour
{
    void Start()
    {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogo);
    }
}
