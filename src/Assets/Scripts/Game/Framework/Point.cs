/*
 * Integer x/y pair whose fields start at zero, the same as their defaults.
 */
namespace Assets.Scripts.Game.Framework
{
	public class Point
	{
		public int x = 0;
		public int y = 0;
	}
}
