using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace CC
{
    public class PlayerMonsterData
    {
        public long uID;
        public short sID;
        public int nLevel;
        public long nNewExp;
        public byte byGrade;
        public bool bUpgrade;
        public int nPower;
        public UnitSkinKey eSkinKey;
        // Area the monster is placed in; 0 when it is not placed.
        public long uBattleArea;
        // Held by a torture and so not placed.
        public bool isTorture;
        public List<SkillKey> listSkill = new List<SkillKey>();
        public List<PlayerEquipmentData> listEquipment = new List<PlayerEquipmentData>();
        public List<PlayerEquipmentData> listNewEquipment = new List<PlayerEquipmentData>();
        public Dictionary<LevelUpKey, ObscuredInt> dictLevelUp = new Dictionary<LevelUpKey, ObscuredInt>();

        /// <summary>
        /// A new object with its own lists, so changing the copy leaves this monster as it is.
        /// </summary>
        public PlayerMonsterData copy
        {
            get
            {
                PlayerMonsterData data = (PlayerMonsterData)MemberwiseClone();
                data.listSkill = new List<SkillKey>(listSkill);
                data.listEquipment = new List<PlayerEquipmentData>(listEquipment);
                data.listNewEquipment = new List<PlayerEquipmentData>(listNewEquipment);
                data.dictLevelUp = new Dictionary<LevelUpKey, ObscuredInt>(dictLevelUp);
                return data;
            }
        }
    }
}
