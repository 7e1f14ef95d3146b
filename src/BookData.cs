namespace CC
{
    public class BookData
    {
        public BookKey eKey;
        // Book that must be read through first; eNone when there is none.
        public BookKey ePreRead;
        public string strName;
        public string strDesc;
        // Reads that complete the book, and the bonus it then gives.
        public int nReadCnt;
        public float fValue;
        public BuffKey[] arrBuffKey;
        public int[] arrBuffVal;
    }
}
