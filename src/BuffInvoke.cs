/*
 * Three unnumbered cases; inserting one shifts the values of those after.
 */
namespace CC
{
    public enum BuffInvoke
    {
        eBuff,
        eHeroImmune,
        eMonsterDebuff
    }
}
