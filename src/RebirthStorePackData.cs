using System.Collections.Generic;
using UnityEngine;

namespace CC
{
    public class RebirthStorePackData
    {
        public ValueKey eKey;
        public RebirthStoreCategory eCategory;
        public string strName;
        public Sprite icon;
        public int nCost;
        // Maseog packs: how many of the detail items can be bought in all.
        public int nTotalCnt;
        public List<ValueKey> listDetail;
        public bool bNew;
    }
}
