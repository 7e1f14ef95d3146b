using UnityEngine;
using CC;

/// <summary>
/// One of the two slots of the room exchange: a room picked for the swap, or empty. A click
/// takes the room back out.
/// </summary>
public class ScrollItemPlayerRoom : MonoBehaviour
{
    public ScrollItemCard itemCard;
    public GameObject goEmpty;
    [HideInInspector]
    public PlayerAreaData data;

    /// <summary>Shows the slot empty; InitItem then puts a room in it.</summary>
    public void ItemActive()
    {
        data = null;
        itemCard.gameObject.SetActive(false);
        goEmpty.SetActive(true);
        gameObject.SetActive(true);
    }

    public void InitItem(PlayerAreaData data)
    {
        this.data = data;
        itemCard.InitRoomCard(CardCmd.ePlayerRoomDetail, data);
        itemCard.btnCard.enabled = false;
        goEmpty.SetActive(false);
    }

    public void OnClick()
    {
        // An empty slot has nothing to take back.
        if (data == null)
            return;
        pageDefence.obj.RemoveExchangeRoom(this);
    }
}
