/*
 * Holds a sound entry: a code and a description string tied to an army id.
 */
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// 军娘声音
	/// </summary>
	public class ArmSound
	{
		public int code;
		public int armid;
		public string dec;
	}
}
