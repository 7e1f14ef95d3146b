using System.Collections.Generic;

namespace CC
{
    public class MawangData
    {
        public MawangKey eID;
        // Unit of the demon lord.
        public short sID;
        public List<PowerKey> listPower;
        // Default skin: the demon lord's picture in the pick list.
        public UnitSkinKey eSkin;
        // Rebirth-store item that unlocks the demon lord; eNone = open from the start.
        public ValueKey eUnlock;
    }
}
