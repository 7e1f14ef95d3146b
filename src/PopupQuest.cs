using System.Collections.Generic;
using UnityEngine.UI;
using CC;

/// <summary>
/// The quests (page "PopupQuest"): one row for each quest, with its step and progress.
/// </summary>
public class PopupQuest : UIMgr
{
    public Text textTitle;
    public List<ScrollItemQuest> listItem;

    protected override void Start()
    {
        base.Start();
        textTitle.text = BData.GetStrings(gameObject.name);

        HideItems(listItem);

        foreach (QuestData quest in BData.dictQuest.Values)
            UIMgr.NextItem(listItem).Init(quest);
    }
}
