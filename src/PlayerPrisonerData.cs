namespace CC
{
    public class PlayerPrisonerData
    {
        public long uID;
        public short sID;
        public int nMental;
        public int nMaxMental;
        // Mental damage taken from earlier tortures.
        public int nDmgMental;
        // Held by a torture in progress.
        public bool isTorture;

        public PlayerPrisonerData copy
        {
            get { return (PlayerPrisonerData)MemberwiseClone(); }
        }
    }
}
