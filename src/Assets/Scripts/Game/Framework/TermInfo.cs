namespace Assets.Scripts.Game.Framework
{
	public class TermInfo
	{
		public int code;
		public int level;
		public int armid;
		public int type;
		/// <summary>
		/// Position, rotation and scale are floats, unlike the int positions elsewhere.
		/// </summary>
		public float x;
		public float y;
		public float rotation;//rotate
		public float scale;
	}
}
