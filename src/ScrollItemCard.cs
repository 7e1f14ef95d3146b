using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The game's card: a monster, room, relic, equipment, prisoner, book or a plain card. Each Init
/// shows its data; a click selects the card for the page in the way its command asks.
/// </summary>
public class ScrollItemCard : MonoBehaviour
{
    public Button btnCard;
    public Image imgCard;
    public Image imgFrame;
    public Image imgExp;
    public Text textName;
    public Text textSub;
    public Text textDesc;
    public Text textStat;
    public Text textGain;

    [HideInInspector]
    public CardCmd eCmd;
    /// <summary>Tooltip tags for GC.SetTooltip: skills, room, relic or equipment of the card.</summary>
    [HideInInspector]
    public string strTooltip = string.Empty;

    // The card's data: the monster, room, relic key, equipment, prisoner id or book it shows.
    PlayerMonsterData dataMonster;
    PlayerAreaData dataRoom;
    PlayerEquipmentData dataEquipment;
    RelicKey eRelic;
    BookKey eBook;
    short sPrisonerID;
    long uPrisonerUID;
    TortureToolKey eTool;
    RectTransform rtPopup;

    bool bClickFlag;

    public RectTransform rtTransform
    {
        get { return (RectTransform)transform; }
    }

    /// <summary>The card carries a CanvasGroup, which the page's card animations fade.</summary>
    void Awake()
    {
        if (GetComponent<CanvasGroup>() == null)
            gameObject.AddComponent<CanvasGroup>();
    }

    /// <summary>Setting it swaps the frame to the selected one or back.</summary>
    public bool isClick
    {
        get { return bClickFlag; }
        set
        {
            bClickFlag = value;
            imgFrame.sprite = ResourceMgr.GetEtcSprite(bClickFlag ? "card1_sel" : "card1");
        }
    }

    /// <summary>
    /// A monster card. With bShowDelta the level and stat changes of a compose preview are shown
    /// beside it; fExpRate -1 takes the exp bar from the monster itself.
    /// </summary>
    public void InitUnitCard(CardCmd eCmd, PlayerMonsterData data, PlayerEquipmentData equipData = null, bool bShowDelta = false, int nAddLevel = 0, int nAddHP = 0, int nAddAtk = 0, int nAddDef = 0, float fExpRate = -1f, float fScale = 1f, RectTransform rtPopup = null)
    {
        SetCard(eCmd, fScale);
        dataMonster = data;
        this.rtPopup = rtPopup;

        UnitData unit = BData.GetUnit(data.sID);
        BattleStat stat = GC.GetBaseStat(data, data.bUpgrade);
        imgCard.sprite = unit.imgIcon;
        textName.text = unit.strName + (data.bUpgrade ? "+" : string.Empty);
        // The shown level is the stored level plus one.
        textSub.text = "Lv." + (data.nLevel + 1);
        textStat.text = GetStatText(stat.fCalcHP, stat.fCalcAtk, stat.fCalcDef);

        strTooltip = string.Empty;
        string strDesc = string.Empty;
        for (int i = 0; i < data.listSkill.Count; i++)
        {
            strDesc += (i > 0 ? "\n" : string.Empty) + BData.GetSkill(data.listSkill[i]).strName;
            strTooltip += "SkillKey" + data.listSkill[i] + ",";
        }
        // The equipment the monster turns into, or the one it carries.
        if (equipData != null)
            strDesc += "\n" + BData.GetEquipment(equipData.sID).strName;
        else if (data.listNewEquipment.Count > 0)
        {
            strDesc += "\n" + BData.GetEquipment(data.listNewEquipment[0].sID).strName;
            strTooltip += "PlayerEquipment'" + data.uID + "'";
        }
        textDesc.text = strDesc;

        if (fExpRate < 0f)
        {
            long uNeed = GC.CalcNeedExpMonster(data.nLevel, data.byGrade);
            fExpRate = uNeed > 0 ? (float)data.nNewExp / uNeed : 0f;
        }
        imgExp.fillAmount = fExpRate;

        textGain.gameObject.SetActive(bShowDelta);
        if (bShowDelta)
            textGain.text = "Lv" + GetDelta(nAddLevel) + "\n" + BData.GetStrings("UI0096") + GetDelta(nAddHP) + "\n"
                + BData.GetStrings("UI0094") + GetDelta(nAddAtk) + "\n" + BData.GetStrings("UI0095") + GetDelta(nAddDef);

        gameObject.SetActive(true);
    }

    /// <summary>A monster of the data table, at level 1, for the free pick.</summary>
    public void InitUnitCardForDic(UnitData data)
    {
        SetCard(CardCmd.eUnitDetail, 1f);
        imgCard.sprite = data.imgIcon;
        textName.text = data.strName;
        textSub.text = "Lv.1";
        textStat.text = GetStatText(data.fHPBase, data.fATKBase, data.fDEFBase);
        SetSkillText(data.listStartSkill);
        imgExp.fillAmount = 0f;
        textGain.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// A room card. With bShowGain the level it gains is shown, and the exp bar at fExpRate.
    /// </summary>
    public void InitRoomCard(CardCmd eCmd, PlayerAreaData data, bool bShowGain = false, int nAddLevel = 0, float fExpRate = 0f, float fScale = 1f)
    {
        SetCard(eCmd, fScale);
        dataRoom = data;
        ShowRoom(data.eRoomID, data.nLevel, data.bRoomUpgrade);

        textGain.gameObject.SetActive(bShowGain);
        if (bShowGain)
        {
            textGain.text = "Lv" + GetDelta(nAddLevel);
            imgExp.fillAmount = fExpRate;
        }
        else
        {
            long uNeed = GC.CalcNeedExpRoom(data.eRoomID, data.nLevel);
            imgExp.fillAmount = uNeed > 0 ? (float)data.nNewExp / uNeed : 0f;
        }
        gameObject.SetActive(true);
    }

    /// <summary>A room of the data table, at level 1, for the free pick.</summary>
    public void InitRoomCardForDic(RoomKey eKey)
    {
        SetCard(CardCmd.eRoomDetail, 1f);
        ShowRoom(eKey, 1, false);
        imgExp.fillAmount = 0f;
        textGain.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void InitRelicCard(CardCmd eCmd, RelicKey eKey)
    {
        SetCard(eCmd, 1f);
        eRelic = eKey;
        RelicData data = BData.GetRelic(eKey);
        imgCard.sprite = data.sprite;
        textName.text = data.strName;
        textSub.text = BData.GetStrings("UI0010");
        textDesc.text = GC.GetRelicDesc(eKey);
        textStat.text = string.Empty;
        strTooltip = "RelicKey" + eKey;
        imgExp.fillAmount = 0f;
        textGain.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void InitEquipmentCard(CardCmd eCmd, PlayerEquipmentData data)
    {
        SetCard(eCmd, 1f);
        dataEquipment = data;
        ShowEquipment(BData.GetEquipment(data.sID), data.listSkill);
        gameObject.SetActive(true);
    }

    /// <summary>Equipment of the data table, with its own skills, for the free pick.</summary>
    public void InitEquipmentCardForDic(EquipmentData data)
    {
        SetCard(CardCmd.eEquipmentDetail, 1f);
        ShowEquipment(data, data.listSkill);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// A captured hero. With a uID the prisoner's mind is shown; isTorture marks one that is being
    /// tortured.
    /// </summary>
    public void InitPrisonerCard(CardCmd eCmd, short sID, long uID = 0, float fScale = 1f, bool isTorture = false)
    {
        SetCard(eCmd, fScale);
        sPrisonerID = sID;
        uPrisonerUID = uID;
        UnitData unit = BData.GetUnit(sID);
        imgCard.sprite = unit.imgIcon;
        textName.text = unit.strName;
        textSub.text = BData.GetStrings("ui_prisoner") + (isTorture ? " (" + BData.GetStrings("ui_torturetool") + ")" : string.Empty);
        textStat.text = string.Empty;
        imgExp.fillAmount = 0f;
        if (uID > 0)
        {
            PlayerPrisonerData data = GC.GetPlayerPrisoner(uID);
            textStat.text = BData.GetStrings("ui_sort_mental") + ":" + data.nMental + "/" + data.nMaxMental;
            imgExp.fillAmount = (float)data.nMental / data.nMaxMental;
        }
        SetSkillText(unit.listStartSkill);
        textGain.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void InitBookCard(CardCmd eCmd, BookKey eKey)
    {
        SetCard(eCmd, 1f);
        eBook = eKey;
        BookData data = BData.GetBook(eKey);
        imgCard.sprite = ResourceMgr.GetEtcSprite(eKey.ToString());
        textName.text = data.strName;
        textSub.text = string.Empty;
        textDesc.text = data.strDesc.Replace("[V1P]", data.fValue.ToString("P0")).Replace("[V1]", data.fValue.ToString("N0"));
        textStat.text = string.Empty;
        imgExp.fillAmount = 0f;
        textGain.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// A card with only a name, a sub line, a text and a picture, sized to vSize: an egg, a
    /// compose, a store offer or a torture tool (eTool).
    /// </summary>
    public void InitSimpleCard(CardCmd eCmd, string strName, string strSub, string strDesc, Sprite icon, Vector2 vSize, float fScale, TortureToolKey eTool = TortureToolKey.eNone)
    {
        SetCard(eCmd, fScale);
        this.eTool = eTool;
        rtTransform.sizeDelta = vSize;
        imgCard.sprite = icon;
        textName.text = strName;
        textSub.text = strSub;
        textDesc.text = strDesc;
        textStat.text = string.Empty;
        imgExp.fillAmount = 0f;
        textGain.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The choice of composing the plain way, beside the two previews of the choice compose; it
    /// carries no monster.
    /// </summary>
    public void InitMonComposeCard(CardCmd eCmd)
    {
        InitSimpleCard(eCmd, BData.GetStrings("UI0144"), BData.GetStrings("UI0145"), BData.GetStrings("UI0146"),
            ResourceMgr.GetEtcSprite("MonLevelUpIcon"), GC.vComposeCardSize, 1f);
    }

    public void OnClick()
    {
        pageDefence page = pageDefence.obj;
        bool bClick = !isClick;

        switch (eCmd)
        {
            // The card selector's offers: one pick, which the select button then takes. The pick's
            // own command is set, since a battle reward offers cards of several kinds.
            case CardCmd.ePrisoner:
            case CardCmd.eRoom:
            case CardCmd.eEgg:
            case CardCmd.eMonCompose:
            case CardCmd.eMWCompose:
            case CardCmd.eEquipment:
            case CardCmd.eRareEquipment:
            case CardCmd.eBook:
            case CardCmd.eRelic:
            case CardCmd.eCulture:
                UnClickOthers();
                isClick = bClick;
                page.goCardSelectSave.SetActive(bClick);
                if (!bClick)
                {
                    page.SetSelectItem(ItemType.eNone, null, true);
                    return;
                }
                page.eCardSelectCmd = eCmd;
                if (eCmd == CardCmd.ePrisoner)
                    page.SetSelectItem(ItemType.eHero, sPrisonerID);
                else if (eCmd == CardCmd.eRoom)
                    page.SetSelectItem(ItemType.eRoom, dataRoom);
                else if (eCmd == CardCmd.eEquipment || eCmd == CardCmd.eRareEquipment)
                    page.SetSelectItem(ItemType.eEquipment, dataEquipment);
                else if (eCmd == CardCmd.eBook)
                    page.SetSelectItem(ItemType.eBook, eBook);
                else if (eCmd == CardCmd.eRelic)
                    page.SetSelectItem(ItemType.eRelic, eRelic);
                else if (eCmd == CardCmd.eCulture)
                    page.SetSelectItem(ItemType.eUnit, dataMonster);
                UIMgr.PlaySoundOneShot("DropBones01_selectCard");
                break;

            // The player's own cards for an action: one pick, whose command the select button
            // then takes. Rooms and monsters go by uID, and the demon lord by 0.
            case CardCmd.eSpAstrologerMon:
            case CardCmd.eRoomUpgradeItem:
            case CardCmd.eRoomChangeItem:
            case CardCmd.eRoomDestroyItem:
            case CardCmd.eRelicDestroyItem:
            case CardCmd.eMonDestroyItem:
            case CardCmd.eMonChangeItem:
            case CardCmd.eMonPromoteItem:
            case CardCmd.eMonUpgradeItem:
            case CardCmd.eMonEquipmentSet:
                UnClickOthers();
                isClick = bClick;
                if (eCmd == CardCmd.eMonEquipmentSet)
                    page.goMWComposeConfirm.SetActive(bClick);
                // The astrologer's list opens without its select button.
                else if (eCmd == CardCmd.eSpAstrologerMon)
                    page.goPlayerCardListSelect.SetActive(bClick);
                if (!bClick)
                {
                    page.SetSelectItem(ItemType.eNone, null, true);
                    return;
                }
                page.eCardSelectCmd = eCmd;
                if (eCmd == CardCmd.eSpAstrologerMon)
                    page.SetSelectItem(ItemType.eUnit, dataMonster);
                else if (eCmd == CardCmd.eRelicDestroyItem)
                    page.SetSelectItem(ItemType.eRelic, eRelic);
                else if (dataRoom != null)
                    page.SetSelectItem(ItemType.eUID, dataRoom.uID);
                else
                    page.SetSelectItem(ItemType.eUID, dataMonster == GC.current.dataMW ? 0L : dataMonster.uID);
                UIMgr.PlaySoundOneShot("DropBones01_selectCard");
                break;

            // Two monsters are picked for a compose; a third is refused.
            case CardCmd.eMonComposeItem:
            case CardCmd.eMWComposeItem:
                List<long> listCompose = page.listComposeMon;
                if (listCompose.Contains(dataMonster.uID))
                    listCompose.Remove(dataMonster.uID);
                else if (listCompose.Count < 2)
                    listCompose.Add(dataMonster.uID);
                else
                    return;
                isClick = listCompose.Contains(dataMonster.uID);

                if (eCmd == CardCmd.eMWComposeItem)
                {
                    page.goMWComposeConfirm.SetActive(listCompose.Count == 2);
                    page.SetTopDesc(true, BData.GetStrings("UI0155").Replace("[V1]", listCompose.Count.ToString()).Replace("[V2]", "2"));
                }
                else
                {
                    page.SetTopDesc(true, BData.GetStrings("UI0148").Replace("[V1]", listCompose.Count.ToString()).Replace("[V2]", "2"));
                    if (GC.eDungeonUIType == UIActionType.eMonsterCompose)
                    {
                        // The picks move into the two slots at the front of the list.
                        page.goMonsterComposeSelect.SetActive(listCompose.Count == 2);
                        page.monsterComposeFirst.gameObject.SetActive(false);
                        page.monsterComposeSecond.gameObject.SetActive(false);
                        page.SortMonsterComposeList(true);
                    }
                    else
                        page.goPlayerCardListSelect.SetActive(listCompose.Count == 2);
                }
                UIMgr.PlaySoundOneShot("DropBones01_selectCard");
                break;

            // One of the choice compose results, or the plain compose card, which has no monster.
            case CardCmd.eMonComposeChoice:
                UnClickOthers();
                isClick = bClick;
                page.SelectMonComposeChoice(dataMonster, bClick);
                break;

            // The torture steps: a second click on the pick takes it back.
            case CardCmd.eMaterialPrisoner:
                page.SelectTorturePrisoner(uPrisonerUID, !bClick);
                break;
            case CardCmd.eMaterialTortureTool:
                page.SelectTortureTool(eTool, !bClick);
                break;
            case CardCmd.eMaterialTortureMonster:
                page.SelectTortureMosnter(dataMonster.uID, !bClick);
                break;

            // A material for the monster special modification fills the first empty slot of its
            // kind.
            case CardCmd.eMonModiMaterial:
                List<ScrollItemMonsterSpecialModiItem> listSlot = page.itemSpecialMonsterModi.listMaterialItem;
                for (int i = 0; i < listSlot.Count; i++)
                {
                    if (listSlot[i].gameObject.activeSelf && listSlot[i].uSelectID <= 0 && listSlot[i].sUnitID == dataMonster.sID)
                    {
                        listSlot[i].uSelectID = dataMonster.uID;
                        break;
                    }
                }
                page.RefreshSpecialMonsterModiMaterial();
                break;

            // Every other card is only looked at: a click marks it and opens its tooltip.
            default:
                UnClickOthers();
                isClick = bClick;
                if (bClick && strTooltip.Length > 0)
                    GC.SetTooltip(strTooltip, rtTransform, page.rtTopBoard, false, rtPopup);
                break;
        }
    }

    /// <summary>Clears the other cards of the same list, so one card of it is picked.</summary>
    void UnClickOthers()
    {
        foreach (Transform tr in transform.parent)
        {
            ScrollItemCard card = tr.GetComponent<ScrollItemCard>();
            if (card != null && card != this)
                card.OnUnClick();
        }
    }

    public void OnUnClick()
    {
        isClick = false;
    }

    /// <summary>
    /// Card nIdx of nCount gained at once: they pop up side by side, then fly off to the top bar and
    /// fade.
    /// </summary>
    public void ShowAcquire(int nIdx, int nCount)
    {
        rtTransform.anchoredPosition = new Vector2(-150 * (nCount - 1) + 300 * nIdx, 0);
        StartCoroutine(AcquireAnimation());
    }

    /// <summary>A relic that is lost fades and shrinks away where it is.</summary>
    public void ShowDisappearRelic()
    {
        StartCoroutine(DisappearRelicAnimation());
    }

    IEnumerator AcquireAnimation()
    {
        CanvasGroup cg = GetCanvasGroup();
        Vector2 vStart = rtTransform.anchoredPosition;
        float fTime = 0f;
        while (fTime < 1f)
        {
            fTime = Mathf.Min(1f, fTime + Time.unscaledDeltaTime * 4f);
            rtTransform.localScale = Vector3.one * Easing.Exponential.Out(fTime);
            yield return null;
        }
        yield return new WaitForSecondsRealtime(1f);

        fTime = 0f;
        while (fTime < 1f)
        {
            fTime = Mathf.Min(1f, fTime + Time.unscaledDeltaTime * 2f);
            float fRate = Easing.Exponential.In(fTime);
            rtTransform.anchoredPosition = vStart + new Vector2(0f, 400f) * fRate;
            rtTransform.localScale = Vector3.one * (1f - 0.8f * fRate);
            cg.alpha = 1f - fTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }

    IEnumerator DisappearRelicAnimation()
    {
        CanvasGroup cg = GetCanvasGroup();
        yield return new WaitForSecondsRealtime(0.5f);
        float fTime = 0f;
        while (fTime < 1f)
        {
            fTime = Mathf.Min(1f, fTime + Time.unscaledDeltaTime);
            rtTransform.localScale = Vector3.one * (1f - 0.5f * fTime);
            cg.alpha = 1f - fTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }

    /// <summary>The fading cards let clicks pass through them.</summary>
    CanvasGroup GetCanvasGroup()
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        if (cg == null)
            cg = gameObject.AddComponent<CanvasGroup>();
        cg.blocksRaycasts = false;
        cg.alpha = 1f;
        return cg;
    }

    /// <summary>What every Init starts with: the command, the scale, no data and no tooltip.</summary>
    void SetCard(CardCmd eCmd, float fScale)
    {
        this.eCmd = eCmd;
        dataMonster = null;
        dataRoom = null;
        dataEquipment = null;
        rtPopup = null;
        strTooltip = string.Empty;
        rtTransform.localScale = Vector3.one * fScale;
        // A card shown again, in this list or another, starts unpicked.
        isClick = false;
    }

    void ShowRoom(RoomKey eKey, int nLevel, bool bUpgrade)
    {
        RoomData room = BData.GetRoom(eKey);
        imgCard.sprite = ResourceMgr.GetEtcSprite(eKey.ToString());
        textName.text = room.strName + (bUpgrade ? "+" : string.Empty);
        textSub.text = "Lv." + nLevel;
        textDesc.text = GC.GetRoomDesc(eKey);
        textStat.text = string.Empty;
        strTooltip = "[Room" + eKey + "]";
    }

    void ShowEquipment(EquipmentData data, List<SkillKey> listSkill)
    {
        imgCard.sprite = ResourceMgr.GetEtcSprite("Equip" + data.sID);
        textName.text = data.strName;
        textSub.text = string.Empty;
        textStat.text = GetStatText(data.nHP, data.nAttack, data.nDefence);
        SetSkillText(listSkill);
        imgExp.fillAmount = 0f;
        textGain.gameObject.SetActive(false);
    }

    void SetSkillText(List<SkillKey> listSkill)
    {
        string strDesc = string.Empty;
        strTooltip = string.Empty;
        for (int i = 0; i < listSkill.Count; i++)
        {
            strDesc += (i > 0 ? "\n" : string.Empty) + BData.GetSkill(listSkill[i]).strName;
            strTooltip += "SkillKey" + listSkill[i] + ",";
        }
        textDesc.text = strDesc;
    }

    static string GetDelta(int nValue)
    {
        return (nValue >= 0 ? " +" : " ") + nValue.ToString("N0");
    }

    string GetStatText(float fHP, float fAtk, float fDef)
    {
        return BData.GetStrings("UI0096") + ":" + fHP.ToString("N0") + "\n"
            + BData.GetStrings("UI0094") + ":" + fAtk.ToString("N0") + "\n"
            + BData.GetStrings("UI0095") + ":" + fDef.ToString("N0");
    }
}
