using System.Collections.Generic;

namespace CC
{
    /// <summary>
    /// Row of the challenge-battle table (BData.GetChallengeBattle).
    /// </summary>
    public class ChallengeBattleData
    {
        public ChallengeBattleKey eKey;
        // Reward of each clear step, in order.
        public List<int> listRewardCnt;
    }
}
