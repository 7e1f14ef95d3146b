using System.Collections.Generic;

namespace CC
{
    public class EquipmentData
    {
        // Below 1000 plain equipment, 1000-1999 made from a monster (sID - 1000), from 2000 made from a fallen hero (sID - 2000 + 20000).
        public short sID;
        public byte byGrade;
        public string strName;
        public int nHP;
        public int nAttack;
        public int nDefence;
        public List<SkillKey> listSkill;
        // Not offered unless unlocked; equipment made from a monster comes with its unlock.
        public bool bLock;
    }
}
