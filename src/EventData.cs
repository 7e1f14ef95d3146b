using UnityEngine;

namespace CC
{
    public class EventData
    {
        public EventKey eKey;
        public string strMsg;
        public Sprite sprite;
        // A choice whose text is "-" is not offered. Each command is "EventCmd,arg".
        public string strDist01;
        public string[] arrCmd01;
        public EventKey[] arrSubDist01;
        public string strDist02;
        public string[] arrCmd02;
        public EventKey[] arrSubDist02;
        public string strDist03;
        public string[] arrCmd03;
        public EventKey[] arrSubDist03;
    }
}
