namespace CC
{
    public class HeroUpgradeCardData
    {
        public HeroUpgradeKey eKey;
        public HeroUpgradeCmd eCmd;
        public UnitType eUserType;
        public BuffInvoke eInvokeType;
        public BuffKey eBuffkey;
        // Buff whose icon and name the card shows.
        public BuffKey eBuffIcon;
        public float fValue;
        public int nBonus;
        // May contain [BUFF], [V1P] and [V1].
        public string strDesc;
    }
}
