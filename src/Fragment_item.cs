/*
 * Tints a row of fragment images from the shared counts: each slot gets its icon and turns gray
 * when its id is missing or its count is not positive. Because color is never set back to white,
 * gray from an earlier call stays.
 */
using Assets.Scripts.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Fragment_item : MonoBehaviour
{
    public Image[] images;

    void Start()
    {

    }

    public void Init(List<int> list)
    {
        for (int i = 0; i < images.Length; i++)
        {
            images[i].sprite = Singleton<GsResourceManager>.Instance.IconFragment[Singleton<GsGameData>.Instance.DicFragment[list[i]].icon];
            if (Singleton<GsGameData>.Instance.ListFragment.ContainsKey(list[i]))
            {
                if (Singleton<GsGameData>.Instance.ListFragment[list[i]] <= 0)
                {
                    images[i].color = Color.gray;
                }
            }
            else
            {
                images[i].color = Color.gray;
            }
        }
    }
}
