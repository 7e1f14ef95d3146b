/*
 * Keys for TortureToolData.eKey: eNone first, then five tools.
 */
namespace CC
{
    public enum TortureToolKey
    {
        eNone,
        eThumbScrew,
        eRack,
        eWaterBoard,
        eBrandingIron,
        eIronMaiden
    }
}
