namespace CC
{
    public class BuffData
    {
        public BuffKey eID;
        public string strName;
        public string strDesc;
        // Tag such as "[Burn]" that data texts use for this buff; without brackets it is the icon name.
        public string strReplace;
        public bool bBuff;
        public bool bDebuff;
        // Stacks run down turn by turn.
        public bool bTurnbase;
    }
}
