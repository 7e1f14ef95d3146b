using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// A room of a special room's recipe (ScrollItemRoomSpecialModi). On the modification screen it
/// holds the room picked for it (uSelectID, 0 = empty), and a click empties it again; elsewhere a
/// click shows the room's tooltip.
/// </summary>
public class ScrollItemRoomSpecialModiItem : MonoBehaviour
{
    public Image imgRoom;
    public Text textName;
    public GameObject goLock;

    [HideInInspector]
    public RoomKey eRoomKey;
    [HideInInspector]
    public long uSelectID;
    [HideInInspector]
    public bool bHave;
    [HideInInspector]
    public bool bLock;

    RectTransform rtToolTip;

    public void InitItem(RoomKey eKey, RectTransform rtToolTip, bool bHave, bool bLock)
    {
        eRoomKey = eKey;
        this.rtToolTip = rtToolTip;
        this.bHave = bHave;
        this.bLock = bLock;
        uSelectID = 0;

        imgRoom.sprite = ResourceMgr.GetEtcSprite(eKey.ToString());
        // A room the player does not own is grayed.
        imgRoom.color = bHave ? Color.white : Color.gray;
        textName.text = BData.GetRoom(eKey).strName;
        goLock.SetActive(bLock);
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        if (uSelectID > 0)
        {
            uSelectID = 0;
            pageDefence.obj.RefreshSpecialModiMaterial();
            return;
        }
        GC.SetTooltip("[Room" + eRoomKey + "]", (RectTransform)transform, rtToolTip);
    }
}
