using UnityEngine;

namespace CC
{
    public class RelicData
    {
        public RelicKey eKey;
        public string strName;
        public string strDesc;
        public float fValue01;
        public float fValue02;
        // 1 for relics of the random draws, 2 for boss relics, 0 for relics only given by name.
        public byte byGrade;
        public bool bRepaet;
        public Sprite sprite;
    }
}
