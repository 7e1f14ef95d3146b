namespace CC
{
    /// <summary>
    /// Row of the demon-lord rebirth perk table (BData.GetMWRebirth).
    /// </summary>
    public class MWRebirthData
    {
        public MWRebirthKey eKey;
        // Demon lord the perk belongs to, and the level from which it works.
        public MawangKey eMawang;
        public int nLevel;
        public string strName;
        public string strDesc;
        public float fValue01;
        public float fValue02;
    }
}
