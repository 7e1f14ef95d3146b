using System.Collections.Generic;

namespace CC
{
    public class PlayerRebirthStoreData
    {
        // Bought count of each item of the pack.
        public Dictionary<ValueKey, int> dictDetail = new Dictionary<ValueKey, int>();
    }
}
