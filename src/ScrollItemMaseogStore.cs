/*
 * Item slot in the rebirth store popup. InitItem copies the pack data and shows a bought/total
 * count for maseog packs. It then works out whether the item can still be bought, to set the
 * button and tint, and shows either a maseog cost or the store's product price. Selection goes
 * through isClick, which animates the image scale and tells PopupRebirthStore which key is
 * selected. OnClick deselects every other slot first, so only one stays selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

public class ScrollItemMaseogStore : FontMgr
{
    [HideInInspector]
    public ValueKey eKey;

    public RectTransform rtImage;

    public Image imgItemThumb;
    public Image imgThumb;

    public Text textPrice;
    public Text textDetail;
    public Text textName;
    public Text textCnt;

    public Button btn;

    public Image imgPriceIcon;

    public GameObject goNew;

    private int nTotalItem;
    private int nNowBuyItem;

    private bool bClick;

    public bool isClick
    {
        get { return bClick; }
        set
        {
            // Any running scale animation is stopped before a new one starts; the animation only
            // runs when the value actually changes, but the popup is notified on every assignment.
            if (cr != null)
                StopCoroutine(cr);

            if(value != bClick)
                cr = StartCoroutine(ClickAni(value));

            bClick = value;

            if (bClick)
            {
                PopupRebirthStore.single.SelectItem(eKey);
            }
            else
            {
                PopupRebirthStore.single.SelectItem(ValueKey.eNone);
            }
        }
    }

    private Coroutine cr;

    /// <summary>
    /// Some items are blocked once a related item is maxed out or bought. Otherwise maseog packs
    /// stay buyable while bought &lt; total, forbidden and skin packs while their shop purchase is
    /// not recorded, and any other category never.
    /// </summary>
    private bool bBuyAble
    {
        get
        {
            if (eKey == ValueKey.eOriInheritMonster && GC.GetRebirthStoreTotalBuyCnt(ValueKey.eSuccessionMon) >= BData.GetRebirthStore(ValueKey.eSuccessionMon).nMax)
                return false;
            else if (eKey == ValueKey.eAwkMonContainer && GC.GetRebirthStoreTotalBuyCnt(ValueKey.eMonsterContainer) >= BData.GetRebirthStore(ValueKey.eMonsterContainer).nMax)
                return false;
            else if (eKey == ValueKey.eAwkRoomContainer && GC.GetRebirthStoreTotalBuyCnt(ValueKey.eRoomContainer) >= BData.GetRebirthStore(ValueKey.eRoomContainer).nMax)
                return false;
            else if (eKey == ValueKey.eOriTania && GC.CheckBuyRebirthStoreItem(ValueKey.eMWIfrit))
                return false;
            else if (eKey == ValueKey.eOriEmma && GC.CheckBuyRebirthStoreItem(ValueKey.eMWMino))
                return false;
            else if (eKey == ValueKey.eOriRebecca && GC.CheckBuyRebirthStoreItem(ValueKey.eMWRich))
                return false;
            else if (eKey == ValueKey.eOriFloria && GC.CheckBuyRebirthStoreItem(ValueKey.eMWNymph))
                return false;
            else if (eKey == ValueKey.eOriMeriel && GC.CheckBuyRebirthStoreItem(ValueKey.eMWMermaid))
                return false;
            
            if(data.eCategory == RebirthStoreCategory.eMaseog)
            {
                return nTotalItem > nNowBuyItem;

            }
            else if(data.eCategory == RebirthStoreCategory.eForbidden ||
                    data.eCategory == RebirthStoreCategory.eSkinPack)
            {
                // The ShopID is found by the pack key's name, so the key needs a ShopID member
                // with the same name; Enum.Parse throws otherwise.
                return !GC.CheckShopPurchase((ShopID)System.Enum.Parse(typeof(ShopID), data.eKey.ToString()));
            }
            else
            {
                return false;
            }
        }
    }
    
    private RebirthStorePackData data;

    public void Reset()
    {
        rtImage.localScale = new Vector2(1f, 1f);
    }

    public void InitItem(RebirthStorePackData data)
    {
        this.data = data;

        eKey = data.eKey;

        textDetail.text = BData.GetStrings("UI0229");

        textName.text = data.strName;

        // The bought count sums purchases of every detail key in the pack; for example, a total of
        // 5 with detail purchases of 2 and 1 shows "(3/5)" and leaves the item buyable.
        if (data.eCategory == RebirthStoreCategory.eMaseog)
        {
            nTotalItem = data.nTotalCnt;
            nNowBuyItem = 0;
            for (int i = 0; i < data.listDetail.Count; i++)
            {
                nNowBuyItem += GC.GetRebirthStoreTotalBuyCnt(data.listDetail[i]);
            }
            
            textCnt.text = string.Format("({0}/{1})", nNowBuyItem, nTotalItem);
            textCnt.gameObject.SetActive(true);
        }
        else if(data.eCategory == RebirthStoreCategory.eForbidden || data.eCategory == RebirthStoreCategory.eSkinPack)
        {
            textCnt.gameObject.SetActive(false);
        }

        btn.interactable = bBuyAble;

        imgItemThumb.sprite = data.icon;
        imgItemThumb.color = bBuyAble ? Color.white : Color.gray;

        if(data.eCategory == RebirthStoreCategory.eMaseog)
        {
            imgPriceIcon.sprite = ResourceMgr.GetEtcSprite("maseog");
            
            textPrice.text = data.nCost.ToString("N0");
            
            imgPriceIcon.gameObject.SetActive(true);
            // A left offset of 40 leaves room for the price icon; the other branch hides the icon
            // and resets the offset to zero.
            textPrice.rectTransform.offsetMin = new Vector2(40f, 0f);
        }
        else if(data.eCategory == RebirthStoreCategory.eForbidden || data.eCategory == RebirthStoreCategory.eSkinPack)
        {
            imgPriceIcon.gameObject.SetActive(false);

            textPrice.rectTransform.offsetMin = Vector2.zero;

            ShopID eID = (ShopID)System.Enum.Parse(typeof(ShopID), data.eKey.ToString());
            textPrice.text = Purchaser.single.GetProductPrice(eID);
        }

        goNew.SetActive(data.bNew);

        // Activated before isClick is reset, since the setter may start a coroutine and Unity
        // cannot start one on an inactive object.
        gameObject.SetActive(true);

        // This also reports eNone to the popup, so every init clears the popup's selected key.
        isClick = false;
    }

    public void OnClick()
    {
        // Other slots are deselected before this one toggles, so their eNone reports come first
        // and the popup ends with this slot's key when it is selected.
        for (int i = 0; i < PopupRebirthStore.single.listItem.Count; i++)
        {
            if (PopupRebirthStore.single.listItem[i].isClick && this != PopupRebirthStore.single.listItem[i])
            {
                PopupRebirthStore.single.listItem[i].isClick = false;
            }
        }

        isClick = isClick ? false : true;

    }

    /// <summary>
    /// Grows the image from 1.0 to 1.1 or shrinks it back over about 0.2 unscaled seconds, then
    /// sets the exact end scale.
    /// </summary>
    public IEnumerator ClickAni(bool bClick)
    {
        float fTime = 0;
        float fSize = 0.0f;
        float fPlus = 0.1f;

        while (true)
        {
            fTime = Mathf.Min(1.0f, fTime + Time.unscaledDeltaTime * 5.0f);

            if (bClick)
            {
                fSize = (1f + (fTime * fPlus));
            }
            else
            {
                fSize = (1f + fPlus) - (fTime * fPlus);
            }

            rtImage.localScale = Vector2.one * fSize;
            
            if (fTime >= 1.0f)
                break;

            yield return null;
        }

        if (bClick)
        {
            rtImage.localScale = Vector2.one * (1f + fPlus);
        }
        else
        {
            rtImage.localScale = Vector2.one;
        }
    }
}
