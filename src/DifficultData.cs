namespace CC
{
    /// <summary>
    /// Row of the difficulty table (BData.GetDifficultData).
    /// </summary>
    public class DifficultData
    {
        public int nLevel;
        // Levels of one type add up: a level counts while it has the type of the chosen level.
        public int eType;
        public float fValue;
        public float fExp;
    }
}
