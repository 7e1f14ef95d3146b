/*
 * Sorts rebirth-store packs; each RebirthStorePackData holds one category in eCategory.
 */
namespace CC
{
    public enum RebirthStoreCategory
    {
        eForbidden,
        eMaseog,
        eSkinPack
    }
}
