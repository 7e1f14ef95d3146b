namespace CC
{
    /// <summary>
    /// A blessing of the boss battle's goddess, with its two values.
    /// </summary>
    public class GoddessData
    {
        public GoddessType eType;
        public float fValue01;
        public float fValue02;

        // The string table holds the text under the type's name; it may hold [V1], [V2], [V1P] and buff tags.
        public string strDesc
        {
            get { return BData.GetStrings(eType.ToString()); }
        }
    }
}
