using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The end of a run: its score lines and the maseog they bring, which is kept for the next runs.
/// Closing it goes back to the title.
/// </summary>
public class PopupGameOver : UIMgr
{
    public Text textTitle;
    public List<ScrollItemGameOver> listLine;
    public ScrollItemMaseog itemMaseog;

    /// <summary>
    /// bClear: the run was won rather than lost. The run ends here: the maseog is added and the
    /// save no longer holds a run to continue.
    /// </summary>
    public void Init(bool bClear)
    {
        textTitle.text = BData.GetStrings(bClear ? "ui_gameover_clear" : gameObject.name);

        for (int i = 0; i < listLine.Count; i++)
            listLine[i].gameObject.SetActive(false);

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
        SaveManager.PlayerDataSave();
    }

    long AddLine(string strKey, long nPt)
    {
        ScrollItemGameOver line = NextLine;
        line.InitItem(BData.GetStrings(strKey), nPt);
        return nPt;
    }

    ScrollItemGameOver NextLine => UIMgr.NextItem(listLine);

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
