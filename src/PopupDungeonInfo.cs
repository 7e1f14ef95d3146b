using System.Collections.Generic;
using UnityEngine.UI;
using CC;

/// <summary>
/// The dungeon info (page "PopupDungeonInfo"): the souls held out of the dungeon's capacity, and
/// one row for each room of the dungeon with its level.
/// </summary>
public class PopupDungeonInfo : UIMgr
{
    public Text textTitle;
    public Text textSoul;
    public List<ScrollItemGameOver> listItem;

    protected override void Start()
    {
        base.Start();
        textTitle.text = BData.GetStrings(gameObject.name);
        textSoul.text = BData.GetStrings("eSoul") + " " + GC.uRefSoul.ToString("N0") + "/" + GC.nDungeonMaxSoul.ToString("N0");

        HideItems(listItem);

        foreach (PlayerAreaData data in GC.current.dictAreaBlueprint.Values)
        {
            if (data.eRoomID != RoomKey.eNone)
                UIMgr.NextItem(listItem).InitItem(BData.GetRoom(data.eRoomID).strName, data.nLevel);
        }
    }
}
