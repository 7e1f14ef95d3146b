/*
 * Shows relic icons for a top bar and a paged tutorial panel, both driven by Unity UI events.
 * TopRelicElt fills its icon and owned count from BData and GC, and when clicked in the focused
 * relic popup it opens a tooltip tagged with its relic key and plays a short scale-up; clearing
 * isClick plays the scale-down. TutorialControl loads the page strings for one TutorialKinds value
 * into a list and lets the Next and Back buttons step through it. Stepping past either end closes
 * the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// SetRelic must run before OnClick or isClick is set, because it is the only place that fills rt
/// and vDefSize, which the tooltip call and ClickAni use.
/// </summary>
public class TopRelicElt : MonoBehaviour
{
    public Image imgRelic;
    public Image imgHighlight;
    public Text textCount;
    public GameObject goCount;
    RelicKey eID;
    public popupRelicInven popupMain;

    bool bClickFlag;
    public bool isClick
    {
        get
        {
            return this.bClickFlag;
        }
        // A running scale animation is stopped only when the state really changes and a new one
        // starts, so setting the same value twice lets the running one finish.
        set
        {
            if(cr != null && value != this.bClickFlag)
            {
                StopCoroutine(cr);
            }
            if(value != this.bClickFlag)
                cr = StartCoroutine(ClickAni(value));
            this.bClickFlag = value;
        }
    }

    /// <summary>
    /// Copies the relic sprite into both the icon and the highlight image. Only repeatable relics
    /// show the owned count from GC.GetRelicCount. Non-repeatable relics hide the count and are
    /// always drawn white.
    /// </summary>
    public void SetRelic(RelicKey _eID, int nCount = 0, bool bHighlight = false)
    {
        eID = _eID;
        imgRelic.sprite = imgHighlight.sprite = BData.GetRelic(eID).sprite;

        if (BData.GetRelic(eID).bRepaet)
        {
            goCount.SetActive(true);
            textCount.text = GC.GetRelicCount(eID).ToString();
            // A repeatable relic the player owns none of is grayed.
            if (GC.GetRelicCount(eID) == 0)
            {
                imgRelic.color = Color.gray;
            }
            else
            {
                imgRelic.color = Color.white;
            }
        }
        else
        {
            goCount.SetActive(false);
            imgRelic.color = Color.white;
        }
        // The current scale is captured as the base for ClickAni, so a later call while the icon
        // is enlarged would take the enlarged scale as its new base.
        rt = GetComponent<RectTransform>();

        vDefSize = rt.localScale;
    }
    /// <summary>
    /// Only turns the highlight image off and then ends the coroutine at once.
    /// </summary>
    IEnumerator ShowHighlight()
    {
        
        imgHighlight.gameObject.SetActive(false);
        yield break;
    }
    public void OnClick()
    {
        // Clicks do nothing unless the relic popup has main focus. Any tooltip already open is
        // hidden first, so the new one replaces it.
        if (popupRelicInven.single.isFocusedMain)
        {
            if (GC.tooltipScroll != null)
                GC.tooltipScroll.gameObject.SetActive(false);

            // The text "[TopBarRelic<key>]" has the same form as the tag that
            // TooltipScroll.InitTooltip looks for to build a relic entry.
            GC.SetTooltip("[TopBarRelic" + eID + "]", rt, popupRelicInven.single.rt,
                false, popupRelicInven.single.rt, 150f);

            // The popup's relic list is reset before this element is marked clicked, so the
            // scale-up starts after the reset.
            if(popupMain != null)
                popupMain.resetRelicList();

            isClick = true;
        }
    }
    Coroutine cr;
    Vector3 vDefSize;
    RectTransform rt;
    /// <summary>
    /// Sets how fast the animation runs. With a value of 10, fTime goes from 0 to 1 in 0.1 seconds
    /// of unscaled time.
    /// </summary>
    float fTimeClickAni = 10;
    /// <summary>
    /// Scales the icon between its base scale and 1.1 times that scale, up when bClick is true and
    /// down otherwise. It runs until fTime reaches 1.
    /// </summary>
    public IEnumerator ClickAni(bool bClick)
    {
        float fTime = 0;
        float fSize = 0;
        float fPlus = 0.1f;
        while (true)
        {
            // Unscaled delta time keeps the animation running while Time.timeScale is 0. For
            // example, a 0.016 s frame adds 0.16 to fTime.
            fTime = Mathf.Min(1, fTime + Time.unscaledDeltaTime * fTimeClickAni);

            if (bClick)
            {
                // Scale-up: at fTime 0.16 the size is 1 + 0.16 × 0.1 = 1.016. Scale-down runs from
                // 1.1 back to 1.
                fSize = 1+ fTime * fPlus;
            }
            else
            {
                fSize = 1 + fPlus - fTime * fPlus;
            }
            rt.localScale = vDefSize * fSize;

            if (fTime >= 1)
                break;

            yield return null;
        }
        // The end size is set exactly, so a large last frame or rounding cannot leave the icon
        // slightly off its target scale.
        if (bClick)
        {
            rt.localScale = vDefSize * (1 + fPlus);
        }
        else
        {
            rt.localScale = vDefSize;
        }
        yield break;
    }
}
/// <summary>
/// All pages of the current tutorial sit in tutorialTextList. tutorialTextListPos is the index of
/// the page on screen, and the button states follow from it.
/// </summary>
public class TutorialControl : MonoBehaviour
{
    public GameObject goTutorial;
    public GameObject goTutoBackButton;
    public GameObject goTutoNextButton;

    public Text textTitle;
    public Text TextTutorial;

    int tutorialTextListPos;
    /// <summary>
    /// Before the first ShowTutorial call this holds the enum's default value, and
    /// ClickTutorialButton reopens that kind.
    /// </summary>
    TutorialKinds nowTutorialKind;

    List<string> tutorialTextList = new List<string>();
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Reopens the last tutorial kind shown, always starting from its first page.
    /// </summary>
    public void ClickTutorialButton()
    {
        ShowTutorial(nowTutorialKind);
    }

    /// <summary>
    /// Each case resets the position to 0, sets the title and page strings from BData, and shows
    /// the first page. Next is enabled only for the kinds with more than one page. For a kind with
    /// no case, the panel still opens with an empty list and keeps the title and text it showed
    /// before.
    /// </summary>
    public void ShowTutorial(TutorialKinds tutorialKind)
    {
        nowTutorialKind = tutorialKind;
        goTutorial.SetActive(true);
        goTutoBackButton.SetActive(false);
        goTutoNextButton.SetActive(false);

        tutorialTextList.Clear();
        switch (tutorialKind)
        {
            case TutorialKinds.eBattleMode:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(false);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0356");
                    tutorialTextList.Add(BData.GetStrings("UI0357"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
            // Three pages, so Next starts visible and Back starts hidden.
            case TutorialKinds.eActionCard:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(true);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0225");
                    tutorialTextList.Add(BData.GetStrings("UI0226"));
                    tutorialTextList.Add(BData.GetStrings("UI0227"));
                    tutorialTextList.Add(BData.GetStrings("UI0228"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
            case TutorialKinds.eDungeon:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(false);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0231");
                    tutorialTextList.Add(BData.GetStrings("UI0232"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
            // Two pages, so Next starts visible.
            case TutorialKinds.eBattleReward:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(true);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0240");
                    tutorialTextList.Add(BData.GetStrings("UI0241"));
                    tutorialTextList.Add(BData.GetStrings("UI0242"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
            case TutorialKinds.eMonsterSet:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(false);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0243");
                    tutorialTextList.Add(BData.GetStrings("UI0244"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
            case TutorialKinds.eBattle:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(false);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0245");
                    tutorialTextList.Add(BData.GetStrings("UI0246"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
            case TutorialKinds.eDungeonSet:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(false);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0247");
                    tutorialTextList.Add(BData.GetStrings("UI0248"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
            case TutorialKinds.eRoomSpecialModiList:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(false);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0249");
                    tutorialTextList.Add(BData.GetStrings("UI0250"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
            case TutorialKinds.eRoomSpecialModi:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(false);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0249");
                    tutorialTextList.Add(BData.GetStrings("UI0251"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
            case TutorialKinds.eMonsterSpeicalModiList:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(false);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0252");
                    tutorialTextList.Add(BData.GetStrings("UI0253"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
            case TutorialKinds.eMonsterSpeicalModi:
                {
                    tutorialTextListPos = 0;
                    goTutoNextButton.SetActive(false);
                    goTutoBackButton.SetActive(false);

                    textTitle.text = BData.GetStrings("UI0252");
                    tutorialTextList.Add(BData.GetStrings("UI0254"));

                    TextTutorial.text = tutorialTextList[0];

                    break;
                }
        }
    }
    public void CloseTutorial()
    {
        goTutorial.SetActive(false);
    }

    //다음페이지 버튼
    public void OnClickTutorialNextButton()
    {
        // Walkthrough with three pages: from page 0, Next shows page 1 and shows Back, and the
        // next Next shows page 2 and hides Next. Going past the last index closes the panel
        // without resetting the position. ShowTutorial resets it.
        tutorialTextListPos += 1;
        Debug.Log("tutorialTextListPos:" + tutorialTextListPos);
        if (tutorialTextListPos >= tutorialTextList.Count)
        {
            CloseTutorial();
            return;
        }
        else
        {
            TextTutorial.text = tutorialTextList[tutorialTextListPos];

            if (tutorialTextListPos > 0)
            {
                goTutoBackButton.SetActive(true);
            }

            // On the last page Next is hidden, so the close branch above is reached only if Next
            // is clicked again before the button hides.
            if (tutorialTextListPos == tutorialTextList.Count - 1)
            {
                goTutoNextButton.SetActive(false);
            }
        }



    }
    public void OnClickTutorialBackButton()
    {
        // The mirror of Next: going below index 0 closes the panel. Any other step back shows Next
        // again and hides Back on page 0.
        tutorialTextListPos -= 1;
        Debug.Log("tutorialTextListPos:" + tutorialTextListPos);

        if (tutorialTextListPos < 0)
        {
            CloseTutorial();
            return;
        }
        else
        {
            TextTutorial.text = tutorialTextList[tutorialTextListPos];

            goTutoNextButton.SetActive(true);


            if (tutorialTextListPos == 0)
            {
                goTutoBackButton.SetActive(false);
            }
        }

    }
}
