namespace CC
{
    public enum RoomType
    {
        eFight,
        eFunction,
        eShrine,
        eTrap,
        // The other name of a fight room, a room that holds monsters (the entrance, the demon
        // lord's room and every fight room); monsters fight only in such rooms.
        ePower = eFight
    }
}
