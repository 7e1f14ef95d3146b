using System.Collections.Generic;

namespace CC
{
    public class QuestData
    {
        public QuestType eType;
        public string strDesc;
        // Goal of each step, in order.
        public List<int> listMax;
    }
}
