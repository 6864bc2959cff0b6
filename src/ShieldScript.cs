/*
 * Reacts to 2D triggers on a shield. It switches its own BoxCollider2D between trigger and solid
 * according to the tag of what entered. It plays a clash sound for physical bullets from the other
 * side and for swords. The side flag comes from the PlayerManage three parents up.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;

public class ShieldScript : MonoBehaviour {

    [SerializeField]
    private Transform armParent;
    bool _isEnemy;
      private AudioSource audSource;
    public bool IsEnemy
    {
        get { return _isEnemy; }
        set { _isEnemy = value; }
    }


    void Awake()
    {
        armParent = transform.parent.parent.parent;
        audSource = this.gameObject.GetComponent<AudioSource>();
    }

	// Use this for initialization
	void Start () {

        _isEnemy = armParent.GetComponent<PlayerManage>().IsEnemy;
	}


    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Magic"))
        {
            // A Magic entry makes the collider a trigger, so later contacts pass through. Physics,
            // Enemy and Sword entries make it solid again.
            gameObject.GetComponent<BoxCollider2D>().isTrigger = true;
        }
        if (collider.gameObject.CompareTag("Physics"))
        {

            BulletScript tempBullet = collider.gameObject.GetComponent<BulletScript>();
             // The collider turns solid before the null check, so a Physics object without
             // BulletScript still hardens the shield but plays no sound.
             gameObject.GetComponent<BoxCollider2D>().isTrigger = false;
            if (tempBullet==null)
            {
                return;
            }
            // A bullet from the shield's own side makes no sound.
            if (tempBullet.IsEnemy != _isEnemy)
            {
                Singleton<SoundManage>.Instance.playAudio(audSource, "DunWuQiPengZhuang");
            }
        }
        if (collider.gameObject.CompareTag("Enemy"))
        {
            gameObject.GetComponent<BoxCollider2D>().isTrigger = false;
        }

        //剑
        if (collider.gameObject.CompareTag("Sword"))
        {
            gameObject.GetComponent<BoxCollider2D>().isTrigger = false;
            Singleton<SoundManage>.Instance.playAudio(audSource, "DunWuQiPengZhuang");
        }
    }
}
