/*
 * Names each demon lord; MawangData.eID and PlayerData.eMawang hold it.
 */
namespace CC
{
    public enum MawangKey
    {
        eMWTest,
        eMWTest2,
        eMWTest3,
        eMWTest4,
        eMWTest5,
        eMWTest6,
        eMWTest7,
        eMWTest8
    }
}
