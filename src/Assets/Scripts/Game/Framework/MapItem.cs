/*
 * Places an icon at integer posx and posy, with an easy value.
 */
namespace Assets.Scripts.Game.Framework
{
	public class MapItem
	{
		public int posx;
		public int posy;
		public string icon;
        public int easy;
	}
}
