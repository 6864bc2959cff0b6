/*
 * Shows a soldier's icon, name and level stars. The name comes from the config entry keyed
 * "code_level", such as "3_2" for code 3 at level 2.
 */
using UnityEngine;
using UnityEngine.UI;

/************************************
 * 功能：小兵头像脚本
 * *********************************/
public class ArmIcon : MonoBehaviour {
    private Transform myParent;
    public Image _icon;
    public Transform _level;
    public Text name;

    void Awake() {
        myParent = transform;
    }

    public void Init(int code, int level) {
        _icon.sprite = Singleton<GsResourceManager>.Instance.IconArms["pic_" + code];
        name.text = Singleton<GsGameData>.Instance.soldierCfg_1[code + "_" + level].name;
        setLevel(level);
    }

    public void setLevel(int level) {
        // Slots 1 to level have their image hidden and the rest up to slot 10 are shown, so level
        // 3 hides stars 1-3 and shows 4-10.
        for (int i = 0; i < level; i++) {
            _level.Find("star_" + (i + 1) + "/img").gameObject.SetActive(false);
        }
        for (int i = level; i < 10; i++) {
            _level.Find("star_" + (i + 1) + "/img").gameObject.SetActive(true);
        }
    }
}
