using System.Collections.Generic;
using UnityEngine;

namespace CC
{
    public class TortureToolData
    {
        public TortureToolKey eKey;
        public string strName;
        public string strDesc;
        public Sprite icon;
        // Days a torture with this tool takes.
        public int nDay;
        // Effect level (1 to 3) on a prisoner of each grade, and the mental damage at each effect level.
        public List<int> listEffect;
        public List<int> listDmg;
        // Not one of the basic tools: only a player's unlock offers it.
        public bool bLock;
    }
}
