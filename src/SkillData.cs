/*
 * Holds one skill's fixed data: its key, SkillType, target choice, texts, grade, numeric factors,
 * two pairs of buff key and value arrays, and lists of immune and removed buffs.
 */
using System.Collections.Generic;

namespace CC
{
    public class SkillData
    {
        public SkillKey eID;
        public SkillType eType;
        public TargetFindType eTarget;
        /// <summary>
        /// strName is the skill's title in skill rows, and each start skill's line in a monster
        /// tooltip.
        /// </summary>
        public string strName;
        public string strDesc;
        public string strEffect;
        public string strSound;
        public int nGrade;
        public int nCharge;
        public int nRepeat;
        public float fDamage;
        public float fAtkFac;
        public float fHeal;
        public float fValue01;
        public float fValue02;
        public float fBuffLvFac;
        public float fSBLvFac;
        public BuffKey[] arrBuffKey;
        public int[] arrBuffValue;
        public BuffKey[] arrStartBuffKey;
        public int[] arrStartBuffValue;
        public List<BuffKey> listImmuneBuff;
        public List<BuffKey> listRemoveBuff;
    }
}
