namespace CC
{
    public class PlayerAreaData
    {
        public long uID;
        public int nGridX;
        public int nGridY;
        public RoomKey eRoomID;
        // Rooms start at level 1.
        public int nLevel;
        public long nNewExp;
        public bool bRoomUpgrade;
        // Battles the room stays sealed for.
        public int nDisuseTimes;

        public bool isUsable
        {
            get { return nDisuseTimes <= 0; }
        }

        /// <summary>
        /// True when the room takes no upgrade any more: it has its upgrade already, or it is a
        /// shrine or the demon lord's room, which have none. A built room where this is false can
        /// still be upgraded.
        /// </summary>
        public bool isUpgradable
        {
            get { return bRoomUpgrade || eRoomID == RoomKey.eDarkRoad || BData.GetRoom(eRoomID).eRoomType == RoomType.eShrine; }
        }

        /// <summary>
        /// The room's first value at its level, with the upgrade's gain once upgraded; 0 for an empty area.
        /// </summary>
        public float fValue1
        {
            get
            {
                if (eRoomID == RoomKey.eNone) return 0f;
                RoomData data = BData.GetRoom(eRoomID);
                return data.fValue1 + data.fValue1Lv * (nLevel - 1) + (bRoomUpgrade ? data.fValue1Upg : 0f);
            }
        }

        public float fValue2
        {
            get
            {
                if (eRoomID == RoomKey.eNone) return 0f;
                RoomData data = BData.GetRoom(eRoomID);
                return data.fValue2 + data.fValue2Lv * (nLevel - 1) + (bRoomUpgrade ? data.fValue2Upg : 0f);
            }
        }

        public PlayerAreaData copy
        {
            get { return (PlayerAreaData)MemberwiseClone(); }
        }
    }
}
