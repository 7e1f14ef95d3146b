using System.Collections.Generic;

namespace CC
{
    public class MawangData
    {
        public MawangKey eID;
        // Unit of the demon lord.
        public short sID;
        public List<PowerKey> listPower;
    }
}
