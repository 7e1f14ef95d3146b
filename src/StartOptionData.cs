namespace CC
{
    public class StartOptionData
    {
        public EventKey eKey;
        // Each command is "EventCmd,arg", as in EventData.
        public string[] arrCmd;
        public EventKey[] arrSubDist;
    }
}
