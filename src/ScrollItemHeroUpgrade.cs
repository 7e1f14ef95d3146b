/*
 * Card for one hero or monster upgrade choice. InitHeroUpgradeCard looks up the upgrade's data by
 * key, builds its name, description and bonus text, picks arrow, background and unit-set art from
 * the invoke and user types, sizes an optional count badge, and shows the card deselected. OnClick
 * toggles selection through isClick, which also swaps the frame sprite. It shows the buff tooltip
 * on select and, when bSelected is set, hands the card to the defence page or hides its confirm
 * panel. ClickAni is a coroutine that scales the card up, or back down to the size saved at init.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CC;

public class ScrollItemHeroUpgrade : FontMgr
{
    public Image imgBuff;
    public Image imgRightArrow;
    public Image imgLeftArrow;
    public Image imgUnitSet;
    public Image imgBG;
    public Image imgImm;

    public Image imgCardFrame;

    public Text textName;
    public Text textDesc;
    public Text textBonus;

    public RectTransform rtTransform;

    [HideInInspector]
    public HeroUpgradeKey eKey;

    public RectTransform rtHeroCardCnt;
    public RectTransform rtHeroCardCntX;
    public Text textHeroCardCnt;

    public HeroUpgradeCardData data;

    /// <summary>
    /// Scale captured at init; ClickAni scales relative to it, so init must run before the
    /// animation.
    /// </summary>
    private Vector2 vDefSize;
    private bool bClickFlag;
    private RectTransform rtTopboard;
    private RectTransform rtPopup;
    private bool bSelected;
    /// <summary>
    /// Animation speed: progress gains ten times the unscaled frame time, so a full grow or shrink
    /// takes about 0.1 seconds regardless of time scale.
    /// </summary>
    private float fTimeClickAni = 10.0f;
    private Coroutine cr;

    /// <summary>
    /// The setter refreshes the frame sprite on every assignment, even when the value is unchanged.
    /// </summary>
    public bool isClick
    {
        get { return bClickFlag; }
        set
        {
            bClickFlag = value;
            RefreshCardFrame();
        }
    }

    public void InitHeroUpgradeCard(HeroUpgradeKey eKey, RectTransform _rtTopboard, RectTransform _rtPopup, int nCnt = 1, bool _bSelected = true)
    {
        this.eKey = eKey;
        vDefSize = rtTransform.localScale;

        rtTopboard = _rtTopboard;
        rtPopup = _rtPopup;
        bSelected = _bSelected;

        data = BData.GetHeroUpgradeData(eKey);

        // The buff's strReplace text has its square brackets stripped to give the icon name, so
        // "[X]" looks up "X".
        imgBuff.sprite = ResourceMgr.GetBuffIcon(BData.GetBuff((BuffIcon)data.eBuffIcon).strReplace.Replace("[", string.Empty).Replace("]", string.Empty));

        string strName = string.Empty;

        if (data.eUserType == UnitType.eHero)               // 히어로 업그레이드
        {
            strName += BData.GetStrings("UI0103");
        }
        else if (data.eUserType == UnitType.eMonster)       // 몬스터 업그레이드
        {
            strName += BData.GetStrings("UI0012");
        }

        strName = strName + "+" + BData.GetBuff((BuffIcon)data.eBuffIcon).strName;
        textName.text = strName;

        string strDesc = data.strDesc;
        strDesc = strDesc.Replace("[BUFF]", "<color=orange>" + BData.GetBuff((BuffIcon)data.eBuffIcon).strName + "</color>");
        // [V1P] prints fValue as a whole percent, for example 0.25 becomes 25%; [V1] prints it
        // with group separators and no decimals.
        strDesc = strDesc.Replace("[V1P]", data.fValue.ToString("P0"));
        strDesc = strDesc.Replace("[V1]", data.fValue.ToString("N0"));
        textDesc.text = strDesc;

        // 보너스 처리
        textBonus.text = "[" + BData.GetStrings("UI0307") + " +<color=orange>" + data.nBonus.ToString("N0") + "</color>]";

        // An invoke type other than the three below leaves the arrows, background and immune icon
        // as they were.
        if (data.eInvokeType == BuffInvoke.eBuff)      // 버프
        {
            imgRightArrow.gameObject.SetActive(true);
            imgLeftArrow.gameObject.SetActive(true);

            imgRightArrow.sprite = ResourceMgr.GetEtcSprite("BuffArrow");
            imgLeftArrow.sprite = ResourceMgr.GetEtcSprite("BuffArrow");

            imgBG.sprite = ResourceMgr.GetEtcSprite("HeroUpgradeBG");

            imgImm.gameObject.SetActive(false);
        }
        else if (data.eInvokeType == BuffInvoke.eMonsterDebuff)   // 디버프
        {
            imgRightArrow.gameObject.SetActive(true);
            imgLeftArrow.gameObject.SetActive(true);

            imgRightArrow.sprite = ResourceMgr.GetEtcSprite("DebuffArrow");
            imgLeftArrow.sprite = ResourceMgr.GetEtcSprite("DebuffArrow");

            imgBG.sprite = ResourceMgr.GetEtcSprite("MonsterDebuffBG");

            imgImm.gameObject.SetActive(false);
        }
        else if (data.eInvokeType == BuffInvoke.eHeroImmune)      // 면역
        {
            imgRightArrow.gameObject.SetActive(false);
            imgLeftArrow.gameObject.SetActive(false);

            imgBG.sprite = ResourceMgr.GetEtcSprite("HeroImmBG");

            imgImm.gameObject.SetActive(true);
        }

        if (data.eUserType == UnitType.eHero)
        {
            imgUnitSet.sprite = ResourceMgr.GetEtcSprite("HeroSet");
        }
        else if (data.eUserType == UnitType.eMonster)
        {
            imgUnitSet.sprite = ResourceMgr.GetEtcSprite("MonsterSet");
        }

        // Badge width is the text's preferred width plus the width of the X element, so longer
        // counts widen it; a count of one or less hides the badge.
        if (rtHeroCardCnt != null)
        {
            if (nCnt > 1)
            {
                textHeroCardCnt.text = nCnt.ToString();

                textHeroCardCnt.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textHeroCardCnt.preferredWidth);
                rtHeroCardCnt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textHeroCardCnt.rectTransform.sizeDelta.x + rtHeroCardCntX.sizeDelta.x);

                rtHeroCardCnt.gameObject.SetActive(true);
            }
            else
            {
                rtHeroCardCnt.gameObject.SetActive(false);
            }
        }

        // Every init ends deselected, which also resets the frame sprite.
        isClick = false;

        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        isClick = isClick ? false : true;

        if (isClick)
        {
            GC.SetTooltip(string.Format("[{0}]", BData.GetBuff((BuffIcon)data.eBuffIcon).strReplace), rtTransform, rtTopboard, false, rtPopup);

            UIMgr.PlaySoundOneShot("DropBones01_selectCard");
        }

        // Only cards made with bSelected true report to the defence page; others just toggle and
        // show their tooltip.
        if (bSelected)
        {
            if (isClick)
            {
                pageDefence.obj.SetSelectHeroUpgrade(this);
            }
            else
            {
                pageDefence.obj.goHeroUpgradeConfirm.SetActive(false);
            }
        }
    }

    private void RefreshCardFrame()
    {
        imgCardFrame.sprite = isClick?  ResourceMgr.GetEtcSprite("card1_sel") : ResourceMgr.GetEtcSprite("card1");
    }

    /// <summary>
    /// With bClick true the card grows from 1.0 to 1.1 times its saved size; with false it shrinks
    /// from 1.1 back to 1.0. After the loop the exact end scale is set.
    /// </summary>
    public IEnumerator ClickAni(bool bClick)
    {
        float fTime = 0f;
        float fSize = 0.0f;
        float fPlus = 0.1f;

        while(true)
        {
            fTime = Mathf.Min(1.0f, fTime + Time.unscaledDeltaTime * fTimeClickAni);

            if (bClick)
            {
                fSize = (1f + (fTime * fPlus));
            }
            else
            {
                fSize = (1f + fPlus) - (fTime * fPlus);
            }

            rtTransform.localScale = vDefSize * fSize;

            if (fTime >= 1.0f)
                break;

            yield return null;
        }

        if (bClick)
        {
            rtTransform.localScale = vDefSize * (1f + fPlus);
        }
        else
        {
            rtTransform.localScale = vDefSize;
        }
    }
}
