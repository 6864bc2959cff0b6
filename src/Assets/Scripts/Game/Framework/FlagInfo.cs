/*
 * Holds a flag's id, price, icon, type and addhp value, with no logic.
 */
namespace Assets.Scripts.Game.Framework
{
	/// 旗帜信息
	public class FlagInfo
	{
		public int id;
		public int price;
		public string icon;
		public int type;
        public int addhp;
	}
}
