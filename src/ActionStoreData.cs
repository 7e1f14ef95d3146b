namespace CC
{
    public class ActionStoreData
    {
        public ActionStoreKey eKey;
        // The action whose store offers this item.
        public TaskKey eType;
        public int nPrice;
        // Price added per earlier purchase.
        public int nInc;
    }
}
