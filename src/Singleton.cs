using UnityEngine;

/// <summary>
/// Base of the game's one-of-a-kind scripts. Instance returns the live instance: the cached one, or
/// one already placed in the loaded scene (the scene scripts such as GsLogin or GsWorldMap), or else
/// a new one on a GameObject named after T that is kept across scene loads (the managers such as
/// GsGameData or UIManager). Subclasses declare their own Awake and OnDestroy, so this class relies
/// on neither.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so a scene script left behind by a
            // scene change is looked up again.
            if (instance == null)
            {
                instance = Object.FindObjectOfType<T>();
                if (instance == null)
                {
                    // The object stays inactive while the component is added, so that T's Awake
                    // runs only after the instance is cached and can reach Instance itself.
                    GameObject go = new GameObject(typeof(T).Name);
                    go.SetActive(false);
                    instance = go.AddComponent<T>();
                    Object.DontDestroyOnLoad(go);
                    go.SetActive(true);
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Releases what the subclass holds. Called by OnDiscard, and directly on logout.
    /// </summary>
    public virtual void OnSubDiscard()
    {
    }

    /// <summary>
    /// Called from a subclass's OnDestroy: releases its data and forgets the instance, so the next
    /// Instance finds or creates a fresh one.
    /// </summary>
    protected void OnDiscard()
    {
        OnSubDiscard();
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }
}
