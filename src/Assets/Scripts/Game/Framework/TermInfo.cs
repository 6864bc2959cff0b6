namespace Assets.Scripts.Game.Framework
{
	public class TermInfo
	{
		public int code;
		public int level;
		public int armid;
		public int type;
		/// <summary>
		/// Position, rotation and scale are doubles, unlike the int positions elsewhere.
		/// </summary>
		public double x;
		public double y;
		public double rotation;//rotate
		public double scale;
	}
}
