/*
 * Keys the rows of the unit-skin table; eNone is zero, the value an unset field holds.
 */
namespace CC
{
    public enum UnitSkinKey
    {
        eNone,
        eOriTania,
        eOriEmma,
        eOriRebecca,
        eOriFloria,
        eOriMeriel,
        eMWIfrit,
        eMWMino,
        eMWRich,
        eMWNymph,
        eMWMermaid,
        eMWLilith,
        eMWElizabeth,
        eMWIrea
    }
}
