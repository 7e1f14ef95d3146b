using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The end of a run: its score lines and the maseog they bring, which is kept for the next runs,
/// and the demon lord's rebirth. With succession bought, the player marks the run's monsters and
/// rooms to hand on. Closing it goes back to the title.
/// </summary>
public class PopupGameOver : UIMgr
{
    public Text textTitle;
    public List<ScrollItemGameOver> listLine;
    public ScrollItemMaseog itemMaseog;
    public List<ScrollItemSuccPlayerMon> listMonster;
    public List<ScrollItemSuccPlayerRoom> listRoom;

    /// <summary>
    /// bClear: the run was won rather than lost. The run ends here: the maseog is added, the demon
    /// lord is reborn, the run's monsters and rooms are offered to hand on, and the
    /// save no longer holds a run to continue.
    /// </summary>
    public void Init(bool bClear)
    {
        textTitle.text = BData.GetStrings(bClear ? "ui_gameover_clear" : gameObject.name);

        HideItems(listLine);

        // A point for each day and each grade of monster awakened or hero corrupted, five for
        // each boss battle; the difficulty adds its exp factor on top.
        long nPt = 0;
        nPt += AddLine("ui_gameover_day", GC.nRefDay);
        nPt += AddLine("ui_gameover_boss", GC.nBossBattle * 5);
        nPt += AddLine("ui_gameover_monster", GC.nTotalConsMonsterGrade);
        nPt += AddLine("ui_gameover_hero", GC.nTotalFalledHeroGrade);
        nPt += AddLine("ui_gameover_difficult", Mathf.RoundToInt(nPt * (GC.GetDifficultExp(GC.nDifficult) - 1f)));

        itemMaseog.Init((int)nPt);
        itemMaseog.GetAnimation(1);

        GC.current.uMaseog += nPt;
        GC.current.isPlaying = false;

        // The rebirth: the demon lord's rebirth level rises to the level the run was played at.
        MWRebirthInfo rebirth = GC.GetMWRebirthData(GC.current.eMawang);
        if (rebirth.nRebirthLv < GC.current.nMWLevel)
            rebirth.nRebirthLv = GC.current.nMWLevel;

        // The run's monsters and rooms are offered to hand on, none marked yet.
        GC.current.listSuccMonster.Clear();
        GC.current.listSuccRoom.Clear();
        HideItems(listMonster);
        HideItems(listRoom);
        if (GC.nMaxSuccessionMon > 0)
        {
            foreach (PlayerMonsterData data in GC.GetPlayerMonsterList())
                UIMgr.NextItem(listMonster).InitItem(data);
            foreach (PlayerAreaData data in GC.current.dictAreaBlueprint.Values)
            {
                if (data.eRoomID != RoomKey.eNone && data.eRoomID != RoomKey.eDarkRoad)
                    UIMgr.NextItem(listRoom).InitItem(data);
            }
        }
        SaveManager.PlayerDataSave();
    }

    long AddLine(string strKey, long nPt)
    {
        ScrollItemGameOver line = NextLine;
        line.InitItem(BData.GetStrings(strKey), nPt);
        return nPt;
    }

    ScrollItemGameOver NextLine => UIMgr.NextItem(listLine);

    /// <summary>Marks the monster row to hand on (state 1), or unmarks it; up to GC.nMaxSuccessionMon.</summary>
    public void OnClickSuccMonster(int nIdx)
    {
        listMonster[nIdx].SetState(Mark(GC.current.listSuccMonster, listMonster[nIdx].data));
    }

    /// <summary>As many rooms as monsters can be handed on.</summary>
    public void OnClickSuccRoom(int nIdx)
    {
        listRoom[nIdx].SetState(Mark(GC.current.listSuccRoom, listRoom[nIdx].data));
    }

    static int Mark<T>(List<T> list, T data)
    {
        if (!list.Remove(data) && list.Count < GC.nMaxSuccessionMon)
            list.Add(data);
        SaveManager.PlayerDataSave();
        return list.Contains(data) ? 1 : 0;
    }

    bool bEnd;

    /// <summary>Back to the title, once.</summary>
    public override void OnClickClose()
    {
        if (bEnd)
            return;
        bEnd = true;
        ChangeScene("1_Title", 1f, 1f, Color.black);
    }
}
