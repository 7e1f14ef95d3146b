namespace CC
{
    /// <summary>
    /// Row of the egg table (BData.GetEgg).
    /// </summary>
    public class EggData
    {
        public int nID;
        public string strName;
        public string strDesc;
    }
}
