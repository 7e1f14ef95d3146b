namespace CC
{
    /// <summary>
    /// A hero killed in the battle.
    /// </summary>
    public class KillData
    {
        public short sID;
        public int nLv;
    }
}
