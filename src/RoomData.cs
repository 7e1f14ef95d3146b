using System.Collections.Generic;

namespace CC
{
    public class RoomData
    {
        public RoomKey eRoomKey;
        public RoomType eRoomType;
        public byte byGrade;
        public string strName;
        public string strDesc;
        public bool bAlter;
        public bool bPrison;
        // Most monsters the room holds.
        public int nBatchMonster;
        // Exp base of a level; 0 means the room never levels.
        public int nExp;
        // fValue1/fValue2 at level 1, the gain per level above it, and the gain of an upgraded room.
        public float fValue1;
        public float fValue2;
        public float fValue1Lv;
        public float fValue2Lv;
        public float fValue1Upg;
        public float fValue2Upg;
        // Buffs the room gives to the units in it.
        public BuffKey[] arrBuffKey;
        public int[] arrBuffValue;
        // Material rooms of a special-modi room; empty for every other room.
        public List<RoomKey> listRecipe;
        // Not offered until the player unlocks it (GC.current.listUnlockRoom).
        public bool bLock;
    }
}
