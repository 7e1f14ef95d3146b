namespace CC
{
    /// <summary>
    /// Rebirth record of a demon lord (GC.GetMWRebirthData).
    /// </summary>
    public class MWRebirthInfo
    {
        public MawangKey eKey;
        public int nRebirthLv;
    }
}
