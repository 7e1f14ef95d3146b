/*
 * Kind stored in DicItem.DicKind, passed in by each Init call.
 */
namespace CC
{
    public enum DicKinds
    {
        eNone,
        eEquipment,
        eMonster,
        eRoom
    }
}
