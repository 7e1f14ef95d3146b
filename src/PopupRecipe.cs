using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The monster recipes (page "PopupRecipe"): one row for each monster made from others, with its
/// ingredients, each shown held or not.
/// </summary>
public class PopupRecipe : UIMgr
{
    public Text textTitle;
    public List<ScrollItemMonsterSpecialModi> listItem;

    protected override void Start()
    {
        base.Start();
        textTitle.text = BData.GetStrings(gameObject.name);

        HideItems(listItem);

        Dictionary<short, int> dictHaveUnit = GC.GetPlayerMonsterCountBySID();
        for (int i = 0; i < BData.listSpecialModiMonster.Count; i++)
        {
            ScrollItemMonsterSpecialModi item = UIMgr.NextItem(listItem);
            // The tooltips of the ingredients open inside the popup.
            item.InitItem(BData.listSpecialModiMonster[i], dictHaveUnit, (RectTransform)transform, (RectTransform)transform);
            item.gameObject.SetActive(true);
        }
    }
}
