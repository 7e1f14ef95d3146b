using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The rebirth store: the packs bought with maseog, which each give one item of the pack not yet
/// at its limit, and the real-money offers, bought through the app store.
/// </summary>
public class PopupRebirthStore : UIMgr
{
    public static PopupRebirthStore single;

    public Text textTitle;
    public Text textMaseog;
    public Button btnBuy;
    public List<ScrollItemMaseogStore> listItem;

    ValueKey eSelectKey;

    protected override void Awake()
    {
        base.Awake();
        single = this;
    }

    protected override void Start()
    {
        base.Start();
        textTitle.text = BData.GetStrings(gameObject.name);
        RefreshList();
    }

    void RefreshList()
    {
        HideItems(listItem);

        for (int i = 0; i < BData.listRebirthStorePack.Count; i++)
            NextItem.InitItem(BData.listRebirthStorePack[i]);

        textMaseog.text = GC.current.uMaseog.ToString("N0");
        SelectItem(ValueKey.eNone);
    }

    ScrollItemMaseogStore NextItem => UIMgr.NextItem(listItem);

    /// <summary>The row picked, the one the buy button buys; eNone when none is.</summary>
    public void SelectItem(ValueKey eKey)
    {
        eSelectKey = eKey;
        btnBuy.interactable = eKey != ValueKey.eNone;
    }

    public void OnClickBuy()
    {
        RebirthStorePackData data = BData.listRebirthStorePack.Find(pack => pack.eKey == eSelectKey);

        if (data.eCategory == RebirthStoreCategory.eMaseog)
        {
            if (GC.current.uMaseog < data.nCost)
                return;

            List<ValueKey> listBuyable = new List<ValueKey>();
            for (int i = 0; i < data.listDetail.Count; i++)
            {
                if (GC.GetRebirthStoreTotalBuyCnt(data.listDetail[i]) < BData.GetRebirthStore(data.listDetail[i]).nMax)
                    listBuyable.Add(data.listDetail[i]);
            }
            if (listBuyable.Count == 0)
                return;

            AddDetail(listBuyable[GC.GetRandom(0, listBuyable.Count)]);
            GC.current.uMaseog -= data.nCost;
        }
        else
        {
            // The offer's name is also its product's name in the app store.
            ShopID eID = (ShopID)Enum.Parse(typeof(ShopID), data.eKey.ToString());
            if (!Purchaser.single.BuyProduct(eID))
                return;

            GC.AddShopPurchase(eID);
            for (int i = 0; i < data.listDetail.Count; i++)
                AddDetail(data.listDetail[i]);
        }

        PlaySoundOneShot("DropGems08_getMs");
        SaveManager.PlayerDataSave();
        RefreshList();
    }

    /// <summary>
    /// One more of the item. The purchases are kept in the record of the first pack, where
    /// GC.SetPLayerRebirthStoreDataCnt writes them.
    /// </summary>
    static void AddDetail(ValueKey eDetail)
    {
        PlayerRebirthStoreData record = GC.GetPlayerRebirthStoreData(ValueKey.eRebirthPack1);
        if (record == null)
        {
            record = new PlayerRebirthStoreData();
            GC.current.dictRebirthStore.Add(ValueKey.eRebirthPack1, record);
        }
        if (!record.dictDetail.ContainsKey(eDetail))
            record.dictDetail.Add(eDetail, 0);

        GC.SetPLayerRebirthStoreDataCnt(eDetail, record.dictDetail[eDetail] + 1);
    }
}
