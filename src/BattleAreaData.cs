namespace CC
{
    /// <summary>
    /// Bonuses an area gives in the current battle.
    /// </summary>
    public class BattleAreaData
    {
        public float fHitDmgToRage;
        public float fAtkDmgToArmor;
        public float fMonsterAtkBonus;
        public float fMonsterDefBonus;
        public float fMonsterHPBonus;
    }
}
