/*
 * Search result record with an integer position, a uid, and data and flag strings.
 */
namespace Assets.Scripts.Game.Framework
{
	public class SearchInfo
	{
		public int x;
		public int y;
		public int uid;
		public string data;
		public string flag;
	}
}
