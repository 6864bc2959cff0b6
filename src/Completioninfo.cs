/*
 * Fills one exploration reward row from an XploreCfg. The description and diamond count are always
 * shown. The visuals then depend on two checks: whether the entry's percent is within the number
 * of opened maps, and whether its id appears in the comma-separated strGuideid list.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

public class Completioninfo : MonoBehaviour
{
    public Text desc;
    public Text num;
    public GameObject bg;
    public GameObject reward;
    public Text already;

    public void InitInfo(XploreCfg Xplore)
    {
        desc.text = Xplore.picdesc;
        num.text = Xplore.diamond.ToString();

        if (Xplore.percent <= Singleton<GsGameData>.Instance.openMapList.Count)
        {
            bool isHave = false;
            string[] claimedIds = Singleton<GsGameData>.Instance.strGuideid.Split(',');
            for (int i = 0; i < claimedIds.Length; i++)
            {
                if (claimedIds[i] == Xplore.id.ToString())
                {
                    isHave = true;
                }
            }
            if (isHave)
            {
                already.gameObject.SetActive(true);
            }
            else
            {
                bg.SetActive(true);
                reward.SetActive(true);
                // A reward that is reached but not yet listed in strGuideid sets the shared
                // IsReceive flag.
                Singleton<GsGameData>.Instance.IsReceive = true;
            }
        }
        else
        {
            bg.SetActive(false);
            reward.SetActive(true);
        }
    }

}
