/*
 * Plays the knife sound for a spawned knife effect only when InitInfo gets type 0.
 */
using UnityEngine;

public class FlyKnifeScript : MonoBehaviour
{
    public AudioSource source;

    public void InitInfo(int type = 0)
    {
        if (type == 0)
        {
            Singleton<SoundManage>.Instance.playAudio(source, "FlyKnife", 2);
        }
    }
}
