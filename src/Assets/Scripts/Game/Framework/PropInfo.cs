/*
 * Item record with id, level, army id, mood, type and an int isUsed flag.
 */
namespace Assets.Scripts.Game.Framework
{
	//道具
	public class PropInfo
	{
		public int id;//道具ID
		public int level;
		public int armid;
		public int mood;
		public int type;
        public int isUsed;
	}
}
