/*
 * Equipment on a monster: its sID and a list of skill keys.
 */
using System.Collections.Generic;

namespace CC
{
    public class PlayerEquipmentData
    {
        public short sID;
        public List<SkillKey> listSkill = new List<SkillKey>();
    }
}
