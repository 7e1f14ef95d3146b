namespace CC
{
    public class PlayerTortureData
    {
        // 0 while not picked.
        public long uPrisonerID;
        public TortureToolKey eTortureKey;
        public long uTortureMonsterID;
        // Day (GC.nRefDay) the torture ends.
        public int nEndDay;
    }
}
