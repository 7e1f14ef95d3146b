namespace CC
{
    public class PlayerBookData
    {
        public BookKey eKey;
        public int nTotalReadCnt;
        // Times the book was read through.
        public int nReadClearCnt;
        public bool isAllRead;
    }
}
