using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// An action card: a step of the action tree (eActionSelect), an action of the dungeon card
/// selector, or an offer of the dark dealer. A click takes the action.
/// </summary>
public class ActionCard : MonoBehaviour
{
    public Button btn;
    public Image imgAction;
    public Text textName;
    public Text textDesc;

    [HideInInspector]
    public CardCmd eCmd;
    [HideInInspector]
    public ActionData data;
    /// <summary>The card's point in the action tree (-1 off the tree) and its place in the tree's card list.</summary>
    [HideInInspector]
    public int nX, nY, nLoc;

    /// <summary>
    /// nState 1 lets the card be picked, 0 shows it only; bBlind hides what it is, as on the
    /// minimap.
    /// </summary>
    public void InitActionCard(CardCmd eCmd, ActionData data, int nX = -1, int nY = -1, int nLoc = -1, int nState = 1, bool bBlind = false)
    {
        this.eCmd = eCmd;
        this.data = data;
        this.nX = nX;
        this.nY = nY;
        this.nLoc = nLoc;

        if (bBlind)
        {
            imgAction.sprite = ResourceMgr.GetEtcSprite("Mini_eUnknown");
            textName.text = "???";
            textDesc.text = string.Empty;
        }
        else
        {
            imgAction.sprite = data.sprite;
            textName.text = data.strName;
            textDesc.text = data.strDesc;
        }
        btn.interactable = nState == 1;
        imgAction.color = nState == 1 ? Color.white : Color.gray;
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        pageDefence page = pageDefence.obj;
        UIMgr.PlaySoundOneShot("Sword confirm");

        switch (eCmd)
        {
            // A step of the tree is first shown big as the page's pick; clicking the pick takes it.
            case CardCmd.eActionSelect:
                if (this == page.selectActionCard)
                    page.SelectActionCard(data.eKey, nX, nY);
                else
                    page.selectActionTree(data.eKey, nX, nY, nLoc);
                break;

            case CardCmd.eConsciousness:
                page.SettingUI(UIActionType.eDarkDealerSub);
                page.InitDarkDealer(CardCmd.eMonConsciousness);
                break;
            case CardCmd.eDecadence:
                page.SettingUI(UIActionType.eDarkDealerSub);
                page.InitDarkDealer(CardCmd.ePrisonerDeca);
                break;
            case CardCmd.eSacrifice:
                page.SettingUI(UIActionType.eDarkDealerSub);
                page.InitDarkDealer(CardCmd.ePrisonerSacrifice);
                break;

            case CardCmd.eRoomUpgrade:
                page.SettingUI(UIActionType.eRoomUpgrade, true, BData.GetStrings("UI0203"));
                break;
            case CardCmd.eMonUpgrade:
                page.SettingUI(UIActionType.eViewCardList);
                page.InitPlayerCardList(CardCmd.eMonUpgrade);
                break;
            case CardCmd.eTorture:
                page.SettingUI(UIActionType.eTorture);
                break;
            case CardCmd.eRoomExchange:
                page.SettingUI(UIActionType.eRoomExchange);
                page.dictSelectRoomExchange.Clear();
                page.RefreshRoomExchange();
                break;

            // A day of rest heals the demon lord fully.
            case CardCmd.eRest:
                GC.HealMawangByRate(1f);
                page.RefreshTopMWHP();
                page.NextScene();
                break;
            // One of the books that can be read on is read once more.
            case CardCmd.eReadBook:
                List<PlayerBookData> listBook = new List<PlayerBookData>();
                foreach (PlayerBookData book in GC.current.dictBook.Values)
                {
                    BookData bd = BData.GetBook(book.eKey);
                    if (!book.isAllRead && (bd.ePreRead == BookKey.eNone || GC.GetPlayerBook(bd.ePreRead).isAllRead))
                        listBook.Add(book);
                }
                if (listBook.Count > 0)
                    GC.ReadBook(listBook[GC.GetRandom(0, listBook.Count)].eKey, true);
                page.NextScene();
                break;
        }
    }
}
