/*
 * Area effect that damages opposite-side units and boats touching its circle trigger, then returns
 * itself to the pool. ExplodeInit re-enables the collider, stores damage and side, and schedules
 * the return 0.6 s later. A qualifying contact disables the collider, so later contacts are not
 * counted.
 */
using UnityEngine;

public class Explode : MonoBehaviour
{
    private int nHurt;
    private int armID;
    private bool isEnemy;
    private AudioSource audSource;
    private void Awake()
    {
        audSource = gameObject.GetComponent<AudioSource>();
    }
    void OnEnable()
    {
        // Runs on every activation, so a reused instance plays the sound too. The sound key is
        // always 10004.
        Singleton<SoundManage>.Instance.playAudio(audSource, 10004.ToString(), 2);
    }

    void HideObj()
    {
        PoolBullet.Return(gameObject);
    }

    public void ExplodeInit(int Hurt,int id,bool _isEnemy)
    {
        // Turned back on here because a contact in a previous use left it off.
        GetComponent<CircleCollider2D>().enabled = true;
        nHurt = Hurt;
        armID = id;
        isEnemy = _isEnemy;
        // The pool return happens 0.6 s after each init, whether or not anything was hit.
        Invoke("HideObj", 0.6f);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Player"))
        {
            Hurt(collider);
        }
        if (collider.gameObject.CompareTag("Enemy"))
        {
            Hurt(collider);
        }
        if (collider.gameObject.CompareTag("Boat"))   
        {
            var hbs = collider.gameObject.GetComponent<HealthOfBoatScript>();
            if (hbs.IsEnemy != isEnemy)
            {
                // Boats take 1 whatever nHurt is.
                hbs.beHurted(1);
                GetComponent<CircleCollider2D>().enabled = false;
            }
        }
    }

    private void Hurt(Collider2D collider)
    {
        HealthScript health = collider.gameObject.GetComponent<HealthScript>();
        if (health != null && health.IsEnemy != isEnemy)//敌对阵营
        {
            // Physics-tagged effects deal a tenth to Knife or Sickle arms: nHurt 132 gives 13.
            if (gameObject.CompareTag("Physics") && (health.ArmID == (int)ArmClassify.Knife || health.ArmID == (int)ArmClassify.Sickle))
            {
                health.beHurted((int)(nHurt*0.1));
            }
            else
            {
                health.beHurted(nHurt);
            }
            GetComponent<CircleCollider2D>().enabled = false;
        }
    }
}
