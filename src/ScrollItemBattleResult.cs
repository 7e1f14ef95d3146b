using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// One line of the battle result: the exp that the monsters (eUnit) or the rooms (eRoom) got,
/// with who got it.
/// </summary>
public class ScrollItemBattleResult : MonoBehaviour
{
    public Text textTitle;
    public Text textExp;
    public Text textList;

    public void InitItem(ItemType eType, List<PlayerMonsterData> list, int nExp)
    {
        string strList = string.Empty;
        for (int i = 0; i < list.Count; i++)
            strList += (i > 0 ? "\n" : string.Empty) + BData.GetUnit(list[i].sID).strName + " Lv." + (list[i].nLevel + 1);
        Show(eType, strList, nExp);
    }

    /// <summary>The rooms are given by the uIDs of their areas; empty areas are left out.</summary>
    public void InitItem(ItemType eType, List<long> listAreaUID, int nExp)
    {
        string strList = string.Empty;
        for (int i = 0; i < listAreaUID.Count; i++)
        {
            PlayerAreaData data = GC.GetPlayerAreaData(listAreaUID[i]);
            if (data.eRoomID == RoomKey.eNone)
                continue;
            strList += (strList.Length > 0 ? "\n" : string.Empty) + BData.GetRoom(data.eRoomID).strName + " Lv." + data.nLevel;
        }
        Show(eType, strList, nExp);
    }

    void Show(ItemType eType, string strList, int nExp)
    {
        textTitle.text = BData.GetStrings(eType == ItemType.eRoom ? "UI0065" : "UI0012");
        textExp.text = "+" + nExp.ToString("N0") + "exp";
        textList.text = strList;
        gameObject.SetActive(true);
    }
}
