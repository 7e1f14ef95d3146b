using System.Collections.Generic;

namespace CC
{
    public class BossBattleData
    {
        // GC.nBossBattle of the fight.
        public int nIndex;
        public short sBossID;
        public List<short> listMinionSID;
        // Blessings of the boss, with their values at the same index.
        public List<GoddessType> listGoddess;
        public List<float> listValue01;
        public List<float> listValue02;
    }
}
