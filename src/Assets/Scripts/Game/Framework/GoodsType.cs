namespace Assets.Scripts.Game.Framework
{
    /// <summary>
    /// Kind of a sign-in reward (RegisterInfo.goodstype and the sign reply's goodstype). Arm,
    /// Diamond and Gold have the codes the world-map rewards use (1 soldier, 2 diamonds, 3 gold);
    /// StGold and StDiamond add to gold and diamonds like Gold and Diamond.
    /// </summary>
    public enum GoodsType
    {
        Arm = 1,
        Diamond = 2,
        Gold = 3,
        StGold = 4,
        StDiamond = 5,
    }
}
