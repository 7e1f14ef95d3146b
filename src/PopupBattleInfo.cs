using System.Collections.Generic;
using UnityEngine.UI;
using CC;

/// <summary>
/// The battle info (page "PopupBattleInfo", from the battle result): one row for each hero killed
/// in the battle, with its level.
/// </summary>
public class PopupBattleInfo : UIMgr
{
    public Text textTitle;
    public List<ScrollItemGameOver> listItem;

    protected override void Start()
    {
        base.Start();
        textTitle.text = BData.GetStrings(gameObject.name);

        HideItems(listItem);

        List<KillData> listKill = pageDefence.obj.listKill;
        // A unit's level counts from 0; it is shown from 1, as on the monster cards.
        for (int i = 0; i < listKill.Count; i++)
            UIMgr.NextItem(listItem).InitItem(BData.GetUnit(listKill[i].sID).strName, listKill[i].nLv + 1);
    }
}
