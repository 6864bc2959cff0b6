/*
 * Guide step record; positions and paths such as framepos, handpos and highlightpath are kept as
 * raw strings and not parsed here.
 */
namespace Assets.Scripts.Game.Framework
{
    /// <summary>
    /// 引导
    /// </summary>
    public class zGuideCfg
    {
        public int id; 
        public int openbtn; 
        public string describe;
        public string Maidiconpos; 
        public string framepos; 
        public string handpos; 
        public string highlightpath; 
        public string breakguide;
        public string textpos; 
        public string closepos;
    }
}
