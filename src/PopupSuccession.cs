using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The rooms and monsters handed on from the last run. Closing it goes on to placing them.
/// </summary>
public class PopupSuccession : UIMgr
{
    public Text textTitle;
    public List<ScrollItemSuccPlayerRoom> listRoom;
    public List<ScrollItemSuccPlayerMon> listMonster;

    protected override void Start()
    {
        base.Start();
        textTitle.text = BData.GetStrings(gameObject.name);

        for (int i = 0; i < listRoom.Count; i++)
            listRoom[i].gameObject.SetActive(false);
        for (int i = 0; i < listMonster.Count; i++)
            listMonster[i].gameObject.SetActive(false);

        // State 1 marks each of them as handed on.
        for (int i = 0; i < GC.current.listSuccRoom.Count; i++)
            Next(listRoom).InitItem(GC.current.listSuccRoom[i], 1);
        for (int i = 0; i < GC.current.listSuccMonster.Count; i++)
            Next(listMonster).InitItem(GC.current.listSuccMonster[i], 1);
    }

    /// <summary>
    /// Returns the first hidden row, or clones the first row when all are in use; the list must
    /// never be empty.
    /// </summary>
    static T Next<T>(List<T> list) where T : MonoBehaviour
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].gameObject.activeSelf)
                return list[i];
        }

        GameObject go = Instantiate(list[0].gameObject);
        go.transform.SetParent(list[0].transform.parent, false);
        T item = go.GetComponent<T>();
        list.Add(item);
        return item;
    }

    public override void OnClickClose()
    {
        base.OnClickClose();
        pageDefence.obj.Succession();
    }
}
