/*
 * Builds a scrollable tooltip panel from a growable pool of TooltipScrollItem entries. Both init
 * methods place the panel beside a parent rect on the side chosen by screen position, reparent it
 * under a top transform, and hide every pooled item. InitSimpleTootip then fills one entry.
 * InitTooltip instead scans the description for relic, equipment, buff, power, skill and room tags
 * and adds one entry per new match, using the per-call key lists to avoid repeats. Finally the
 * panel height is set to the stacked item heights, capped at maxHeight, and any left mouse-button
 * release or Escape hides it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

public class TooltipScroll : MonoBehaviour
{
    public List<TooltipScrollItem> listItem;
    public RectTransform rtTooltip;

    public VerticalLayoutGroup vlLayout;
    public ScrollRect scrollRect;
    public RectTransform viewPort;

    /// <summary>
    /// These lists record which keys already have an entry during one InitTooltip call. They are
    /// cleared at the start of each call and stop the same buff, power, skill, relic, room or
    /// equipment owner from appearing twice.
    /// </summary>
    readonly List<BuffKey> listViewBuff = new List<BuffKey>();
    readonly List<PowerKey> listViewPower = new List<PowerKey>();
    readonly List<SkillKey> listViewSkill = new List<SkillKey>();
    readonly List<RoomKey> listViewRoom = new List<RoomKey>();
    readonly List<int> listMWRebirthChar = new List<int>();
    readonly List<long> listPlayerEquipment = new List<long>();
    readonly List<RelicKey> listViewRelic = new List<RelicKey>();
    /// <summary>
    /// The fixed panel width applied by both init methods. Only the height adapts to the content.
    /// </summary>
    public float width = 343;
    /// <summary>
    /// Shows one entry with the given title and text, with no tag scanning. Its height sums use a
    /// 5-unit gap per item and an extra 10 on the default maxHeight, unlike InitTooltip.
    /// </summary>
    public void InitSimpleTootip(string strTitle, string strDesc, RectTransform rtParent, RectTransform rtTopTrans, bool bRev = false, RectTransform rtPopup = null, float maxHeight = 0)
    {
        listViewBuff.Clear();
        listViewPower.Clear();
        listViewSkill.Clear();
        listPlayerEquipment.Clear();
        listViewRelic.Clear();
        listViewRoom.Clear();

        // A reused panel starts scrolled back to the top instead of keeping the last scroll
        // offset.
        scrollRect.verticalNormalizedPosition = 1;
        scrollRect.horizontalNormalizedPosition = 1;

        bool bNegative = false;

        Vector2 vPos = RectTransformUtility.WorldToScreenPoint(Camera.main, rtParent.position);

        // Without rtPopup the side is chosen from the parent's screen-space x. With rtPopup it
        // uses the parent's world-space x as is. Either way the test is against half the screen
        // width.
        if (rtPopup == null)
        {
            bNegative = vPos.x > Screen.width * 0.5f;
        }
        else
        {
            bNegative = rtParent.position.x > Screen.width * 0.5f;
        }

        // The panel is parented to rtParent first so that the anchors and offsets below are
        // measured from the parent's rect.
        rtTooltip.SetParent(rtParent);
        rtTooltip.localScale = new Vector2(1, 1);
        rtTooltip.localRotation = Quaternion.Euler(Vector2.zero);
        if (bRev)
            bNegative = !bNegative;

        // Right half: pivot top-right, anchored to the parent's top-left corner, 10 units to its
        // left. Otherwise: pivot top-left, anchored to the top-right corner, 10 units to its
        // right. bRev swaps the two sides.
        if (bNegative)
        {
            rtTooltip.pivot = new Vector2(1, 1);
            rtTooltip.anchorMin = new Vector2(0, 1);
            rtTooltip.anchorMax = new Vector2(0, 1);
            rtTooltip.anchoredPosition = new Vector2(-10, 0);
        }
        else
        {
            rtTooltip.pivot = new Vector2(0, 1);
            rtTooltip.anchorMin = new Vector2(1, 1);
            rtTooltip.anchorMax = new Vector2(1, 1);
            rtTooltip.anchoredPosition = new Vector2(10, 0);
        }

        if (maxHeight == 0)
        {
            maxHeight = rtParent.rect.height+10;
        }
        // The panel moves under rtTopTrans with worldPositionStays true, so it keeps the position
        // just computed next to rtParent.
        rtTooltip.SetParent(rtTopTrans, true);

        // All pooled items are hidden first. GetTooltipItem hands out the first inactive one, so
        // entries fill the pool in order from index 0.
        for (int i = 0; i < listItem.Count; i++)
        {
            listItem[i].gameObject.SetActive(false);
        }

        TooltipScrollItem item2 = GetTooltipItem();
        item2.InitTooltipItem(strTitle, strDesc);

        float allHeight = 10;
        for (int i = 0; i < listItem.Count; i++)
        {
            if (listItem[i].gameObject.activeSelf)
            {
                allHeight += listItem[i].GetComponent<RectTransform>().rect.height + 5;
            }
        }
        // The panel shrinks to fit short content and never grows past maxHeight. Example: items 60
        // and 40 high give 10 + 65 + 45 = 120, so a maxHeight of 200 becomes 120. Taller content
        // scrolls inside the ScrollRect.
        if(maxHeight>allHeight)
            maxHeight = allHeight;

        rtTooltip.sizeDelta = new Vector2(width, maxHeight);
    }
    /// <summary>
    /// The same placement as InitSimpleTootip, then entries built from tags found in strDesc. The
    /// order of the scans sets the entry order, and it also decides which scan claims a key first
    /// through the shared lists.
    /// </summary>
    public void InitTooltip(string strDesc, RectTransform rtParent, RectTransform rtTopTrans, bool bRev = false, RectTransform rtPopup = null,float maxHeight = 0)
    {
        listViewBuff.Clear();
        listViewPower.Clear();
        listViewSkill.Clear();
        listPlayerEquipment.Clear();
        listViewRelic.Clear();
        listViewRoom.Clear();

        scrollRect.verticalNormalizedPosition = 1;
        scrollRect.horizontalNormalizedPosition = 1;

        bool bNegative = false;

        Vector2 vPos = RectTransformUtility.WorldToScreenPoint(Camera.main, rtParent.position);
        
        if (rtPopup == null)
        {
            bNegative = vPos.x > Screen.width * 0.5f;
        }
        else
        {
            bNegative = rtParent.position.x > Screen.width * 0.5f;
        }

        rtTooltip.SetParent(rtParent);
        rtTooltip.localScale = new Vector2(1, 1);
        rtTooltip.localRotation = Quaternion.Euler(Vector2.zero);
        if (bRev)
            bNegative = !bNegative;

        if (bNegative )
        {
            rtTooltip.pivot = new Vector2(1, 1);
            rtTooltip.anchorMin = new Vector2(0, 1);
            rtTooltip.anchorMax = new Vector2(0, 1);
            rtTooltip.anchoredPosition = new Vector2(-10, 0);
        }
        else
        {
            rtTooltip.pivot = new Vector2(0, 1);
            rtTooltip.anchorMin = new Vector2(1, 1);
            rtTooltip.anchorMax = new Vector2(1, 1);
            rtTooltip.anchoredPosition = new Vector2(10, 0);
        }

        if (maxHeight == 0)
        {
            maxHeight = rtParent.rect.height;
        }
        rtTooltip.SetParent(rtTopTrans, true);

        for(int i = 0; i < listItem.Count; i++)
        {
            listItem[i].gameObject.SetActive(false);
        }

        // Snapshots of the dictionary values are taken on every call. The monster list also gets
        // dataMW added below without changing GC.current.dictMonster.
        List<PlayerMonsterData> listMonsterData = new List<PlayerMonsterData>(GC.current.dictMonster.Values);
        List<BuffData> listBuffData = new List<BuffData>(BData.dictBuff.Values);
        List<PowerData> listPowerData = new List<PowerData>(BData.dictPower.Values);
        List<SkillData> listSkillData = new List<SkillData>(BData.dictSkill.Values);
        List<RelicData> listRelicData = new List<RelicData>(BData.dictRelic.Values);
        List<RoomData> listRoomData = new List<RoomData>(BData.dictRoomKind.Values);

        // 유물 툴팁
        for (int i = 0; i < listRelicData.Count; i++)
        {
            // A "[TopBarRelic<key>]" tag adds the relic entry. strDesc is then replaced with
            // "RelicKey<key>", so every later scan sees only that key and not the rest of the
            // original text.
            if (strDesc.Contains("[TopBarRelic" + listRelicData[i].eKey + "]"))
            {
                TooltipScrollItem item2 = GetTooltipItem();
                item2.InitTooltipItem(BData.GetStrings("UI0010") + " : " + listRelicData[i].strName, GC.GetRelicDesc(listRelicData[i].eKey));
                strDesc = "RelicKey" + listRelicData[i].eKey;
                break;
            }
        }

        // For each relic key named in strDesc, the relic's own description is searched for buff
        // and power replace tokens. An entry is added for each one not yet shown.
        for (int i = 0; i < listRelicData.Count; i++)
        {
            if (strDesc.Contains("RelicKey" + listRelicData[i].eKey.ToString()))
            {
                if (!listViewRelic.Contains(listRelicData[i].eKey))
                {
                    string strChange = listRelicData[i].strDesc;
                    for (int j = 0; j < listBuffData.Count; j++)
                    {
                        if (strChange.Contains(listBuffData[j].strReplace))
                        {
                            if (!listViewBuff.Contains(listBuffData[j].eID))
                            {

                                TooltipScrollItem item2 = GetTooltipItem();
                                item2.InitTooltipItem(listBuffData[j].strName, listBuffData[j].strDesc);
                                listViewBuff.Add(listBuffData[j].eID);
                            }
                        }
                    }

                    for (int j = 0; j < listPowerData.Count; j++)
                    {
                        if (strChange.Contains(listPowerData[j].strReplace))
                        {
                            if (!listViewPower.Contains(listPowerData[j].eID))
                            {
                                TooltipScrollItem item2 = GetTooltipItem();
                                // Power descriptions take an attack value: the defence page unit's
                                // fFixAtk when that unit exists, otherwise GC.statMW.fCalcAtk.
                                item2.InitTooltipItem(listPowerData[j].strName, 
                                    GC.GetPowerDesc(listPowerData[j].eID,
                                    pageDefence.obj != null && pageDefence.obj.MWUnit != null ? pageDefence.obj.MWUnit.fFixAtk : GC.statMW.fCalcAtk));
                                listViewPower.Add(listPowerData[j].eID);
                            }
                        }
                    }
                    listViewRelic.Add(listRelicData[i].eKey);
                }
            }
        }

        if (GC.current.dataMW != null)
            listMonsterData.Add(GC.current.dataMW);

        for (int i = 0; i < listMonsterData.Count; i++)
        {
            // Matches the tag "PlayerEquipment'<uID>'". The loop stops at the first monster whose
            // tag matches, even when no entry is added for it.
            if (strDesc.Contains("PlayerEquipment'" + listMonsterData[i].uID + "'"))
            {
                if (!listPlayerEquipment.Contains(listMonsterData[i].uID))
                {
                    // Only the first item in listNewEquipment is described: HP, attack and defence
                    // with N0 thousands separators, then one line per skill.
                    if (listMonsterData[i].listNewEquipment.Count > 0)
                    {

                        EquipmentData equipData = BData.GetEquipment(listMonsterData[i].listNewEquipment[0].sID);
                        string strDesc2 = string.Empty;

                        strDesc2 = BData.GetStrings("UI0096") + ":" + equipData.nHP.ToString("N0") + "\n";
                        strDesc2 += BData.GetStrings("UI0094") + ":" + equipData.nAttack.ToString("N0") + "\n";
                        strDesc2 += BData.GetStrings("UI0095") + ":" + equipData.nDefence.ToString("N0");

                        List<SkillKey> listEquipSkill = new List<SkillKey>();
                        if (listMonsterData[i].listNewEquipment[0].listSkill.Count > 0)
                        {
                            strDesc2 += "\n";
                            for (int j = 0; j < listMonsterData[i].listNewEquipment[0].listSkill.Count; j++)
                            {
                                strDesc2 += BData.GetStrings("UI0001") + ":" + BData.GetSkill(listMonsterData[i].listNewEquipment[0].listSkill[j]).strName;
                                if (j != listMonsterData[i].listNewEquipment[0].listSkill.Count - 1)
                                    strDesc2 += "\n";

                                listEquipSkill.Add(listMonsterData[i].listNewEquipment[0].listSkill[j]);
                            }
                        }

                        string strTitle = string.Empty;

                        // The title follows the sID range. Below 1000 it is the equipment name.
                        // From 1000 to 1999 it is unit sID−1000 in the monster-equipment format.
                        // From 2000 to 2999 it is unit sID−2000+20000, so sID 2005 names unit
                        // 20005. An sID of 3000 or more leaves the title empty.
                        if (equipData.sID < 1000)
                        {
                            strTitle = equipData.strName;
                        }
                        else if(1000 <= equipData.sID && equipData.sID < 2000)
                        {
                            strTitle = BData.GetStrings("ui_monster_equip").Replace("[V1]", BData.GetUnit((short)(equipData.sID - 1000)).strName);
                        }
                        else if (2000 <= equipData.sID && equipData.sID < 3000)
                        {
                            strTitle = BData.GetStrings("ui_monster_equip").Replace("[V1]", BData.GetUnit((short)(equipData.sID - 2000 + 20000)).strName);
                        }

                        TooltipScrollItem item2 = GetTooltipItem();
                        item2.InitTooltipItem(strTitle, strDesc2);
                        listPlayerEquipment.Add(listMonsterData[i].uID);

                        // Each equipment skill gets a yellow entry and is recorded in
                        // listViewSkill, so the SkillKey scan below will not add it again.
                        for (int j = 0; j < listEquipSkill.Count; j++)
                        {
                            TooltipScrollItem itemSkill = GetTooltipItem();
                            itemSkill.InitTooltipItem(BData.GetSkill(listEquipSkill[j]).strName, GC.GetSkillDesc(listEquipSkill[j]),
                                new Color(1, 1, 0));
                            listViewSkill.Add(listEquipSkill[j]);
                        }
                    }
                }
                break;
            }
        }



        // Buffs and powers named directly in strDesc are added here, skipping any already added
        // from a relic description.
        for (int i = 0; i < listBuffData.Count; i++)
        {
            if (strDesc.Contains(listBuffData[i].strReplace))
            {
                if (!listViewBuff.Contains(listBuffData[i].eID))
                {

                    TooltipScrollItem item2 = GetTooltipItem();
                    item2.InitTooltipItem(listBuffData[i].strName, listBuffData[i].strDesc);
                    listViewBuff.Add(listBuffData[i].eID);
                }
            }
        }

        for (int i = 0; i < listPowerData.Count; i++)
        {
            if (strDesc.Contains(listPowerData[i].strReplace ))
            {
                if (!listViewPower.Contains(listPowerData[i].eID))
                {
                    TooltipScrollItem item2 = GetTooltipItem();
                    item2.InitTooltipItem(listPowerData[i].strName,
                        GC.GetPowerDesc(listPowerData[i].eID,
                        pageDefence.obj != null && pageDefence.obj.MWUnit != null ? pageDefence.obj.MWUnit.fFixAtk : GC.statMW.fCalcAtk));
                    listViewPower.Add(listPowerData[i].eID);
                }
            }
        }

      
        for (int i = 0; i < listSkillData.Count; i++)
        {
            // The trailing comma in "SkillKey<id>," keeps, for example, SkillKey1 from matching
            // inside SkillKey12. Each new skill also brings in the buffs its description mentions.
            if (strDesc.Contains("SkillKey" + listSkillData[i].eID.ToString() + ","))
            {
                if (!listViewSkill.Contains(listSkillData[i].eID))
                {
                    TooltipScrollItem item2 = GetTooltipItem();
                    item2.InitTooltipItem(BData.GetStrings("UI0001") + " : " + listSkillData[i].strName, 
                        GC.GetSkillDesc(listSkillData[i].eID), new Color(1, 1, 0));
                    listViewSkill.Add(listSkillData[i].eID);

                    for (int k = 0; k < listBuffData.Count; k++)
                    {
                        if (listSkillData[i].strDesc.Contains(listBuffData[k].strReplace))
                        {
                            if (!listViewBuff.Contains(listBuffData[k].eID))
                            {
                                TooltipScrollItem item3 = GetTooltipItem();
                                item3.InitTooltipItem(listBuffData[k].strName, listBuffData[k].strDesc);
                                listViewBuff.Add(listBuffData[k].eID);
                            }
                        }
                    }

                }
            }
        }

        
        for (int i = 0; i < listRoomData.Count; i++)
        {
            // Rooms are matched by the "[Room<key>]" tag and described with GC.GetRoomDesc.
            if (strDesc.Contains("[Room" + listRoomData[i].eRoomKey + "]"))
            {
                if (!listViewRoom.Contains(listRoomData[i].eRoomKey))
                {

                    TooltipScrollItem item2 = GetTooltipItem();
                    item2.InitTooltipItem(listRoomData[i].strName, GC.GetRoomDesc(listRoomData[i].eRoomKey));
                    listViewRoom.Add(listRoomData[i].eRoomKey);
                }
            }
        }

        // Items fill from index 0, so listItem[0] is inactive only when no tag matched, and the
        // whole panel is hidden.
        if (!listItem[0].gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }

        // The height works as in InitSimpleTootip, but with a 4-unit gap per item.
        float allHeight = 10;
        for (int i = 0; i < listItem.Count; i++)
        {
            if (listItem[i].gameObject.activeSelf)
            {
                allHeight += listItem[i].GetComponent<RectTransform>().rect.height + 4;
            }
        }
        if (maxHeight > allHeight)
            maxHeight = allHeight;

        rtTooltip.sizeDelta = new Vector2(width, maxHeight);
    }

    /// <summary>
    /// Returns the first hidden pooled item. When all are in use it clones listItem[0] under the
    /// same parent, resets its transform and adds it to the pool, so the pool grows and never
    /// shrinks. listItem must not be empty.
    /// </summary>
    TooltipScrollItem GetTooltipItem()
    {
        for (int i = 0; i < listItem.Count; i++)
        {
            if (!listItem[i].gameObject.activeSelf)
            {
                return listItem[i];
            }
        }

        GameObject go = Instantiate(listItem[0].gameObject);
        RectTransform rt = go.transform as RectTransform;
        rt.SetParent(listItem[0].transform.parent);
        rt.localScale = Vector2.one;
        rt.localPosition = Vector2.zero;
        rt.localRotation = Quaternion.Euler(Vector2.zero);
        TooltipScrollItem item = go.GetComponent<TooltipScrollItem>();
        listItem.Add(item);

        return item;
    }
    /// <summary>
    /// Whenever this component is disabled, the GameObject referenced by GC.tooltipScroll is
    /// deactivated as well.
    /// </summary>
    private void OnDisable()
    {
        GC.tooltipScroll.gameObject.SetActive(false);
    }

    /// <summary>
    /// Any left mouse-button release or Escape key press hides the tooltip.
    /// </summary>
    private void Update()
    {
        if(Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape))
            GC.tooltipScroll.gameObject.SetActive(false);
    }

}
