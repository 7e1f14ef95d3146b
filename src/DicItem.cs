using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// An entry of the free pick list: a monster, a room or a piece of equipment of the data table.
/// A click opens its card on the page.
/// </summary>
public class DicItem : MonoBehaviour
{
    public Image imgIcon;
    public Text textName;

    [HideInInspector]
    public DicKinds DicKind;
    [HideInInspector]
    public UnitData unitData;
    [HideInInspector]
    public RoomData roomData;
    [HideInInspector]
    public EquipmentData equipmentData;

    public void InitMonster(DicKinds eKind, UnitData data)
    {
        Init(eKind, data, null, null);
        imgIcon.sprite = data.imgIcon;
        textName.text = data.strName;
    }

    public void InitRoom(DicKinds eKind, RoomData data)
    {
        Init(eKind, null, data, null);
        imgIcon.sprite = ResourceMgr.GetEtcSprite(data.eRoomKey.ToString());
        textName.text = data.strName;
    }

    public void InitEquipment(DicKinds eKind, EquipmentData data)
    {
        Init(eKind, null, null, data);
        imgIcon.sprite = ResourceMgr.GetEtcSprite("Equip" + data.sID);
        textName.text = data.strName;
    }

    void Init(DicKinds eKind, UnitData unit, RoomData room, EquipmentData equipment)
    {
        DicKind = eKind;
        unitData = unit;
        roomData = room;
        equipmentData = equipment;
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        pageDefence.obj.OnFreeSelectItemDetail(this);
    }
}
