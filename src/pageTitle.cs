using System;
using System.Collections.Generic;
using UnityEngine;
using CC;

/// <summary>
/// The title: Continue resumes the saved run; a new run picks a demon lord, then its level, and
/// starts the run on the defence page. A challenge run is a new run that plays a challenge
/// battle at one of its difficulties.
/// </summary>
public class pageTitle : UIMgr
{
    public ScrollItemMenu itemContinue;
    public ScrollItemMenu itemNewGame;

    public List<ScrollItemMawang> listMawangItem;
    public List<ScrollItemLvPick> listLvPickItem;
    public ScrollItemMenu itemChallenge;
    public List<ScrollItemMenu> listChallengeItem;

    // The mode, challenge and difficulty of the run the level pick starts.
    BattleMode eBattleMode = BattleMode.eNormal;
    ChallengeBattleKey eChallengeKey;
    int nChallengeDiff;

    protected override void Start()
    {
        base.Start();

        // The save holds what lasts between runs (unlocks, rebirth levels) as well as the run.
        SaveManager.PlayerDataLoad();

        itemContinue.Init(BData.GetStrings("TitleContinue"));
        itemContinue.interactable = SaveManager.isSavedRun;
        itemNewGame.Init(BData.GetStrings("TitleNewGame"));
        itemNewGame.interactable = true;
        itemChallenge.Init(BData.GetStrings("PopupChallengeBattle"));
        itemChallenge.interactable = true;

        HideItems(listMawangItem);
        HideItems(listLvPickItem);
        HideItems(listChallengeItem);
    }

    public void OnClickContinue()
    {
        if (!itemContinue.interactable)
            return;

        // A finished day, like a start option taken, is saved before the way back to the tree,
        // under the type of its last screen; with no card in progress the run goes on from the
        // tree.
        if (GC.current.arrLastActionPoint == null)
            GC.eDungeonUIType = UIActionType.eActionCardTree;

        UIMgr.PlaySoundOneShot("Menu3D_pageStart");
        UIMgr.ChangeScene("2_Defence", 1f, 1f, Color.black);
    }

    /// <summary>Lists every demon lord, locked until its rebirth item is bought.</summary>
    public void OnClickNewGame()
    {
        eBattleMode = BattleMode.eNormal;
        HideItems(listChallengeItem);
        HideItems(listMawangItem);
        foreach (MawangKey eKey in Enum.GetValues(typeof(MawangKey)))
        {
            MawangData data = BData.GetMawang(eKey);
            NextItem(listMawangItem).InitItem(eKey, IsLocked(data), data.eSkin);
        }
    }

    static bool IsLocked(MawangData data)
    {
        return data.eUnlock != ValueKey.eNone && !GC.CheckBuyRebirthStoreItem(data.eUnlock);
    }

    /// <summary>A locked demon lord is refused; an open one lists its levels.</summary>
    public void SelectMawang(MawangKey eKey)
    {
        if (IsLocked(BData.GetMawang(eKey)))
        {
            UIMgr.SetMsg(BData.GetStrings("TitleLocked"), true);
            return;
        }

        // The level rows read the rebirth level of the demon lord being picked.
        GC.current.eMawang = eKey;

        HideItems(listMawangItem);
        HideItems(listLvPickItem);

        for (int nLv = 1; nLv <= GC.GetMawangMaxLevel(eKey); nLv++)
        {
            string strTitle = string.Empty;
            string strDesc = string.Empty;
            foreach (MWRebirthData perk in BData.dictMWRebirth.Values)
            {
                if (perk.eMawang == eKey && perk.nLevel == nLv)
                {
                    strTitle += (strTitle.Length > 0 ? ", " : string.Empty) + perk.strName;
                    strDesc += (strDesc.Length > 0 ? "\n" : string.Empty) + GC.FillValues(perk.strDesc, perk.fValue01, perk.fValue02);
                }
            }
            NextItem(listLvPickItem).InitPick(nLv, strTitle, strDesc);
        }
    }

    /// <summary>A darkened level is refused; a lit one starts the run.</summary>
    public void SelectLevel(int nLv)
    {
        if (nLv < 1 || nLv > GC.GetMawangMaxLevel(GC.current.eMawang) || nLv > GC.GetMWRebirthData(GC.current.eMawang).nRebirthLv + 1)
        {
            UIMgr.SetMsg(BData.GetStrings("TitleLevelLocked"), true);
            return;
        }

        GC.StartNewRun(GC.current.eMawang, nLv);
        GC.current.eBattleMode = eBattleMode;
        if (eBattleMode == BattleMode.eChallenge)
        {
            GC.current.eChallengeBatteKey = eChallengeKey;
            GC.current.nChallengeBattleDiff = nChallengeDiff;
        }
        UIMgr.PlaySoundOneShot("Menu3D_pageStart");
        UIMgr.ChangeScene("2_Defence", 1f, 1f, Color.black);
    }

    /// <summary>Lists each challenge battle at each difficulty, one for each of its clear rewards.</summary>
    public void OnClickChallenge()
    {
        HideItems(listMawangItem);
        HideItems(listLvPickItem);
        HideItems(listChallengeItem);
        foreach (ChallengeBattleKey eKey in Enum.GetValues(typeof(ChallengeBattleKey)))
        {
            for (int nDiff = 0; nDiff < BData.GetChallengeBattle(eKey).listRewardCnt.Count; nDiff++)
            {
                ScrollItemMenu item = NextItem(listChallengeItem);
                item.Init(BData.GetStrings(eKey.ToString()) + " Lv." + nDiff);
                item.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>The challenge is played by the run that the demon lord and level picks start.</summary>
    public void SelectChallenge(ChallengeBattleKey eKey, int nDiff)
    {
        OnClickNewGame();
        eBattleMode = BattleMode.eChallenge;
        eChallengeKey = eKey;
        nChallengeDiff = nDiff;
    }
}
