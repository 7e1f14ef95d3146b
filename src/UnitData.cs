/*
 * One unit's table row: its id, type, grade, name, controller, base HP, attack and defence,
 * starting skills and sprites, with two read-only checks that place the type on the hero or the
 * monster side.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CC
{
    public class UnitData
    {
        public short sID;
        public UnitType eUnitType;
        public byte byGrade;
        public string strName;
        public string strController;
        public float fHPBase;
        public float fATKBase;
        public float fDEFBase;
        public List<SkillKey> listStartSkill;
        // Material monsters of a special-modi monster; empty for every other unit.
        public List<short> listRecipe;
        public Sprite imgIcon;
        public Sprite imgSymbol;
        // Not offered until the player unlocks it (GC.current.listUnlockUnit).
        public bool bLock;

        public bool isHero
        {
            get { return eUnitType == UnitType.eHero || eUnitType == UnitType.eHeroGeneral || eUnitType == UnitType.eHeroSpecial; }
        }

        public bool isMonster
        {
            // eHeroFallen counts as a monster and not a hero. A type outside both lists answers
            // false to both checks.
            get { return eUnitType == UnitType.eMonster || eUnitType == UnitType.eMonGirl || eUnitType == UnitType.eHeroFallen; }
        }
    }
}
