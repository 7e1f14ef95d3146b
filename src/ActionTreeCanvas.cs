using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CC;

/// <summary>
/// The action tree: every step of GC.current.eTaskTree as an action card, rows upward from the
/// current one. The cards of the next row can be picked.
/// </summary>
public class ActionTreeCanvas : MonoBehaviour
{
    /// <summary>The scrolled root the cards are laid out in.</summary>
    public RectTransform actionTreertTransform;
    public List<ActionCard> listCard;

    // Distance between the cards of a row and between the rows.
    const float fGapX = 260f;
    const float fGapY = 380f;

    ActionCard NextCard => UIMgr.NextItem(listCard);

    /// <summary>
    /// Lays the tree out again from GC.current.eTaskTree; with bSelectable the next row can be
    /// picked. In the Unknown Fate challenge the rows past the next one are hidden.
    /// </summary>
    public void InitActionTree(bool bSelectable)
    {
        for (int i = 0; i < listCard.Count; i++)
            listCard[i].gameObject.SetActive(false);

        int nCntX = GC.current.eTaskTree.GetLength(0);
        int nCntY = GC.current.eTaskTree.GetLength(1);
        for (int y = 0; y < nCntY; y++)
        {
            for (int x = 0; x < nCntX; x++)
            {
                TaskKey eKey = GC.GetTaskCard(x, y);
                if (eKey == TaskKey.eNone)
                    continue;

                bool bBlind = GC.current.eChallengeBatteKey == ChallengeBattleKey.eUnknownFate && y > GC.nNowTaskTreeY + 1;
                int nState = bSelectable && y == GC.nNowTaskTreeY + 1 ? 1 : 0;

                ActionCard card = NextCard;
                card.InitActionCard(CardCmd.eActionSelect, BData.GetAction(eKey), x, y, listCard.IndexOf(card), nState, bBlind);
                // The next row sits at the middle, the rows after it above.
                ((RectTransform)card.transform).anchoredPosition = new Vector2((x - (nCntX - 1) * 0.5f) * fGapX, (y - GC.nNowTaskTreeY - 1) * fGapY);
            }
        }
    }

    /// <summary>Once a step is picked, no other card of the tree can be picked.</summary>
    public void SelectActionCard()
    {
        for (int i = 0; i < listCard.Count; i++)
            listCard[i].btn.interactable = false;
    }

    /// <summary>
    /// The pick (card, the page's selectActionCard) rises from the tree card nLoc at (nX, nY) to
    /// the middle of the screen, growing, while that tree card is hidden.
    /// </summary>
    public void moveCards(TaskKey eKey, int nX, int nY, int nLoc, ActionCard card)
    {
        ((RectTransform)card.transform).anchoredPosition = ((RectTransform)listCard[nLoc].transform).anchoredPosition;
        listCard[nLoc].gameObject.SetActive(false);
        StartCoroutine(MoveCard((RectTransform)card.transform));
    }

    IEnumerator MoveCard(RectTransform rt)
    {
        Vector2 vStart = rt.anchoredPosition;
        float fTime = 0f;
        while (fTime < 1f)
        {
            fTime = Mathf.Min(1f, fTime + Time.unscaledDeltaTime * 3f);
            float fRate = Easing.Cubic.Out(fTime);
            rt.anchoredPosition = vStart * (1f - fRate);
            rt.localScale = Vector3.one * (1f + 0.3f * fRate);
            yield return null;
        }
    }
}
