/*
 * Holds a boat's id, name, price, price type, icon and a data string.
 */
namespace Assets.Scripts.Game.Framework
{
	/// 船信息
	public class BoatInfo
	{
		public int id;
		public string name;
		public int price;
		public int pricetype;
		public string icon;
		public string data;
	}
}
