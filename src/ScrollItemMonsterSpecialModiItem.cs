using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// A monster of a special monster's recipe (ScrollItemMonsterSpecialModi): the result or a
/// material. On the modification screen a material slot holds the monster picked for it
/// (uSelectID, 0 or less = empty), and a click empties it again; otherwise a click shows the
/// monster's tooltip.
/// </summary>
public class ScrollItemMonsterSpecialModiItem : MonoBehaviour
{
    public Image imgUnit;
    public Text textName;
    public GameObject goLock;

    [HideInInspector]
    public short sUnitID;
    [HideInInspector]
    public long uSelectID;
    [HideInInspector]
    public bool bHave;
    [HideInInspector]
    public bool bLock;

    RectTransform rtToolTip;
    RectTransform rtPopup;
    bool bSetting;

    /// <summary>
    /// bHave: the player owns the monster; bLock: it is not unlocked yet, and shows hidden.
    /// bSetting and rtPopup are how the tooltip opens: reversed, and inside a popup.
    /// </summary>
    public void InitItem(ScrollItemMonsterSpecialModi parent, short sID, RectTransform rtToolTip, bool bHave, bool bLock, bool bSetting, RectTransform rtPopup)
    {
        sUnitID = sID;
        this.rtToolTip = rtToolTip;
        this.bHave = bHave;
        this.bLock = bLock;
        this.bSetting = bSetting;
        this.rtPopup = rtPopup;
        uSelectID = 0;

        UnitData data = BData.GetUnit(sID);
        imgUnit.sprite = data.imgIcon;
        imgUnit.color = bLock ? Color.black : bHave ? Color.white : Color.gray;
        // A monster not held shows gray, its name too.
        textName.color = bHave ? Color.white : Color.gray;
        textName.text = bLock ? "???" : data.strName;
        goLock.SetActive(bLock);
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        if (uSelectID > 0)
        {
            uSelectID = 0;
            pageDefence.obj.RefreshSpecialMonsterModiMaterial();
            return;
        }
        if (bLock)
            return;

        UnitData data = BData.GetUnit(sUnitID);
        string strDesc = string.Empty;
        for (int i = 0; i < data.listStartSkill.Count; i++)
            strDesc += (i > 0 ? "\n" : string.Empty) + BData.GetSkill(data.listStartSkill[i]).strName;
        GC.SetSimpleTooltip(data.strName, strDesc, (RectTransform)transform, rtToolTip, bSetting, rtPopup);
    }
}
