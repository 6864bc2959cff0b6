/*
 * Re-arms the parent unit's MoveScript after a hop. PlayerManage adds this to the foot child.
 * Whenever the foot enters or stays in contact with a Player, Sea, Boat, Enemy or Shield collider
 * while the war runs and the mover is active, IsMove is set to true. The stay callback re-arms on
 * every physics step of contact, so a unit resting on ground hops again as soon as its cooldown
 * ends.
 */
using UnityEngine;
using Assets.Scripts.Game.Framework;

public class PlayerIsMove : MonoBehaviour {

    MoveScript moveScr;

    private Transform player;

    public Transform EnemyBoat;

    public HealthOfBoatScript EnemyBox;

	// Use this for initialization
	void Start () {
        // Needs the MoveScript on the parent; PlayerManage adds it before adding this component.
        moveScr = transform.parent.GetComponent<MoveScript>();
        EnemyBoat = GameObject.Find("EnemyBoat").GetComponent<Transform>();
        EnemyBox = EnemyBoat.GetComponentInChildren<HealthOfBoatScript>();

    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (!Singleton<GsAttack>.Instance.StartWar) return;
        if (moveScr._moveing)
        {

            if (collider.gameObject.CompareTag("Player"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Sea"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Boat"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Enemy"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Shield"))
            {
                moveScr.IsMove = true;
            }
        }

    }
    void OnTriggerStay2D(Collider2D collider)
    {
        // Same checks as on entry, repeated while contact lasts.
        if (!Singleton<GsAttack>.Instance.StartWar) return;
        if (moveScr._moveing)
        {


            if (collider.gameObject.CompareTag("Player"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Sea"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Boat"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Enemy"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Shield"))
            {
                moveScr.IsMove = true;
            }
        }
    }
}
