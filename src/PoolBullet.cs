/*
 * Static object pool keyed by GameObject name and shared by the projectile and effect scripts.
 * Return and HideObj deactivate an object and append it under its current name; HideObj also moves
 * it under UICanvas/ArmList. Get and GetObject look under key + "(Clone)", the name Unity gives an
 * Instantiate copy, take the oldest entry and reactivate it. When the list is empty or the stored
 * entry has been destroyed, they instantiate a new copy from Resources: under Prefabs/Bullet/ for
 * Get and under Prefabs/ for GetObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolBullet : MonoBehaviour {

    public static PoolBullet instance;
    void Start()
    {
        instance = this;
    }
    public static Dictionary<string, ArrayList> dic = new Dictionary<string, ArrayList>();
    public static GameObject Get(string key)
    {
        // e.g. key "Ice" looks up "Ice(Clone)", which matches copies made below and later
        // returned.
        var cloneKey = key + "(Clone)";
        GameObject value;
        if (dic.ContainsKey(cloneKey) && dic[cloneKey].Count > 0)
        {
            ArrayList list_go = dic[cloneKey];
            value = (GameObject)list_go[0];
            // Taking index 0 hands out the entry that has waited longest.
            list_go.RemoveAt(0);
            
            if (value != null)
            {
                value.SetActive(true);
            }
            else
            {
                // A destroyed entry is dropped from the list and replaced by a new copy.
                value = Instantiate(Resources.Load("Prefabs/Bullet/" + key)) as GameObject;
            }
        }
        else
        {
            value = Instantiate(Resources.Load("Prefabs/Bullet/" + key)) as GameObject;
        }
        return value;
    }
    public static GameObject Return(GameObject g)
    {
        string str = g.name;
        if (dic.ContainsKey(str))
        {
            dic[str].Add(g);
        }
        else
        {
            // The first return under a name creates its list.
            dic[str] = new ArrayList { g };

        }
        g.SetActive(false);
        return g;
    }

    public static GameObject GetObject(string key)
    {
        var cloneKey = key + "(Clone)";
        GameObject value;
        if (dic.ContainsKey(cloneKey) && dic[cloneKey].Count > 0)
        {
            ArrayList list_go = dic[cloneKey];
            value = (GameObject)list_go[0];
            list_go.RemoveAt(0);

            if (value != null)
            {
                value.SetActive(true);
            }
            else
            {
                value = Instantiate(Resources.Load("Prefabs/" + key)) as GameObject;
            }
        }
        else
        {
            value = Instantiate(Resources.Load("Prefabs/" + key)) as GameObject;
        }
        return value;
    }

    public static GameObject HideObj(GameObject g)
    {
        string str = g.name;
        if (dic.ContainsKey(str))
        {
            dic[str].Add(g);
        }
        else
        {
            dic[str] = new ArrayList { g };

        }
        g.SetActive(false);
        // Unlike Return, this also reparents the object under UICanvas/ArmList without keeping its
        // world position.
        g.transform.SetParent(GameObject.Find("UICanvas/ArmList").transform, false);

        return g;
    }
}
