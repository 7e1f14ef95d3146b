/*
 * Card and reward animations for a popup that closes on a timer. Each StartRemoveCardAni overload
 * takes one card per entry through NextCard and passes them to the shared RemoveCardAni coroutine,
 * which lays them out, holds them for 0.5 s and then fades them over 1 s. StartGetGoodsAni
 * separately shows the goods icon after an optional delay and counts its text up over half a
 * second. None of these close the popup, so the caller picks an ExitPopup delay long enough to
 * outlast them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// Shows cards going away (monsters sold, prisoners sacrificed) and the gold or souls they bring,
/// then closes.
/// </summary>
public class PopupCardAnimation : UIMgr
{
    public List<ScrollItemCard> listCard;
    public Image imgGoods;
    public Text textGoods;

    protected override void Awake()
    {
        base.Awake();
        // The first card is the template the others are cloned from.
        listCard[0].gameObject.SetActive(false);
        // The goods icon and count stay hidden until GetGoodsAni shows them.
        imgGoods.gameObject.SetActive(false);
        textGoods.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each read calls UIMgr.NextItem, so it is read once for each card shown.
    /// </summary>
    ScrollItemCard NextCard => UIMgr.NextItem(listCard);

    public void StartRemoveCardAni(List<PlayerMonsterData> list)
    {
        List<ScrollItemCard> listShow = new List<ScrollItemCard>();
        for (int i = 0; i < list.Count; i++)
        {
            ScrollItemCard card = NextCard;
            card.InitUnitCard(CardCmd.eMonDestroy, list[i]);
            listShow.Add(card);
        }
        StartCoroutine(RemoveCardAni(listShow));
    }

    public void StartRemoveCardAni(List<PlayerPrisonerData> list)
    {
        List<ScrollItemCard> listShow = new List<ScrollItemCard>();
        for (int i = 0; i < list.Count; i++)
        {
            ScrollItemCard card = NextCard;
            card.InitPrisonerCard(CardCmd.ePrisonerSacrifice, list[i].sID);
            listShow.Add(card);
        }
        StartCoroutine(RemoveCardAni(listShow));
    }

    /// <summary>The cards stand in a row for half a second, then shrink and fade in one second.</summary>
    IEnumerator RemoveCardAni(List<ScrollItemCard> list)
    {
        List<CanvasGroup> listCG = new List<CanvasGroup>();
        for (int i = 0; i < list.Count; i++)
        {
            // Turned off so a card can't be clicked while it goes away.
            list[i].btnCard.enabled = false;
            // Cards sit 300 apart, centred on 0: with three cards, x is -300, 0 and 300; a single
            // card sits at 0.
            list[i].rtTransform.anchoredPosition = new Vector2(-150 * (list.Count - 1) + 300 * i, 0);
            CanvasGroup cg = list[i].GetComponent<CanvasGroup>();
            // A CanvasGroup is added when missing, since the fade works through its alpha.
            if (cg == null)
                cg = list[i].gameObject.AddComponent<CanvasGroup>();
            cg.alpha = 1f;
            listCG.Add(cg);
        }
        yield return new WaitForSeconds(0.5f);

        float fTime = 0f;
        while (fTime < 1f)
        {
            // Clamped so the last frame ends exactly at half scale and zero alpha.
            fTime = Mathf.Min(1f, fTime + Time.deltaTime);
            for (int i = 0; i < list.Count; i++)
            {
                list[i].rtTransform.localScale = Vector3.one * (1f - 0.5f * fTime);
                listCG[i].alpha = 1f - fTime;
            }
            yield return null;
        }
        HideItems(list);
    }

    /// <summary>After fDelay seconds the gold (eGold) or souls (eSoul) gained count up to nAmount.</summary>
    public void StartGetGoodsAni(ItemType eType, int nAmount, float fDelay = 0f)
    {
        StartCoroutine(GetGoodsAni(eType, nAmount, fDelay));
    }

    IEnumerator GetGoodsAni(ItemType eType, int nAmount, float fDelay)
    {
        if (fDelay > 0f)
            yield return new WaitForSeconds(fDelay);

        // The sprite is looked up by the enum's name, such as "eGold".
        imgGoods.sprite = ResourceMgr.GetEtcSprite(eType.ToString());
        imgGoods.gameObject.SetActive(true);
        textGoods.gameObject.SetActive(true);
        // Every type other than eGold plays the second sound.
        PlaySoundOneShot(eType == ItemType.eGold ? "se_108_gold" : "DropAmuletGemsRingsSounds07_getReward");

        float fTime = 0f;
        while (fTime < 1f)
        {
            // The doubled speed makes the count finish in half a second: at 0.25 s, an nAmount of
            // 1000 shows +500.
            fTime = Mathf.Min(1f, fTime + Time.deltaTime * 2f);
            textGoods.text = "+" + Mathf.RoundToInt(nAmount * fTime).ToString("N0");
            yield return null;
        }
    }

    /// <summary>Closes the popup fDelay seconds from now.</summary>
    public void ExitPopup(float fDelay)
    {
        StartCoroutine(WaitAndExit(fDelay));
    }

    IEnumerator WaitAndExit(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        OnClickClose();
    }
}
