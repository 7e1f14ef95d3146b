using UnityEngine;
using CC;

/// <summary>
/// A monster not yet placed, in the monster placement list. The picked one is the monster the
/// next room tapped receives; it is also shown on the left card.
/// </summary>
public class ScrollItemPlayerMonster : MonoBehaviour
{
    public ScrollItemCard itemCard;
    [HideInInspector]
    public PlayerMonsterData data;

    int nIdx;
    bool bClickFlag;

    public bool isClick
    {
        get { return bClickFlag; }
        set
        {
            bClickFlag = value;
            itemCard.isClick = value;
            if (value)
            {
                pageDefence.obj.nSelectBatchMonsterPos = nIdx;
                pageDefence.obj.SettingLeftCard(ItemType.eUnit, data);
            }
        }
    }

    /// <summary>nIdx is the monster's place in the list, as nSelectBatchMonsterPos counts it.</summary>
    public void InitItem(PlayerMonsterData data, int nIdx)
    {
        this.data = data;
        this.nIdx = nIdx;
        itemCard.InitUnitCard(CardCmd.ePlayerMonView, data);
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        for (int i = 0; i < pageDefence.obj.listBatchMonItem.Count; i++)
        {
            if (pageDefence.obj.listBatchMonItem[i] != this && pageDefence.obj.listBatchMonItem[i].isClick)
                pageDefence.obj.listBatchMonItem[i].isClick = false;
        }
        isClick = true;
        UIMgr.PlaySoundOneShot("DropBones01_selectCard");
    }
}
