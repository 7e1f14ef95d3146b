/*
 * Dark dealer store slot. Either init overload stores the price and the prisoner or monster data,
 * builds the card, prints the price with group separators, clears the selection and shows the
 * slot. OnClick toggles selection, mirrors it on the card and reports it to the defence page,
 * opening the card's tooltip only when selecting.
 */
using UnityEngine;
using UnityEngine.UI;
using CC;

public class ScrollItemDarkStore : MonoBehaviour
{
    [HideInInspector]
    public bool isClick;
    public ScrollItemCard itemCard;
    public Text txtPrice;
    public PlayerPrisonerData dataPrisoner;
    public PlayerMonsterData dataMonster;

    private long uPrice;
    private string tooltipStr = string.Empty;

    public void InitStoreItem(CardCmd cardcmd, PlayerPrisonerData data, long uPrice)
    {
        this.uPrice = uPrice;

        dataPrisoner = data;

        itemCard.InitPrisonerCard(cardcmd, data.sID, data.uID, 1.0f, data.isTorture);

        txtPrice.text = this.uPrice.ToString("N0");

        // Each init starts the slot deselected, so a reused slot does not keep an earlier
        // selection.
        OnUnClick();

        gameObject.SetActive(true);
    }

    public void InitStoreItem(CardCmd cardcmd, PlayerMonsterData data, long uPrice)
    {
        this.uPrice = uPrice;

        dataMonster = data;

        itemCard.InitUnitCard(cardcmd, data);

        txtPrice.text = this.uPrice.ToString("N0");

        OnUnClick();

        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        isClick = isClick ? false : true;

        // The flag is copied to the card so the card's own click state follows the slot's.
        itemCard.isClick = isClick;
        if(isClick == true)
        {
            // Selecting passes false as the extra argument, deselecting true, so the page can tell
            // the two cases apart.
            pageDefence.obj.SelectDarkDealerItem(this, false);

            GC.SetTooltip(itemCard.strTooltip, itemCard.rtTransform, pageDefence.obj.rtTopBoard);
        }
        else
            pageDefence.obj.SelectDarkDealerItem(this, true);
    }

    public void OnUnClick()
    {
        isClick = false;

        if (itemCard.isClick)
            itemCard.isClick = false;
    }
}
