namespace CC
{
    public enum RoomType
    {
        eFight,
        eFunction,
        ePower,
        eShrine,
        eTrap
    }
}
