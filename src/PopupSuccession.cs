using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The rooms and monsters handed on from the last run. Closing it goes on to placing them.
/// </summary>
public class PopupSuccession : UIMgr
{
    public Text textTitle;
    public List<ScrollItemSuccPlayerRoom> listRoom;
    public List<ScrollItemSuccPlayerMon> listMonster;

    protected override void Start()
    {
        base.Start();
        textTitle.text = BData.GetStrings(gameObject.name);

        HideItems(listRoom);
        HideItems(listMonster);

        // State 1 marks each of them as handed on.
        for (int i = 0; i < GC.current.listSuccRoom.Count; i++)
            NextItem(listRoom).InitItem(GC.current.listSuccRoom[i], 1);
        for (int i = 0; i < GC.current.listSuccMonster.Count; i++)
            NextItem(listMonster).InitItem(GC.current.listSuccMonster[i], 1);
    }

    public override void OnClickClose()
    {
        base.OnClickClose();
        pageDefence.obj.Succession();
    }
}
