/*
 * Data records for a girl entry, with prices, effect values and a nested GirlState of counts such
 * as curnum and maxnum. Neither class has logic, and state is a reference that stays null until
 * something assigns it.
 */
namespace Assets.Scripts.Game.Framework
{
	//小萌娘
	public class GirlInfo
	{
		public string condition;

		public string effect;

		public float effectvalue;

		public int effectType;

		public int givePric;

		public string icon;

		/// <summary>
		/// Unlike most ids in these records, this id is a string.
		/// </summary>
		public string id;

		public string information;

		public int isme;

		public int level;

		public int price;

		public int priceType;

		public int upprice;

		public int uppriceType;

		public int lastusedtime;
		public int type;
		public GirlState state;
	}

	public class GirlState
	{
		public int canopend;

		public int curnum;

		public int maxnum;
	}
}
