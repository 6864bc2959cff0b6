/*
 * Treasure entry with id, a float percent, a description, a type and a diamond amount.
 */
namespace  Assets.Scripts.Game.Framework
{
    /// <summary>
    /// 挖宝
    /// </summary>
    public class XploreCfg 
	{  
        public int id; 
        public float percent; 
        public string picdesc; 
        public int type; 
        public int diamond;
    } 
}
