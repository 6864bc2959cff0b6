/*
 * Pairs a table name with a version value string and holds no logic.
 */
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// 计算资源版本
	/// </summary>
	public class ConfigVersion
	{
		public string table;
		public string value;
	}
}
