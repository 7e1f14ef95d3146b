using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// One reward of the battle result: gold, souls, a relic, a rare relic pick or a reward card pick.
/// A click claims it, and the reward leaves the list of pending rewards.
/// </summary>
public class ScrollItemBattleReward : MonoBehaviour
{
    public Image imgReward;
    public Text textName;
    public Text textValue;

    ItemType eType;
    object obj;

    /// <summary>obj is the amount of gold or souls, or the relic key of a relic.</summary>
    public void InitItem(ItemType eType, object obj)
    {
        this.eType = eType;
        this.obj = obj;

        if (eType == ItemType.eRelicOne)
        {
            RelicData data = BData.GetRelic((RelicKey)obj);
            imgReward.sprite = data.sprite;
            textName.text = data.strName;
        }
        else
        {
            imgReward.sprite = ResourceMgr.GetEtcSprite(eType.ToString());
            textName.text = BData.GetStrings(eType.ToString());
        }
        textValue.text = (eType == ItemType.eGold || eType == ItemType.eSoul) ? "+" + ((int)obj).ToString("N0") : string.Empty;

        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        pageDefence page = pageDefence.obj;
        GC.listBattleReward.Remove(eType);
        gameObject.SetActive(false);

        switch (eType)
        {
            case ItemType.eGold:
                page.AddGold((int)obj);
                UIMgr.PlaySoundOneShot("se_108_gold");
                break;
            case ItemType.eSoul:
                page.AddSoul((int)obj);
                UIMgr.PlaySoundOneShot("DropAmuletGemsRingsSounds07_getReward");
                break;
            case ItemType.eRelicOne:
                // The relic is taken or given up on the page's decide panel.
                page.SelectBattleRewardRelic((RelicKey)obj);
                break;
            case ItemType.eRareRelics:
                GC.listCardSelector.Add("eRareRelic,3");
                page.itemBattleRewardPick = this;
                page.SettingUI(UIActionType.eCardSelector);
                break;
            case ItemType.eBattleReward:
                GC.listCardSelector.Add("eBattleReward,3");
                page.itemBattleRewardPick = this;
                page.SettingUI(UIActionType.eCardSelector);
                break;
        }
    }

    /// <summary>Nothing was picked: the reward waits in the list again.</summary>
    public void GiveBack()
    {
        GC.listBattleReward.Add(eType);
        gameObject.SetActive(true);
    }
}
