using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup that is only opened by name (the menu, quests, recipes, dungeon and battle info):
/// it shows its title, the string keyed by the page's name, and closes on back.
/// </summary>
public class PopupBlank : UIMgr
{
    public Text textTitle;

    protected override void Start()
    {
        base.Start();

        // The name is the one the page was opened under, set by AddPage after the page woke.
        textTitle.text = BData.GetStrings(gameObject.name);
    }
}
