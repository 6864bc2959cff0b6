using UnityEngine;

/// <summary>
/// Plays the game's sounds on the AudioSource the caller passes, with clips loaded from
/// Resources/Sounds by name. Kind 1 is background music and follows GsGameData.bgmSwitch; kind 2 is
/// a sound effect and follows GsGameData.effetMusicSwitch (both set in SystemSettings).
/// </summary>
public class SoundManage : Singleton<SoundManage>
{
    public void playAudio(AudioSource source, string clipName, int kind = 2, bool loop = false)
    {
        if (source == null)
        {
            return;
        }
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + clipName);
        if (clip == null)
        {
            Debug.Log("no sound " + clipName);
            return;
        }
        source.clip = clip;
        source.loop = loop;
        // Music that is switched off keeps its clip, so continuePlayAudio can start it later.
        bool on = kind == 1 ? Singleton<GsGameData>.Instance.bgmSwitch : Singleton<GsGameData>.Instance.effetMusicSwitch;
        if (on)
        {
            source.Play();
        }
        else
        {
            source.Stop();
        }
    }

    public void stopPlayAudio(AudioSource source)
    {
        if (source != null)
        {
            source.Stop();
        }
    }

    public void pausePlayAudio(AudioSource source)
    {
        if (source != null)
        {
            source.Pause();
        }
    }

    /// <summary>
    /// Resumes paused music, or starts the clip that was set while music was switched off.
    /// </summary>
    public void continuePlayAudio(AudioSource source)
    {
        if (source == null || source.clip == null)
        {
            return;
        }
        source.UnPause();
        if (!source.isPlaying)
        {
            source.Play();
        }
    }
}
