/*
 * Holds an FAQ entry's int id and its picdesc string, with no logic.
 */
namespace Assets.Scripts.Game.Framework
{
    //FAQ
    public class FAQCfg
    { 
        public int id; 
        public string picdesc;
    }
}
