/*
 * Keys of the action store's items; ActionStoreData rows are looked up by them.
 */
namespace CC
{
    public enum ActionStoreKey
    {
        /// <summary>
        /// An empty table cell reads as this default value.
        /// </summary>
        eNone,
        eBuildPack,
        eEgg,
        eMWCompose,
        eMonCompose,
        eMonModi,
        eMonSale,
        eRoomModi
    }
}
