using UnityEngine;

namespace CC
{
    /// <summary>
    /// Row of the action table (BData.GetAction).
    /// </summary>
    public class ActionData
    {
        public TaskKey eKey;
        public string strName;
        public string strDesc;
        public Sprite sprite;
        public Sprite spriteMini;
    }
}
