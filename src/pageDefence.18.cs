/*
 * Animates two defence-page UI transitions as coroutines. ChangePowerLvPanel slides the mana and
 * power panels as mirror images between the centre and 640 units to either side. CorOpenCard lays
 * out a row of cards, spins them, swaps each face-down card for its revealed counterpart mid-spin,
 * and then fades the revealed cards out. Both end by snapping or hiding their objects, so the
 * final state does not depend on the last frame's step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class pageDefence : UIMgr
{
    /// <summary>
    /// Explicit values start at 1, so a default or cast int of 0 matches no member.
    /// </summary>
    public enum SortType : int
    {
        eHP = 1,
        eAtk = 2,
        eDef = 3,
        eLv = 4,
        eGet = 5,
        eGrade = 6,
    }

    /// <summary>
    /// When bEnable is true, the panels start offscreen and, after a 0.25 s real-time pause,
    /// converge on x = 0. When false, they start centred and move out. Mana x runs fMove +
    /// fAddValue * ease, for example -640 to 0 on enable, and power uses the negated x.
    /// </summary>
    IEnumerator ChangePowerLvPanel(bool bEnable)
    {
        if (bEnable)
        {
            rtPowerPanel.anchoredPosition = new Vector2(640, 40);
            rtManaPanel.anchoredPosition = new Vector2(-640, 40);
            yield return new WaitForSecondsRealtime(0.25f);
        }
        else
            rtManaPanel.anchoredPosition = rtPowerPanel.anchoredPosition = new Vector2(0, 40);

        float fMove = bEnable ? -640 : 0;
        float fAddValue = bEnable ? 640 : -640;
        float fTime = 0;
        Vector2 vMoveRT = new Vector2(fMove, 40f);
        while (true)
        {
            // The 0.8 factor stretches the move to about 1.25 seconds of real time.
            fTime += Time.unscaledDeltaTime * 0.8f;

            vMoveRT.x = fMove + (fAddValue) * Easing.Exponential.Out((fTime));
            rtManaPanel.anchoredPosition = vMoveRT;
            vMoveRT.x = -vMoveRT.x;
            rtPowerPanel.anchoredPosition = vMoveRT;

            if (fTime > 1)
                break;

            yield return null;
        }

        // The loop exits only after fTime passes 1, so these assignments snap both panels to their
        // exact end positions.
        if (!bEnable)
        {
            rtPowerPanel.anchoredPosition = new Vector2(640, 40);
            rtManaPanel.anchoredPosition = new Vector2(-640, 40);
        }
        else
            rtManaPanel.anchoredPosition = rtPowerPanel.anchoredPosition = new Vector2(0, 40);
    }

    /// <summary>
    /// rtAfter is indexed by rtBefore's positions, so it needs at least as many entries, and every
    /// card needs a CanvasGroup.
    /// </summary>
    IEnumerator CorOpenCard(bool bShowBG, List<RectTransform> rtBefore, List<RectTransform> rtAfter)
    {
        goShowCardBG.SetActive(bShowBG);
        for (int i = 0; i < rtBefore.Count; i++)
        {
            rtBefore[i].gameObject.SetActive(true);
            rtAfter[i].gameObject.SetActive(false);
            var cg = rtBefore[i].GetComponent<CanvasGroup>();
            cg.blocksRaycasts = false;
            cg.interactable = false;
            cg.alpha = 1;
            rtAfter[i].transform.localScale = rtBefore[i].transform.localScale = Vector3.one;
            rtAfter[i].pivot = rtBefore[i].pivot = new Vector2(0.5f, 0.5f);
            rtAfter[i].transform.localRotation = rtBefore[i].transform.localRotation = Quaternion.Euler(0, 0, 0);

            if (rtBefore.Count == 1)
            {
                rtAfter[i].anchoredPosition = rtBefore[i].anchoredPosition = Vector2.zero;
            }
            else if (rtBefore.Count > 1)
            {
                // Cards are spaced 300 apart and centred on 0, so three cards land at x = -300, 0
                // and 300.
                rtAfter[i].anchoredPosition = rtBefore[i].anchoredPosition = new Vector2(-150f * (rtBefore.Count - 1) + 300f * i, 0);
            }
        }

        float fTime = 0;
        float fRate = 0;
        // Unlike the animation loops, this pause uses scaled time.
        yield return new WaitForSeconds(0.3f);

        {
            float fAngle = 720f;
            bool bRevert = false;
            while (true)
            {
                // Clamping at 1 lets the loop stop on the final easing value instead of running
                // past the 720-degree spin.
                fTime = Mathf.Min(fTime + Time.unscaledDeltaTime, 1);
                fRate = Easing.Cubic.InOut(fTime);
                if (!bRevert)
                {
                    for (int i = 0; i < rtBefore.Count; i++)
                        rtBefore[i].transform.localRotation = Quaternion.Euler(0, fAngle * (fRate), 0);
                }
                else
                {
                    for (int i = 0; i < rtAfter.Count; i++)
                        rtAfter[i].transform.localRotation = Quaternion.Euler(0, fAngle * (fRate), 0);
                }

                // At 75 percent of the eased spin (540 degrees), each after card takes its before
                // card's rotation and replaces it, so the rest of the turn is shown on the after
                // card.
                if (fRate > 0.75f && !bRevert)
                {
                    for (int i = 0; i < rtBefore.Count; i++)
                    {
                        rtAfter[i].transform.localRotation = rtBefore[i].transform.localRotation;
                        rtAfter[i].gameObject.SetActive(true);
                        rtBefore[i].gameObject.SetActive(false);
                    }
                    ParticleMgr.Play("UICardSelect", transform.position);
                    bRevert = true;
                }
                if (fRate == 1)
                    break;
                yield return null;
            }
        }

        yield return new WaitForSeconds(0.5f);
        {
            fTime = 0;
            List<CanvasGroup> arrAfter = new List<CanvasGroup>();
            for (int i = 0; i < rtAfter.Count; i++)
            {
                var cg = rtAfter[i].GetComponent<CanvasGroup>();
                cg.blocksRaycasts = false;
                cg.interactable = false;
                cg.alpha = 1;
                arrAfter.Add(cg);
            }

            while (true)
            {
                fTime = fTime + Time.unscaledDeltaTime;
                for (int i = 0; i < arrAfter.Count; i++)
                {
                    // Alpha falls from 1 to 0 over one real-time second, and at 1 each card is
                    // also deactivated.
                    arrAfter[i].alpha = 1 - (fTime);
                    if (fTime >= 1)
                        arrAfter[i].gameObject.SetActive(false);
                }

                if (fTime >= 1)
                    break;
                yield return null;
            }
        }

        goShowCardBG.SetActive(false);
    }
}
