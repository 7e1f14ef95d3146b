using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The relic inventory (page "PopupRelicInven"): every relic held, a click on one shows its
/// tooltip.
/// </summary>
public class popupRelicInven : UIMgr
{
    public static popupRelicInven single;

    public Text textTitle;
    public List<TopRelicElt> listRelic;

    /// <summary>The popup's own frame, the tooltip's parent.</summary>
    [HideInInspector]
    public RectTransform rt;

    public bool isFocusedMain
    {
        get { return UIMgr.focused == this; }
    }

    protected override void Awake()
    {
        base.Awake();
        single = this;
        rt = (RectTransform)transform;
    }

    protected override void Start()
    {
        base.Start();
        textTitle.text = BData.GetStrings(gameObject.name);

        HideItems(listRelic);

        foreach (RelicKey eKey in GC.current.dictRelic.Keys)
        {
            TopRelicElt elt = NextRelic;
            elt.popupMain = this;
            // Shown before SetRelic, since the click state's animation needs an active object.
            elt.gameObject.SetActive(true);
            elt.SetRelic(eKey, GC.GetRelicCount(eKey));
        }
    }

    TopRelicElt NextRelic => UIMgr.NextItem(listRelic);

    /// <summary>Takes the mark off every relic, before the one clicked is marked.</summary>
    public void resetRelicList()
    {
        for (int i = 0; i < listRelic.Count; i++)
        {
            if (listRelic[i].gameObject.activeSelf)
                listRelic[i].isClick = false;
        }
    }
}
