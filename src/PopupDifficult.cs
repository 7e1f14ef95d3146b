using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The difficulty of the run: its level and exp factor, and the hero upgrades the heroes have
/// taken so far.
/// </summary>
public class PopupDifficult : UIMgr
{
    public Text textTitle;
    public Text textLevel;
    public Text textExp;
    public GameObject goHeroUpgrade;
    public List<ScrollItemHeroUpgrade> listHeroUpgrade;

    public void Init(int nDifficult, bool bHasHeroUpgrade)
    {
        textTitle.text = BData.GetStrings(gameObject.name);
        textLevel.text = "Lv." + nDifficult;
        textExp.text = "exp x" + GC.GetDifficultExp(nDifficult).ToString("0.##");

        HideItems(listHeroUpgrade);

        goHeroUpgrade.SetActive(bHasHeroUpgrade);
        if (!bHasHeroUpgrade)
            return;

        // One card for each kind of upgrade, with how many times it was taken.
        Dictionary<HeroUpgradeKey, int> dictCnt = new Dictionary<HeroUpgradeKey, int>();
        foreach (PlayerHeroUpgradeData data in GC.current.dictHeroUpgrade.Values)
        {
            if (dictCnt.ContainsKey(data.eKey))
                dictCnt[data.eKey]++;
            else
                dictCnt.Add(data.eKey, 1);
        }
        foreach (KeyValuePair<HeroUpgradeKey, int> pair in dictCnt)
            NextHeroUpgrade.InitHeroUpgradeCard(pair.Key, (RectTransform)transform, (RectTransform)transform, pair.Value, false);
    }

    ScrollItemHeroUpgrade NextHeroUpgrade => UIMgr.NextItem(listHeroUpgrade);
}
