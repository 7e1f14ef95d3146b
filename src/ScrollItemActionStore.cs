/*
 * Shows one row either as a store offer or as a monster put up for sale; data is set for an offer
 * and dataMonster for a sale, never both. InitStoreItem fills a simple card with the name and text
 * of its key and prices it through Refresh, while InitMonsterSale shows the monster's own card and
 * its sale price. A click on a sale row adds or removes that monster on the page's sale list. A
 * click on an offer keeps one offer picked among the page's store rows and sets the page's select
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// A row of the dealer's store, or of the monster sale list: the card and its price in gold.
/// </summary>
public class ScrollItemActionStore : MonoBehaviour
{
    /// <summary>
    /// The row's pick state, mirrored on its card's frame. OnClick flips it and OnUnClick clears
    /// both.
    /// </summary>
    [HideInInspector]
    public bool isClick;
    public ScrollItemCard itemCard;
    public Text textPrice;

    [HideInInspector]
    public ActionStoreData data;
    /// <summary>
    /// The price in gold: the store price of data's key, or the sale price of dataMonster. OnClick
    /// checks it against GC.nRefGold.
    /// </summary>
    [HideInInspector]
    public long uPrice;

    // The monster of a sale row; null in the store.
    PlayerMonsterData dataMonster;

    public void InitStoreItem(ActionStoreKey eKey)
    {
        data = BData.GetActionStoreData(eKey);
        // A row that was last used for a sale drops its monster here, so that OnClick takes the
        // store path.
        dataMonster = null;

        string strName = string.Empty;
        string strDesc = string.Empty;
        switch (eKey)
        {
            case ActionStoreKey.eBuildPack:
                strName = BData.GetStrings("UI0247");
                strDesc = BData.GetStrings("UI0248");
                break;
            case ActionStoreKey.eEgg:
                strName = BData.GetEgg(1).strName;
                strDesc = BData.GetEgg(1).strDesc;
                break;
            case ActionStoreKey.eMonCompose:
                strName = BData.GetStrings("UI0144");
                strDesc = BData.GetStrings("UI0146");
                break;
            case ActionStoreKey.eMWCompose:
                strName = BData.GetStrings("UI0152");
                strDesc = BData.GetStrings("UI0154");
                break;
            case ActionStoreKey.eRoomModi:
                strName = BData.GetStrings("UI0185");
                strDesc = BData.GetStrings("UI0250");
                break;
            case ActionStoreKey.eMonModi:
                strName = BData.GetStrings("UI0219");
                strDesc = BData.GetStrings("UI0253");
                break;
            case ActionStoreKey.eMonSale:
                strName = BData.GetStrings("UI0329");
                strDesc = BData.GetStrings("UI0331");
                break;
        }
        itemCard.InitSimpleCard(CardCmd.eNone, strName, BData.GetStrings("UI0064"), strDesc, ResourceMgr.GetEtcSprite(eKey.ToString()), GC.vBuildDeckCardSize, 1f);
        itemCard.btnCard.interactable = true;

        // Refresh reads data.eKey, so it has to come after data is set above.
        Refresh();
        OnUnClick();
        gameObject.SetActive(true);
    }

    public void InitMonsterSale(PlayerMonsterData data)
    {
        this.data = null;
        dataMonster = data;

        itemCard.InitUnitCard(CardCmd.eNone, data);
        uPrice = GC.GetMonsterSalePrice(data);
        textPrice.text = uPrice.ToString("N0");
        // The sale price always shows white, since no gold check applies to it.
        textPrice.color = Color.white;

        OnUnClick();
        gameObject.SetActive(true);
    }

    /// <summary>Takes the store price again; a price the player cannot pay shows in red.</summary>
    public void Refresh()
    {
        // Used for store rows only, because a sale row has no data to read.
        uPrice = GC.GetStorePrice(data.eKey);
        textPrice.text = uPrice.ToString("N0");
        textPrice.color = GC.nRefGold < uPrice ? Color.red : Color.white;
    }

    public void OnClick()
    {
        pageDefence page = pageDefence.obj;
        isClick = !isClick;
        itemCard.isClick = isClick;
        UIMgr.PlaySoundOneShot("DropBones01_selectCard");

        // Any number of monsters can be put up for sale.
        if (dataMonster != null)
        {
            if (isClick)
                page.AddSaleMonster(dataMonster.uID);
            else
                page.RemoveSaleMonster(dataMonster.uID);
            // Sale rows skip the single-pick rule and the store's select button.
            return;
        }

        // One offer of the store is picked at a time.
        for (int i = 0; i < page.listStoreCard.Count; i++)
        {
            // For example, picking the second offer while the first is picked clears the first, so
            // only one offer stays picked.
            if (page.listStoreCard[i] != this && page.listStoreCard[i].isClick)
                page.listStoreCard[i].OnUnClick();
        }

        page.btnActionStoreSelect.gameObject.SetActive(isClick);
        if (isClick)
        {
            page.SetSelectItem(ItemType.eStoreItem, this);
            // The special modifications and the sale are paid later, on their own screens.
            page.btnActionStoreSelect.interactable = data.eKey == ActionStoreKey.eRoomModi || data.eKey == ActionStoreKey.eMonModi
                || data.eKey == ActionStoreKey.eMonSale || GC.nRefGold >= uPrice;
        }
        else
            page.SetSelectItem(ItemType.eNone, null, true);
    }

    public void OnUnClick()
    {
        // Only the row's own state changes; the page's selection is left to whoever calls this.
        isClick = false;
        itemCard.isClick = false;
    }
}
