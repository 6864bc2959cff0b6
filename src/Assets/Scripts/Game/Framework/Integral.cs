/*
 * Title record that Config sorts by integral, matching a score against its dec and integral
 * bounds.
 */
namespace Assets.Scripts.Game.Framework
{
    //称号内容
    public class Integral
    {
        public int id; 
        public string nickname; 
        public int integral; 
        public int dec;
        public float addattack;
        public int plus1;
        public int plus2;
        public int rank;
        public int limitnum;
    }
}
