/*
 * Plain configuration records for units. BaseInfo holds the shared fields, SoldierInfo extends it
 * with movement and weapon fields, WeaponInfo and BulletInfo hold attack values, and Auxiliary
 * adds nothing to BaseInfo. None of the classes has logic, and yes/no traits such as canFloat and
 * canTrace are stored as ints rather than bools.
 */
namespace Assets.Scripts.Game.Framework
{
	public class BaseInfo
	{
		public int id;
		public int armid;
		public int Hp;
		public string name;
		public string desc;
		public int price;
		public int pricetype;
		public int soldierType;
		public int level;
		public int quality;
		public int moodprice;
	}

	/// <summary>
	/// Inherits every BaseInfo field; its weaponID is a string, unlike the int id on WeaponInfo.
	/// </summary>
	public class SoldierInfo : BaseInfo
	{
		public string weaponID;
		public float moveCD;
		public int moveDis;
		public int canFloat;
		public int canMoveInSea;
		public int canAttackInSea;
        public float penetrationcd;
        public string soundid;
    }

	public class WeaponInfo
	{
		public int id;
		public string name;
		public int property;//武器保护cd属性
		public int colliderType;
		public int Hp;
		public int propeffect;//道具对武器属性影响 1 无效果 2 减免cd
		public int hptype;
		public int propvalue;
		public int attackDis;
		public float attackCD;
		public int bulletNum;
		public int bulletID;
	}

	public class BulletInfo
	{
		public int id;
		public int shootType;
		public int damage;
		public int shootSpeed;
		public float leftTime;
		public int canSplit;
		public int splitNum;
		public int canTrace;
		public int canMoveInSea;
		public int colliderType;
		public int angle;
	}
    //辅助舰信息
	public class Auxiliary : BaseInfo
	{
		/// <summary>
		/// An Auxiliary carries only the fields it inherits from BaseInfo.
		/// </summary>
		public Auxiliary()
		{
		}
	}
}
