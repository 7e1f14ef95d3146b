/*
 * One hero upgrade taken: its uID, kind and starting day.
 */
namespace CC
{
    public class PlayerHeroUpgradeData
    {
        public long uID;
        public HeroUpgradeKey eKey;
        public int nStartDay;
    }
}
