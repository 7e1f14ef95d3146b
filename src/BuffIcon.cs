/*
 * Lets buff icons be looked up with the numbers the buff code already uses, so no table is needed:
 * a cast between BuffKey and BuffIcon keeps the value and, for listed members, the name too.
 */
namespace CC
{
    /// <summary>
    /// Buff shown as an icon; each value is the BuffKey of the same name and number, so a BuffKey
    /// cast to BuffIcon names the same buff.
    /// </summary>
    public enum BuffIcon
    {
        /// <summary>
        /// Values are taken from BuffKey, so renumbering BuffKey moves these along, and a member
        /// whose BuffKey entry is gone stops compiling.
        /// </summary>
        eAbsorb = (int)BuffKey.eAbsorb,
        eArmor = (int)BuffKey.eArmor,
        eAttack = (int)BuffKey.eAttack,
        eBerserk = (int)BuffKey.eBerserk,
        eBetray = (int)BuffKey.eBetray,
        eBlind = (int)BuffKey.eBlind,
        eBlock = (int)BuffKey.eBlock,
        eBloodlust = (int)BuffKey.eBloodlust,
        eBurn = (int)BuffKey.eBurn,
        eCharm = (int)BuffKey.eCharm,
        eConfuse = (int)BuffKey.eConfuse,
        eCorpsebomb = (int)BuffKey.eCorpsebomb,
        eCorrupt = (int)BuffKey.eCorrupt,
        eCurse = (int)BuffKey.eCurse,
        eDaze = (int)BuffKey.eDaze,
        eDefence = (int)BuffKey.eDefence,
        eDispel = (int)BuffKey.eDispel,
        eElastic = (int)BuffKey.eElastic,
        eEntangle = (int)BuffKey.eEntangle,
        eEvade = (int)BuffKey.eEvade,
        eFear = (int)BuffKey.eFear,
        eFeeble = (int)BuffKey.eFeeble,
        eFocus = (int)BuffKey.eFocus,
        eFrostbite = (int)BuffKey.eFrostbite,
        /// <summary>
        /// As BuffKey values, eHP, eAttack and eDefence also key the demon lord's lasting stat
        /// changes in GC.AddMWStat and GC.CalcBaseStat.
        /// </summary>
        eHP = (int)BuffKey.eHP,
        eHardSkin = (int)BuffKey.eHardSkin,
        eHaste = (int)BuffKey.eHaste,
        eHate = (int)BuffKey.eHate,
        eImmune = (int)BuffKey.eImmune,
        eMirror = (int)BuffKey.eMirror,
        eObey = (int)BuffKey.eObey,
        ePoison = (int)BuffKey.ePoison,
        eRage = (int)BuffKey.eRage,
        eRecharge = (int)BuffKey.eRecharge,
        eRegen = (int)BuffKey.eRegen,
        eRemove = (int)BuffKey.eRemove,
        eSeed = (int)BuffKey.eSeed,
        eShield = (int)BuffKey.eShield,
        eShock = (int)BuffKey.eShock,
        eSlow = (int)BuffKey.eSlow,
        eStun = (int)BuffKey.eStun,
        eTaunt = (int)BuffKey.eTaunt,
        eThorns = (int)BuffKey.eThorns,
        eTrapevade = (int)BuffKey.eTrapevade,
        eUndead = (int)BuffKey.eUndead,
        eUnforgiving = (int)BuffKey.eUnforgiving,
        eVamp = (int)BuffKey.eVamp,
        eVulnerable = (int)BuffKey.eVulnerable,
        /// <summary>
        /// A BuffKey missing here still casts to BuffIcon, but Enum.IsDefined is false for it and
        /// ToString gives its number.
        /// </summary>
        eWeak = (int)BuffKey.eWeak
    }
}
