/*
 * Computed unit stats; GC.RefreshPower rates power as HP + 5×(attack+defence).
 */
namespace CC
{
    public class BattleStat
    {
        public float fCalcHP;
        public float fCalcAtk;
        public float fCalcDef;
        public float fActionSpd;
    }
}
