/*
 * A healing effect. OnInit records the owner's side, body and weapon, and plays the "zhiliaoshu"
 * sound on the AudioSource cached in Awake.
 */
using UnityEngine;
using Assets.Scripts.Game.Framework;

public class Treatment : MonoBehaviour {
	private bool _isEnemy;
	private Transform playerbody;
	private WeaponInfo weapon;
	private AudioSource audSource;
	void Awake()
	{
		audSource = gameObject.GetComponent<AudioSource> ();
	}
	public void OnInit(bool isEnemy, Transform player, WeaponInfo _weapon)
	{
		_isEnemy = isEnemy;
		playerbody = player;
		weapon = _weapon;
		Singleton<SoundManage>.Instance.playAudio (audSource, "zhiliaoshu", 2, false);
	}
}
