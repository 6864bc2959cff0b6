/*
 * Player state record; Config reads integral from it and rewrites face and faceType, giving
 * faceType 1 for a non-negative integral and 2 otherwise.
 */
namespace Assets.Scripts.Game.Framework
{
	public class PlayerInfo
	{
		//昵称
		public string nickname;
		public string uid;
		public string face;
        public int faceType;
        public int diamond;
		public int gold;
		public int integral;
		public int posx;
		public int posy;
		public int nCount;
		public int nTotal;
		public int Warehouse;
		/// <summary>
		/// paystate is a string here, while Recharge holds paystate as an int.
		/// </summary>
		public int scnum;//删除的船数量
		public int hzhjnum;
		public int eventnum;
		public string paystate;
	}
}
