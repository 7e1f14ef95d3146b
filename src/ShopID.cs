namespace CC
{
    /// <summary>
    /// Real-money offers of the rebirth store. Each name is also a ValueKey name: the store row's
    /// ValueKey is parsed into a ShopID by name (ScrollItemMaseogStore).
    /// </summary>
    public enum ShopID
    {
        eOriInheritMonster,
        eAwkMonContainer,
        eAwkRoomContainer,
        eOriTania,
        eOriEmma,
        eOriRebecca,
        eOriFloria,
        eOriMeriel,
        eMWIfrit,
        eMWMino,
        eMWRich,
        eMWNymph,
        eMWMermaid
    }
}
