using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// Recipe row of a special room: the room and one slot per recipe room. On the special
/// modification screen the slots take the rooms the player picks in the dungeon.
/// </summary>
public class ScrollItemRoomSpecialModi : MonoBehaviour
{
    public Button btn;
    public Image imgSelect;

    public ScrollItemRoomSpecialModiItem itemMain;

    public List<ScrollItemRoomSpecialModiItem> listMaterialItem;

    RoomKey eModiRoom;

    /// <summary>
    /// Returns the first hidden slot, or clones the first slot when all are in use; the list must
    /// never be empty.
    /// </summary>
    ScrollItemRoomSpecialModiItem NextItem
    {
        get
        {
            for (int i = 0; i < listMaterialItem.Count; i++)
            {
                if (!listMaterialItem[i].gameObject.activeSelf)
                    return listMaterialItem[i];
            }

            GameObject gObj = Instantiate(listMaterialItem[0].gameObject);
            gObj.transform.SetParent(listMaterialItem[0].transform.parent);
            gObj.transform.localScale = new Vector2(1f, 1f);
            gObj.transform.localPosition = new Vector2(0f, 0f);

            ScrollItemRoomSpecialModiItem item = gObj.GetComponent<ScrollItemRoomSpecialModiItem>();
            listMaterialItem.Add(item);
            return item;
        }
    }

    /// <summary>
    /// dictHave counts the player's rooms by kind; a recipe needing one kind twice takes one owned
    /// room for each slot. The modification screen passes an empty count, and its slots start
    /// empty.
    /// </summary>
    public void InitItem(RoomData data, Dictionary<RoomKey, int> dictHave, RectTransform rtTop)
    {
        for (int i = listMaterialItem.Count - 1; i >= 0; i--)
        {
            if (i > 0)
            {
                Destroy(listMaterialItem[i].gameObject);
                listMaterialItem.RemoveAt(i);
            }
            else
            {
                listMaterialItem[i].gameObject.SetActive(false);
            }
        }

        eModiRoom = data.eRoomKey;
        itemMain.InitItem(data.eRoomKey, rtTop, true, data.bLock);

        Dictionary<RoomKey, int> dictHaveCnt = new Dictionary<RoomKey, int>(dictHave);
        for (int i = 0; i < data.listRecipe.Count; i++)
        {
            RoomKey eKey = data.listRecipe[i];
            if (!dictHaveCnt.ContainsKey(eKey))
                dictHaveCnt.Add(eKey, 0);

            bool bLock = !BData.listUnlockRoom.Contains(BData.GetRoom(eKey));
            NextItem.InitItem(eKey, rtTop, dictHaveCnt[eKey] > 0, bLock);
            dictHaveCnt[eKey]--;
        }

        imgSelect.enabled = false;
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        pageDefence page = pageDefence.obj;
        // Only one row on the page shows the selection highlight.
        for (int i = 0; i < page.listSpecialModiList.Count; i++)
            page.listSpecialModiList[i].imgSelect.enabled = false;
        imgSelect.enabled = true;

        // The room can be made when every recipe room is owned and it is not locked.
        bool bResearch = !itemMain.bLock;
        for (int i = 0; i < listMaterialItem.Count; i++)
        {
            if (listMaterialItem[i].gameObject.activeSelf && !listMaterialItem[i].bHave)
                bResearch = false;
        }

        if (bResearch)
            page.SetSelectItem(ItemType.eRoom, GC.GetNewPlayerRoom(eModiRoom));
        else
            page.SetSelectItem(ItemType.eRoom, GC.GetNewPlayerRoom(eModiRoom), true);

        if (GC.nRefGold < GC.GetStorePrice(ActionStoreKey.eRoomModi))
            bResearch = false;

        page.btnSpecialModiSelect.interactable = bResearch;
    }
}
