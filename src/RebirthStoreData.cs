namespace CC
{
    /// <summary>
    /// Row of the rebirth-store item table (BData.GetRebirthStore).
    /// </summary>
    public class RebirthStoreData
    {
        public ValueKey eKey;
        // Most purchases of the item.
        public int nMax;
        public float fValue;
    }
}
