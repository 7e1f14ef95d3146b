namespace CC
{
    public class PowerData
    {
        public PowerKey eID;
        public TargetFindType eTarget;
        public string strName;
        public string strReplace;
        // May hold [V1] [V2] [V3] [DMG] and buff tags.
        public string strDesc;
        // Mana a cast costs.
        public int nCost;
        public string strEffect;
        public string strSound;
        // Demon-lord rebirth level from which the power is offered.
        public int nMinLevel;
        public float fDmg;
        public float fValue01;
        public float fValue02;
        public float fValue03;
        public BuffKey[] arrBuffKey;
        public int[] arrBuffValue;
    }
}
