/*
 * Has no members, so a value of this type is only 0.
 */
namespace CC
{
    public enum LevelUpKey
    {
    }
}
