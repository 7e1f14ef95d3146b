using UnityEngine;

namespace CC
{
    /// <summary>
    /// Row of the unit-skin table (BData.GetUnitSkinData).
    /// </summary>
    public class UnitSkinData
    {
        public UnitSkinKey eKey;
        // Demon-lord unit the skin is for.
        public short sID;
        public string strController;
        public Sprite imgIcon;
    }
}
